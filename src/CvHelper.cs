/*
 * Checks a measured ROI feature against a detection rule, and converts 8-bit OpenCV images into
 * GDI+ bitmaps. EvaluateRoiFeature returns pass or fail and leaves a readable reason on the
 * feature. MatToBitmap copies pixels row by row into a newly allocated Bitmap, which does not
 * share memory with the Mat.
 */
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using OpenCvSharp;

namespace VisionPickPlace;

/// <summary>
/// 视觉辅助：ROI 规则判定与 Mat→Bitmap 转换。
/// </summary>
public static class CvHelper
{
    /// <summary>
    /// 按规则逐项检查特征；所有上下限都是闭区间，所以由某个特征生成的规则对该特征本身判定通过。
    /// 不通过时把原因写入 feature.FailReason。
    /// </summary>
    public static bool EvaluateRoiFeature(RoiFeature feature, DetectRule rule)
    {
        // A null feature returns false with no reason, since there is no object to write one to.
        if (feature == null)
        {
            return false;
        }
        if (!feature.IsValid)
        {
            feature.FailReason = "未检测到有效特征";
            return false;
        }
        if (rule == null)
        {
            feature.FailReason = "ROI规则为空";
            return false;
        }

        // Every enabled check runs, so a feature that fails several gets all its reasons joined
        // with "; ". Disabled checks are skipped whatever their limits hold.
        var reasons = new List<string>();
        if (rule.EnableShapeMatch && feature.ShapeType != rule.ExpectedShape)
        {
            reasons.Add($"形状 {feature.ShapeType} ≠ {rule.ExpectedShape}");
        }
        // Example: with MinArea 100, MaxArea 150 and Area 99.5, the reason is "面积 99.5 不在 [100.0,
        // 150.0]". InvariantCulture keeps "." as the decimal point on any system locale.
        if (rule.EnableArea && (feature.Area < rule.MinArea || feature.Area > rule.MaxArea))
        {
            reasons.Add(string.Format(CultureInfo.InvariantCulture, "面积 {0:F1} 不在 [{1:F1}, {2:F1}]", feature.Area, rule.MinArea, rule.MaxArea));
        }
        if (rule.EnableCircularity && feature.Circularity < rule.MinCircularity)
        {
            reasons.Add(string.Format(CultureInfo.InvariantCulture, "圆度 {0:F3} < {1:F3}", feature.Circularity, rule.MinCircularity));
        }
        if (rule.EnableAspectRatio && (feature.Aspect < rule.MinAspect || feature.Aspect > rule.MaxAspect))
        {
            reasons.Add(string.Format(CultureInfo.InvariantCulture, "长宽比 {0:F3} 不在 [{1:F3}, {2:F3}]", feature.Aspect, rule.MinAspect, rule.MaxAspect));
        }

        // A pass sets FailReason to an empty string, which clears any earlier reason.
        feature.FailReason = string.Join("; ", reasons);
        return reasons.Count == 0;
    }

    /// <summary>
    /// 把 8UC1 / 8UC3(BGR) / 8UC4(BGRA) 的 Mat 逐行拷贝成 Bitmap；其它类型或空 Mat 返回 null。
    /// </summary>
    internal static Bitmap MatToBitmap(Mat mat)
    {
        // Only 8-bit depths are handled; a CV_16U or CV_32F Mat, for example, returns null.
        if (mat == null || mat.Empty() || mat.Depth() != MatType.CV_8U)
        {
            return null;
        }

        Mat src = mat;
        Mat converted = null;
        PixelFormat format;
        switch (mat.Channels())
        {
            // Gray is expanded into a temporary three-channel copy because the bitmap is written
            // as 24-bit. converted tracks that copy so it can be disposed.
            case 1:
                converted = new Mat();
                Cv2.CvtColor(mat, converted, ColorConversionCodes.GRAY2BGR);
                src = converted;
                format = PixelFormat.Format24bppRgb;
                break;
            // OpenCV's BGR and BGRA byte order matches the memory layout of Format24bppRgb and
            // Format32bppArgb, so no channel swap is made.
            case 3:
                format = PixelFormat.Format24bppRgb;
                break;
            case 4:
                format = PixelFormat.Format32bppArgb;
                break;
            default:
                return null;
        }

        try
        {
            int width = src.Cols;
            int height = src.Rows;
            // rowBytes counts pixel bytes only. Example: 641 pixels × 3 channels = 1923 bytes.
            int rowBytes = width * src.Channels();
            var bmp = new Bitmap(width, height, format);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
            try
            {
                byte[] row = new byte[rowBytes];
                long srcStep = src.Step();
                IntPtr srcBase = src.Data;
                // Rows are copied one at a time because the Mat step and the bitmap stride can
                // carry different padding. For 1923 pixel bytes, the 24-bit stride is rounded up
                // to 1924.
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(new IntPtr(srcBase.ToInt64() + y * srcStep), row, 0, rowBytes);
                    Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), rowBytes);
                }
            }
            finally
            {
                // The unlock sits in finally, so a copy that throws still releases the bitmap
                // lock.
                bmp.UnlockBits(data);
            }
            return bmp;
        }
        finally
        {
            // The temporary gray conversion is released whether the copy succeeds or throws; the
            // returned bitmap holds its own pixels.
            converted?.Dispose();
        }
    }
}
