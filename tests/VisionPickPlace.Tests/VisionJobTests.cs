/*
 * Drives the vision tab and calibration tab of a shown, connected MainForm as a user would, mostly
 * by raising control events through reflection and answering the modal dialogs that pop up. The
 * first test teaches ROIs over the camera image, round-trips them through JSON, evaluates them,
 * moves the machine to one and checks the machine's ROI offset requests. The second walks the
 * machine over a grid of stops, records vision, world and machine points, solves the three
 * matrices and checks they survive save, clear, load and a fresh form. The third grabs warped
 * chessboards through the camera and runs the camera calibration. Each test restores files,
 * configuration and environment in its finally block.
 */
using System.ComponentModel;
using System.Reflection;
using OpenCvSharp;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// The vision jobs as a user does them: turn vision on, teach, save, load, evaluate and move to
/// ROIs, answer the machine's ROI offset request, and calibrate (hand-eye points and matrices, the
/// pixel/pulse ratio, the camera from chessboard grabs). Runs against the machine and camera
/// stand-ins (stubs/run.sh).
/// </summary>
[Collection("Machine")]
public class VisionJobTests
{
    [Fact]
    public void RoisAreTaughtSavedLoadedEvaluatedMovedToAndAnsweredToTheMachine()
    {
        // The form is shown before anything else so that its Load connects to the machine; the
        // finally block closes it even when a later step fails.
        MainForm form = ShowConnectedForm();
        object savedConfig = null;
        string roiFile = Path.GetTempFileName();
        string projectDefault = (string)Call(form, "GetProjectDefaultFilePath");
        // A null here means the file did not exist, and RestoreFile then deletes whatever the test
        // wrote instead of writing it back.
        string savedProjectDefault = File.Exists(projectDefault) ? File.ReadAllText(projectDefault) : null;
        try
        {
            WaitForStartupLoad(form);
            savedConfig = ReadConfigInputs(form);
            // The settings save updates config_default.json and refuses to create it.
            Directory.CreateDirectory(Path.GetDirectoryName(projectDefault));
            // Writes an empty project so the settings save below finds the file it updates.
            File.WriteAllText(projectDefault, "{\"Programs\":[],\"Points\":[]}");

            // Vision runs in interpolation mode with 启用视觉, once the settings are downloaded.
            SwitchMode(form, multiAxis: true);
            ((CheckBox)Field(form, "checkBoxVisionEnabled")).Checked = true;
            // The settings save asks a question first; answering Yes lets it go on and turn vision
            // and camera grabbing on, which the two asserts confirm.
            AnswerDialogs(() => Click((Button)Field(form, "btnSaveMotorSpeedConfig")), DialogResult.Yes);
            Assert.True((bool)Field(form, "_visionEnabled"));
            Assert.True(CameraManager.Instance.IsGrabbing);

            ((TabControl)Field(form, "tabMain")).SelectedTab = (TabPage)Field(form, "tabpageVision");
            var vision = (VisionControl)Field(form, "UserVisionControl");
            // ROI drags are mapped through the displayed image, so nothing can be taught until a
            // frame is on screen.
            Pump(() => Field(vision, "_displayBitmap") != null, 5000);

            var roiList = (BindingList<VisionROIDefine>)Field(form, "roiList");
            var roiGrid = (DataGridView)Field(form, "dgvRoi");
            var status = (ToolStripStatusLabel)Field(form, "tsLblStatus");
            // The list is emptied and the binding reset so the grid shows no rows left from
            // earlier runs and the expected names start from the first one.
            roiList.Clear();
            ((BindingSource)Field(form, "bsRoi")).ResetBindings(false);
            object pos = Field(form, "machinePos");
            int x0 = Axis(pos, "X");
            int y0 = Axis(pos, "Y");

            // stubs/camera/parts.png: a dark rectangle, a dark circle and a light triangle.
            DragRoi(vision, new Rectangle(300, 70, 270, 165));
            // Each ROI records the machine X at the moment it is added, so the jog between the
            // first and second add is what makes their Mx values differ.
            Click(Btn(form, "btnAddRoi"));
            Click((Button)Field((Jog)Field(form, "jogVision"), "btnXPlus"));
            // One jog click moves X by 1000 pulses; the next drag waits for that move so its Mx is
            // x0 + 1000.
            Pump(() => Axis(pos, "X") == x0 + 1000, 5000);
            DragRoi(vision, new Rectangle(60, 60, 180, 180));
            Click(Btn(form, "btnAddRoi"));
            DragRoi(vision, new Rectangle(200, 280, 245, 185));
            Click(Btn(form, "btnAddRoi"));
            // The first ROI gets the name PCBROI and later ones MROI0, MROI1 in order of adding;
            // the shapes follow the three parts dragged over.
            Assert.Equal(new[] { "PCBROI", "MROI0", "MROI1" }, roiList.Select(r => r.Name).ToArray());
            Assert.Equal(new[] { RoiShapeType.Rectangle, RoiShapeType.Circle, RoiShapeType.Triangle }, roiList.Select(r => r.Rule.ExpectedShape).ToArray());
            Assert.Equal(new double[] { x0, x0 + 1000, x0 + 1000 }, roiList.Select(r => r.Mx).ToArray());

            // Row 2 holds MROI1, so the delete confirmation names it and the Yes answer removes
            // it, leaving two ROIs.
            roiGrid.CurrentCell = roiGrid.Rows[2].Cells[0];
            Assert.Equal(new[] { "确定删除 MROI1 吗？" }, AnswerDialogs(() => Click(Btn(form, "btnDeleteRoi")), DialogResult.Yes).ToArray());
            Assert.Equal(2, roiList.Count);

            // With the selection cleared (double click), Add ROI asks for one and adds nothing.
            typeof(Control).GetMethod("OnMouseDoubleClick", AnyMember).Invoke(vision, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 10, 10, 0) });
            // After the double click there is no selection, so Add ROI only shows a prompt and the
            // count stays at two.
            Assert.Equal(new[] { "请先在图像上框选ROI" }, AnswerDialogs(() => Click(Btn(form, "btnAddRoi"))).ToArray());
            Assert.Equal(2, roiList.Count);

            Call(form, "SaveRoisToJson", roiFile);
            roiList.Clear();
            Call(form, "LoadRoisFromJson", roiFile);
            // The grid is polled rather than checked at once, and the load must bring back the
            // circle rule and the jogged Mx of the second ROI.
            Pump(() => roiGrid.Rows.Count == 2, 2000);
            Assert.Equal(new[] { "PCBROI", "MROI0" }, roiList.Select(r => r.Name).ToArray());
            Assert.Equal(RoiShapeType.Circle, roiList[1].Rule.ExpectedShape);
            Assert.Equal(x0 + 1000, roiList[1].Mx);

            // Evaluate with no ROI chosen asks for one; then the rectangle on a new frame passes
            // its own rule.
            roiGrid.CurrentCell = null;
            // Without a current cell the evaluation has no ROI to work on and answers with a
            // single prompt.
            Assert.Equal(new[] { "请先在ROI列表中选中一个ROI" }, AnswerDialogs(() => Click(Btn(form, "btnEvaluateRoi"))).ToArray());
            roiGrid.CurrentCell = roiGrid.Rows[0].Cells[0];
            // No dialog at all means the evaluation ran; the measured rectangle centre is compared
            // with zero decimal places, so it only has to round to (430, 150).
            Assert.Empty(AnswerDialogs(() => Click(Btn(form, "btnEvaluateRoi"))));
            Assert.True((bool)Field(vision, "_resultPassed"));
            Assert.Equal(430.0, roiList[0].Feature.Center.X, 0);
            Assert.Equal(150.0, roiList[0].Feature.Center.Y, 0);

            // Move to the rectangle's ROI: the machine goes back to where it was taught.
            Assert.Empty(AnswerDialogs(() => Click(Btn(form, "btnRunToSelectedRoi"))));
            // PCBROI was taught at (x0, y0), and the machine has since moved to x0 + 1000, so
            // reaching both coordinates again shows the move used the ROI's stored position.
            Pump(() => Axis(pos, "X") == x0 && Axis(pos, "Y") == y0, 5000);

            // The machine asks for the circle's offset; its taught centre is moved 10 px left.
            roiList[1].Rule.StandardCenterX -= 10;
            // A 10 px shift becomes pulses through the ratio and is rounded; with a ratio of 2.0
            // the expected reply carries dX=20 and dY=0.
            int dx = (int)Math.Round(10 * (double)Call(form, "GetPulsePerPixelRatio"));
            TypeOnMachineConsole("roi 2");
            Pump(() => status.Text.StartsWith($"Set ROI offset sent reqRoi=2, roi=2, dX={dx}, dY=0,"), 5000);
            // An id with no ROI is answered with a zero offset.
            TypeOnMachineConsole("roi 9");
            // An id that matches no ROI still gets a reply, with a zero offset.
            Pump(() => status.Text == "ROI offset fallback: replied zero ROI offset for reqRoi=9", 5000);
        }
        finally
        {
            // When ReadConfigInputs failed, nothing was read, so nothing is sent back.
            if (savedConfig != null)
            {
                SendConfig(form, savedConfig);
            }
            CloseForm(form);
            RestoreFile(projectDefault, savedProjectDefault);
            File.Delete(roiFile);
        }
    }

    [Fact]
    public void CalibrationPointsGiveMatricesThatMapAndSurviveSaveLoadAndRestart()
    {
        MainForm form = ShowConnectedForm();
        MainForm restarted = null;
        // Both files live in the shared data directory and are deleted in the finally block so
        // later runs start without this calibration.
        string affineFile = Path.Combine(AppPaths.DataDirectory, "default_affine.json");
        string ratioFile = Path.Combine(AppPaths.DataDirectory, "default_pixel_pulse_ratio.json");
        try
        {
            WaitForStartupLoad(form);
            var vision = (VisionControl)Field(form, "UserVisionControl");
            var jog = (Jog)Field(form, "jogVision");
            var grid = (DataGridView)Field(form, "dgvMatrixPoints");
            var tabs = (TabControl)Field(form, "tabCalAffine");
            object pos = Field(form, "machinePos");
            int x0 = Axis(pos, "X");
            int y0 = Axis(pos, "Y");

            // Before any matrix is solved, testing one says so.
            tabs.SelectedTab = (TabPage)Field(form, "tabpageW2M");
            // Testing a matrix before any solve only shows the not-initialised message.
            Assert.Equal(new[] { "矩阵未初始化" }, AnswerDialogs(() => Click(Btn(form, "btnTestMatrix"))).ToArray());

            // Six machine stops 1000 pulses apart; the part shows 100 px further per stop and
            // lies 10 world units further.
            var stops = new[] { (0, 0), (1, 0), (1, 1), (0, 1), (2, 1), (2, 0) };
            (int, int) at = (0, 0);
            // Each stop is reached by single jog clicks of 1000 pulses, and the part image, pixel,
            // machine and world values are recorded in grid row i.
            for (int i = 0; i < stops.Length; i++)
            {
                var (sx, sy) = stops[i];
                while (at.Item1 != sx || at.Item2 != sy)
                {
                    // X is corrected before Y, one step per pass; going from (0, 1) to (2, 1)
                    // takes two btnXPlus clicks.
                    string button = at.Item1 < sx ? "btnXPlus" : at.Item1 > sx ? "btnXMinus" : at.Item2 < sy ? "btnYPlus" : "btnYMinus";
                    at = button == "btnXPlus" ? (at.Item1 + 1, at.Item2) : button == "btnXMinus" ? (at.Item1 - 1, at.Item2)
                        : button == "btnYPlus" ? (at.Item1, at.Item2 + 1) : (at.Item1, at.Item2 - 1);
                    Click((Button)Field(jog, button));
                    // The wait compares against the stop grid position, so every click must land
                    // exactly 1000 pulses further.
                    Pump(() => Axis(pos, "X") == x0 + 1000 * at.Item1 && Axis(pos, "Y") == y0 + 1000 * at.Item2, 5000);
                }
                // A stop (sx, sy) puts the part at pixel (150 + 100 sx, 120 + 100 sy); stop (2, 1)
                // gives (350, 220).
                SeePart(vision, 150 + 100 * sx, 120 + 100 * sy);
                grid.CurrentCell = grid.Rows[i].Cells["Vx"];
                Click(Btn(form, "btnAddVxy"));
                Click(Btn(form, "btnAddMxy"));
                grid.Rows[i].Cells["Wx"].Value = 10.0 * sx;
                grid.Rows[i].Cells["Wy"].Value = 10.0 * sy;
            }
            // Row 4 is stop (2, 1): pixel (350, 220), world (20, 10), machine (x0 + 2000, y0 +
            // 1000); the columns run Vx, Vy, Wx, Wy, Mx, My.
            Assert.Equal(new double[] { 350, 220, 20, 10, x0 + 2000, y0 + 1000 }, RowValues(grid, 4));

            tabs.SelectedTab = (TabPage)Field(form, "tabpageV2W");
            // The same solve button serves both tabs, and the selected tab decides which matrix it
            // solves.
            Click(Btn(form, "btnCalAffineMatrix"));
            tabs.SelectedTab = (TabPage)Field(form, "tabpageV2M");
            Click(Btn(form, "btnCalAffineMatrix"));
            Click((Button)Field(form, "btnCalMatrixW2M"));
            var affine = (AffineData)Field(form, "affineData");
            // Ten world units span 1000 pulses, so the world-to-machine scale is 100, and world Y
            // 0 sits at machine y0, which becomes the Y translation.
            Assert.Equal(100.0, affine.affineMatrixWtoM[0][0], 3);
            Assert.Equal(y0, affine.affineMatrixWtoM[1][2], 1);

            // The part seen at (350, 270) lies at world (20, 15) and machine (x0+2000, y0+1500).
            SeePart(vision, 350, 270);
            tabs.SelectedTab = (TabPage)Field(form, "tabpageV2W");
            Click(Btn(form, "btnTestMatrix"));
            // Pixel (350, 270) is stop (2, 1.5): world (20, 15) and machine (x0 + 2000, y0 +
            // 1500), which the test labels show with four decimals.
            Assert.Equal("W_X:20.0000  W_Y:15.0000", ((Label)Field(form, "lblTestV2W")).Text);
            tabs.SelectedTab = (TabPage)Field(form, "tabpageV2M");
            Click(Btn(form, "btnTestMatrix"));
            Assert.Equal($"M_X:{x0 + 2000}.0000  M_Y:{y0 + 1500}.0000", ((Label)Field(form, "lblTestV2M")).Text);

            Assert.Equal(new[] { "保存成功" }, AnswerDialogs(() => Call(form, "SaveAffineToFile", affineFile)).ToArray());
            Click(Btn(form, "btnClearMatrixToZero"));
            // RowValues turns an empty cell into 0, so every cleared row compares equal to six
            // zeros.
            Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(new double[6], RowValues(grid, i)));

            // A cleared table has no solution: the stored matrix stays.
            var matrixLabel = (Label)Field(form, "lblMatrixV2W");
            string solved = matrixLabel.Text;
            tabs.SelectedTab = (TabPage)Field(form, "tabpageV2W");
            // An all-zero table cannot be solved; the failure dialog appears and the label keeps
            // the earlier solution.
            Assert.Equal(new[] { "仿射矩阵计算失败" }, AnswerDialogs(() => Click(Btn(form, "btnCalAffineMatrix"))).ToArray());
            Assert.Equal(solved, matrixLabel.Text);

            // Loading the saved file brings back both the point rows and the solved matrix text.
            Assert.Equal(new[] { "加载成功" }, AnswerDialogs(() => Call(form, "LoadAffineFromJson", affineFile)).ToArray());
            Assert.Equal(new double[] { 350, 220, 20, 10, x0 + 2000, y0 + 1000 }, RowValues(grid, 4));
            Assert.Equal(solved, matrixLabel.Text);

            // The pixel/pulse ratio panel on the calibration tab refuses a bad value, then saves.
            var pixels = (TextBox)Field(form, "txtRatioPixels");
            var pulses = (TextBox)Field(form, "txtRatioPulses");
            // The apply button is looked up inside the calibration tab page, and Single fails if
            // there is none or more than one.
            var apply = (Button)((TabPage)Field(form, "tabpageCalib")).Controls.Find("btnApplyPixelPulseRatio", true).Single();
            double ratio = (double)Call(form, "GetPulsePerPixelRatio");
            Assert.Equal(ratio.ToString("F6"), ((Label)Field(form, "lblPulsePerPixelValue")).Text);
            pixels.Text = "-5";
            Assert.Equal(new[] { "Pixel/Pulse 基准值必须是大于0的数字" }, AnswerDialogs(() => Click(apply)).ToArray());
            // A rejected value leaves the ratio as it was.
            Assert.Equal(ratio, (double)Call(form, "GetPulsePerPixelRatio"));
            pixels.Text = "250";
            pulses.Text = "500";
            Click(apply);
            // 500 pulses over 250 pixels gives 2.0 pulses per pixel, shown with six decimals, and
            // the pulse base is written to the ratio file.
            Assert.Equal(2.0, (double)Call(form, "GetPulsePerPixelRatio"));
            Assert.Equal("2.000000", ((Label)Field(form, "lblPulsePerPixelValue")).Text);
            Assert.Contains("\"PulseBase\": 500", File.ReadAllText(ratioFile));

            // The saved calibration comes back with the next start.
            Assert.Equal(new[] { "加载成功" }, AnswerDialogs(() => restarted = ShowConnectedForm()).ToArray());
            Assert.Equal(new double[] { 350, 220, 20, 10, x0 + 2000, y0 + 1000 }, RowValues((DataGridView)Field(restarted, "dgvMatrixPoints"), 4));
            Assert.Equal(solved, ((Label)Field(restarted, "lblMatrixV2W")).Text);
        }
        finally
        {
            CloseForm(form);
            if (restarted != null)
            {
                CloseForm(restarted);
            }
            File.Delete(affineFile);
            File.Delete(ratioFile);
        }
    }

    [Fact]
    public void CameraCalibrationGrabsChessboardViewsAndSolves()
    {
        // The variable is read first so the finally block can put it back after the test points it
        // at its own images.
        string cameraImage = Environment.GetEnvironmentVariable("VPP_CAMERA_IMAGE");
        var views = new List<string>();
        MainForm form = ShowConnectedForm();
        try
        {
            var status = (ToolStripStatusLabel)Field(form, "tsLblStatus");
            var rows = (TextBox)Field(form, "txtCalibRows");
            var cols = (TextBox)Field(form, "txtCalibCols");
            ((TextBox)Field(form, "txtCalibSize")).Text = "10";
            // With no grabs yet, the run refuses because it has too few images.
            Assert.Equal(new[] { "Need at least 3 images" }, AnswerDialogs(() => Click(Btn(form, "btnCalibRun"))).ToArray());

            // A board of 9x7 squares (8x6 inner corners), straight and tilted three ways, each
            // served by the camera stand-in in turn.
            var tilts = new[]
            {
                new[] { new Point2f(0, 0), new Point2f(640, 0), new Point2f(640, 480), new Point2f(0, 480) },
                new[] { new Point2f(60, 50), new Point2f(640, 0), new Point2f(640, 480), new Point2f(60, 430) },
                new[] { new Point2f(70, 50), new Point2f(570, 50), new Point2f(640, 480), new Point2f(0, 480) },
                new[] { new Point2f(0, 0), new Point2f(580, 60), new Point2f(580, 420), new Point2f(0, 480) },
            };
            // The full 640 x 480 frame is warped onto each quadrilateral in tilts, giving one
            // straight and three tilted views; the first is the identity.
            var corners = new[] { new Point2f(0, 0), new Point2f(640, 0), new Point2f(640, 480), new Point2f(0, 480) };
            foreach (Point2f[] tilt in tilts)
            {
                using Mat board = new Mat(480, 640, MatType.CV_8UC1, Scalar.White);
                // Black squares go where r + c is even, so the 9 x 7 board spans pixels 140..500
                // by 100..380 with 8 x 6 inner corners.
                for (int r = 0; r < 7; r++)
                {
                    for (int c = 0; c < 9; c++)
                    {
                        if ((r + c) % 2 == 0)
                        {
                            Cv2.Rectangle(board, new Rect(140 + 40 * c, 100 + 40 * r, 40, 40), Scalar.Black, -1);
                        }
                    }
                }
                using Mat warp = Cv2.GetPerspectiveTransform(corners, tilt);
                using Mat view = new Mat();
                // Areas outside the warped board are filled white so only the board's corners
                // stand out.
                Cv2.WarpPerspective(board, view, warp, board.Size(), InterpolationFlags.Linear, BorderTypes.Constant, Scalar.White);
                string path = Path.Combine(Path.GetTempPath(), $"vpp-calib-{views.Count}.png");
                Cv2.ImWrite(path, view);
                views.Add(path);

                // The variable is set before the camera is shut down, reopened and restarted, and
                // the grab is clicked only after that.
                Environment.SetEnvironmentVariable("VPP_CAMERA_IMAGE", path);
                CameraManager.Instance.Shutdown();
                CameraManager.Instance.OpenCamera();
                CameraManager.Instance.StartGrabbing();
                Click(Btn(form, "btnCalibGrab"));
            }
            // Four grabs fill picture boxes 1 to 4; box 5 stays empty and the status counts 4 of
            // 16.
            Assert.Equal(4, (int)Field(form, "calibIdx"));
            Assert.Equal("标定拍照 4/16", status.Text);
            Assert.NotNull(((PictureBox)Field(form, "pbCalib04")).Image);
            Assert.Null(((PictureBox)Field(form, "pbCalib05")).Image);

            // A non-numeric row count stops the run with a parameter error.
            rows.Text = "x";
            Assert.Equal(new[] { "标定参数错误" }, AnswerDialogs(() => Click(Btn(form, "btnCalibRun"))).ToArray());
            // A board size that is not the one shown finds no corners.
            rows.Text = "7";
            cols.Text = "8";
            // 7 x 8 does not match the 6 x 8 inner corners drawn, so corner detection fails on the
            // views.
            Assert.Equal(new[] { "存在未标定通过的检测的图像，请检查后重试" }, AnswerDialogs(() => Click(Btn(form, "btnCalibRun"))).ToArray());

            rows.Text = "6";
            // With 6 x 8 the run shows no dialog; the status carries the error after its fixed
            // prefix, and the test requires it between 0 and 1.
            Assert.Empty(AnswerDialogs(() => Click(Btn(form, "btnCalibRun"))));
            Assert.StartsWith("标定完成 误差=", status.Text);
            Assert.InRange(double.Parse(status.Text.Substring("标定完成 误差=".Length)), 0.0, 1.0);
            var cameraMatrix = (Mat)Field(form, "cameraMatrix");
            Assert.Equal(new OpenCvSharp.Size(3, 3), cameraMatrix.Size());
            Assert.True(cameraMatrix.At<double>(0, 0) > 0);

            // Clearing resets the grab count to 0 and empties the picture boxes.
            Click(Btn(form, "btnCalibClear"));
            Assert.Equal(0, (int)Field(form, "calibIdx"));
            Assert.Null(((PictureBox)Field(form, "pbCalib01")).Image);
        }
        finally
        {
            // Restoring null removes the variable when it was not set before the test.
            Environment.SetEnvironmentVariable("VPP_CAMERA_IMAGE", cameraImage);
            CloseForm(form);
            views.ForEach(File.Delete);
        }
    }

    private static double[] RowValues(DataGridView grid, int row)
    {
        return grid.Rows[row].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToDouble(c.Value)).ToArray();
    }

    private static Button Btn(MainForm form, string name)
    {
        // Controls.Find searches every nested control, so buttons inside tab pages are found by
        // name.
        return (Button)form.Controls.Find(name, true).Single();
    }

    /// <summary>Drags a left-button rectangle over the shown image (image coordinates).</summary>
    private static void DragRoi(VisionControl vision, Rectangle imageRect)
    {
        // The rectangle is given in image pixels and mapped to control coordinates, so the drag
        // lands on the same image area at any zoom or offset.
        MethodInfo toControl = typeof(VisionControl).GetMethod("ImageToControl", AnyMember, null, new[] { typeof(double), typeof(double) }, null);
        var from = (PointF)toControl.Invoke(vision, new object[] { (double)imageRect.Left, (double)imageRect.Top });
        var to = (PointF)toControl.Invoke(vision, new object[] { (double)imageRect.Right, (double)imageRect.Bottom });
        var down = new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(from.X), (int)Math.Round(from.Y), 0);
        var up = new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(to.X), (int)Math.Round(to.Y), 0);
        typeof(Control).GetMethod("OnMouseDown", AnyMember).Invoke(vision, new object[] { down });
        // The move goes to the end point before the release, so the selection has its full size
        // when the button comes up.
        typeof(Control).GetMethod("OnMouseMove", AnyMember).Invoke(vision, new object[] { up });
        typeof(Control).GetMethod("OnMouseUp", AnyMember).Invoke(vision, new object[] { up });
    }

    /// <summary>The vision control measures a dark round part at (x, y) on a light image.</summary>
    private static void SeePart(VisionControl vision, int x, int y)
    {
        // A 640 x 480 grey image with a filled dark circle of radius 25 at (x, y).
        var image = new Mat(480, 640, MatType.CV_8UC1, new Scalar(200));
        Cv2.Circle(image, new OpenCvSharp.Point(x, y), 25, new Scalar(30), -1);
        typeof(VisionControl).GetField("_frozenFrame", AnyMember).SetValue(vision, image);
        // The 90 x 90 selection is centred on the circle and leaves 20 px around it.
        typeof(VisionControl).GetField("_selection", AnyMember).SetValue(vision, new Rectangle(x - 45, y - 45, 90, 90));
        // The measurement must succeed here, so a later step never works without a part result.
        Assert.True(vision.TryGetCurrentRoiResult(out _, out RoiFeature feature, out string message), message);
    }
}
