/*
 * Drives a vision pick-and-place form through the serial link: homing, moving to a taught ROI,
 * hand-eye affine calibration, ROI management, and answering ROI offset requests from the MCU.
 * Calibration points are entered in dgvMatrixPoints, turned into up to three matrices (V2W, V2M,
 * W2M) and kept in affineData, which is saved and loaded as indented JSON together with the grid
 * points. ROIs live in roiList, shown through bsRoi in dgvRoi, and a new ROI takes its detection
 * rule from the image feature measured when it is taught. When the MCU asks for an offset, the ROI
 * is evaluated, its pixel offset is converted to signed pulses, and a command-8 packet is sent
 * back; a zero packet is sent when vision is off or evaluation fails. Shared state includes
 * serial, roiList, affineData, machinePos, the latest selected vision centre and the homing guard
 * fields.
 */
using OpenCvSharp;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Text.Json;
using System.Text.Json.Serialization;
using static System.Collections.Specialized.BitVector32;
using Timer = System.Windows.Forms.Timer;

namespace VisionPickPlace
{
    /// <summary>
    /// 视觉主界面、手眼标定与串口联动入口
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// 异步执行回零：多轴插补模式下发送回零命令（10），否则执行复位后的回零流程
        /// </summary>
        private async Task RunHomeCommandAsync()
        {
            // Both a missing serial manager and a closed link end here with the same status,
            // before the homing guard is touched.
            if (serial == null)
            {
                SetStatus("Device not connected");
                return;
            }

            if (!serial.IsConnected)
            {
                SetStatus("Device not connected");
                return;
            }

            // A guard left set by an earlier run that IsHomeCommandStateStale judges stale is
            // cleared first, so one stuck run cannot block homing for good.
            if (_homeCommandInFlight && IsHomeCommandStateStale())
            {
                ResetHomeCommandState();
            }

            if (_homeCommandInFlight)
            {
                SetStatus("Home already running");
                return;
            }

            // The lambda below captures this local, so the background send keeps using this same
            // manager even if the field is reassigned during the await.
            var serialManager = serial;
            // The flag and start time are set before the first await, so a second click while
            // homing is in progress hits the guard above and returns.
            _homeCommandInFlight = true;
            _homeCommandStartedUtc = DateTime.UtcNow;
            SetStatus("Home command running...");

            bool completed;
            // In interpolation mode, command 10 is sent on a worker thread with the homing timeout
            // so the UI thread is not blocked. Otherwise the configured post-reset home sequence
            // runs instead.
            if (IsMultiAxisInterpolationMode())
            {
                completed = await Task.Run(() =>
                    serialManager.SendCommandSync(10, null, CMD_TIMEOUT_HOMING_MS));
                if (completed)
                {
                    ResetHomeCommandState();
                    SetStatus("Home completed");
                }
            }
            else
            {
                // When the config inputs are invalid, completed stays false and the flag is still
                // set, so the block at the end clears the guard and replaces this status.
                if (!TryReadMotionSystemConfigInputs(out MotionSystemConfigModel config, out string inputError))
                {
                    SetStatus(inputError);
                    completed = false;
                }
                else
                {
                    // This branch counts as completed once the awaited sequence returns; no result
                    // from it is checked.
                    await RunPostResetHomeSequenceAsync(config, false);
                    completed = true;
                    ResetHomeCommandState();
                }
            }

            // Only failure paths reach here with the flag still set. Clearing it lets the operator
            // retry.
            if (!completed && _homeCommandInFlight)
            {
                // ACK timeout / failure: unlock UI guard for next retry.
                ResetHomeCommandState();
                SetStatus("Home command timeout or failed");
            }
        }
        #region 手动对焦 (Run To Selected ROI)



        /// <summary>
        /// 手动触发接口：移动到选中 ROI，并抓拍该 ROI。
        /// </summary>
        private void btnRunToSelectedRoiClick()
        {
            // 1. 获取选中的行
            if (dgvRoi.CurrentRow == null)
            {
                MessageBox.Show("请先选择一个ROI");
                return;
            }
            // 2. 获取目标物理坐标
            var cellMx = dgvRoi.CurrentRow.Cells["colMx"].Value;
            var cellMy = dgvRoi.CurrentRow.Cells["colMy"].Value;
            var roiId = dgvRoi.CurrentRow.Cells["colId"].Value;
            var roiName = dgvRoi.CurrentRow.Cells["colName"].Value;

            // The cells are converted to text and parsed with the current culture. Empty or
            // non-numeric values stop here, before any packet is built.
            if (!double.TryParse(Convert.ToString(cellMx), out double targetMx) ||
                !double.TryParse(Convert.ToString(cellMy), out double targetMy))
            {
                MessageBox.Show("ROI Mx/My is invalid.");
                return;
            }

            // Mx/My are rounded to whole pulses with Math.Round's default midpoint-to-even rule,
            // so 2.5 becomes 2 and 3.5 becomes 4.
            int targetMxPulse = (int)Math.Round(targetMx);
            int targetMyPulse = (int)Math.Round(targetMy);

            // The 9 bytes are the leading 0x0F byte followed by two 4-byte values, X then Y,
            // written by WriteInt32BE, which moves idx forward through ref.
            byte[] moveData = new byte[9];
            int idx = 0;
            moveData[idx++] = 0x0F;
            WriteInt32BE(moveData, ref idx, targetMxPulse);
            WriteInt32BE(moveData, ref idx, targetMyPulse);

            // The payload is built first, but nothing is sent unless EnsureSerialConnected
            // succeeds.
            if (!EnsureSerialConnected())
            {
                return;
            }

            // Command 9 is sent synchronously on the UI thread. The image is captured only after
            // the send reports success; a failed send leaves the status unchanged.
            bool movePacketSent = serial.SendCommandSync(9, moveData, CMD_TIMEOUT_MS);
            if (movePacketSent)
            {
                bool captured = UserVisionControl.CaptureForRoiUpdate();
                if (captured)
                {
                    SetStatus($"Move to ROI[{roiId}-{roiName}] + update image");
                }
                else
                {
                    SetStatus($"Move to ROI[{roiId}-{roiName}] (capture failed)");
                }
            }
        }
        #endregion

        /// <summary>
        /// Every cell of every data row is set to 0, including the Vx..My columns. The new-row
        /// placeholder is skipped so no empty row is turned into data.
        /// </summary>
        private void btnClearMatrixToZeroClick()
        {
            foreach (DataGridViewRow row in dgvMatrixPoints.Rows)
            {
                if (row.IsNewRow) continue;

                foreach (DataGridViewCell cell in row.Cells)
                    cell.Value = 0;
            }
        }
        /// <summary>
        /// Copies the latest selected vision centre into the current row's Vx/Vy. Unlike the test
        /// methods, there is no NaN check here.
        /// </summary>
        private void btnAddVxyClick()
        {
            var dgv = dgvMatrixPoints;
            if (dgv.CurrentRow == null || dgv.CurrentRow.IsNewRow)
            {
                MessageBox.Show("Please select a matrix row first.");
                return;
            }

            var row = dgv.CurrentRow;
            row.Cells["Vx"].Value = latestSelectedCvCenterX;
            row.Cells["Vy"].Value = latestSelectedCvCenterY;
        }

        /// <summary>
        /// Stores the current machine position as the current row's Mx/My, pairing it with whatever
        /// vision or world values that row already holds.
        /// </summary>
        private void btnAddMxyClick()
        {
            var dgv = dgvMatrixPoints;
            if (dgv.CurrentRow == null || dgv.CurrentRow.IsNewRow)
            {
                MessageBox.Show("Please select a matrix row first.");
                return;
            }

            var row = dgv.CurrentRow;
            row.Cells["Mx"].Value = machinePos.X;
            row.Cells["My"].Value = machinePos.Y;
        }

        /// <summary>
        /// Copies the Mat row by row into nested lists, reading each element as double, so it can
        /// be serialised. A null or empty Mat gives null.
        /// </summary>
        private List<List<double>> MatToList(Mat m)
        {
            if (m == null || m.Empty()) return null;

            var result = new List<List<double>>();
            for (int row = 0; row < m.Rows; row++)
            {
                var rowList = new List<double>();
                for (int col = 0; col < m.Cols; col++)
                {
                    rowList.Add(m.At<double>(row, col));
                }
                result.Add(rowList);
            }
            return result;
        }
        // 结果暂存到 affineData（类型 AffineData） 
        private void btnCalAffineMatrixClick()
        {
            // The name of the selected tab picks the matrix. A tab with any other name does
            // nothing.
            if (tabCalAffine.SelectedTab.Name == "tabpageV2W")
            {
                CalMatrixV2W();
            }
            if (tabCalAffine.SelectedTab.Name == "tabpageV2M")
            {
                CalMatrixV2M();
            }
            if (tabCalAffine.SelectedTab.Name == "tabpageW2M")
            {
                CalMatrixW2M();
            }
        }
        /// <summary>
        /// Uses the same tab-name dispatch as the calculation button, so a test always checks the
        /// matrix of the visible tab.
        /// </summary>
        private void btnTestMatrixClick()
        {
            if (tabCalAffine.SelectedTab.Name == "tabpageV2W")
            {
                TestMatrixV2W();
            }
            if (tabCalAffine.SelectedTab.Name == "tabpageV2M")
            {
                TestMatrixV2M();
            }
            if (tabCalAffine.SelectedTab.Name == "tabpageW2M")
            {
                TestMatrixW2M();
            }
        }

        /// <summary>
        /// If ComputeAffine returns null, affineData is not touched. Otherwise only the V-to-W
        /// field is replaced, and the other two matrices stay as they were.
        /// </summary>
        private void CalMatrixV2W()
        {
            var matrix = ComputeAffine(MatrixDir.MATRIX_V2W);
            if (matrix == null)
            {
                return;
            }
            if (affineData == null)
            {
                affineData = new AffineData();
            }

            // 存入 JSON 结构数据
            affineData.affineMatrixVtoW = MatToList(matrix);
            // 打印用于验证
            lblMatrixV2W.Text = MatrixToLabelString(affineData.affineMatrixVtoW);
        }

        /// <summary>
        /// Same flow as V2W, but stores the vision-to-machine matrix and its label.
        /// </summary>
        private void CalMatrixV2M()
        {
            var matrix = ComputeAffine(MatrixDir.MATRIX_V2M);
            if (matrix == null)
            {
                return;
            }
            if (affineData == null)
            {
                affineData = new AffineData();
            }
            affineData.affineMatrixVtoM = MatToList(matrix);
            lblMatrixV2M.Text = MatrixToLabelString(affineData.affineMatrixVtoM);
        }

        /// <summary>
        /// Same flow as V2W, but stores the world-to-machine matrix and its label.
        /// </summary>
        private void CalMatrixW2M()
        {
            var matrix = ComputeAffine(MatrixDir.MATRIX_W2M);
            if (matrix == null)
            {
                return;
            }
            if (affineData == null)
            {
                affineData = new AffineData();
            }
            affineData.affineMatrixWtoM = MatToList(matrix);
            lblMatrixW2M.Text = MatrixToLabelString(affineData.affineMatrixWtoM);
        }
        #region 标定文件读写
        /// <summary>
        /// A blank path, such as a cancelled dialog, saves nothing.
        /// </summary>
        private void btnSaveAffineToFileClick()
        {
            string filePath = SelectJsonFilePathToSave(dataDir, "default_affine.json", "JSON Files (*.json)|*.json|All Files (*.*)|*.*");
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }
            SaveAffineToFile(filePath);

        }

        /// <summary>
        /// Loading happens only on OK. Errors are reported inside LoadAffineFromJson.
        /// </summary>
        private void btnLoadAffineFromFileClick()
        {
            using var openFileDialog = new OpenFileDialog
            {
                Filter = "JSON Files (*.json)|*.json",
                InitialDirectory = dataDir
            };

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                LoadAffineFromJson(openFileDialog.FileName);
            }

        }

        private void SaveAffineToFile(string filePath)
        {
            try
            {
                if (affineData == null)
                {
                    affineData = new AffineData();
                }
                
                // 从DataGridView中读取点数据
                affineData.Points = new List<MatrixPointData>();

                foreach (DataGridViewRow row in dgvMatrixPoints.Rows)
                {
                    if (!row.IsNewRow && row.Cells["Vx"].Value != null)
                    {
                        var point = new MatrixPointData
                        {
                            Vx = Convert.ToDouble(row.Cells["Vx"].Value),
                            Vy = Convert.ToDouble(row.Cells["Vy"].Value),
                            Wx = Convert.ToDouble(row.Cells["Wx"].Value),
                            Wy = Convert.ToDouble(row.Cells["Wy"].Value),
                            Mx = Convert.ToDouble(row.Cells["Mx"].Value),
                            My = Convert.ToDouble(row.Cells["My"].Value)
                        };
                        affineData.Points.Add(point);
                    }
                }

                // Default naming is used, so the JSON keys match the AffineData property names
                // that LoadAffineFromJson reads back.
                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(affineData, options);
                File.WriteAllText(filePath, jsonString);

                MessageBox.Show("保存成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存失败: " + ex.Message);
            }
        }
        /// <summary>
        /// Invalid JSON or a read error throws and is caught below. Deserialize returns null only
        /// for a JSON null document.
        /// </summary>
        private void LoadAffineFromJson(string filePath)
        {
            try
            {
                string jsonString = File.ReadAllText(filePath);

                AffineData data = JsonSerializer.Deserialize<AffineData>(jsonString);

                if (data == null)
                {
                    MessageBox.Show("文件解析失败");
                    return;
                }

                // affineData is replaced before the grid is refilled, so a failure later in this
                // block leaves the new data without the matching grid rows.
                affineData = data;

                // ⭐️ 清空表格
                dgvMatrixPoints.Rows.Clear();

                // ⭐️ 填充Points
                if (affineData.Points != null)
                {
                    foreach (var p in affineData.Points)
                    {
                        // Values are added in Vx, Vy, Wx, Wy, Mx, My order, which relies on the
                        // grid columns being in that order.
                        dgvMatrixPoints.Rows.Add(
                            p.Vx, p.Vy,
                            p.Wx, p.Wy,
                            p.Mx, p.My
                        );
                    }
                }

                // ⭐️ 生成行号
                for (int i = 0; i < dgvMatrixPoints.Rows.Count; i++)
                {
                    // Row headers are numbered from 1 to match the point order in the file.
                    dgvMatrixPoints.Rows[i].HeaderCell.Value = (i + 1).ToString();
                }

                // ⭐️ 刷新矩阵显示
                RefreshMatrixLabels();

                MessageBox.Show("加载成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载失败: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Needs at least two rows of three values each. Fewer than two rows give an empty label,
        /// and any third row is not shown. Each value is right-aligned in 8 characters with 4
        /// decimals, so 1 becomes "  1.0000".
        /// </summary>
        private string MatrixToLabelString(List<List<double>> m)
        {
            if (m == null || m.Count < 2)
            {
                return "";
            }
            return
            $"{m[0][0],8:F4} {m[0][1],8:F4} {m[0][2],8:F4}\r\n" +
            $"{m[1][0],8:F4} {m[1][1],8:F4} {m[1][2],8:F4}";
        }

        /// <summary>
        /// Needs a non-null affineData. A matrix that is null shows as an empty label.
        /// </summary>
        private void RefreshMatrixLabels()
        {
            lblMatrixV2W.Text = MatrixToLabelString(affineData.affineMatrixVtoW);
            lblMatrixV2M.Text = MatrixToLabelString(affineData.affineMatrixVtoM);
            lblMatrixW2M.Text = MatrixToLabelString(affineData.affineMatrixWtoM);
        }
        #endregion
        #region 标定结果测试
        /// <summary>
        /// NaN in the selected centre means there is no valid vision point yet. The result is shown
        /// as world coordinates with 4 decimals.
        /// </summary>
        private void TestMatrixV2W()
        {
            if (double.IsNaN(latestSelectedCvCenterX) ||
                double.IsNaN(latestSelectedCvCenterY))
            {
                MessageBox.Show("No valid vision coordinate");
                return;
            }
            if (affineData.affineMatrixVtoW == null)
            {
                MessageBox.Show("矩阵未初始化");
                return;
            }
            var matrixPoint = AffineTransformV2W(latestSelectedCvCenterX, latestSelectedCvCenterY);
            lblTestV2W.Text = $"W_X:{matrixPoint.X:F4}  W_Y:{matrixPoint.Y:F4}";
        }
        /// <summary>
        /// Same checks as the V2W test, but maps the selected centre through AffineTransformV2M
        /// into machine coordinates.
        /// </summary>
        private void TestMatrixV2M()
        {
            if (double.IsNaN(latestSelectedCvCenterX) ||
                double.IsNaN(latestSelectedCvCenterY))
            {
                MessageBox.Show("No valid vision coordinate");
                return;
            }
            if (affineData.affineMatrixVtoM == null)
            {
                MessageBox.Show("矩阵未初始化");
                return;
            }
            var matrixPoint = AffineTransformV2M(latestSelectedCvCenterX, latestSelectedCvCenterY);
            lblTestV2M.Text = $"M_X:{matrixPoint.X:F4}  M_Y:{matrixPoint.Y:F4}";
        }

        /// <summary>
        /// Unlike the two vision tests, this one asks the user for a world point instead of using
        /// the selected centre.
        /// </summary>
        private void TestMatrixW2M()
        {
            if (affineData.affineMatrixWtoM == null)
            {
                MessageBox.Show("矩阵未初始化");
                return;
            }

            string input = Microsoft.VisualBasic.Interaction.InputBox(
                "请输World 坐标（格式：X,Y）\n例如：100.5,200.25",
                "输入World坐标",
                "0,0");

            // InputBox returns an empty string on Cancel, so Cancel ends here without a message.
            if (string.IsNullOrWhiteSpace(input)) return;

            // The numbers are read with the invariant culture, so the decimal point is always '.'
            // whatever the system's separator, and the ',' only separates X from Y.
            string[] parts = input.Split(',');
            // Exactly one comma is allowed. "100.5,200.25" gives x=100.5 and y=200.25, while
            // "1,2,3" or "1.5" is rejected.
            if (parts.Length != 2 ||
                !double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double x) ||
                !double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double y))
            {
                MessageBox.Show("输入格式错误，请输入：X,Y");
                return;
            }
            // The point is mapped directly with the stored W-to-M list through ApplyAffine.
            var matrixPoint = ApplyAffine(affineData.affineMatrixWtoM, x, y);
            lblTestW2M.Text = $"M_X:{matrixPoint.X:F4}  M_Y:{matrixPoint.Y:F4}";
        }
        #endregion
        #region ROI按钮操作
        /// <summary>
        /// Turns a measured ROI feature into a detection rule that enables shape, area, circularity
        /// and aspect checks around the taught values. A null or invalid feature gives a default
        /// DetectRule with none of these fields set here.
        /// </summary>
        private DetectRule BuildRuleByFeature(RoiFeature f)
        {
            var rule = new DetectRule();

            if (f == null || !f.IsValid)
            {
                return rule;
            }

            // 1. 形状匹配：按 ROI 特征的形状类型
            rule.EnableShapeMatch = true;
            rule.ExpectedShape = f.ShapeType;

            // 2. 面积检测：面积范围直接由 ROI 自动生成
            rule.EnableArea = true;
            // The area is floored at 1 so the range is never zero; an area of 0 gives 0.8 to 1.2.
            double actualArea = Math.Max(1, f.Area);
            // The bounds allow 20% either side of the measured value, so parts that vary slightly
            // from the taught one still pass. Example: an area of 250 gives 200 to 300.
            rule.MinArea = actualArea * 0.8;
            rule.MaxArea = actualArea * 1.2;

            // 3. 圆度检测：下限直接由 ROI 自动生成
            rule.EnableCircularity = true;
            // Only a lower circularity bound is set, at 80% of the measured value; 0.9 gives 0.72.
            // It is clamped to be no less than 0.
            rule.MinCircularity = Math.Max(0.0, f.Circularity * 0.8);

            // 4. 长宽比检测：长宽比例检测直接由 ROI 自动生成
            rule.EnableAspectRatio = true;
            // The aspect is floored at 0.01 before scaling, so 2.0 gives a range of 1.6 to 2.4.
            double actualAspect = Math.Max(0.01, f.Aspect);
            rule.MinAspect = actualAspect * 0.8;
            rule.MaxAspect = actualAspect * 1.2;

            // The taught centre is stored as the reference centre for the rule.
            rule.StandardCenterX = f.Center.X;
            rule.StandardCenterY = f.Center.Y;

            return rule;
        }

        /// <summary>
        /// The first ROI gets ROI_NAME_PCB when no ROI has a PCB-like name. Later ones get the
        /// material prefix with one more than the highest parsed index, or 0 when none parses;
        /// prefix0 and prefix2 lead to prefix3.
        /// </summary>
        private string BuildNextRoiName()
        {
            bool hasPcbRoi = roiList.Any(x => IsPcbRoiName(x.Name));
            if (!hasPcbRoi)
            {
                return ROI_NAME_PCB;
            }

            int nextMaterialIndex = roiList
                .Select(x => ParseMaterialRoiNameIndex(x.Name))
                .Where(i => i >= 0)
                .DefaultIfEmpty(-1)
                .Max() + 1;

            return $"{ROI_NAME_MATERIAL_PREFIX}{nextMaterialIndex}";
        }

        /// <summary>
        /// Matches the trimmed name, ignoring case, against ROI_NAME_PCB and three other fixed
        /// spellings.
        /// </summary>
        private static bool IsPcbRoiName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            string trimmed = name.Trim();
            return trimmed.Equals(ROI_NAME_PCB, StringComparison.OrdinalIgnoreCase) ||
                   trimmed.Equals("PCBM", StringComparison.OrdinalIgnoreCase) ||
                   trimmed.Equals("PCBMark", StringComparison.OrdinalIgnoreCase) ||
                   trimmed.Equals("Mark", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the number after the material prefix, or -1 when the name does not match. The
        /// prefix alone counts as index 0, spaces after the prefix are trimmed, and text that is
        /// not an integer gives -1.
        /// </summary>
        private static int ParseMaterialRoiNameIndex(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return -1;
            }

            string trimmed = name.Trim();
            if (trimmed.StartsWith(ROI_NAME_MATERIAL_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                string indexText = trimmed.Substring(ROI_NAME_MATERIAL_PREFIX.Length).Trim();
                if (indexText.Length == 0)
                {
                    return 0;
                }
                return int.TryParse(indexText, out int parsed) ? parsed : -1;
            }

            return -1;
        }

        /// <summary>
        /// 依据 Id 顺序强制规范命名：最小Id=PCBROI，其余=MROI0..N
        /// </summary>
        private void NormalizeRoiNamingRules(bool updateUi = true)
        {
            // Names are assigned by ascending Id, not by list order: Ids 3, 5 and 9 become
            // ROI_NAME_PCB, prefix0 and prefix1. Renaming changes the roiList objects themselves,
            // since ordered holds the same references.
            if (roiList.Count == 0)
            {
                return;
            }

            // 按 Id 顺序重新分配 Name
            var ordered = roiList.OrderBy(x => x.Id).ToList();
            bool changed = false;
            for (int i = 0; i < ordered.Count; i++)
            {
                var expectedName = (i == 0) ? ROI_NAME_PCB : $"{ROI_NAME_MATERIAL_PREFIX}{i - 1}";
                // The comparison ignores case, so a name that differs only in case is left as it
                // is and does not count as a change.
                if (!string.Equals(ordered[i].Name, expectedName, StringComparison.OrdinalIgnoreCase))
                {
                    ordered[i].Name = expectedName;
                    changed = true;
                }
            }

            if (!changed)
            {
                return;
            }

            // With updateUi false the caller refreshes the bindings itself, as LoadRoisFromJson
            // does after renaming.
            if (!updateUi)
            {
                return;
            }

            // 刷新绑定源
            bsRoi.ResetBindings(false);
            RefreshRoiComboColumns();
            SetStatus("ROI names normalized: PCBROI + MROIx");
        }

        /// <summary>
        /// The ROI rectangle and its feature come from the vision control. Its error message is
        /// shown when no usable ROI is selected.
        /// </summary>
        private void btnAddRoiClick()
        {
            if (!UserVisionControl.TryGetCurrentRoiResult(out Rectangle currentUIRect, out RoiFeature f, out string errMsg))
            {
                MessageBox.Show(errMsg, "Add ROI", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // 创建新的检测规则，并根据 ROI 内图像特征自动设置规则参数
            var rule = BuildRuleByFeature(f);

            // 创建新的 ROI 对象
            int autoId = roiList.Count == 0 ? 1 : roiList.Max(x => x.Id) + 1;
            // The name comes from BuildNextRoiName, not from Id-order normalisation, so after
            // deletions the names may not follow Id order until NormalizeRoiNamingRules runs.
            string autoName = BuildNextRoiName();

            var newRoi = new VisionROIDefine
            {
                Id = autoId,
                Name = autoName,
                X = currentUIRect.X,
                Y = currentUIRect.Y,
                Width = currentUIRect.Width,
                Height = currentUIRect.Height,
                Mx = machinePos.X,
                My = machinePos.Y,
                Rule = rule,
                Feature = f
            };

            // 添加到绑定列表
            roiList.Add(newRoi);

            // 通知 BindingSource 数据变更
            bsRoi.ResetBindings(false);

            // 设置 DataGridView 当前选中行
            int index = roiList.Count - 1;
            // The new ROI is the last list item. The bound grid should show it as the last row,
            // and the bounds check avoids selecting a row the grid does not have yet.
            if (index >= 0 && index < dgvRoi.Rows.Count)
            {
                dgvRoi.ClearSelection();
                dgvRoi.Rows[index].Selected = true;
                dgvRoi.CurrentCell = dgvRoi.Rows[index].Cells[0];
            }

            // 绑定到右侧属性窗口（直接关联到规则）
            pgRoiRule.SelectedObject = newRoi.Rule;

            // 立刻刷新 PropertyGrid 显示
            pgRoiRule.Refresh();

            // 新增成功后刷新 ROI 名称下拉，供规则集使用
            bsRoi.ResetBindings(false);
            RefreshRoiComboColumns();
        }

        /// <summary>
        /// Deleting does not rename the remaining ROIs. The first row is then selected and its rule
        /// shown, or the property grid is cleared when the list is empty.
        /// </summary>
        private void btnDeleteRoiClick()
        {
            var roi = dgvRoi.CurrentRow?.DataBoundItem as VisionROIDefine;

            if (roi == null)
            {
                MessageBox.Show("请先选择要删除的ROI");
                return;
            }

            if (MessageBox.Show(
                $"确定删除 {roi.Name} 吗？",
                "删除ROI",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            // 删除
            roiList.Remove(roi);
            bsRoi.ResetBindings(false);

            // 删除后让表格重新选择第一项
            if (roiList.Count > 0)
            {
                dgvRoi.ClearSelection();
                dgvRoi.Rows[0].Selected = true;
                dgvRoi.CurrentCell = dgvRoi.Rows[0].Cells[0];

                pgRoiRule.SelectedObject = roiList[0].Rule;
            }
            else
            {
                pgRoiRule.SelectedObject = null;
            }

            pgRoiRule.Refresh();
        }
        /// <summary>
        /// The success message is shown after SaveRoisToJson returns, and that method does not
        /// catch exceptions itself.
        /// </summary>
        private void btnSaveRoiToFileClick()
        {
            string filePath = SelectJsonFilePathToSave(dataDir, "default_roi.json", "JSON 文件 (*.json)|*.json|所有文件 (*.*)|*.*");
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            SaveRoisToJson(filePath);
            MessageBox.Show("ROI保存成功");
        }

        private void btnLoadRoiFromFileClick()
        {
            using var ofd = new OpenFileDialog
            {
                Filter = "JSON 文件|*.json",
                InitialDirectory = dataDir
            };

            if (ofd.ShowDialog() != DialogResult.OK)
                return;


            LoadRoisFromJson(ofd.FileName);
            MessageBox.Show("ROI加载成功");

        }
        /// <summary>
        /// Only Id, name, rectangle, machine position and rule are written, not the measured
        /// feature. A null rule is saved as a default DetectRule.
        /// </summary>
        private void SaveRoisToJson(string filePath)
        {
            // 使用主界面的 roiList 作为 ROI 数据源
            var root = new RoiConfigFile
            {
                Items = roiList.Select(x => new RoiConfigItem
                {
                    Id = x.Id,
                    Name = x.Name,
                    X = x.X,
                    Y = x.Y,
                    Width = x.Width,
                    Height = x.Height,
                    Mx = x.Mx,
                    My = x.My,
                    Rule = x.Rule ?? new DetectRule()
                }).ToList()
            };

            var options = new JsonSerializerOptions
            {
                WriteIndented = true
            };
            // Enums are written as their names, and the loader registers the same converter to
            // read them back.
            options.Converters.Add(new JsonStringEnumConverter());

            string json = JsonSerializer.Serialize(root, options);
            File.WriteAllText(filePath, json);
        }

        /// <summary>
        /// A missing file throws FileNotFoundException. A JSON null document becomes an empty
        /// configuration, and roiList is cleared before the items are added back.
        /// </summary>
        private void LoadRoisFromJson(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("File not found", filePath);

            var options = new JsonSerializerOptions();
            options.Converters.Add(new JsonStringEnumConverter());

            string json = File.ReadAllText(filePath);
            var root = JsonSerializer.Deserialize<RoiConfigFile>(json, options);

            if (root == null)
                root = new RoiConfigFile();

            roiList.Clear();

            foreach (var item in root.Items)
            {
                roiList.Add(new VisionROIDefine
                {
                    Id = item.Id,
                    Name = item.Name,
                    X = item.X,
                    Y = item.Y,
                    Width = item.Width,
                    Height = item.Height,
                    Mx = item.Mx,
                    My = item.My,
                    Rule = item.Rule ?? new DetectRule(),
                    Feature = new RoiFeature() // 本地恢复阶段没有视觉结果，临时置空
                });
            }

            // 配置来源可能是旧名称/异常名称，统一强制规范
            NormalizeRoiNamingRules(updateUi: false);

            bsRoi.ResetBindings(false);
            // The selection is queued with BeginInvoke so it runs after the grid has handled the
            // binding reset. It checks that rows and columns exist before selecting the first row.
            this.BeginInvoke(new Action(() =>
            {
                // 如果 ROI 列表中至少有一项，就选中第一项
                if (dgvRoi.Rows.Count > 0 &&
                    dgvRoi.Columns.Count > 0 &&
                    roiList.Count > 0)
                {
                    dgvRoi.ClearSelection();
                    dgvRoi.Rows[0].Selected = true;
                    dgvRoi.CurrentCell = dgvRoi.Rows[0].Cells[0];

                    // 恢复规则显示
                    pgRoiRule.SelectedObject = roiList[0].Rule;
                }
                else
                {
                    pgRoiRule.SelectedObject = null;
                }

                // 刷新属性网格显示
                pgRoiRule.Refresh();
            }));
        }

        /// <summary>
        /// Returns the first ROI with a matching Id, or Rectangle.Empty when none has it.
        /// </summary>
        private Rectangle GetRoiRectById(int id)
        {
            var roi = roiList.FirstOrDefault(x => x.Id == id);
            if (roi != null)
            {
                return new Rectangle(roi.X, roi.Y, roi.Width, roi.Height);
            }
            return Rectangle.Empty; // 不存在
        }

        /// <summary>
        /// Saturates instead of wrapping: 3,000,000,000 becomes int.MaxValue.
        /// </summary>
        private static int ClampToInt32(long value)
        {
            if (value > int.MaxValue)
            {
                return int.MaxValue;
            }
            if (value < int.MinValue)
            {
                return int.MinValue;
            }
            return (int)value;
        }

        /// <summary>
        /// Multiplies the pixel offset by the pulse-per-pixel ratio, rounds, then applies the axis
        /// sign. With a ratio of 8, 12.4 px gives 99.2, which rounds to 99, or -99 with sign -1.
        /// </summary>
        private int PixelOffsetToPulse(double offsetPixel, int axisSign)
        {
            double pulsePerPixel = GetPulsePerPixelRatio();
            int pulse = (int)Math.Round(offsetPixel * pulsePerPixel);
            return ClampToInt32(pulse * axisSign);
        }

        /// <summary>
        /// Negation goes through long, so int.MinValue maps to int.MaxValue instead of overflowing;
        /// 150 becomes -150.
        /// </summary>
        private static int VisionDxToMachineDxOnMcu(int dxPulse)
        {
            // X 方向取反后下发
            return ClampToInt32(-(long)dxPulse);
        }

        private static int VisionDyToMachineDyOnMcu(int dyPulse)
        {
            // Y 方向保持视觉计算结果原样下发
            return dyPulse;
        }

        /// <summary>
        /// Without an open, connected port nothing is sent, false is returned, and the status shows
        /// the values that would have been sent. The angle is carried in tenths of a degree, so 125
        /// is shown as 12.5deg.
        /// </summary>
        private bool SendSetRoiOffsetPacket(int requestedRoiId, int roiId, int dxPulse, int dyPulse, int dAngleX10, string statusPrefix)
        {
            if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
            {
                SetStatus($"{statusPrefix} ready (no MCU): dX={dxPulse}, dY={dyPulse}, dA={dAngleX10 / 10.0:F1}deg");
                return false;
            }

            // SetRoiOffset 扩展包（命令 8）：
            // [0]=1, [1]=1, [2..5]requestedRoiId, [6..9]roiId, [10..13]dx, [14..17]dy, [18..21]dAngle*10
            byte[] data = new byte[22];
            // The 22 bytes are two header bytes plus five 4-byte integers, written in the order
            // the MCU expects.
            int idx = 0;
            data[idx++] = ROI_OFFSET_RECORD_TYPE;
            data[idx++] = ROI_OFFSET_RECORD_TOTAL_COUNT;
            WriteInt32BE(data, ref idx, requestedRoiId);
            WriteInt32BE(data, ref idx, roiId);
            WriteInt32BE(data, ref idx, dxPulse);
            WriteInt32BE(data, ref idx, dyPulse);
            WriteInt32BE(data, ref idx, dAngleX10);

            // Command 8 uses its own ROI offset timeout. The return value reflects only whether
            // this send succeeded.
            bool ok = serial.SendCommandSync(8, data, ROI_OFFSET_SEND_TIMEOUT_MS);
            if (ok)
            {
                SetStatus($"{statusPrefix} sent reqRoi={requestedRoiId}, roi={roiId}, dX={dxPulse}, dY={dyPulse}, dA={dAngleX10 / 10.0:F1}deg");
                return ok;
            }

            SetStatus($"{statusPrefix} send failed reqRoi={requestedRoiId}, roi={roiId}");
            return ok;
        }

        /// <summary>
        /// An invalid feature returns false without sending anything. Callers such as
        /// HandleRoiOffsetRequestFromMcu then fall back to a zero reply.
        /// </summary>
        private bool TrySendSetRoiOffsetToMcu(int requestedRoiId, int roiId, RoiFeature feature)
        {
            if (feature == null || !feature.IsValid)
            {
                SetStatus("Set ROI offset skipped: invalid feature");
                return false;
            }

            int dxPulse = PixelOffsetToPulse(feature.OffsetX, ROI_OFFSET_SIGN_X);
            int dyPulse = PixelOffsetToPulse(feature.OffsetY, ROI_OFFSET_SIGN_Y);
            // The angle offset is scaled by 10 and rounded, so 3.14 degrees becomes 31.
            int dAngleX10 = ClampToInt32((long)Math.Round(feature.AngleOffset * 10.0));
            return SendSetRoiOffsetPacket(requestedRoiId, roiId, dxPulse, dyPulse, dAngleX10, "Set ROI offset");
        }

        /// <summary>
        /// An invalid payload gets no reply at all. When vision is off, or evaluation does not send
        /// a reply, a zero offset is sent instead, so the MCU gets an answer whenever the port is
        /// connected.
        /// </summary>
        private void HandleRoiOffsetRequestFromMcu(byte[] payload)
        {
            if (!TryParseRoiOffsetRequestPayload(payload, out int requestedRoiId))
            {
                SetStatus("ROI offset request ignored: invalid payload");
                return;
            }

            if (!IsRoiOffsetRuntimeEnabled())
            {
                SendZeroRoiOffsetToMcu(requestedRoiId, "ROI offset disabled");
                return;
            }

            // The requested Id is passed as both the request Id and the ROI Id, and sendToMcu
            // makes the evaluation send its own offset packet.
            bool replied = EvaluateRoiById(requestedRoiId, requestedRoiId, showUiMessage: false, sendToMcu: true);
            if (!replied)
            {
                SendZeroRoiOffsetToMcu(requestedRoiId, "ROI offset fallback");
            }
        }

        /// <summary>
        /// Byte 0 is not inspected. The Id is built by ParseInt32Be from bytes 1 to 4, and zero or
        /// negative Ids are rejected.
        /// </summary>
        private static bool TryParseRoiOffsetRequestPayload(byte[] payload, out int requestedRoiId)
        {
            requestedRoiId = 0;

            // Payload must be at least 5 bytes long.
            const int minimalPayloadLen = 5;
            if (payload == null || payload.Length < minimalPayloadLen)
            {
                return false;
            }

            // ROI offset request always carries requestedRoiId in bytes[1..4].
            requestedRoiId = ParseInt32Be(payload[1], payload[2], payload[3], payload[4]);
            return requestedRoiId > 0;
        }

        private bool IsRoiOffsetRuntimeEnabled()
        {
            // Both the _visionEnabled flag and the checkbox must be on. A null checkbox counts as
            // off.
            return _visionEnabled && (checkBoxVisionEnabled?.Checked ?? false);
        }

        /// <summary>
        /// Sends roiId 0 with all offsets at zero. On success its status replaces the one set by
        /// SendSetRoiOffsetPacket.
        /// </summary>
        private bool SendZeroRoiOffsetToMcu(int requestedRoiId, string reason)
        {
            bool sent = SendSetRoiOffsetPacket(
                requestedRoiId,
                roiId: 0,
                dxPulse: 0,
                dyPulse: 0,
                dAngleX10: 0,
                statusPrefix: reason);
            if (sent)
            {
                SetStatus($"{reason}: replied zero ROI offset for reqRoi={requestedRoiId}");
            }
            return sent;
        }
        #endregion
    }
}
