/*
 * Plain data types shared by the vision, calibration and ROI code. The only method is the default
 * ratio factory; every other type just carries values. VisionROIDefine keeps a rule and the
 * measurement last checked against it. RoiConfigItem holds the same ROI fields without the
 * measurement, so the JSON file stores rules but no results.
 */
using System.ComponentModel;
using OpenCvSharp;

namespace VisionPickPlace;

/// <summary>
/// 轮廓形状分类
/// </summary>
public enum RoiShapeType
{
    Unknown,
    Circle,
    Rectangle,
    Triangle,
    Polygon
}

/// <summary>
/// ROI 矩形的来源：用户当前框选，或已保存 ROI（按 Id 查找）。
/// </summary>
public enum RoiSourceMode
{
    CurrentSelection,
    SavedRoi
}

/// <summary>
/// 仿射矩阵方向：视觉→世界、视觉→机械、世界→机械。
/// </summary>
public enum MatrixDir
{
    MATRIX_V2W,
    MATRIX_V2M,
    MATRIX_W2M
}

/// <summary>
/// 心跳解析出的机械位置（脉冲）。
/// </summary>
public class MachinePosition
{
    public int X { get; set; }
    public int Y { get; set; }
    public int Z { get; set; }
    public int R { get; set; }
}

/// <summary>
/// 像素与脉冲的换算基准：脉冲/像素 = PulseBase / PixelBase。
/// </summary>
public class PixelPulseRatioConfig
{
    /// <summary>
    /// Pulses per pixel is PulseBase / PixelBase. For example, PixelBase 2 and PulseBase 1000 give
    /// 500 pulses per pixel. A PixelBase of 0 makes the quotient infinite or NaN, so it has no
    /// usable ratio.
    /// </summary>
    public double PixelBase { get; set; }
    public double PulseBase { get; set; }

    /// <summary>
    /// 默认 1 像素对应 1 脉冲。
    /// </summary>
    public static PixelPulseRatioConfig CreateDefault()
    {
        return new PixelPulseRatioConfig { PixelBase = 1.0, PulseBase = 1.0 };
    }
}

/// <summary>
/// 标定点表的一行：视觉、世界、机械坐标。
/// </summary>
public class MatrixPointData
{
    public double Vx { get; set; }
    public double Vy { get; set; }
    public double Wx { get; set; }
    public double Wy { get; set; }
    public double Mx { get; set; }
    public double My { get; set; }
}

/// <summary>
/// 三个 2x3 仿射矩阵（按行存储 [[a,b,c],[d,e,f]]）与标定点。
/// </summary>
public class AffineData
{
    /// <summary>
    /// Each matrix has two rows of three, so a point (x, y) maps to (a*x + b*y + c, d*x + e*y + f).
    /// None of the three has an initializer, so each is null until it is set or deserialized.
    /// </summary>
    public List<List<double>> affineMatrixVtoW { get; set; }
    public List<List<double>> affineMatrixVtoM { get; set; }
    public List<List<double>> affineMatrixWtoM { get; set; }
    /// <summary>
    /// Unlike the matrices, Points starts as an empty list, so it is not null on a new instance.
    /// </summary>
    public List<MatrixPointData> Points { get; set; } = new List<MatrixPointData>();
}

/// <summary>
/// ROI 检测规则；每项检测由各自的 Enable 开关控制，上下限均为闭区间。
/// </summary>
public class DetectRule
{
    /// <summary>
    /// Category groups each property and Description explains it in a property grid, as
    /// System.ComponentModel defines them. Each check applies only while its Enable flag is true.
    /// </summary>
    [Category("形状"), Description("是否检测形状类型")]
    public bool EnableShapeMatch { get; set; }

    [Category("形状"), Description("期望的形状类型")]
    public RoiShapeType ExpectedShape { get; set; }

    [Category("面积"), Description("是否检测轮廓面积（像素²）")]
    public bool EnableArea { get; set; }

    [Category("面积"), Description("面积下限（像素²）")]
    public double MinArea { get; set; }

    [Category("面积"), Description("面积上限（像素²）")]
    public double MaxArea { get; set; }

    [Category("圆度"), Description("是否检测圆度 4πA/P²")]
    public bool EnableCircularity { get; set; }

    /// <summary>
    /// 4πA/P² is 1 for a perfect circle and smaller for any other shape. A square gives 4π·s²/(4s)²
    /// = π/4 ≈ 0.785. Only a lower bound exists, because higher always means rounder.
    /// </summary>
    [Category("圆度"), Description("圆度下限")]
    public double MinCircularity { get; set; }

    /// <summary>
    /// Long side divided by short side is never below 1, so a MinAspect below 1 rejects nothing.
    /// </summary>
    [Category("长宽比"), Description("是否检测长宽比（最小外接矩形长边/短边）")]
    public bool EnableAspectRatio { get; set; }

    [Category("长宽比"), Description("长宽比下限")]
    public double MinAspect { get; set; }

    [Category("长宽比"), Description("长宽比上限")]
    public double MaxAspect { get; set; }

    [Category("中心"), Description("示教时的中心 X（图像像素）")]
    public double StandardCenterX { get; set; }

    [Category("中心"), Description("示教时的中心 Y（图像像素）")]
    public double StandardCenterY { get; set; }
}

/// <summary>
/// ROI 内最大轮廓的测量结果。Center 为图像坐标，OffsetX/OffsetY 为相对规则标准中心的像素偏移，
/// AngleOffset 为角度偏移（度）。
/// </summary>
public class RoiFeature
{
    public bool IsValid { get; set; }
    public RoiShapeType ShapeType { get; set; }
    public double Area { get; set; }
    public double Circularity { get; set; }
    public double Aspect { get; set; }
    public Point2d Center { get; set; }
    public double OffsetX { get; set; }
    public double OffsetY { get; set; }
    public double AngleOffset { get; set; }
    /// <summary>
    /// Starts as an empty string rather than null, so it can be shown or compared without a null
    /// check.
    /// </summary>
    public string FailReason { get; set; } = string.Empty;
}

/// <summary>
/// 一个 ROI：图像矩形、示教时的机械位置、规则与最近一次的测量结果。
/// </summary>
public class VisionROIDefine
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public double Mx { get; set; }
    public double My { get; set; }
    public DetectRule Rule { get; set; }
    public RoiFeature Feature { get; set; }
}

/// <summary>
/// default_roi.json 的根对象。
/// </summary>
public class RoiConfigFile
{
    /// <summary>
    /// A new root object starts with an empty Items list rather than null.
    /// </summary>
    public List<RoiConfigItem> Items { get; set; } = new List<RoiConfigItem>();
}

/// <summary>
/// default_roi.json 中的一个 ROI（不含测量结果）。
/// </summary>
public class RoiConfigItem
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public double Mx { get; set; }
    public double My { get; set; }
    /// <summary>
    /// The fields match VisionROIDefine except for Feature, so a saved ROI keeps its rule and
    /// taught position but no measurement.
    /// </summary>
    public DetectRule Rule { get; set; }
}
