/*
 * Decodes heartbeat frames from the MCU serial link into axis positions, lifecycle fields and a
 * system error code, then refreshes the jog displays, the status bar and a one-time error prompt.
 * It also fits 2D affine transforms from the calibration point grid with RANSAC, marks inlier
 * rows, and chains stored matrices to map vision coordinates to machine coordinates. A circle-grid
 * test runs over captured calibration images, and ROI grid and property-grid setup keeps the
 * selected ROI's rule in view. The MCU system monitor statistics are requested by command and
 * parsed into grids. Serial callbacks are moved onto the UI thread with BeginInvoke before
 * touching controls, and closing the form unhooks them.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using OpenCvSharp;
using Button = System.Windows.Forms.Button;
using Control = System.Windows.Forms.Control;

namespace VisionPickPlace;

public partial class MainForm : Form
{
	/// <summary>
	/// Serial errors can arrive off the UI thread; the handler re-posts itself with BeginInvoke and
	/// returns early once the form is disposing, so nothing is queued to a form being torn down.
	/// </summary>
	private void OnSerialError(string message)
	{
		if (IsDisposed || Disposing)
		{
			return;
		}
		if (InvokeRequired)
		{
			BeginInvoke((Action)delegate
			{
				OnSerialError(message);
			});
		}
		else
		{
			// Pending home command state is dropped and the heartbeat is reported as lost (no
			// acknowledgement, length 0) before the message goes to the status bar.
			ResetHomeCommandState();
			UpdateHeartbeatStatus(ackFromMcu: false, 0);
			SetStatus(StartupText("串口错误: " + message, "Serial port error: " + message));
		}
	}

	/// <summary>
	/// Reads heartbeatSysError as last set by UpdatePos: NoError clears the label to default
	/// colour, any other code shows it in red.
	/// </summary>
	private void UpdateLcStatusBar()
	{
		if (heartbeatSysError == SysErrorCode.NoError)
		{
			tsLblLcState.ForeColor = SystemColors.ControlText;
			tsLblLcState.Text = string.Empty;
			return;
		}
		tsLblLcState.ForeColor = Color.Red;
		tsLblLcState.Text = "SysError=" + GetSysErrorText(heartbeatSysError);
	}

	/// <summary>
	/// Defined enum values render as name plus numeric code, such as "Name(3)"; a byte cast from a
	/// heartbeat with no matching member, such as 200, renders as just "200".
	/// </summary>
	private static string GetSysErrorText(SysErrorCode error)
	{
		byte code = (byte)error;
		if (Enum.IsDefined(typeof(SysErrorCode), error))
		{
			return $"{error}({code})";
		}
		return code.ToString();
	}

	/// <summary>
	/// Prompts only when a nonzero code differs from the last prompted one and the port is
	/// connected; a NoError frame resets the memory, so the same error recurring later prompts
	/// again. While disconnected the memory is not updated, so a code still present after
	/// reconnecting is prompted then. The message box is modal on the UI thread.
	/// </summary>
	private void NotifyHeartbeatSysErrorIfNeeded()
	{
		if (heartbeatSysError == SysErrorCode.NoError)
		{
			lastPromptedHeartbeatSysError = SysErrorCode.NoError;
		}
		else if (heartbeatSysError != lastPromptedHeartbeatSysError && serial != null && serial.IsConnected)
		{
			lastPromptedHeartbeatSysError = heartbeatSysError;
			MessageBox.Show("MCU error: " + GetSysErrorText(heartbeatSysError), "MCU Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	/// <summary>
	/// Unknown lifecycle state bytes fall through to hex, so 7 becomes "0x07".
	/// </summary>
	private static string GetLcStateName(byte state)
	{
		return state switch
		{
			0 => "IDLE", 
			1 => "INIT", 
			2 => "WAIT_PCB_OFFSET", 
			3 => "WAIT_M_OFFSET", 
			4 => "RUNNING", 
			5 => "POINT_DONE", 
			6 => "PCB_DONE", 
			_ => $"0x{state:X2}", 
		};
	}

	/// <summary>
	/// Every Jog in the control tree gets the current serial manager; removing SetStatus before
	/// adding it keeps exactly one subscription per Jog when this runs more than once.
	/// </summary>
	private void BindJogControlsToSerial()
	{
		foreach (Jog item in EnumerateJogControls(this))
		{
			item.SerialManager = serial;
			item.StatusChanged -= SetStatus;
			item.StatusChanged += SetStatus;
		}
	}

	/// <summary>
	/// Depth-first and recursive, yielding a control before its descendants, so Jogs nested in any
	/// container, including inside another Jog, are found.
	/// </summary>
	private static IEnumerable<Jog> EnumerateJogControls(Control root)
	{
		foreach (Control child in root.Controls)
		{
			if (child is Jog item)
			{
				yield return item;
			}
			foreach (Jog nested in EnumerateJogControls(child))
			{
				yield return nested;
			}
		}
	}

	private void UserVisionControl_OnDistanceCalculated(double p1x, double p1y, double p2x, double p2y, double dx, double dy, double dist)
	{
	}

	private double GetCellDouble(DataGridViewCell cell)
	{
		if (cell.Value == null || string.IsNullOrWhiteSpace(cell.Value.ToString()))
		{
			return 0.0;
		}
		return Convert.ToDouble(cell.Value);
	}

	/// <summary>
	/// Builds source/destination point pairs from every non-new row of dgvMatrixPoints, picking the
	/// column pair named by the direction. Because each row adds exactly one pair, point index i is
	/// row index i, which the inlier colouring below relies on. Returns a 2x3 matrix or null after
	/// telling the user why.
	/// </summary>
	private Mat? ComputeAffine(MatrixDir matrixDir)
	{
		List<Point2f> src = new List<Point2f>();
		List<Point2f> dst = new List<Point2f>();
		foreach (DataGridViewRow item in dgvMatrixPoints.Rows)
		{
			if (item.IsNewRow)
			{
				continue;
			}
			if (matrixDir == MatrixDir.MATRIX_V2W)
			{
				double vx = GetCellDouble(item.Cells["Vx"]);
				double vy = GetCellDouble(item.Cells["Vy"]);
				double wx = GetCellDouble(item.Cells["Wx"]);
				double wy = GetCellDouble(item.Cells["Wy"]);
				src.Add(new Point2f((float)vx, (float)vy));
				dst.Add(new Point2f((float)wx, (float)wy));
				continue;
			}
			if (matrixDir == MatrixDir.MATRIX_V2M)
			{
				double vx = GetCellDouble(item.Cells["Vx"]);
				double vy = GetCellDouble(item.Cells["Vy"]);
				double mx = GetCellDouble(item.Cells["Mx"]);
				double my = GetCellDouble(item.Cells["My"]);
				src.Add(new Point2f((float)vx, (float)vy));
				dst.Add(new Point2f((float)mx, (float)my));
				continue;
			}
			if (matrixDir == MatrixDir.MATRIX_W2M)
			{
				double wx = GetCellDouble(item.Cells["Wx"]);
				double wy = GetCellDouble(item.Cells["Wy"]);
				double mx = GetCellDouble(item.Cells["Mx"]);
				double my = GetCellDouble(item.Cells["My"]);
				src.Add(new Point2f((float)wx, (float)wy));
				dst.Add(new Point2f((float)mx, (float)my));
			}
		}
		// An affine map has six unknowns, so at least three point pairs are required.
		if (src.Count < 3)
		{
			MessageBox.Show("至少需要 3 个点");
			return null;
		}
		Mat inlierMask = new Mat();
		// RANSAC with a 3.0 reprojection threshold, in destination units, rejects outlying pairs;
		// the mask gets one byte per pair, 1 for inliers.
		Mat affine = Cv2.EstimateAffine2D(InputArray.Create(src), InputArray.Create(dst), (OutputArray)inlierMask, RobustEstimationAlgorithms.RANSAC, 3.0);
		if (affine.Empty())
		{
			MessageBox.Show("仿射矩阵计算失败");
			return null;
		}
		// Inlier rows turn green and rejected rows red, so bad calibration points are visible in
		// the grid.
		for (int i = 0; i < src.Count; i++)
		{
			byte inlier = inlierMask.At<byte>(i, 0);
			DataGridViewRow row = dgvMatrixPoints.Rows[i];
			if (inlier == 1)
			{
				row.DefaultCellStyle.BackColor = Color.LightGreen;
			}
			else
			{
				row.DefaultCellStyle.BackColor = Color.LightCoral;
			}
		}
		return affine;
	}

	/// <summary>
	/// m is a 2x3 row-major matrix: x' = m00*x + m01*y + m02 and y' = m10*x + m11*y + m12. With m =
	/// [[2,0,10],[0,2,5]], point (3,4) maps to (16,13). The result is narrowed to float.
	/// </summary>
	private Point2f ApplyAffine(List<List<double>>? m, double x, double y)
	{
		if (m == null)
		{
			throw new Exception("矩阵未初始化");
		}
		double x2 = m[0][0] * x + m[0][1] * y + m[0][2];
		double y2 = m[1][0] * x + m[1][1] * y + m[1][2];
		return new Point2f((float)x2, (float)y2);
	}

	private Point2f AffineTransformV2W(double Vx, double Vy)
	{
		return ApplyAffine(affineData.affineMatrixVtoW, Vx, Vy);
	}

	private Point2f AffineTransformV2M(double Vx, double Vy)
	{
		return ApplyAffine(affineData.affineMatrixVtoM, Vx, Vy);
	}

	/// <summary>
	/// Uses the direct vision-to-machine matrix when present; otherwise maps vision to world and
	/// world to machine in two steps, and throws if neither path is available.
	/// </summary>
	private Point2f VisionToMachine(double vx, double vy)
	{
		if (affineData.affineMatrixVtoM != null)
		{
			return ApplyAffine(affineData.affineMatrixVtoM, vx, vy);
		}
		if (affineData.affineMatrixVtoW != null && affineData.affineMatrixWtoM != null)
		{
			Point2f world = ApplyAffine(affineData.affineMatrixVtoW, vx, vy);
			return ApplyAffine(affineData.affineMatrixWtoM, world.X, world.Y);
		}
		throw new Exception("No available transform matrix (V->M or V->W->M)");
	}

	/// <summary>
	/// Marshalled to the UI thread so appends to the log file happen one at a time; "log.txt" is
	/// relative to the current working directory and the timestamp carries time of day only.
	/// </summary>
	private void Serial_OnComLog(string msg)
	{
		if (InvokeRequired)
		{
			BeginInvoke(new Action<string>(Serial_OnComLog), msg);
			return;
		}
		File.AppendAllText("log.txt", DateTime.Now.ToString("HH:mm:ss ") + msg + Environment.NewLine);
	}

	/// <summary>
	/// Reads each element as double, which matches the CV_64F matrix returned by EstimateAffine2D;
	/// values are written with eight decimals, tab-separated, one matrix row per line, and an empty
	/// or null Mat gives "".
	/// </summary>
	private string MatToString(Mat m)
	{
		if (m == null || m.Empty())
		{
			return "";
		}
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < m.Rows; i++)
		{
			for (int j = 0; j < m.Cols; j++)
			{
				double value = m.At<double>(i, j);
				stringBuilder.Append(value.ToString("F8")).Append("\t");
			}
			stringBuilder.AppendLine();
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Checks each captured calibration image for a symmetric circle grid and returns true when at
	/// least one is found. The status shows found/total, where total counts only non-null,
	/// non-empty images among the first calibIdx slots.
	/// </summary>
	private bool TestCircleGridFromCalibImages()
	{
		if (calibImgs == null)
		{
			tsLblStatus.Text = "calibImgs 为空";
			return false;
		}
		int rows;
		int cols;
		// Both counts must parse and be at least 2, since a grid needs two circles per direction.
		if (!int.TryParse(txtCalibRows.Text.Trim(), out rows) || !int.TryParse(txtCalibCols.Text.Trim(), out cols) || rows < 2 || cols < 2)
		{
			tsLblStatus.Text = "行列参数错误";
			return false;
		}
		int found = 0;
		int total = 0;
		// OpenCV Size is (width, height), so the column count goes first.
		OpenCvSharp.Size patternSize = new OpenCvSharp.Size(cols, rows);
		for (int i = 0; i < calibIdx; i++)
		{
			// Any failure on one image is swallowed by the outer catch so the loop goes on to the
			// next image.
			try
			{
				Mat image = calibImgs[i];
				if (image == null || image.Empty())
				{
					continue;
				}
				total++;
				bool detected = false;
				Point2f[] corners = null;
				try
				{
					using Mat gray = ((image.Channels() == 3) ? image.CvtColor(ColorConversionCodes.BGR2GRAY) : image.Clone());
					// Histogram equalisation and a 5-pixel median blur run in place on the grey
					// copy, so the source image is not altered here; the median kernel size must
					// be odd.
					Cv2.EqualizeHist((InputArray)gray, (OutputArray)gray);
					Cv2.MedianBlur((InputArray)gray, (OutputArray)gray, 5);
					detected = false;
					// The configured grid is tried as given, then turned by 90 degrees.
					OpenCvSharp.Size turnedSize = new OpenCvSharp.Size(rows, cols);
					SimpleBlobDetector.Params blobParams = new SimpleBlobDetector.Params();
					blobParams.FilterByArea = true;
					blobParams.MinArea = 50f;
					blobParams.MaxArea = 20000f;
					blobParams.FilterByCircularity = true;
					blobParams.MinCircularity = 0.6f;
					blobParams.FilterByConvexity = false;
					blobParams.FilterByInertia = false;
					blobParams.FilterByColor = false;
					// Every image overwrites the same debug_gray.png in the working directory, so
					// only the last processed image remains on disk.
					Cv2.ImWrite("debug_gray.png", gray);
					using (SimpleBlobDetector detector = SimpleBlobDetector.Create(blobParams))
					{
						detector.Detect(gray, null);
					}
					// Passing a null detector makes FindCirclesGrid use its own default blob
					// detector; the transposed size is tried only if the configured orientation
					// fails.
					detected = Cv2.FindCirclesGrid((InputArray)gray, patternSize, out corners, FindCirclesGridFlags.SymmetricGrid, (Feature2D)null);
					if (!detected)
					{
						detected = Cv2.FindCirclesGrid((InputArray)gray, turnedSize, out corners, FindCirclesGridFlags.SymmetricGrid, (Feature2D)null);
					}
				}
				catch
				{
					detected = false;
				}
				if (detected && corners != null)
				{
					found++;
					// Detected centres are drawn onto the stored calibration image itself, so the
					// entry in calibImgs is changed in place.
					Cv2.DrawChessboardCorners((InputOutputArray)image, patternSize, (IEnumerable<Point2f>)corners, true);
				}
			}
			catch
			{
			}
		}
		tsLblStatus.Text = $"检测完成功:{found}/{total}";
		return found > 0;
	}

	/// <summary>
	/// Skips cleanup if another handler already cancelled the close. Auto-reconnect is turned off
	/// before unhooking, so no reconnect starts while the form goes away, and all serial events are
	/// detached before the camera singleton shuts down.
	/// </summary>
	private void MainForm_FormClosing(object? sender, FormClosingEventArgs e)
	{
		if (e.Cancel)
		{
			return;
		}
		if (serial != null)
		{
			serial.AutoReconnectEnabled = false;
			serial.OnHeartbeat -= OnHeartbeatGetSystemStatus;
			serial.OnCommandResult -= OnSerialCommandResult;
			serial.OnCommandFromMcu -= OnSerialCommandFromMcu;
			serial.OnConnected -= OnSerialConnected;
			serial.OnDisconnected -= OnSerialDisconnected;
			serial.OnError -= OnSerialError;
			serial.OnComLog -= Serial_OnComLog;
		}
		CameraManager.Instance.Shutdown();
	}

	private void UserVisionControl_OnResetVision()
	{
		// Clearing to 0 marks that no vision target centre is selected.
		latestSelectedCvCenterX = 0;
		latestSelectedCvCenterY = 0;
	}

	/// <summary>
	/// Columns bind to VisionROIDefine properties by DataPropertyName; with AutoGenerateColumns off
	/// only these eight appear, their widths set by the relative FillWeight values. Machine x/y
	/// display with no decimals (F0), right-aligned.
	/// </summary>
	private void InitRoiGrid()
	{
		dgvRoi.AutoGenerateColumns = false;
		dgvRoi.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		dgvRoi.MultiSelect = false;
		dgvRoi.AllowUserToAddRows = false;
		dgvRoi.AllowUserToDeleteRows = false;
		dgvRoi.ReadOnly = false;
		dgvRoi.EnableHeadersVisualStyles = false;
		dgvRoi.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
		dgvRoi.ColumnHeadersDefaultCellStyle.Font = new Font("微软雅黑", 8f, FontStyle.Bold);
		dgvRoi.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		dgvRoi.Columns.Clear();
		dgvRoi.Columns.Add(new DataGridViewTextBoxColumn
		{
			Name = "colId",
			HeaderText = "No.",
			DataPropertyName = "Id",
			FillWeight = 40f
		});
		dgvRoi.Columns.Add(new DataGridViewTextBoxColumn
		{
			Name = "colName",
			HeaderText = "名称",
			DataPropertyName = "Name",
			FillWeight = 80f
		});
		dgvRoi.Columns.Add(new DataGridViewTextBoxColumn
		{
			Name = "colX",
			HeaderText = "Vx",
			DataPropertyName = "X",
			FillWeight = 60f
		});
		dgvRoi.Columns.Add(new DataGridViewTextBoxColumn
		{
			Name = "colY",
			HeaderText = "Vy",
			DataPropertyName = "Y",
			FillWeight = 60f
		});
		dgvRoi.Columns.Add(new DataGridViewTextBoxColumn
		{
			Name = "colWidth",
			HeaderText = "Vl",
			DataPropertyName = "Width",
			FillWeight = 80f
		});
		dgvRoi.Columns.Add(new DataGridViewTextBoxColumn
		{
			Name = "colHeight",
			HeaderText = "Vh",
			DataPropertyName = "Height",
			FillWeight = 80f
		});
		dgvRoi.Columns.Add(new DataGridViewTextBoxColumn
		{
			Name = "colMx",
			HeaderText = "机器x",
			DataPropertyName = "Mx",
			FillWeight = 80f,
			DefaultCellStyle = new DataGridViewCellStyle
			{
				Format = "F0",
				Alignment = DataGridViewContentAlignment.MiddleRight
			}
		});
		dgvRoi.Columns.Add(new DataGridViewTextBoxColumn
		{
			Name = "colMy",
			HeaderText = "机器y",
			DataPropertyName = "My",
			FillWeight = 80f,
			DefaultCellStyle = new DataGridViewCellStyle
			{
				Format = "F0",
				Alignment = DataGridViewContentAlignment.MiddleRight
			}
		});
	}

	private void InitPropertyGridRoiRule()
	{
		pgRoiRule.Dock = DockStyle.Fill;
		pgRoiRule.HelpVisible = true;
		pgRoiRule.ToolbarVisible = false;
		pgRoiRule.PropertySort = PropertySort.Categorized;
	}

	/// <summary>
	/// The property grid edits roi.Rule directly, so changes apply to the ROI object; null clears
	/// the grid.
	/// </summary>
	private void ShowRoiRuleInPropertyGrid(VisionROIDefine? roi)
	{
		if (roi == null)
		{
			pgRoiRule.SelectedObject = null;
		}
		else
		{
			pgRoiRule.SelectedObject = roi.Rule;
			pgRoiRule.Refresh();
		}
	}

	/// <summary>
	/// Ids of 0 or below are ignored. The first row whose bound ROI has the id becomes the binding
	/// source's current position, the only selected row and the current cell, and its rule is
	/// shown.
	/// </summary>
	private void SelectRoiInGrid(int roiId)
	{
		if (roiId <= 0 || dgvRoi.Rows.Count == 0)
		{
			return;
		}
		for (int i = 0; i < dgvRoi.Rows.Count; i++)
		{
			if (dgvRoi.Rows[i].DataBoundItem is VisionROIDefine roi && roi.Id == roiId)
			{
				bsRoi.Position = i;
				dgvRoi.ClearSelection();
				dgvRoi.Rows[i].Selected = true;
				if (dgvRoi.Columns.Count > 0)
				{
					dgvRoi.CurrentCell = dgvRoi.Rows[i].Cells[0];
				}
				ShowRoiRuleInPropertyGrid(roi);
				break;
			}
		}
	}

	/// <summary>
	/// roiList is wrapped by bsRoi so grid selection and bsRoi.Current stay in step; the handler is
	/// removed before being added so repeated calls leave one subscription.
	/// </summary>
	private void InitRoiBinding()
	{
		bsRoi.DataSource = roiList;
		dgvRoi.DataSource = bsRoi;
		dgvRoi.SelectionChanged -= dgvRoi_SelectionChanged;
		dgvRoi.SelectionChanged += dgvRoi_SelectionChanged;
	}

	private void dgvRoi_SelectionChanged(object? sender, EventArgs e)
	{
		// Any current item that is not a VisionROIDefine, including no item, clears the property
		// grid.
		if (bsRoi.Current is VisionROIDefine roi)
		{
			ShowRoiRuleInPropertyGrid(roi);
		}
		else
		{
			ShowRoiRuleInPropertyGrid(null);
		}
	}

	/// <summary>
	/// Resets the calibration point grid to six fixed rows numbered 1–6 in the row headers. With
	/// AllowUserToAddRows off there is no trailing new row, so row indexes equal point indexes in
	/// ComputeAffine. Every column's ValueType is double, so edited cells parse as numbers.
	/// </summary>
	private void InitAffineGrid()
	{
		DataGridView affineDataGrid = dgvMatrixPoints;
		affineDataGrid.Columns.Clear();
		affineDataGrid.Rows.Clear();
		affineDataGrid.RowTemplate.Height = 22;
		affineDataGrid.AllowUserToAddRows = false;
		affineDataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		affineDataGrid.RowHeadersVisible = true;
		affineDataGrid.EnableHeadersVisualStyles = false;
		affineDataGrid.RowHeadersWidth = 40;
		affineDataGrid.Columns.Add("Vx", "Vx");
		affineDataGrid.Columns.Add("Vy", "Vy");
		affineDataGrid.Columns.Add("Wx", "Wx");
		affineDataGrid.Columns.Add("Wy", "Wy");
		affineDataGrid.Columns.Add("Mx", "Mx");
		affineDataGrid.Columns.Add("My", "My");
		for (int i = 0; i < 6; i++)
		{
			int index = affineDataGrid.Rows.Add();
			affineDataGrid.Rows[index].HeaderCell.Value = (index + 1).ToString();
		}
		foreach (DataGridViewColumn column in affineDataGrid.Columns)
		{
			column.ValueType = typeof(double);
		}
		affineDataGrid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
	}

	private void OnHeartbeatGetSystemStatus(byte[] data)
	{
		// Frames too short for the legacy axis block are dropped before any UI work.
		if (data == null || data.Length < HEARTBEAT_AXIS_LEGACY_BYTES)
		{
			return;
		}
		if (InvokeRequired)
		{
			BeginInvoke((Action)delegate
			{
				UpdatePos(data);
			});
		}
		else
		{
			UpdatePos(data);
		}
	}

	/// <summary>
	/// Reads four bytes little-endian as a signed two's-complement position. For example, bytes
	/// FF FF FF FF give -1.
	/// </summary>
	private static int ParseHeartbeatAxisPosition(byte b0, byte b1, byte b2, byte b3)
	{
		// unchecked reinterprets the bits, so raw values above int.MaxValue become negative
		// instead of throwing in a checked context.
		uint raw = ((uint)b0 | ((uint)b1 << 8) | ((uint)b2 << 16) | ((uint)b3 << 24));
		return unchecked((int)raw);
	}

	/// <summary>
	/// Reads X, Y and Z from bytes 0–11 directly, relying on the length check in
	/// OnHeartbeatGetSystemStatus; R is read only when the frame carries the full axis block,
	/// otherwise it is 0.
	/// </summary>
	private void UpdatePos(byte[] data)
	{
		machinePos.X = ParseHeartbeatAxisPosition(data[0], data[1], data[2], data[3]);
		machinePos.Y = ParseHeartbeatAxisPosition(data[4], data[5], data[6], data[7]);
		machinePos.Z = ParseHeartbeatAxisPosition(data[8], data[9], data[10], data[11]);
		machinePos.R = ((data.Length >= HEARTBEAT_AXIS_BYTES) ? ParseHeartbeatAxisPosition(data[12], data[13], data[14], data[15]) : 0);
		UpdateJogDisplays(machinePos.X, machinePos.Y, machinePos.Z, machinePos.R);
		UpdateHeartbeatStatus(ackFromMcu: true, data.Length);
		hasHeartbeatIoSnapshot = TryReadHeartbeatIoSnapshot(data);
		UpdateIoStatusUI();
		// Lifecycle fields and the error code are reset on every frame, so a frame without them
		// shows no error rather than a stale one.
		heartbeatLcmId = 0;
		heartbeatLcState = 0;
		heartbeatSysError = SysErrorCode.NoError;
		if (TryReadHeartbeatLifecycleInfo(data, HEARTBEAT_LCM_INFO_OFFSET))
		{
			// When lifecycle info is found at the current offset, the error byte is taken from the
			// newer offset if the frame reaches it, else from the legacy offset.
			if (data.Length > HEARTBEAT_SYS_ERROR_OFFSET)
			{
				heartbeatSysError = (SysErrorCode)data[HEARTBEAT_SYS_ERROR_OFFSET];
			}
			else if (data.Length > HEARTBEAT_LEGACY_SYS_ERROR_OFFSET)
			{
				heartbeatSysError = (SysErrorCode)data[HEARTBEAT_LEGACY_SYS_ERROR_OFFSET];
			}
		}
		else if (!TryReadHeartbeatLifecycleInfo(data, HEARTBEAT_LCM_INFO_LEGACY_OFFSET))
		{
			TryReadHeartbeatLifecycleInfo(data, HEARTBEAT_LCM_INFO_ALT_LEGACY_OFFSET);
		}
		TryReadHeartbeatCounter(data);
		UpdateLcStatusBar();
		NotifyHeartbeatSysErrorIfNeeded();
		SyncProgramSlotStatesFromHeartbeat(data);
	}

	/// <summary>
	/// Little-endian: bytes 0x34, 0x12 give 0x1234 (4660). ParseInt16Le reinterprets the same bits,
	/// so FF FF gives -1.
	/// </summary>
	private static ushort ParseUInt16Le(byte b0, byte b1)
	{
		return (ushort)(b0 | (b1 << 8));
	}

	private static short ParseInt16Le(byte b0, byte b1)
	{
		return (short)ParseUInt16Le(b0, b1);
	}

	private bool RefreshSystemMonitorStatsFromMcu()
	{
		// Both requests are assigned before they are combined, so the stats request still runs
		// when the usage update fails.
		bool usageOk = UpdateProgramUsageMonitorFromMcu();
		bool statsOk = RequestSystemMonitorStatsFromMcu(out var hasData);
		bool ok = usageOk && statsOk;
		if (ok)
		{
			SetStatus(hasData ? "系统监控统计已从MCU获取" : "系统监控统计已从MCU获取，部分统计无数据");
		}
		return ok;
	}

	private void ClearSystemMonitorStats()
	{
		if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
		{
			SetStatus("清除系统监控统计失败: 机器未连接");
			return;
		}
		// Command 22 with an empty payload clears the MCU counters. On success the stack baseline
		// is dropped and flagged for recapture, the grids show a placeholder, and a fresh read
		// follows.
		if (!serial.SendCommandSync(22, Array.Empty<byte>(), CMD_TIMEOUT_SET_CONFIG_MS))
		{
			SetStatus("清除系统监控统计失败");
			return;
		}
		_taskStackBaselineFreeWords.Clear();
		_captureTaskStackBaseline = true;
		MarkSystemMonitorStatsNoData("重新统计");
		bool refreshed = RefreshSystemMonitorStatsFromMcu();
		SetStatus(refreshed ? "系统监控统计已清除，已重新统计" : "系统监控统计已清除，刷新失败");
	}

	/// <summary>
	/// Returns false only when the port is not connected. A failed command or an unusable payload
	/// still returns true, with hasData false and the grids showing a placeholder, so the caller
	/// sees the request as handled.
	/// </summary>
	private bool RequestSystemMonitorStatsFromMcu(out bool hasData)
	{
		hasData = false;
		if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
		{
			SetStatus("系统监控统计失败: 机器未连接");
			return false;
		}
		if (!serial.SendCommandSync(21, Array.Empty<byte>(), CMD_TIMEOUT_SET_CONFIG_MS))
		{
			MarkSystemMonitorStatsNoData("无数据");
			SetStatus("系统监控统计无数据");
			return true;
		}
		// The payload is taken from the result of command 21 just completed.
		byte[] payload = serial.GetLastResultPayloadSnapshot();
		if (!TryApplySystemMonitorStatsPayload(payload, out var error))
		{
			MarkSystemMonitorStatsNoData("无数据");
			SetStatus("系统监控统计无数据: " + error);
			return true;
		}
		hasData = true;
		return true;
	}

	/// <summary>
	/// Makes sure the pulse grid has row 0, then fills every column with the text; the stack grid
	/// is replaced by one four-cell row of the same text.
	/// </summary>
	private void MarkSystemMonitorStatsNoData(string text)
	{
		if (dgvPulseIsrStats != null)
		{
			while (dgvPulseIsrStats.Rows.Count < 1)
			{
				dgvPulseIsrStats.Rows.Add();
			}
			DataGridViewRow row = dgvPulseIsrStats.Rows[0];
			for (int i = 0; i < dgvPulseIsrStats.Columns.Count; i++)
			{
				row.Cells[i].Value = text;
			}
			row.DefaultCellStyle.ForeColor = SystemColors.ControlText;
		}
		if (dgvTaskStackStats != null)
		{
			dgvTaskStackStats.Rows.Clear();
			dgvTaskStackStats.Rows.Add(new object[4] { text, text, text, text });
		}
	}

	private bool TryApplySystemMonitorStatsPayload(byte[] data, out string error)
	{
		error = string.Empty;
		// The fixed part is 64 bytes: 18 of pulse stats, 45 of home stats and the stack count.
		if (data == null || data.Length < 64)
		{
			error = "数据长度不足";
			return false;
		}
		int offset = 0;
		// Only version 1 is understood. The pulse block is then read field by field, advancing
		// offset: version byte, two 32-bit cycle counts, four 16-bit values and an enabled flag,
		// 18 bytes in all.
		byte version = data[offset++];
		if (version != 1)
		{
			error = $"不支持的版本 {version}";
			return false;
		}
		uint lastCycles = ParseUInt32Le(data, offset);
		offset += 4;
		uint maxCycles = ParseUInt32Le(data, offset);
		offset += 4;
		ushort minIntervalTicks = ParseUInt16Le(data, offset);
		offset += 2;
		ushort maxLoadPermille = ParseUInt16Le(data, offset);
		offset += 2;
		ushort lastUsX100 = ParseUInt16Le(data, offset);
		offset += 2;
		ushort maxUsX100 = ParseUInt16Le(data, offset);
		offset += 2;
		bool enabled = data[offset++] != 0;
		UpdatePulseIsrStats(lastCycles, maxCycles, minIntervalTicks, maxLoadPermille, lastUsX100, maxUsX100, enabled);
		// The home statistics parser advances offset by reference, so the stack section starts
		// wherever it stops.
		if (!UpdateHomePrecisionStatsFromMonitorPayload(data, ref offset, out error))
		{
			return false;
		}
		if (offset >= data.Length)
		{
			error = "缺少Stack统计";
			return false;
		}
		// The stack count byte must be followed by count times MONITOR_STACK_ITEM_BYTES bytes;
		// with 3 tasks that is offset + 3 × item size.
		int stackCount = data[offset++];
		if (data.Length < offset + stackCount * MONITOR_STACK_ITEM_BYTES)
		{
			error = "Stack统计长度不足";
			return false;
		}
		UpdateTaskStackStats(data, offset, stackCount);
		return true;
	}

	private void UpdatePulseIsrStats(uint lastCycles, uint maxCycles, ushort minIntervalTicks, ushort maxLoadPermille, ushort lastUsX100, ushort maxUsX100, bool enabled)
	{
		if (dgvPulseIsrStats == null)
		{
			return;
		}
		while (dgvPulseIsrStats.Rows.Count < 1)
		{
			dgvPulseIsrStats.Rows.Add();
		}
		DataGridViewRow row = dgvPulseIsrStats.Rows[0];
		// The duration fields arrive in hundredths of a microsecond and are formatted by
		// FormatCentValue; zero interval or load shows "-". Load is in permille, so 853 shows
		// "85.3%" and, being 800 or more, turns the row red.
		row.Cells[0].Value = FormatCentValue(lastUsX100);
		row.Cells[1].Value = FormatCentValue(maxUsX100);
		row.Cells[2].Value = ((minIntervalTicks == 0) ? "-" : $"{minIntervalTicks} tick");
		row.Cells[3].Value = ((maxLoadPermille == 0) ? "-" : $"{maxLoadPermille / 10.0:0.0}%");
		row.DefaultCellStyle.ForeColor = ((maxLoadPermille >= 800) ? Color.Red : SystemColors.ControlText);
	}
}
