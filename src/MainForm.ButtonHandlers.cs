/*
 * Button and mouse handlers of the main form that turn operator actions into ROI evaluations,
 * task-point table edits and commands sent to the MCU over the serial link. ROI evaluation
 * captures a frame, measures a saved region against its rule, and writes the measured feature back
 * into the bound ROI list. It can also forward an offset to the MCU. The program-slot run handlers
 * first check the reset and test-slot guards and then send a run command. If that fails, they may
 * stop and retry, or download the slots and retry once. Pause, stop and resume share
 * SendSystemShortCommand and the Mark helpers, which change the per-slot UI states in
 * _programSlotUiStates only after the MCU accepts the command.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Looks up the ROI, captures a frame, measures it with its saved rule and judges the
        /// result. It returns false on a missing ROI, an empty rectangle, a failed measurement or a
        /// failed rule, and errorMessage says which. currentFeature stays null on every failure
        /// before the measurement succeeds. baseRoi is returned even on failure, and is null only
        /// when the Id is unknown. showUiMessage chooses between a dialog and a status-bar line for
        /// each early failure.
        /// </summary>
        private bool TryEvaluateRoiFeatureById(int roiId, bool showUiMessage, out VisionROIDefine baseRoi, out RoiFeature currentFeature, out string errorMessage)
        {
            // With duplicate Ids the first matching ROI in roiList is used.
            baseRoi = roiList.FirstOrDefault(x => x.Id == roiId);
            currentFeature = null;
            errorMessage = string.Empty;
            if (baseRoi == null)
            {
                errorMessage = $"未找到ROI Id={roiId}";
                if (showUiMessage)
                {
                    MessageBox.Show(errorMessage);
                }
                else
                {
                    SetStatus("Auto ROI failed: " + errorMessage);
                }
                return false;
            }

            // The grid row is selected before any capture, so it stays selected even when a later
            // step fails.
            SelectRoiInGrid(roiId);
            Rectangle roiRect = GetRoiRectById(roiId);
            if (roiRect.IsEmpty)
            {
                errorMessage = $"ROI Id={roiId} region invalid";
                if (showUiMessage)
                {
                    MessageBox.Show(errorMessage);
                }
                else
                {
                    SetStatus("Auto ROI failed: " + errorMessage);
                }
                return false;
            }

            // A failed capture does not stop the evaluation; the measurement below runs on the
            // last frozen image, and only the status line reports it.
            if (!UserVisionControl.CaptureForRoiUpdate())
            {
                SetStatus($"ROI[{roiId}] capture update failed, use last frozen image");
            }
            UserVisionControl.ShowBaseRoiRect(roiRect);

            // GetRoiRectById is passed as a method group, so the vision control can resolve ROI
            // rectangles by Id while it builds the result. Success here means only that a
            // measurement was produced, not that the rule passed.
            if (!UserVisionControl.TryGetRoiResult(RoiSourceMode.SavedRoi, baseRoi.Rule, GetRoiRectById, roiId, out Rectangle resultRect, out RoiFeature feature, out string message))
            {
                errorMessage = message;
                if (showUiMessage)
                {
                    MessageBox.Show(message, "Evaluate ROI", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    SetStatus("Auto ROI evaluate failed: " + message);
                }
                return false;
            }

            currentFeature = feature;
            // Pass or fail is decided here, separately from the measurement, by checking the
            // feature against the ROI's own rule.
            bool passed = CvHelper.EvaluateRoiFeature(currentFeature, baseRoi.Rule);
            // The overlay is drawn at the ROI's stored bounds, not at the rectangle the
            // measurement returned.
            UserVisionControl.ShowEvaluateOverlay(new Rectangle(baseRoi.X, baseRoi.Y, baseRoi.Width, baseRoi.Height), currentFeature, baseRoi.Rule);
            // The feature is stored even when the rule fails, so the grid shows the latest
            // measurement after ResetBindings.
            baseRoi.Feature = currentFeature;
            bsRoi.ResetBindings(false);
            UserVisionControl.ShowEvaluateResultText(roiId, passed, currentFeature);
            if (!passed)
            {
                // A blank FailReason is replaced with a generic rule-failed message.
                errorMessage = string.IsNullOrWhiteSpace(currentFeature.FailReason) ? "ROI规则不通过" : currentFeature.FailReason;
                // When UI messages are on, no dialog is shown for a rule failure; the result text
                // drawn by ShowEvaluateResultText is the only sign of it.
                if (!showUiMessage)
                {
                    SetStatus("Auto ROI evaluate failed: " + errorMessage);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Evaluates one ROI and, only if it passes and sendToMcu is set, sends its feature as an
        /// offset to the MCU, returning the send result. requestedRoiId is used only for that send,
        /// and its default is 0.
        /// </summary>
        private bool EvaluateRoiById(int roiId, int requestedRoiId = 0, bool showUiMessage = true, bool sendToMcu = false)
        {
            if (!TryEvaluateRoiFeatureById(roiId, showUiMessage, out VisionROIDefine baseRoi, out RoiFeature currentFeature, out string errorMessage))
            {
                return false;
            }
            if (!sendToMcu)
            {
                return true;
            }
            return TrySendSetRoiOffsetToMcu(requestedRoiId, roiId, currentFeature);
        }

        /// <summary>
        /// Evaluates the ROI in the grid's current row with dialogs enabled and never sends
        /// anything to the MCU.
        /// </summary>
        private void btnEvaluateRoiClick()
        {
            VisionROIDefine baseRoi = dgvRoi.CurrentRow?.DataBoundItem as VisionROIDefine;
            if (baseRoi == null)
            {
                MessageBox.Show("请先在ROI列表中选中一个ROI");
                return;
            }
            EvaluateRoiById(baseRoi.Id, 0, true, false);
        }

        /// <summary>
        /// Replaces the selected ROI with the vision control's current selection: its rectangle, a
        /// rule built from the measured feature, and the current machine X and Y. Nothing changes
        /// if no row is selected or no current result exists.
        /// </summary>
        private void btnSetCurrentSelectionToSelectedRoiClick()
        {
            VisionROIDefine baseRoi = dgvRoi.CurrentRow?.DataBoundItem as VisionROIDefine;
            if (baseRoi == null)
            {
                MessageBox.Show("请先在ROI列表中选中一个ROI");
                return;
            }

            if (!UserVisionControl.TryGetCurrentRoiResult(out Rectangle screenRect, out RoiFeature currentFeature, out string errorMessage))
            {
                MessageBox.Show(errorMessage, "设置为当前ROI", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The rule is derived from this same feature, which is why the result text below
            // reports a pass without running an evaluation.
            DetectRule currentRule = BuildRuleByFeature(currentFeature);
            baseRoi.X = screenRect.X;
            baseRoi.Y = screenRect.Y;
            baseRoi.Width = screenRect.Width;
            baseRoi.Height = screenRect.Height;
            // Only the machine X and Y are recorded with the ROI; Z and R are not stored.
            baseRoi.Mx = machinePos.X;
            baseRoi.My = machinePos.Y;
            baseRoi.Rule = currentRule;
            baseRoi.Feature = currentFeature;
            // Bindings are reset before the row is reselected and the combo columns are refreshed,
            // so both see the new values.
            bsRoi.ResetBindings(false);
            SelectRoiInGrid(baseRoi.Id);
            RefreshRoiComboColumns();
            UserVisionControl.ShowEvaluateOverlay(new Rectangle(baseRoi.X, baseRoi.Y, baseRoi.Width, baseRoi.Height), currentFeature, currentRule);
            UserVisionControl.ShowEvaluateResultText(baseRoi.Id, true, currentFeature);
            SetStatus("ROI[" + baseRoi.Id + "] replaced with current selection");
        }

        private void btnProgramAddSelectedOpClick()
        {
            AddSelectedProgramOperation();
        }

        private void btnProgramSeqInsertClick()
        {
            InsertSelectedProgramOperationAbove();
        }

        private void btnProgramSeqDeleteClick()
        {
            DeleteSelectedProgramOperation();
        }

        /// <summary>
        /// The argument is a step: -1 moves the selected operation up one place, 1 moves it down.
        /// </summary>
        private void btnProgramSeqUpClick()
        {
            MoveSelectedProgramOperation(-1);
        }

        private void btnProgramSeqDownClick()
        {
            MoveSelectedProgramOperation(1);
        }

        private void btnProgramPointAddClick()
        {
            AddProgramPointRow();
        }
        private void btnProgramPointInsertClick()
        {
            InsertProgramPointAbove();
        }
        private void btnProgramPointDeleteClick()
        {
            DeleteSelectedProgramPoint();
        }
        /// <summary>
        /// Toggles the selection of every real row. The grid's placeholder new row is ignored when
        /// testing whether all rows are selected. If the grid holds only that placeholder, All over
        /// no rows is true, so the selection is just cleared and the clear message is shown.
        /// </summary>
        private void btnProgramPointSelectAllClick()
        {
            if (dgvProgramPoints.Rows.Count == 0) return;
            var allSelected = dgvProgramPoints.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).All(r => r.Selected);
            dgvProgramPoints.ClearSelection();
            if (!allSelected)
            {
                // The current cell is set before the rows are selected: moving the current cell
                // selects only its own row and would drop the others.
                dgvProgramPoints.CurrentCell = dgvProgramPoints.Rows[0].Cells[colProgramPointX.Name];
                foreach (DataGridViewRow row in dgvProgramPoints.Rows)
                {
                    if (!row.IsNewRow)
                    {
                        row.Selected = true;
                    }
                }
                SetStatus("Task points selected");
            }
            else
            {
                SetStatus("Task point selection cleared");
            }
        }
        /// <summary>
        /// A status line is shown only on success; this handler reports nothing on failure.
        /// </summary>
        private void btnProgramPointDownloadToMcuClick()
        {
            if (SaveProgramPointsSectionToConfigDefaultAndMcu())
            {
                SetStatus("点阵已保存并下载到MCU");
            }
        }
        private void btnProgramPointReadFromMcuClick()
        {
            ReadProgramPointsFromMcu();
        }
        private void btnProgramPointLoadFromLocalClick()
        {
            LoadProgramPointsFromLocal();
        }
        private void btnProgramReadFromMcuClick()
        {
            ReadActiveProgramSlotFromMcu();
        }
        private void btnProgramDownloadToMcuClick()
        {
            if (SaveActiveProgramSlotSectionToConfigDefaultAndMcu())
            {
                SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + "已保存并下载到MCU");
            }
        }
        private void btnProgramReadAllFromMcuClick()
        {
            LoadConfigDefaultFromMcu();
        }
        /// <summary>
        /// Reads the monitor statistics and then the global variables, passing false where the Read
        /// button passes true.
        /// </summary>
        private void btnProgramUsageStatFromMcuClick()
        {
            RefreshSystemMonitorStatsFromMcu();
            RefreshGlobalVariablesFromMcu(false);
        }
        private void btnClearSystemMonitorStatsClick()
        {
            ClearSystemMonitorStats();
        }
        private void btnGlobalVariablesReadClick()
        {
            RefreshGlobalVariablesFromMcu(true);
        }
        private void btnGlobalVariableWriteClick()
        {
            // Global variables are re-read only after a write succeeds.
            if (WriteSelectedGlobalVariableToMcu())
            {
                RefreshGlobalVariablesFromMcu(false);
            }
        }
        private void btnGlobalVariablesClearClick()
        {
            ClearGlobalVariablesOnMcu();
        }
        private void btnProgramSaveToFileClick()
        {
            SaveConfigDefaultToFileAndMcu();
        }
        private void btnProgramLoadFromFileClick()
        {
            LoadAllProgramsFromLocal();
        }
        private void btnProgramSaveSlotToLocalClick()
        {
            SaveActiveProgramSlotToLocal();
        }
        private void btnProgramLoadSlotFromLocalClick()
        {
            LoadActiveProgramSlotFromLocal();
        }
        /// <summary>
        /// Appends count points evenly spaced on the line from the start to the end, both ends
        /// included, with Z and R set to 0. For example, start X 0, end X 10 and count 3 give t of
        /// 0, 0.5 and 1, so X is 0, 5 and 10. Any field that does not parse as an int stops the
        /// handler before any row is added.
        /// </summary>
        private void btnProgramGeneratePointMatrixClick()
        {
            if (!int.TryParse(txtProgramPointStartX.Text.Trim(), out int sx) ||
                !int.TryParse(txtProgramPointStartY.Text.Trim(), out int sy) ||
                !int.TryParse(txtProgramPointEndX.Text.Trim(), out int ex) ||
                !int.TryParse(txtProgramPointEndY.Text.Trim(), out int ey))
            {
                MessageBox.Show("点阵参数输入错误");
                return;
            }

            // A zero or negative count from the numeric control is rejected before any row is
            // added.
            int count = (int)nudProgramPointCount.Value;
            if (count <= 0)
            {
                MessageBox.Show("点数必须大于0");
                return;
            }

            int oldCount = dgvProgramPoints.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                // With one point, t is 0 and only the start point is produced, which avoids
                // dividing by zero.
                double t = (count == 1) ? 0.0 : (double)i / (count - 1);
                // Math.Round uses round-half-to-even here. For example, start 0, end 5 and count 3
                // give 2.5 for the middle point, which becomes 2.
                int x = (int)Math.Round(sx + (ex - sx) * t);
                int y = (int)Math.Round(sy + (ey - sy) * t);

                InsertProgramPointRow(dgvProgramPoints.Rows.Count);
                int rowIndex = dgvProgramPoints.Rows.Count - 1;
                // Cells hold invariant-culture strings, the same form used when the machine
                // position is copied in.
                dgvProgramPoints.Rows[rowIndex].Cells[colProgramPointX.Name].Value = x.ToString(CultureInfo.InvariantCulture);
                dgvProgramPoints.Rows[rowIndex].Cells[colProgramPointY.Name].Value = y.ToString(CultureInfo.InvariantCulture);
                dgvProgramPoints.Rows[rowIndex].Cells[colProgramPointZ.Name].Value = "0";
                dgvProgramPoints.Rows[rowIndex].Cells[colProgramPointR.Name].Value = "0";
            }

            RenumberProgramPointRows();
            if (dgvProgramPoints.Rows.Count > 0)
            {
                // The first appended row is selected; its index is the row count before the loop.
                SelectProgramPointRow(oldCount);
            }
            SetStatus("Task point matrix appended: " + count + " points");
        }
        private void btnProgramApplyOffsetPlusClick()
        {
            // The sign passed here adds the offset to the points; the Minus button passes -1 to
            // subtract it.
            ApplyProgramPointOffset(1);
        }
        private void btnProgramApplyOffsetMinusClick()
        {
            ApplyProgramPointOffset(-1);
        }
        /// <summary>
        /// Copies the current machine X, Y, Z and R into the task-point row holding the current
        /// cell. If that index is out of range, nothing is written and no message is shown.
        /// </summary>
        private void btnProgramSetCurrentPointClick()
        {
            if (dgvProgramPoints.CurrentCell == null)
            {
                MessageBox.Show("请先选择一个任务点");
                return;
            }
            int rowIndex = dgvProgramPoints.CurrentCell.RowIndex;
            if (rowIndex >= 0 && rowIndex < dgvProgramPoints.Rows.Count)
            {
                DataGridViewRow row = dgvProgramPoints.Rows[rowIndex];
                row.Cells[colProgramPointX.Name].Value = machinePos.X.ToString(CultureInfo.InvariantCulture);
                row.Cells[colProgramPointY.Name].Value = machinePos.Y.ToString(CultureInfo.InvariantCulture);
                row.Cells[colProgramPointZ.Name].Value = machinePos.Z.ToString(CultureInfo.InvariantCulture);
                row.Cells[colProgramPointR.Name].Value = machinePos.R.ToString(CultureInfo.InvariantCulture);
                SetStatus("Task point updated from current machine position");
            }
        }
        /// <summary>
        /// Parses the current row's four coordinates, validates them, and sends a move command to
        /// the MCU.
        /// </summary>
        private void btnProgramMoveToSelectedPointClick()
        {
            if (dgvProgramPoints.CurrentCell == null)
            {
                MessageBox.Show("请先选择一个任务点");
                return;
            }
            int rowIndex = dgvProgramPoints.CurrentCell.RowIndex;
            if (rowIndex < 0 || rowIndex >= dgvProgramPoints.Rows.Count)
            {
                return;
            }
            DataGridViewRow row = dgvProgramPoints.Rows[rowIndex];
            int x = ParseProgramPointCell(row.Cells[colProgramPointX.Name].Value);
            int y = ParseProgramPointCell(row.Cells[colProgramPointY.Name].Value);
            int z = ParseProgramPointCell(row.Cells[colProgramPointZ.Name].Value);
            int r = ParseProgramPointCell(row.Cells[colProgramPointR.Name].Value);

            // Validation runs before the frame is built, so a rejected point sends nothing and is
            // reported both as a dialog and on the status line.
            if (!TryValidateProgramPointCoordinates(x, y, z, r, rowIndex, out string warning))
            {
                MessageBox.Show(warning);
                SetStatus(warning);
                return;
            }

            // The 17-byte payload is a leading 0x0F byte followed by X, Y, Z and R, each written
            // big-endian as a 4-byte Int32 through a shared offset: 1 + 4 × 4 = 17.
            byte[] data = new byte[17];
            int off = 0;
            data[off++] = 0x0F;
            WriteInt32BE(data, ref off, x);
            WriteInt32BE(data, ref off, y);
            WriteInt32BE(data, ref off, z);
            WriteInt32BE(data, ref off, r);
            // The status is set only when the send succeeds; a failed send is not reported here.
            if (serial.SendCommandSync(9, data, CMD_TIMEOUT_MS))
            {
                SetStatus("Run to selected task point sent");
            }
        }
        /// <summary>
        /// Starts or continues the active slot. A paused slot gets a resume command; any other slot
        /// gets a run command with up to two recovery attempts. Reset latches, a slot that is
        /// already running, and clashes between the test slot and the system slots all return early
        /// with only a status line.
        /// </summary>
        private void btnProgramRunSingleClick()
        {
            if (_programEmergencyResetLatched || _programRequiresSystemReset)
            {
                SetStatus("系统需要复位后才能继续运行");
                return;
            }
            if (_programSlotUiStates[_activeProgramIndex] == ProgramSlotUiState.Running)
            {
                SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + "运行中，启动/继续无动作");
                return;
            }
            if (IsProgramTestSlot(_activeProgramIndex) && IsAnySystemProgramActive())
            {
                SetStatus("0-9任务正在运行或暂停，指令测试不能运行");
                return;
            }
            if (!IsProgramTestSlot(_activeProgramIndex) && IsProgramTestActive())
            {
                SetStatus("指令测试正在运行或暂停，请先停止指令测试");
                return;
            }
            HideTestPrecisionResultStatus();
            // The payload is the active slot index as one byte.
            byte[] runData = new[] { (byte)_activeProgramIndex };
            if (_programSlotUiStates[_activeProgramIndex] == ProgramSlotUiState.Paused)
            {
                if (SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_RESUME_SLOT, runData, CMD_TIMEOUT_MS))
                {
                    // The resume command can succeed while TryMarkProgramSlotContinue refuses the
                    // state change; the status then says the slot cannot continue.
                    SetStatus(TryMarkProgramSlotContinue(_activeProgramIndex) ? (GetProgramSlotStatusName(_activeProgramIndex) + "已继续运行") : (GetProgramSlotStatusName(_activeProgramIndex) + "当前不能继续"));
                }
                else
                {
                    SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + "继续失败");
                }
                return;
            }
            bool started = SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_SLOT, runData, CMD_TIMEOUT_MS);
            // This recovery applies only to the test slot: it stops the slot, waits a fixed 80 ms
            // on the calling thread, marks the slot stopped locally, and sends the run command
            // again.
            if (!started && IsProgramTestSlot(_activeProgramIndex))
            {
                SetStatus("指令测试启动失败，正在停止旧状态后重试");
                SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_STOP_SLOT, runData, CMD_TIMEOUT_MS);
                Thread.Sleep(80);
                TryMarkProgramSlotStopped(_activeProgramIndex);
                started = SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_SLOT, runData, CMD_TIMEOUT_MS);
            }
            // If the start still fails and the slot has content, the slot is downloaded and
            // started once more. An empty slot is not downloaded, and neither is one the MCU
            // denied, because the download stops every task and would not change that refusal.
            if (!started && !IsLastCommandDenied() && !IsProgramSlotEmpty(_programSlots[_activeProgramIndex]))
            {
                SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + "未在MCU中就绪，正在下载后重试");
                started = DownloadActiveProgramSlotToMcu(true)
                    && SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_SLOT, runData, CMD_TIMEOUT_MS);
            }
            // The status bar shows Running only when TryMarkProgramSlotRunning accepts the change,
            // even after the MCU has started the slot.
            if (started)
            {
                if (TryMarkProgramSlotRunning(_activeProgramIndex))
                {
                    SetProgramSlotStatusBar(_activeProgramIndex, ProgramSlotUiState.Running);
                }
            }
            else
            {
                SetStatus(GetCommandFailureStatusText(GetProgramSlotStatusName(_activeProgramIndex) + "启动失败", GetProgramSlotStatusName(_activeProgramIndex) + " start failed"));
            }
        }
        /// <summary>
        /// Runs or resumes all system tasks with a single command that has no payload. Unlike the
        /// single-slot run, only _programRequiresSystemReset is checked here. If the command fails
        /// without a denial and some slot has content, every slot is downloaded and the command is
        /// sent once more.
        /// </summary>
        private void btnSystemRunOrResumeClick()
        {
            if (_programRequiresSystemReset)
            {
                SetStatus("系统需要复位后才能继续运行");
                return;
            }
            if (IsProgramTestActive())
            {
                SetStatus("指令测试正在运行或暂停，请先停止指令测试");
                return;
            }
            HideTestPrecisionResultStatus();
            bool ok = SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_SYSTEM_RUN_OR_RESUME, null, CMD_TIMEOUT_MS);
            if (!ok && !IsLastCommandDenied() && HasRunnableProgramSlots())
            {
                SetStatus("全部任务未在MCU中就绪，正在下载后重试");
                ok = DownloadAllProgramSlotsToMcu(true)
                    && SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_SYSTEM_RUN_OR_RESUME, null, CMD_TIMEOUT_MS);
            }
            if (ok)
            {
                // The count comes from MarkAllProgramSlotsRunning, and zero is reported as having
                // no runnable task.
                int changedCount = MarkAllProgramSlotsRunning();
                SetStatus(changedCount > 0 ? $"已连续运行/继续 {changedCount} 个任务" : "没有可运行的任务");
            }
            else
            {
                SetStatus(GetCommandFailureStatusText("连续运行/继续失败", "Continuous run/resume failed"));
            }
        }

        /// <summary>
        /// Runs all slots in continuous mode. This handler and the single-run handler below differ
        /// only in the mode byte and their messages; both retry once after a full download when the
        /// failure was not a denial and at least one slot has content.
        /// </summary>
        private void btnPhysicalRunClick()
        {
            if (_programRequiresSystemReset)
            {
                SetStatus("系统需要复位后才能运行");
                return;
            }
            if (IsProgramTestActive())
            {
                SetStatus("指令测试正在运行或暂停，请先停止指令测试");
                return;
            }
            HideTestPrecisionResultStatus();
            byte[] arg = new byte[] { PROGRAM_RUN_ALL_MODE_CONTINUOUS };
            bool ok = SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_ALL, arg, CMD_TIMEOUT_MS);
            if (!ok && !IsLastCommandDenied() && HasRunnableProgramSlots())
            {
                SetStatus("全部任务未在MCU中就绪，正在下载后重试");
                ok = DownloadAllProgramSlotsToMcu(true)
                    && SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_ALL, arg, CMD_TIMEOUT_MS);
            }
            if (ok)
            {
                // Paused slots are left as they are, so the count covers only non-empty slots that
                // were not paused.
                int changedCount = MarkRunnableProgramSlotsRunning();
                SetStatus(changedCount > 0 ? $"已运行 {changedCount} 个任务" : "没有可运行的任务");
            }
            else
            {
                SetStatus(GetCommandFailureStatusText("运行失败", "Run failed"));
            }
        }

        private void btnOpenOperationPanelClick()
        {
            ShowOperationPanel();
        }

        private void btnPhysicalSingleRunClick()
        {
            if (_programRequiresSystemReset)
            {
                SetStatus("系统需要复位后才能运行");
                return;
            }
            if (IsProgramTestActive())
            {
                SetStatus("指令测试正在运行或暂停，请先停止指令测试");
                return;
            }
            HideTestPrecisionResultStatus();
            byte[] arg = new byte[] { PROGRAM_RUN_ALL_MODE_SINGLE };
            bool ok = SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_ALL, arg, CMD_TIMEOUT_MS);
            if (!ok && !IsLastCommandDenied() && HasRunnableProgramSlots())
            {
                SetStatus("全部任务未在MCU中就绪，正在下载后重试");
                ok = DownloadAllProgramSlotsToMcu(true)
                    && SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_ALL, arg, CMD_TIMEOUT_MS);
            }
            if (ok)
            {
                int changedCount = MarkRunnableProgramSlotsRunning();
                SetStatus(changedCount > 0 ? $"已单次运行 {changedCount} 个任务" : "没有可运行的任务");
            }
            else
            {
                SetStatus(GetCommandFailureStatusText("单次运行失败", "Single run failed"));
            }
        }

        /// <summary>
        /// Saves the active slot from the UI first, so the empty check sees unsaved edits. Empty
        /// slots become Empty, paused slots are left alone, and every other slot becomes Running
        /// and is counted, including slots that were already running. For example, slots that are
        /// empty, paused and filled-but-stopped return 1.
        /// </summary>
        private int MarkRunnableProgramSlotsRunning()
        {
            SaveActiveProgramSlotFromUi();
            int changedCount = 0;
            for (int slot = 0; slot < SystemProgramSlotCount; slot++)
            {
                if (IsProgramSlotEmpty(_programSlots[slot]))
                {
                    SetProgramSlotUiState(slot, ProgramSlotUiState.Empty);
                }
                else if (_programSlotUiStates[slot] != ProgramSlotUiState.Paused)
                {
                    SetProgramSlotUiState(slot, ProgramSlotUiState.Running);
                    changedCount++;
                }
            }
            return changedCount;
        }

        /// <summary>
        /// Also saves the active slot from the UI as a side effect. It returns true at the first
        /// system slot with content and checks only slots below SystemProgramSlotCount.
        /// </summary>
        private bool HasRunnableProgramSlots()
        {
            SaveActiveProgramSlotFromUi();
            for (int slot = 0; slot < SystemProgramSlotCount; slot++)
            {
                if (!IsProgramSlotEmpty(_programSlots[slot]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends a command with an empty payload and returns true only when the MCU accepts it. If
        /// the link is not connected, it returns false and sets no status here. A denial shows the
        /// MCU's deny reason; any other failure shows actionName followed by 失败.
        /// </summary>
        private bool SendSystemShortCommand(CMD_ID_SHORT command, string actionName)
        {
            if (!EnsureSerialConnected())
            {
                return false;
            }
            if (serial.SendCommandSync((byte)command, Array.Empty<byte>(), CMD_TIMEOUT_MS))
            {
                return true;
            }
            SetStatus(IsLastCommandDenied() ? GetLastDenyReasonStatusText() : $"{actionName}失败");
            return false;
        }

        private void btnSystemHardStopClick()
        {
            if (SendSystemShortCommand(CMD_ID_SHORT.HOST_CMD_SYSTEM_HARD_STOP, "立刻停机"))
            {
                // Every slot's UI state is changed only after the MCU accepts the stop.
                MarkAllProgramSlotsStopped();
                SetStatus("已执行立刻停机，全部任务和电机已停止");
            }
        }

        private void btnSystemSoftStopClick()
        {
            if (SendSystemShortCommand(CMD_ID_SHORT.HOST_CMD_SYSTEM_SOFT_STOP, "缓冲停机"))
            {
                MarkAllProgramSlotsStopped();
                SetStatus("已请求缓冲停机，当前指令完成后停机并释放资源");
            }
        }

        private void btnSystemHardPauseClick()
        {
            if (SendSystemShortCommand(CMD_ID_SHORT.HOST_CMD_SYSTEM_HARD_PAUSE, "立刻暂停"))
            {
                // Only slots marked Running become Paused; empty or stopped slots keep their
                // state.
                MarkRunningProgramSlotsPaused();
                SetStatus("已执行立刻暂停，全部任务已暂停并释放资源");
            }
        }

        private void btnSystemSoftPauseClick()
        {
            if (SendSystemShortCommand(CMD_ID_SHORT.HOST_CMD_SYSTEM_SOFT_PAUSE, "缓冲暂停"))
            {
                MarkRunningProgramSlotsPaused();
                SetStatus("已请求缓冲暂停，当前指令完成后暂停并保持资源");
            }
        }

        private void btnTaskPageResetCountClick()
        {
            if (SendSystemShortCommand(CMD_ID_SHORT.HOST_CMD_RESET_COUNT_FROM, "计数清零"))
            {
                // The count baseline moves up to the current total while the total stays the same,
                // and the display is refreshed from these two values.
                heartbeatCountFrom = heartbeatTotalCount;
                UpdateCounterDisplay();
                SetStatus("计数已清零，总数保持不变");
            }
        }

        /// <summary>
        /// Changes only Paused slots to Running and returns how many changed; the resume handler
        /// uses this count.
        /// </summary>
        private int MarkPausedProgramSlotsRunning()
        {
            int changedCount = 0;
            for (int slot = 0; slot < SystemProgramSlotCount; slot++)
            {
                if (_programSlotUiStates[slot] == ProgramSlotUiState.Paused)
                {
                    SetProgramSlotUiState(slot, ProgramSlotUiState.Running);
                    changedCount++;
                }
            }
            return changedCount;
        }

        private int MarkRunningProgramSlotsPaused()
        {
            int changedCount = 0;
            for (int slot = 0; slot < SystemProgramSlotCount; slot++)
            {
                if (_programSlotUiStates[slot] == ProgramSlotUiState.Running)
                {
                    SetProgramSlotUiState(slot, ProgramSlotUiState.Paused);
                    changedCount++;
                }
            }
            return changedCount;
        }

        private void btnPhysicalResumeClick()
        {
            if (SendSystemShortCommand(CMD_ID_SHORT.HOST_CMD_SYSTEM_RESUME, "继续运行"))
            {
                // When no slot was marked paused, the command has still been sent, and the status
                // says only that.
                int changedCount = MarkPausedProgramSlotsRunning();
                SetStatus(changedCount > 0 ? $"已继续运行 {changedCount} 个暂停任务" : "已发送继续运行命令");
            }
        }

        /// <summary>
        /// A three-way toggle over the system slots. Paused is checked first, so a mix of paused
        /// and running slots is resumed rather than paused. With nothing paused or running, it runs
        /// all slots.
        /// </summary>
        private void btnPhysicalRunSoftPauseResumeClick()
        {
            if (_programSlotUiStates.Take(SystemProgramSlotCount).Any(s => s == ProgramSlotUiState.Paused))
            {
                btnPhysicalResumeClick();
                return;
            }
            if (_programSlotUiStates.Take(SystemProgramSlotCount).Any(s => s == ProgramSlotUiState.Running))
            {
                // The pause marks the running slots paused only when the MCU accepts it.
                btnSystemSoftPauseClick();
                return;
            }
            btnSystemRunOrResumeClick();
        }

        /// <summary>
        /// The same toggle as the soft-pause button, except that the pause is immediate.
        /// </summary>
        private void btnPhysicalRunPauseResumeClick()
        {
            if (_programSlotUiStates.Take(SystemProgramSlotCount).Any(s => s == ProgramSlotUiState.Paused))
            {
                btnPhysicalResumeClick();
                return;
            }
            if (_programSlotUiStates.Take(SystemProgramSlotCount).Any(s => s == ProgramSlotUiState.Running))
            {
                btnSystemHardPauseClick();
                return;
            }
            btnSystemRunOrResumeClick();
        }

        /// <summary>
        /// Homing is allowed only in multi-axis interpolation mode; otherwise only a status line is
        /// shown.
        /// </summary>
        private async void btnPhysicalMultiAxisResetClick()
        {
            if (!IsMultiAxisInterpolationMode())
            {
                SetStatus("多轴复位仅在插补模式下可用");
                return;
            }

            await RunHomeCommandAsync();
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated calls leave exactly one
        /// subscription per event. Removing a handler that was never attached does nothing. Buttons
        /// that are null are skipped.
        /// </summary>
        private void BindPhysicalTwoStateButtonEvents()
        {
            if (btnOperationHardStopReset != null)
            {
                btnOperationHardStopReset.MouseDown -= btnOperationHardStopReset_MouseDown;
                btnOperationHardStopReset.MouseUp -= btnOperationHardStopReset_MouseUp;
                btnOperationHardStopReset.MouseDown += btnOperationHardStopReset_MouseDown;
                btnOperationHardStopReset.MouseUp += btnOperationHardStopReset_MouseUp;
            }
            if (btnOperationHardPauseResume != null)
            {
                btnOperationHardPauseResume.MouseDown -= btnOperationHardPauseResume_MouseDown;
                btnOperationHardPauseResume.MouseUp -= btnOperationHardPauseResume_MouseUp;
                btnOperationHardPauseResume.MouseDown += btnOperationHardPauseResume_MouseDown;
                btnOperationHardPauseResume.MouseUp += btnOperationHardPauseResume_MouseUp;
            }
        }

        /// <summary>
        /// Pressing the left button performs the hard stop. All slots are then marked stopped here
        /// whether or not the stop command was accepted.
        /// </summary>
        private void btnOperationHardStopReset_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (!EnsureSerialConnected())
            {
                return;
            }
            btnSystemHardStopClick();
            MarkAllProgramSlotsStopped();
        }

        /// <summary>
        /// Releasing the left button sends the system reset and restarts the host, so a full
        /// press-and-release is stop followed by reset.
        /// </summary>
        private async void btnOperationHardStopReset_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (!EnsureSerialConnected())
            {
                return;
            }
            await SendSystemResetAndRestartHostAsync("系统复位");
        }

        /// <summary>
        /// Pressing pauses and releasing resumes, so the tasks stay paused only while the left
        /// button is held.
        /// </summary>
        private void btnOperationHardPauseResume_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (!EnsureSerialConnected())
            {
                return;
            }
            btnSystemHardPauseClick();
        }

        private void btnOperationHardPauseResume_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (!EnsureSerialConnected())
            {
                return;
            }
            btnPhysicalResumeClick();
        }

        /// <summary>
        /// Pauses only the active slot. On success the slot's UI state is not changed here; only
        /// the control button states are refreshed.
        /// </summary>
        private void btnProgramRunPauseClick()
        {
            byte[] pauseSlotData = new[] { (byte)_activeProgramIndex };
            if (SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_PAUSE_SLOT_IMMEDIATE, pauseSlotData, CMD_TIMEOUT_MS))
            {
                SetStatus($"{GetProgramSlotStatusName(_activeProgramIndex)}已执行立刻暂停，当前任务已暂停并释放资源");
                UpdateProgramControlButtonStates();
            }
            else
            {
                SetStatus($"{GetProgramSlotStatusName(_activeProgramIndex)}立刻暂停失败");
            }
        }
    }
}
