/*
 * Displays camera frames scaled to fit and centred, lets the user drag an ROI or place two
 * measuring points, and measures the largest contour inside an ROI of a frozen frame. A 100 ms UI
 * timer copies the latest camera frame into _displayBitmap, but only while no frame is frozen.
 * Freezing keeps one Mat in _frozenFrame, which every measurement reads; a double-click disposes
 * it and lets live display resume. Mouse positions go through GetImageLayout into image pixels, so
 * selections, points and overlays are stored in image coordinates and mapped back to the control
 * only in OnPaint.
 */
using System.Globalization;
using OpenCvSharp;
using Point = System.Drawing.Point;
using CvPoint = OpenCvSharp.Point;
using Timer = System.Windows.Forms.Timer;

namespace VisionPickPlace;

/// <summary>
/// 相机画面显示与 ROI 测量控件。
/// 左键拖动框选 ROI（图像坐标），右键依次点两点测距，双击复位。
/// 未冻结时约 10 帧/秒显示 CameraManager 的最新帧；框选开始或 CaptureForRoiUpdate 时冻结一帧，
/// ROI 测量都在冻结的图像上进行。
/// </summary>
public class VisionControl : UserControl
{
    /// <summary>两点测距：p1x, p1y, p2x, p2y, dx, dy, 距离（图像像素）。</summary>
    public event Action<double, double, double, double, double, double, double> OnDistanceCalculated;

    /// <summary>双击复位：清除框选、测距点、叠加显示和冻结图像。</summary>
    public event Action OnResetVision;

    /// <summary>每次测得 ROI 结果时报告轮廓中心（图像坐标）。</summary>
    public event Action<double, double> OnGetLastestCvCenter;

    /// <summary>
    /// A Windows Forms timer ticks on the UI thread, so the tick handler can replace the bitmap and
    /// read fields without locking.
    /// </summary>
    private readonly Timer _liveTimer = new Timer();
    /// <summary>
    /// Owned by this control: while non-null it pauses live display and is the only image
    /// measurement reads; Freeze and the double-click reset dispose the old Mat when they replace
    /// or clear it.
    /// </summary>
    private Mat _frozenFrame;
    /// <summary>
    /// The shown image; its size defines the image coordinate space used for layout and for
    /// clamping selections, and it is disposed on each replacement.
    /// </summary>
    private Bitmap _displayBitmap;

    private Rectangle _selection = Rectangle.Empty;
    private bool _dragging;
    /// <summary>
    /// Kept in image coordinates, so the drag stays correct even if the control is resized
    /// mid-drag.
    /// </summary>
    private PointF _dragStart;

    /// <summary>
    /// Holds zero, one or two right-click points in image coordinates.
    /// </summary>
    private readonly List<PointF> _measurePoints = new List<PointF>();

    private Rectangle _baseRoiRect = Rectangle.Empty;
    private Rectangle _overlayRect = Rectangle.Empty;
    private RoiFeature _overlayFeature;
    private DetectRule _overlayRule;
    private CvPoint[] _overlayContour;
    /// <summary>
    /// Contour of the latest successful measurement, with points in full-image coordinates;
    /// ShowEvaluateOverlay copies it.
    /// </summary>
    private CvPoint[] _lastContour;
    private string _resultText = string.Empty;
    private bool _resultPassed;

    public VisionControl()
    {
        DoubleBuffered = true;
        BackColor = Color.Black;
        _liveTimer.Interval = 100;
        _liveTimer.Tick += LiveTimer_Tick;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        _liveTimer.Start();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _liveTimer.Stop();
            _liveTimer.Dispose();
            _frozenFrame?.Dispose();
            _frozenFrame = null;
            _displayBitmap?.Dispose();
            _displayBitmap = null;
        }
        base.Dispose(disposing);
    }

    private void LiveTimer_Tick(object sender, EventArgs e)
    {
        // While a frame is frozen the displayed image is left alone, so the user keeps seeing the
        // image being measured.
        if (_frozenFrame != null || !CameraManager.Instance.IsGrabbing)
        {
            return;
        }
        // The using block disposes the frame after SetDisplayImage, which keeps only the Bitmap
        // returned by CvHelper.MatToBitmap.
        using (Mat frame = CameraManager.Instance.GetLatestFrame())
        {
            if (frame == null || frame.Empty())
            {
                return;
            }
            SetDisplayImage(frame);
        }
    }

    private void SetDisplayImage(Mat image)
    {
        Bitmap bmp = CvHelper.MatToBitmap(image);
        // If conversion fails, the previous bitmap stays on screen.
        if (bmp == null)
        {
            return;
        }
        _displayBitmap?.Dispose();
        _displayBitmap = bmp;
        Invalidate();
    }

    private void Freeze(Mat frame)
    {
        // Freeze takes ownership of the passed Mat and disposes the previous one, so callers must
        // not dispose or reuse it afterwards.
        _frozenFrame?.Dispose();
        _frozenFrame = frame;
        SetDisplayImage(frame);
    }

    // ================= Frame access =================

    /// <summary>
    /// 取一帧相机图像（调用方负责释放）；相机未出图时返回 null。
    /// </summary>
    public Mat GrabOneFrame()
    {
        // Prefers the latest streamed frame and asks the camera to grab one only when that returns
        // null.
        return CameraManager.Instance.GetLatestFrame() ?? CameraManager.Instance.GrabOneFrame();
    }

    /// <summary>
    /// 取一帧新图像并冻结，之后的 ROI 测量都用它；没有图像时返回 false，保留原冻结图像。
    /// </summary>
    public bool CaptureForRoiUpdate()
    {
        Mat frame = GrabOneFrame();
        if (frame == null || frame.Empty())
        {
            // A non-null but empty Mat is disposed here, because it is neither frozen nor returned
            // to the caller.
            frame?.Dispose();
            return false;
        }
        Freeze(frame);
        return true;
    }

    // ================= ROI measurement =================

    public bool TryGetCurrentRoiResult(out Rectangle rect, out RoiFeature feature, out string message)
    {
        // In CurrentSelection mode rule, getRoiRect and roiId go unused, so both offsets come back
        // as 0.
        return TryGetRoiResult(RoiSourceMode.CurrentSelection, null, null, 0, out rect, out feature, out message);
    }

    /// <summary>
    /// 在冻结图像上测量 ROI 内最大轮廓。SavedRoi 模式下用 getRoiRect(roiId) 取矩形，否则用当前框选。
    /// 偏移为轮廓中心减去规则的标准中心（无规则时为 0）。
    /// </summary>
    public bool TryGetRoiResult(RoiSourceMode mode, DetectRule rule, Func<int, Rectangle> getRoiRect, int roiId, out Rectangle rect, out RoiFeature feature, out string message)
    {
        feature = null;
        message = string.Empty;
        // SavedRoi with no lookup yields an empty rectangle, which fails the size check below with
        // the ROI-id message.
        rect = mode == RoiSourceMode.SavedRoi
            ? (getRoiRect != null ? getRoiRect(roiId) : Rectangle.Empty)
            : _selection;

        if (rect.Width <= 0 || rect.Height <= 0)
        {
            message = mode == RoiSourceMode.SavedRoi ? $"ROI Id={roiId} 区域无效" : "请先在图像上框选ROI";
            return false;
        }
        if (_frozenFrame == null || _frozenFrame.Empty())
        {
            message = "没有可用的图像";
            return false;
        }

        // MeasureRoi clips the rectangle to the image itself, so a rectangle partly outside the
        // frame is measured on its overlapping part.
        feature = MeasureRoi(_frozenFrame, rect, rule, out CvPoint[] contour, out message);
        if (feature == null)
        {
            return false;
        }
        // Only a successful measurement updates the stored contour and raises the centre event;
        // after a failure the previous contour stays.
        _lastContour = contour;
        OnGetLastestCvCenter?.Invoke(feature.Center.X, feature.Center.Y);
        Invalidate();
        return true;
    }

    /// <summary>
    /// Otsu 二值化后取 ROI 内面积最大的外轮廓，测面积、圆度 4πA/P²、最小外接矩形长宽比、中心、形状和角度。
    /// 与 ROI 边框同色的一侧作背景，所以亮底暗件和暗底亮件都能测。
    /// </summary>
    internal static RoiFeature MeasureRoi(Mat image, Rectangle roi, DetectRule rule, out CvPoint[] contour, out string message)
    {
        contour = null;
        message = string.Empty;
        var bounds = new Rect(0, 0, image.Cols, image.Rows);
        // Intersection with the image bounds; for example ROI (600,400,100,100) on a 640×480 image
        // becomes (600,400,40,80).
        Rect r = new Rect(roi.X, roi.Y, roi.Width, roi.Height) & bounds;
        if (r.Width <= 0 || r.Height <= 0)
        {
            message = "ROI超出图像范围";
            return null;
        }

        using var gray = new Mat();
        // The sub-Mat shares the frozen image's pixels, so it is converted or copied into gray and
        // the threshold never writes into the frozen frame.
        using (var sub = new Mat(image, r))
        {
            if (sub.Channels() == 3)
                Cv2.CvtColor(sub, gray, ColorConversionCodes.BGR2GRAY);
            else if (sub.Channels() == 4)
                Cv2.CvtColor(sub, gray, ColorConversionCodes.BGRA2GRAY);
            else
                sub.CopyTo(gray);
        }

        using var binary = new Mat();
        // With the Otsu flag the threshold value 0 is ignored, and OpenCV picks the level from the
        // ROI's own histogram.
        Cv2.Threshold(gray, binary, 0, 255, ThresholdTypes.Binary | ThresholdTypes.Otsu);
        // The background is the side that fills the ROI border; it is made black so the part is
        // the white foreground.
        int borderWhite = 0;
        int borderCount = 0;
        // Corner pixels are visited by both loops, so they count twice in both totals.
        for (int x = 0; x < binary.Cols; x++)
        {
            borderWhite += (binary.At<byte>(0, x) != 0 ? 1 : 0) + (binary.At<byte>(binary.Rows - 1, x) != 0 ? 1 : 0);
            borderCount += 2;
        }
        for (int y = 0; y < binary.Rows; y++)
        {
            borderWhite += (binary.At<byte>(y, 0) != 0 ? 1 : 0) + (binary.At<byte>(y, binary.Cols - 1) != 0 ? 1 : 0);
            borderCount += 2;
        }
        // Inverts only when more than half the border samples are white; for example 300 white out
        // of 520 inverts, while exactly 260 does not.
        if (borderWhite * 2 > borderCount)
        {
            Cv2.BitwiseNot(binary, binary);
        }

        // External mode returns only outer outlines, so holes in the part are not separate
        // contours; the (r.X, r.Y) offset puts points in full-image coordinates.
        Cv2.FindContours(binary, out CvPoint[][] contours, out HierarchyIndex[] _, RetrievalModes.External, ContourApproximationModes.ApproxNone, new CvPoint(r.X, r.Y));
        CvPoint[] best = null;
        double bestArea = 0;
        foreach (var c in contours)
        {
            double a = Cv2.ContourArea(c);
            // The comparison is strict, so on equal areas the first contour wins, and zero-area
            // contours (lines or single points) never qualify.
            if (a > bestArea)
            {
                bestArea = a;
                best = c;
            }
        }
        if (best == null)
        {
            message = "ROI内未找到轮廓";
            return null;
        }

        double perimeter = Cv2.ArcLength(best, true);
        // An ideal circle gives 1; an ideal square of side 10 gives 4π·100/40² ≈ 0.785.
        double circularity = perimeter > 0 ? 4 * Math.PI * bestArea / (perimeter * perimeter) : 0;
        RotatedRect box = Cv2.MinAreaRect(best);
        double longSide = Math.Max(box.Size.Width, box.Size.Height);
        double shortSide = Math.Min(box.Size.Width, box.Size.Height);
        // Long side over short side is at least 1; a box with a zero side reports 0.
        double aspect = shortSide > 0 ? longSide / shortSide : 0;

        Moments m = Cv2.Moments(best);
        // Centroid from image moments, with the minimum-area box centre as the fallback when the
        // moment area is zero.
        Point2d center = m.M00 > 0
            ? new Point2d(m.M10 / m.M00, m.M01 / m.M00)
            : new Point2d(box.Center.X, box.Center.Y);

        // Tolerance is 3% of the perimeter; vertex counts 3 and 4 are tested before circularity,
        // so a four-vertex outline is a Rectangle even when its circularity is high.
        CvPoint[] poly = Cv2.ApproxPolyDP(best, 0.03 * perimeter, true);
        RoiShapeType shape;
        if (poly.Length == 3)
            shape = RoiShapeType.Triangle;
        else if (poly.Length == 4)
            shape = RoiShapeType.Rectangle;
        else if (circularity >= 0.8)
            shape = RoiShapeType.Circle;
        else
            shape = RoiShapeType.Polygon;

        // Rotation of the part against the image axes: the long side's angle folded into
        // (-45°, 45°]. A circle has no orientation, so it reports 0.
        double angle = box.Size.Width >= box.Size.Height ? box.Angle : box.Angle + 90.0;
        while (angle > 45.0) angle -= 90.0;
        while (angle <= -45.0) angle += 90.0;
        // Example fold: box.Angle 80 with Width ≥ Height goes 80 → -10; with Height > Width it
        // starts at 170 → 80 → -10. The circle reset comes after folding and overrides the result.
        if (shape == RoiShapeType.Circle) angle = 0.0;

        contour = best;
        return new RoiFeature
        {
            IsValid = true,
            ShapeType = shape,
            Area = bestArea,
            Circularity = circularity,
            Aspect = aspect,
            Center = center,
            OffsetX = rule != null ? center.X - rule.StandardCenterX : 0.0,
            OffsetY = rule != null ? center.Y - rule.StandardCenterY : 0.0,
            AngleOffset = angle
        };
    }

    // ================= Overlays =================

    public void ShowBaseRoiRect(Rectangle rect)
    {
        _baseRoiRect = rect;
        Invalidate();
    }

    public void ShowEvaluateOverlay(Rectangle rect, RoiFeature feature, DetectRule rule)
    {
        _overlayRect = rect;
        _overlayFeature = feature;
        _overlayRule = rule;
        // Takes the contour of the most recent TryGetRoiResult, so a measurement must come first
        // for the drawn contour to match feature.
        _overlayContour = _lastContour;
        Invalidate();
    }

    public void ShowEvaluateResultText(int roiId, bool passed, RoiFeature feature)
    {
        // This flag also sets the colour of the evaluate overlay's rectangle and contour.
        _resultPassed = passed;
        var sb = new System.Text.StringBuilder();
        sb.Append("ROI[").Append(roiId).Append("] ").Append(passed ? "OK" : "NG");
        if (feature != null && feature.IsValid)
        {
            sb.AppendLine();
            // InvariantCulture keeps a dot as the decimal separator whatever the system locale.
            sb.AppendFormat(CultureInfo.InvariantCulture,
                "{0} 面积={1:F0} 圆度={2:F3} 长宽比={3:F2}\r\n中心=({4:F1},{5:F1}) 偏移=({6:F1},{7:F1}) 角度={8:F2}°",
                feature.ShapeType, feature.Area, feature.Circularity, feature.Aspect,
                feature.Center.X, feature.Center.Y, feature.OffsetX, feature.OffsetY, feature.AngleOffset);
        }
        if (!passed && feature != null && !string.IsNullOrWhiteSpace(feature.FailReason))
        {
            sb.AppendLine();
            sb.Append(feature.FailReason);
        }
        _resultText = sb.ToString();
        Invalidate();
    }

    // ================= Coordinates =================

    /// <summary>图像按比例缩放居中显示时的缩放系数与左上角位置。</summary>
    private bool GetImageLayout(out float scale, out float offsetX, out float offsetY)
    {
        scale = 1f;
        offsetX = 0f;
        offsetY = 0f;
        if (_displayBitmap == null || ClientSize.Width <= 0 || ClientSize.Height <= 0)
        {
            return false;
        }
        // Uniform fit; for example a 1280×960 image in an 800×500 control gives min(0.625, 0.521)
        // = 0.521, drawn 666.7×500 with offsetX ≈ 66.7 and offsetY 0.
        scale = Math.Min((float)ClientSize.Width / _displayBitmap.Width, (float)ClientSize.Height / _displayBitmap.Height);
        offsetX = (ClientSize.Width - _displayBitmap.Width * scale) / 2f;
        offsetY = (ClientSize.Height - _displayBitmap.Height * scale) / 2f;
        return true;
    }

    private PointF ControlToImage(Point p)
    {
        // Without a bitmap the layout falls back to scale 1 and no offset, so the point comes
        // through unchanged.
        GetImageLayout(out float scale, out float ox, out float oy);
        return new PointF((p.X - ox) / scale, (p.Y - oy) / scale);
    }

    private PointF ImageToControl(double x, double y)
    {
        GetImageLayout(out float scale, out float ox, out float oy);
        return new PointF((float)(x * scale + ox), (float)(y * scale + oy));
    }

    private RectangleF ImageToControl(Rectangle r)
    {
        GetImageLayout(out float scale, out float ox, out float oy);
        return new RectangleF(r.X * scale + ox, r.Y * scale + oy, r.Width * scale, r.Height * scale);
    }

    private Rectangle ImageRectFromPoints(PointF a, PointF b)
    {
        // Clamps to the bitmap and rounds; for example a drag from (-5, 20.4) to (30.6, 10) gives
        // (0,10,31,10), and a zero width or height gives Empty.
        int x1 = (int)Math.Round(Math.Max(0, Math.Min(a.X, b.X)));
        int y1 = (int)Math.Round(Math.Max(0, Math.Min(a.Y, b.Y)));
        int x2 = (int)Math.Round(Math.Min(_displayBitmap.Width, Math.Max(a.X, b.X)));
        int y2 = (int)Math.Round(Math.Min(_displayBitmap.Height, Math.Max(a.Y, b.Y)));
        return x2 > x1 && y2 > y1 ? new Rectangle(x1, y1, x2 - x1, y2 - y1) : Rectangle.Empty;
    }

    // ================= Mouse =================

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (_displayBitmap == null)
        {
            return;
        }
        // The second press of a double-click arrives with Clicks 2 and starts no drag; the
        // double-click handler resets instead.
        if (e.Button == MouseButtons.Left && e.Clicks == 1)
        {
            // The selection refers to the image on screen, so that image is frozen for measuring.
            if (_frozenFrame == null)
            {
                Mat frame = CameraManager.Instance.GetLatestFrame();
                if (frame != null && !frame.Empty())
                {
                    Freeze(frame);
                }
                else
                {
                    // With no usable frame the drag still runs on the live image, but measurement
                    // fails until something is frozen.
                    frame?.Dispose();
                }
            }
            _dragging = true;
            _dragStart = ControlToImage(e.Location);
        }
        else if (e.Button == MouseButtons.Right)
        {
            // A third right-click discards the finished pair and starts a new one with this point.
            if (_measurePoints.Count >= 2)
            {
                _measurePoints.Clear();
            }
            _measurePoints.Add(ControlToImage(e.Location));
            if (_measurePoints.Count == 2)
            {
                PointF p1 = _measurePoints[0];
                PointF p2 = _measurePoints[1];
                double dx = p2.X - p1.X;
                double dy = p2.Y - p1.Y;
                // Distance is in image pixels; for example (10,20) to (13,24) gives dx 3, dy 4 and
                // distance 5.
                OnDistanceCalculated?.Invoke(p1.X, p1.Y, p2.X, p2.Y, dx, dy, Math.Sqrt(dx * dx + dy * dy));
            }
            Invalidate();
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (_dragging && _displayBitmap != null)
        {
            // The selection follows the drag live, and dragging past the image is clamped to its
            // edges.
            _selection = ImageRectFromPoints(_dragStart, ControlToImage(e.Location));
            Invalidate();
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        // A release of another button, or with no drag in progress, leaves the selection
        // unchanged.
        if (_dragging && e.Button == MouseButtons.Left && _displayBitmap != null)
        {
            _dragging = false;
            _selection = ImageRectFromPoints(_dragStart, ControlToImage(e.Location));
            Invalidate();
        }
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        base.OnMouseDoubleClick(e);
        if (e.Button != MouseButtons.Left)
        {
            return;
        }
        // Clears every selection and overlay and disposes the frozen frame, so the next timer tick
        // resumes live display; listeners are notified last.
        _dragging = false;
        _selection = Rectangle.Empty;
        _measurePoints.Clear();
        _baseRoiRect = Rectangle.Empty;
        _overlayRect = Rectangle.Empty;
        _overlayFeature = null;
        _overlayRule = null;
        _overlayContour = null;
        _lastContour = null;
        _resultText = string.Empty;
        _frozenFrame?.Dispose();
        _frozenFrame = null;
        Invalidate();
        OnResetVision?.Invoke();
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // The layout depends on the client size, so a resize needs a full repaint.
        Invalidate();
    }

    // ================= Painting =================

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (!GetImageLayout(out float scale, out float ox, out float oy))
        {
            return;
        }
        Graphics g = e.Graphics;
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
        g.DrawImage(_displayBitmap, ox, oy, _displayBitmap.Width * scale, _displayBitmap.Height * scale);

        // Layers are drawn in this order: base ROI, evaluate overlay, selection, measuring points,
        // freeze hint, result text; later layers sit on top.
        if (!_baseRoiRect.IsEmpty)
        {
            using var pen = new Pen(Color.Yellow, 1f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };
            DrawRect(g, pen, ImageToControl(_baseRoiRect));
        }

        if (!_overlayRect.IsEmpty)
        {
            Color c = _resultPassed ? Color.LimeGreen : Color.Red;
            using var pen = new Pen(c, 2f);
            DrawRect(g, pen, ImageToControl(_overlayRect));
            if (_overlayContour != null && _overlayContour.Length > 1)
            {
                // Each contour point is mapped to control coordinates; contours with fewer than
                // two points are skipped.
                g.DrawPolygon(pen, _overlayContour.Select(p => ImageToControl(p.X, p.Y)).ToArray());
            }
            if (_overlayFeature != null && _overlayFeature.IsValid)
            {
                DrawCross(g, pen, ImageToControl(_overlayFeature.Center.X, _overlayFeature.Center.Y));
            }
            if (_overlayRule != null)
            {
                using var stdPen = new Pen(Color.DeepSkyBlue, 1f);
                // The blue cross marks the rule's standard centre, and its gap to the coloured
                // centre cross is the reported offset.
                DrawCross(g, stdPen, ImageToControl(_overlayRule.StandardCenterX, _overlayRule.StandardCenterY));
            }
        }

        if (!_selection.IsEmpty)
        {
            using var pen = new Pen(Color.Cyan, 1.5f);
            DrawRect(g, pen, ImageToControl(_selection));
        }

        if (_measurePoints.Count > 0)
        {
            using var pen = new Pen(Color.Orange, 1.5f);
            foreach (PointF p in _measurePoints)
            {
                DrawCross(g, pen, ImageToControl(p.X, p.Y));
            }
            if (_measurePoints.Count == 2)
            {
                g.DrawLine(pen, ImageToControl(_measurePoints[0].X, _measurePoints[0].Y), ImageToControl(_measurePoints[1].X, _measurePoints[1].Y));
            }
        }

        if (_frozenFrame != null)
        {
            using var hint = new SolidBrush(Color.Yellow);
            g.DrawString("已冻结（双击恢复实时画面）", Font, hint, 6, ClientSize.Height - Font.Height - 6);
        }

        if (!string.IsNullOrEmpty(_resultText))
        {
            using var brush = new SolidBrush(_resultPassed ? Color.LimeGreen : Color.Red);
            using var back = new SolidBrush(Color.FromArgb(160, Color.Black));
            SizeF size = g.MeasureString(_resultText, Font);
            // A semi-transparent black box with a 2-pixel margin keeps the text readable over the
            // image.
            g.FillRectangle(back, 4, 4, size.Width + 4, size.Height + 4);
            g.DrawString(_resultText, Font, brush, 6, 6);
        }
    }

    private static void DrawRect(Graphics g, Pen pen, RectangleF r)
    {
        g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
    }

    private static void DrawCross(Graphics g, Pen pen, PointF p)
    {
        // Arms are 6 control pixels each way, so the marker keeps the same size at any zoom.
        const float half = 6f;
        g.DrawLine(pen, p.X - half, p.Y, p.X + half, p.Y);
        g.DrawLine(pen, p.X, p.Y - half, p.X, p.Y + half);
    }
}
