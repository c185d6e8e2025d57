/*
 * Checks the vision pipeline three ways: ROI measurement with rules built from a taught sample,
 * the vision-to-world affine solve on a MainForm, and frame capture from the CameraManager
 * singleton. The ROI test writes synthetic images straight into a VisionControl's private frozen
 * frame, so no camera is needed there. The camera test compares captured frames with the image
 * named by VPP_CAMERA_IMAGE and shuts the singleton down afterwards.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using OpenCvSharp;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// ROI measurement and rule check, the hand-eye affine solve, and frames from the camera
/// stand-in (VPP_CAMERA_IMAGE, set by stubs/run.sh). In the "Machine" collection because closing
/// a MainForm shuts the shared CameraManager down.
/// </summary>
[Collection("Machine")]
public class VisionTests
{
    /// <summary>
    /// Builds a 400x300 grey image (value 200) with a filled dark block (value 30) at the given
    /// rectangle, so the part stands out clearly from the background.
    /// </summary>
    private static Mat PartImage(int x, int y, int w, int h)
    {
        var img = new Mat(300, 400, MatType.CV_8UC1, new Scalar(200));
        Cv2.Rectangle(img, new Rect(x, y, w, h), new Scalar(30), -1);
        return img;
    }

    /// <summary>
    /// Writes the image into the control's private frozen-frame field through reflection, so the
    /// following TryGetRoiResult calls measure this image.
    /// </summary>
    private static void Freeze(VisionControl control, Mat image)
    {
        typeof(VisionControl).GetField("_frozenFrame", AnyMember).SetValue(control, image);
    }

    [Fact]
    public void RoiRuleBuiltFromItsOwnSamplePassesAndFailsWhenBroken()
    {
        using var control = new VisionControl();
        var roi = new Rectangle(60, 60, 200, 140);
        Func<int, Rectangle> roiById = id => id == 1 ? roi : Rectangle.Empty;
        // These start as NaN so the centre assertions fail if the OnGetLastestCvCenter event never
        // fires.
        double centerX = double.NaN, centerY = double.NaN;
        control.OnGetLastestCvCenter += (x, y) => { centerX = x; centerY = y; };

        // Teach: a dark 120x60 block on a light background.
        Freeze(control, PartImage(100, 100, 120, 60));
        // With a null rule the call only measures the part. Id 1 maps to the 200x140 ROI at
        // (60,60), which fully contains the taught block.
        Assert.True(control.TryGetRoiResult(RoiSourceMode.SavedRoi, null, roiById, 1, out _, out RoiFeature taught, out string msg), msg);
        Assert.True(taught.IsValid);
        Assert.Equal(RoiShapeType.Rectangle, taught.ShapeType);
        Assert.InRange(taught.Area, 7000, 7300);
        Assert.InRange(taught.Aspect, 1.9, 2.1);
        // The expected centre is the block's pixel centre: 100 + (120 - 1) / 2 = 159.5 and 100 +
        // (60 - 1) / 2 = 129.5. The area range brackets 120 x 60 = 7200, and the aspect range
        // brackets 120 / 60 = 2.
        Assert.Equal(159.5, taught.Center.X, 1);
        Assert.Equal(129.5, taught.Center.Y, 1);
        Assert.Equal(taught.Center.X, centerX, 6);
        Assert.Equal(taught.Center.Y, centerY, 6);

        // BuildRuleByFeature uses no form state, so the form is not constructed.
        var form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
        GC.SuppressFinalize(form);
        // The rule is derived only from the taught feature, so it depends entirely on the values
        // checked above.
        var rule = (DetectRule)Call(form, "BuildRuleByFeature", taught);

        // The same part moved by (+7, -4) px still passes its own rule and reports the shift.
        Freeze(control, PartImage(107, 96, 120, 60));
        Assert.True(control.TryGetRoiResult(RoiSourceMode.SavedRoi, rule, roiById, 1, out _, out RoiFeature moved, out msg), msg);
        Assert.True(CvHelper.EvaluateRoiFeature(moved, rule), moved.FailReason);
        // The offsets are measured against the rule's taught centre, so they equal the (+7, -4)
        // shift of the block.
        Assert.Equal(7.0, moved.OffsetX, 3);
        Assert.Equal(-4.0, moved.OffsetY, 3);

        // A part a few pixels larger passes too.
        Freeze(control, PartImage(100, 100, 124, 62));
        // A 124x62 block has an area of 7688 and an aspect of 2.0, and it is expected to stay
        // inside the rule's tolerances.
        Assert.True(control.TryGetRoiResult(RoiSourceMode.SavedRoi, rule, roiById, 1, out _, out RoiFeature larger, out msg), msg);
        Assert.True(CvHelper.EvaluateRoiFeature(larger, rule), larger.FailReason);

        // A bigger part breaks the area and aspect bounds.
        Freeze(control, PartImage(100, 100, 150, 60));
        // A 150x60 block has an area of 9000 and an aspect of 2.5. Both fail, and the fail reason
        // must name both checks.
        Assert.True(control.TryGetRoiResult(RoiSourceMode.SavedRoi, rule, roiById, 1, out _, out RoiFeature bigger, out msg), msg);
        Assert.False(CvHelper.EvaluateRoiFeature(bigger, rule));
        Assert.Contains("面积", bigger.FailReason);
        Assert.Contains("长宽比", bigger.FailReason);

        // A round part breaks the shape check.
        var round = new Mat(300, 400, MatType.CV_8UC1, new Scalar(200));
        // The radius-40 circle at (160,130) spans x 120..200 and y 90..170, so it lies wholly
        // inside the ROI.
        Cv2.Circle(round, new OpenCvSharp.Point(160, 130), 40, new Scalar(30), -1);
        Freeze(control, round);
        Assert.True(control.TryGetRoiResult(RoiSourceMode.SavedRoi, rule, roiById, 1, out _, out RoiFeature circle, out msg), msg);
        Assert.Equal(RoiShapeType.Circle, circle.ShapeType);
        Assert.False(CvHelper.EvaluateRoiFeature(circle, rule));
        Assert.Contains("形状", circle.FailReason);

        // An empty ROI has nothing to measure.
        Freeze(control, new Mat(300, 400, MatType.CV_8UC1, new Scalar(200)));
        // A uniform ROI gives no part, so measurement itself must fail and explain why in the
        // message.
        Assert.False(control.TryGetRoiResult(RoiSourceMode.SavedRoi, rule, roiById, 1, out _, out _, out msg));
        Assert.False(string.IsNullOrEmpty(msg));
    }

    [Fact]
    public void AffineFromSixPointPairsMapsAnotherPoint()
    {
        // Vision -> world: Wx = 0.5 Vx - 0.1 Vy + 12, Wy = 0.2 Vx + 0.4 Vy - 7.
        Func<double, double, (double, double)> map = (x, y) => (0.5 * x - 0.1 * y + 12, 0.2 * x + 0.4 * y - 7);
        // Six pairs over-determine the affine map. Because the data is exactly affine, the solved
        // matrix should reproduce the map.
        var vision = new[] { (100.0, 80.0), (520.0, 90.0), (300.0, 400.0), (60.0, 350.0), (450.0, 300.0), (250.0, 200.0) };

        using var form = new MainForm();
        // This sets up the grid rows that the loop below fills by column name.
        Call(form, "InitAffineGrid");
        var grid = (DataGridView)Field(form, "dgvMatrixPoints");
        for (int i = 0; i < vision.Length; i++)
        {
            var (wx, wy) = map(vision[i].Item1, vision[i].Item2);
            grid.Rows[i].Cells["Vx"].Value = vision[i].Item1;
            grid.Rows[i].Cells["Vy"].Value = vision[i].Item2;
            grid.Rows[i].Cells["Wx"].Value = wx;
            grid.Rows[i].Cells["Wy"].Value = wy;
        }

        Call(form, "CalMatrixV2W");

        var affine = (AffineData)Field(form, "affineData");
        Assert.NotNull(affine.affineMatrixVtoW);
        // For the point (333, 111) the expected result is Wx = 166.5 - 11.1 + 12 = 167.4 and Wy =
        // 66.6 + 44.4 - 7 = 104.0, checked to two decimals.
        var p = (Point2f)Call(form, "AffineTransformV2W", 333.0, 111.0);
        var (ex, ey) = map(333.0, 111.0);
        Assert.Equal(ex, p.X, 2);
        Assert.Equal(ey, p.Y, 2);
    }

    [Fact]
    public void CameraManagerGrabsTheStandInImage()
    {
        string path = Environment.GetEnvironmentVariable("VPP_CAMERA_IMAGE");
        Assert.False(string.IsNullOrEmpty(path), "VPP_CAMERA_IMAGE is not set (run through stubs/run.sh)");
        using var expected = Cv2.ImRead(path, ImreadModes.Grayscale);
        Assert.False(expected.Empty());

        CameraManager camera = CameraManager.Instance;
        try
        {
            camera.OpenCamera();
            camera.StartGrabbing();
            using (Mat frame = camera.GrabOneFrame())
            {
                Assert.NotNull(frame);
                Assert.Equal(MatType.CV_8UC1, frame.Type());
                Assert.Equal(expected.Size(), frame.Size());
                // An L1 norm of zero means every pixel matches the file exactly.
                Assert.Equal(0.0, Cv2.Norm(frame, expected, NormTypes.L1));
            }

            camera.StartAutoGrab();
            Mat latest = null;
            // This polls for up to 100 x 20 ms, about two seconds, until the auto-grab produces
            // its first frame.
            for (int i = 0; i < 100 && latest == null; i++)
            {
                Thread.Sleep(20);
                latest = camera.GetLatestFrame();
            }
            Assert.NotNull(latest);
            Assert.Equal(0.0, Cv2.Norm(latest, expected, NormTypes.L1));
            latest.Dispose();
        }
        finally
        {
            // The manager is a shared singleton, so it is shut down even when an assertion fails,
            // which leaves a clean camera for other tests in the collection.
            camera.Shutdown();
        }
    }
}
