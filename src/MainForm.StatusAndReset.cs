/*
 * Keeps the main window's status bar, machine link state and controller data in step with serial
 * events. Also handles system reset, post-reset homing, point offsets, the IO and motor test
 * buttons and slot control. Status setters and serial handlers re-post themselves to the UI thread
 * with BeginInvoke and return early once the form is disposing. The first connect queues
 * RunStartupMcuLoadWithProgress. A reset, whether started by the host or the MCU, clears local run
 * state, waits for a heartbeat newer than the reset and runs the same load again.
 * lastHeartbeatLocalTime, _startupMcuLoadStarted and _startupMcuLoadInProgress are the state these
 * paths share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;

namespace VisionPickPlace
{
    /// <summary>
    /// 运行时状态栏、串口连接事件、启动加载、系统复位与 IO/电机按钮
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// This can be called from any thread. Off the UI thread it posts itself through
        /// BeginInvoke and returns, so the label changes later, in posting order.
        /// </summary>
        private void SetStatus(string text)
        {
            // This is checked before InvokeRequired, so nothing is posted to a form that is
            // closing or already disposed.
            if (IsDisposed || Disposing)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => SetStatus(text)));
                return;
            }
            // Before the status strip label exists, the text is dropped.
            if (tsLblStatus != null)
            {
                tsLblStatus.Text = text;
            }
        }

        /// <summary>
        /// A port name passed in is remembered, so a later relabel (language change) can show it
        /// again while the link stays connected.
        /// </summary>
        private void UpdateMachineConnectionStatus(bool isConnected, string machinePortName = null)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => UpdateMachineConnectionStatus(isConnected, machinePortName)));
                return;
            }
            // A blank name keeps the remembered one. A disconnect passes no name, so the name
            // survives it.
            if (!string.IsNullOrWhiteSpace(machinePortName))
            {
                _lastMachinePortName = machinePortName;
            }
            if (tsLblMachineConn == null)
            {
                return;
            }

            // Example: after a connect with "COM3", a later call with true and no name shows
            // "Machine: Connected COM3". A call with false shows Disconnected whatever name is
            // passed.
            string portName = isConnected ? (machinePortName ?? _lastMachinePortName) : null;
            if (!isConnected)
            {
                tsLblMachineConn.Text = StartupText("机器: 未连接", "Machine: Disconnected");
            }
            else if (string.IsNullOrWhiteSpace(portName))
            {
                tsLblMachineConn.Text = StartupText("机器: 已连接", "Machine: Connected");
            }
            else
            {
                tsLblMachineConn.Text = StartupText("机器: 已连接 " + portName, "Machine: Connected " + portName);
            }
            tsLblMachineConn.ForeColor = isConnected ? Color.Green : Color.Red;
        }

        /// <summary>
        /// A heartbeat stores its arrival time and length; anything else clears them, so the label
        /// falls back to waiting/none instead of showing stale coordinates.
        /// </summary>
        private void UpdateHeartbeatStatus(bool ackFromMcu, int payloadLength)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => UpdateHeartbeatStatus(ackFromMcu, payloadLength)));
                return;
            }
            // A heartbeat stores its local arrival time, which
            // RestartMachineSessionAfterResetAsync compares against the moment of a reset.
            if (ackFromMcu)
            {
                lastHeartbeatLocalTime = DateTime.Now;
                lastHeartbeatPayloadLength = payloadLength;
            }
            else
            {
                // DateTime.MinValue is older than any real time, so a cleared heartbeat never
                // counts as newer than a reset.
                lastHeartbeatLocalTime = DateTime.MinValue;
                lastHeartbeatPayloadLength = 0;
            }
            ApplyStatusBarLanguage();
        }

        private void OnSerialConnected(string portName)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => OnSerialConnected(portName)));
                return;
            }

            UpdateMachineConnectionStatus(true, portName);
            // The heartbeat time is cleared on every connect, so the label waits for a heartbeat
            // on this link rather than showing one from an earlier connection.
            UpdateHeartbeatStatus(ackFromMcu: false, 0);
            SetStatus(StartupText("机器已连接: " + portName, "Machine connected: " + portName));
            // The MCU data is loaded once per program run. Later reconnects keep what is shown.
            if (_startupMcuLoadStarted)
            {
                return;
            }
            // The flag is set before the load is queued, so a second connect event that arrives
            // first does not queue a second load.
            _startupMcuLoadStarted = true;
            // The load is queued, so it runs after the connect call that raised this event has
            // returned.
            if (IsHandleCreated)
            {
                BeginInvoke((Action)RunStartupMcuLoadWithProgress);
            }
            else
            {
                // Without a window handle BeginInvoke cannot be used, so the load runs inside this
                // handler instead.
                RunStartupMcuLoadWithProgress();
            }
        }

        private void OnSerialDisconnected(string portName)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => OnSerialDisconnected(portName)));
                return;
            }

            ResetHomeCommandState();
            UpdateMachineConnectionStatus(false);
            UpdateHeartbeatStatus(ackFromMcu: false, 0);
            // The snapshot is dropped too, otherwise the UI timer would redraw the last lamps.
            hasHeartbeatIoSnapshot = false;
            // The lamps are cleared after the snapshot flag is dropped, so the next UI refresh
            // finds nothing to redraw.
            ClearIoStatusUI();
            SetStatus(StartupText("机器已断开: " + portName, "Machine disconnected: " + portName));
        }

        /// <summary>
        /// Both precision-result helpers do nothing until the status strip label exists. Hiding
        /// also empties the text.
        /// </summary>
        private void HideTestPrecisionResultStatus()
        {
            if (tsLblTestPrecisionResult == null)
            {
                return;
            }
            tsLblTestPrecisionResult.Text = string.Empty;
            tsLblTestPrecisionResult.Visible = false;
        }

        private void SetTestPrecisionResultStatus(string text)
        {
            if (tsLblTestPrecisionResult == null)
            {
                return;
            }
            tsLblTestPrecisionResult.Text = text;
            tsLblTestPrecisionResult.Visible = true;
        }

        private void AppendRuntimeLog(string category, string message)
        {
            // The message goes into the serial com log with its category in brackets. Example:
            // ("Reset", "done") logs "[Reset] done".
            Serial_OnComLog($"[{category}] {message}");
        }

        private void UpdateStartupLoadProgress(string message, int percent, string detail)
        {
            // Outside the startup load (e.g. the "read all" button) there is no dialog to update.
            if (_startupLoadProgressForm == null || _startupLoadProgressForm.IsDisposed)
            {
                return;
            }
            _startupLoadProgressForm.UpdateProgress(message, percent, detail);
        }

        /// <summary>
        /// Maps step index out of count onto the start..end percent range, using integer division.
        /// Example: start 30, end 95, index 3 and count 10 give 30 + 65 × 3 / 10 = 30 + 19 = 49.
        /// The index is clamped to 0..count, and a count of 0 or less returns end.
        /// </summary>
        private static int ScaleProgress(int start, int end, int index, int count)
        {
            if (count <= 0)
            {
                return end;
            }
            index = Math.Max(0, Math.Min(index, count));
            return start + (end - start) * index / count;
        }

        /// <summary>
        /// Reads the system parameters (0-30 %), then the point table and all slots (30-95 %)
        /// from the MCU while a progress dialog is shown.
        /// </summary>
        private void RunStartupMcuLoadWithProgress()
        {
            // A call made while a load is already running returns at once without loading. This
            // includes a reset that finishes during the startup load.
            if (_startupMcuLoadInProgress)
            {
                return;
            }
            // The started flag is also set here because the reset path reaches this method too, so
            // a later connect event does not start another load.
            _startupMcuLoadStarted = true;
            _startupMcuLoadInProgress = true;
            try
            {
                _startupLoadProgressForm = new StartupLoadProgressForm();
                _startupLoadProgressForm.Text = StartupText("正在从机器加载", "Loading from machine");
                // When the main form is visible, the dialog is shown owned by it; otherwise it is
                // shown with no owner.
                if (Visible)
                {
                    _startupLoadProgressForm.Show(this);
                }
                else
                {
                    _startupLoadProgressForm.Show();
                }

                UpdateStartupLoadProgress(
                    StartupText("正在读取运动系统参数...", "Reading motion system parameters..."),
                    0,
                    StartupText("系统参数", "System parameters"));
                // The result only selects the message. A failed parameter read does not stop the
                // slot read that follows.
                bool configRead = RequestMotorSpeedConfigFromMcu(false);
                UpdateStartupLoadProgress(
                    configRead
                        ? StartupText("运动系统参数读取完成", "Motion system parameters read")
                        : StartupText("运动系统参数读取失败", "Motion system parameter read failed"),
                    StartupLoadProgramProgressStart,
                    StartupText("系统参数", "System parameters"));

                bool slotsRead = ReadAllProgramSlotsFromMcu(true, false);
                // The final update reports 100 % whether or not the slot read succeeded; the
                // outcome is carried in the message.
                UpdateStartupLoadProgress(
                    slotsRead
                        ? StartupText("加载完成", "Load complete")
                        : StartupText("任务读取失败", "Task read failed"),
                    100,
                    string.Empty);
            }
            finally
            {
                // This runs even when a read throws, so the dialog is always closed and the
                // in-progress guard is always released.
                if (_startupLoadProgressForm != null)
                {
                    _startupLoadProgressForm.Close();
                    _startupLoadProgressForm.Dispose();
                    _startupLoadProgressForm = null;
                }
                _startupMcuLoadInProgress = false;
            }

            // A pending message is shown only after the dialog is gone. It is cleared before it is
            // displayed, so it appears once.
            if (!string.IsNullOrWhiteSpace(_pendingStartupLocalLoadMessage))
            {
                string message = _pendingStartupLocalLoadMessage;
                _pendingStartupLocalLoadMessage = null;
                MessageBox.Show(message);
            }
        }

        private async Task SendSystemResetAndRestartHostAsync(string actionName)
        {
            // If the reset command is not acknowledged, nothing else happens: run state stays as
            // it was and no reload starts.
            if (!SendSystemShortCommand(CMD_ID_SHORT.HOST_CMD_SYSTEM_RESET, actionName))
            {
                return;
            }
            SetStatus($"{actionName}已执行，正在重新加载机器数据");
            // Unlike a reset started by the MCU, no homing follows here.
            await RestartMachineSessionAfterResetAsync();
        }

        /// <summary>
        /// Reset started by the MCU itself (command 39, e.g. its reset button): the host follows
        /// up the same way as after its own reset, then runs the post-reset homing.
        /// </summary>
        private async Task HandleMcuSystemResetStartedAsync()
        {
            SetStatus("MCU 系统复位已开始，正在重新加载机器数据");
            // No homing runs when the controller did not reconnect within the wait.
            if (!await RestartMachineSessionAfterResetAsync())
            {
                return;
            }

            // Replies to the config reads are applied through queued calls; yielding lets them
            // run before the inputs are read back.
            await Task.Yield();
            // Homing uses the current UI inputs. If they do not parse, the error is shown and no
            // motor moves.
            if (!TryReadMotionSystemConfigInputs(out MotionSystemConfigModel config, out string inputError))
            {
                SetStatus(inputError);
                return;
            }
            // Example: in multi-axis mode with AutoMultiAxisResetAfterSystemReset off, nothing
            // homes. Outside that mode, the per-motor sequence runs if any motor has homing
            // enabled for the non-multi-axis mode.
            if (IsMultiAxisInterpolationMode())
            {
                if (config.AutoMultiAxisResetAfterSystemReset)
                {
                    await RunHomeCommandAsync();
                }
            }
            else if (HasEnabledHomeMotorForMode(config, false))
            {
                await RunPostResetHomeSequenceAsync(config, true);
            }
        }

        /// <summary>
        /// A reset clears the run locks and every slot on the MCU. The host waits until the
        /// controller speaks again (a heartbeat newer than the reset), then reloads its data the
        /// same way as at startup. Returns false when the controller did not come back.
        /// </summary>
        private async Task<bool> RestartMachineSessionAfterResetAsync()
        {
            // Local lock flags and slot states are cleared before the wait, so the buttons already
            // show the stopped state while the controller restarts.
            _programRequiresSystemReset = false;
            _programEmergencyResetLatched = false;
            ResetHomeCommandState();
            MarkAllProgramSlotsStopped();
            UpdateProgramControlButtonStates();

            // resetTime uses local time to match lastHeartbeatLocalTime, while the deadline is
            // measured in UTC.
            DateTime resetTime = DateTime.Now;
            DateTime waitUntilUtc = DateTime.UtcNow.AddMilliseconds(CMD_TIMEOUT_HOMING_MS);
            // Task.Delay releases the thread between 100 ms polls, so the queued connect and
            // heartbeat handlers can run and update the fields tested here. The whole wait is
            // bounded by CMD_TIMEOUT_HOMING_MS.
            while (!(serial != null && serial.IsPortOpen && serial.IsConnected && lastHeartbeatLocalTime > resetTime))
            {
                if (DateTime.UtcNow >= waitUntilUtc)
                {
                    SetStatus("系统复位后机器未恢复连接");
                    return false;
                }
                await Task.Delay(100);
            }

            // This reload bypasses the once-per-run check in OnSerialConnected. It still returns
            // without loading if a load is already in progress.
            RunStartupMcuLoadWithProgress();
            return true;
        }

        /// <summary>
        /// Homes, one after the other, every motor that has homing enabled in the current mode.
        /// Command 10 payload: [motor][home rate Hz u32 BE][max travel u32 BE][post-reset position
        /// i32 BE]. The first failure stops the sequence.
        /// </summary>
        private async Task RunPostResetHomeSequenceAsync(MotionSystemConfigModel config, bool afterSystemReset)
        {
            string title = afterSystemReset ? "系统复位后回零" : "回零";
            // The manager is read once, so the connection check and the worker-thread sends below
            // use the same instance.
            var serialManager = serial;
            if (serialManager == null || !serialManager.IsPortOpen || !serialManager.IsConnected)
            {
                SetStatus("Device not connected");
                return;
            }

            bool multiAxis = IsMultiAxisInterpolationMode();
            if (!HasEnabledHomeMotorForMode(config, multiAxis))
            {
                SetStatus(title + ": 没有启用回零的电机");
                return;
            }

            int homedCount = 0;
            // Motors are homed in index order 0 to 7. A motor not enabled for the current mode is
            // skipped.
            for (int motorIndex = 0; motorIndex < 8; motorIndex++)
            {
                if (!GetModeMotorHomeEnabled(config, motorIndex, multiAxis))
                {
                    continue;
                }

                uint homeRateHz = GetModeMotorHomeRateHz(config, motorIndex, multiAxis);
                uint maxTravel = GetModeMotorHomeMaxTravel(config, motorIndex, multiAxis);
                uint postResetPosition = GetModeMotorPostResetPosition(config, motorIndex, multiAxis);
                // The 13 bytes are the motor index followed by three 4-byte big-endian values.
                byte[] payload = new byte[13];
                payload[0] = (byte)motorIndex;
                int offset = 1;
                WriteUInt32BE(payload, ref offset, homeRateHz);
                WriteUInt32BE(payload, ref offset, maxTravel);
                // The stored unsigned position is sent as signed: 0xFFFFFF9C becomes -100, and the
                // bytes written are the same either way.
                WriteInt32BE(payload, ref offset, unchecked((int)postResetPosition));

                SetStatus($"{title}: M{motorIndex} 回零中...");
                // The blocking send runs on a worker thread so the UI stays responsive during the
                // long homing timeout.
                bool ok = await Task.Run(() => serialManager.SendCommandSync(10, payload, CMD_TIMEOUT_HOMING_MS));
                // A failure stops the sequence. Motors already homed stay homed, and the count is
                // not reported.
                if (!ok)
                {
                    SetStatus($"{title}失败: M{motorIndex} {GetSerialSyncErrorText()}");
                    return;
                }
                homedCount++;
            }

            SetStatus($"{title}完成: {homedCount}个电机");
        }

        /// <summary>
        /// Config groups other than the motor-rate group do not carry the per-motor default rates,
        /// homing settings and post-reset positions. They are taken from the current UI inputs,
        /// or from the saved baseline when the inputs do not parse.
        /// </summary>
        private void PreserveIndependentMotorSettings(ref MotionSystemConfigModel config)
        {
            // The UI values are used when they parse. Otherwise the saved config is used, or
            // defaults when nothing was saved.
            if (!TryReadMotionSystemConfigInputs(out MotionSystemConfigModel source, out _))
            {
                source = _savedMotionSystemConfig ?? CreateDefaultMotionSystemConfig();
            }

            // Only these per-motor fields are overwritten. Every other field of config keeps the
            // value from the group being applied.
            config.Motor0DefaultRateHz = source.Motor0DefaultRateHz;
            config.Motor1DefaultRateHz = source.Motor1DefaultRateHz;
            config.Motor2DefaultRateHz = source.Motor2DefaultRateHz;
            config.Motor3DefaultRateHz = source.Motor3DefaultRateHz;
            config.Motor4DefaultRateHz = source.Motor4DefaultRateHz;
            config.Motor5DefaultRateHz = source.Motor5DefaultRateHz;
            config.Motor6DefaultRateHz = source.Motor6DefaultRateHz;
            config.Motor7DefaultRateHz = source.Motor7DefaultRateHz;
            // The arrays are copied so the new config shares no array with the source.
            config.MultiAxisAuxMotorDefaultRateHz = (uint[])source.MultiAxisAuxMotorDefaultRateHz?.Clone();
            // A null source array stays null in config.
            config.MotorHomeEnabled = (bool[])source.MotorHomeEnabled?.Clone();
            config.MotorHomeRateHz = (uint[])source.MotorHomeRateHz?.Clone();
            config.MotorHomeMaxTravel = (uint[])source.MotorHomeMaxTravel?.Clone();
            config.MotorPostResetPosition = (uint[])source.MotorPostResetPosition?.Clone();
            config.MultiAxisAuxMotorHomeEnabled = (bool[])source.MultiAxisAuxMotorHomeEnabled?.Clone();
            config.MultiAxisAuxMotorHomeRateHz = (uint[])source.MultiAxisAuxMotorHomeRateHz?.Clone();
            config.MultiAxisAuxMotorHomeMaxTravel = (uint[])source.MultiAxisAuxMotorHomeMaxTravel?.Clone();
            config.MultiAxisAuxMotorPostResetPosition = (uint[])source.MultiAxisAuxMotorPostResetPosition?.Clone();
        }

        /// <summary>
        /// Adds sign × the offset boxes to the selected point rows (or the current row). Every row
        /// is validated first, so either all rows move or none does.
        /// </summary>
        private void ApplyProgramPointOffset(int sign)
        {
            // The boxes are parsed in the order X, Y, Z, R. The first bad one ends the call after
            // its message box, with no row touched.
            if (!TryParseProgramPointOffset(txtProgramOffsetX, "X", out int dx) ||
                !TryParseProgramPointOffset(txtProgramOffsetY, "Y", out int dy) ||
                !TryParseProgramPointOffset(txtProgramOffsetZ, "Z", out int dz) ||
                !TryParseProgramPointOffset(txtProgramOffsetR, "R", out int dr))
            {
                return;
            }

            // A sorted set collapses several selected cells of one row into one entry and visits
            // rows from top to bottom.
            var rowIndexes = new SortedSet<int>();
            foreach (DataGridViewCell cell in dgvProgramPoints.SelectedCells)
            {
                // The grid's blank new-row placeholder is never offset.
                if (!dgvProgramPoints.Rows[cell.RowIndex].IsNewRow)
                {
                    rowIndexes.Add(cell.RowIndex);
                }
            }
            // With no selected cells, the row of the current cell is used if it is a real row.
            if (rowIndexes.Count == 0 && dgvProgramPoints.CurrentCell != null &&
                !dgvProgramPoints.Rows[dgvProgramPoints.CurrentCell.RowIndex].IsNewRow)
            {
                rowIndexes.Add(dgvProgramPoints.CurrentCell.RowIndex);
            }
            if (rowIndexes.Count == 0)
            {
                MessageBox.Show("请先选择一个任务点");
                return;
            }

            var moved = new List<(int RowIndex, int X, int Y, int Z, int R)>();
            foreach (int rowIndex in rowIndexes)
            {
                DataGridViewRow row = dgvProgramPoints.Rows[rowIndex];
                // Example: sign -1, dx 100 and an X cell of "250" give 150. A cell that is not an
                // integer counts as 0 before the offset is applied.
                int x = ParseProgramPointCell(row.Cells[colProgramPointX.Name].Value) + sign * dx;
                int y = ParseProgramPointCell(row.Cells[colProgramPointY.Name].Value) + sign * dy;
                int z = ParseProgramPointCell(row.Cells[colProgramPointZ.Name].Value) + sign * dz;
                int r = ParseProgramPointCell(row.Cells[colProgramPointR.Name].Value) + sign * dr;
                // The first out-of-range row aborts the whole call. Nothing has been written yet,
                // because this pass only collects values.
                if (!TryValidateProgramPointCoordinates(x, y, z, r, rowIndex, out string error))
                {
                    MessageBox.Show(error);
                    SetStatus(error);
                    return;
                }
                moved.Add((rowIndex, x, y, z, r));
            }

            // In the second pass every row is known to be valid, so all cells are written.
            foreach (var point in moved)
            {
                DataGridViewRow row = dgvProgramPoints.Rows[point.RowIndex];
                // Values are written as invariant-culture text, matching how ParseProgramPointCell
                // reads them back.
                row.Cells[colProgramPointX.Name].Value = point.X.ToString(CultureInfo.InvariantCulture);
                row.Cells[colProgramPointY.Name].Value = point.Y.ToString(CultureInfo.InvariantCulture);
                row.Cells[colProgramPointZ.Name].Value = point.Z.ToString(CultureInfo.InvariantCulture);
                row.Cells[colProgramPointR.Name].Value = point.R.ToString(CultureInfo.InvariantCulture);
            }
            OnProgramPointsEdited();
            SetStatus($"任务点偏移已{(sign >= 0 ? "加上" : "减去")}: {moved.Count}个点, X={dx}, Y={dy}, Z={dz}, R={dr}");
        }

        private bool TryParseProgramPointOffset(TextBox textBox, string axisName, out int value)
        {
            // An empty box means no offset on that axis.
            string text = textBox?.Text?.Trim() ?? string.Empty;
            if (text.Length == 0)
            {
                value = 0;
                return true;
            }
            // NumberStyles.Integer allows a leading sign and surrounding spaces, so "-20" and "+5"
            // pass, while "1.5" and "10mm" fail.
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }
            MessageBox.Show($"{axisName} 偏移必须是整数");
            return false;
        }

        private void InitIoStatusCheckBoxes()
        {
            // Array position is the IO number: X0 to X39, Y0 to Y23 and M0 to M7.
            CheckBox[] xBoxes =
            {
                checkBoxX0, checkBoxX1, checkBoxX2, checkBoxX3, checkBoxX4, checkBoxX5, checkBoxX6, checkBoxX7,
                checkBoxX8, checkBoxX9, checkBoxX10, checkBoxX11, checkBoxX12, checkBoxX13, checkBoxX14, checkBoxX15,
                checkBoxX16, checkBoxX17, checkBoxX18, checkBoxX19, checkBoxX20, checkBoxX21, checkBoxX22, checkBoxX23,
                checkBoxX24, checkBoxX25, checkBoxX26, checkBoxX27, checkBoxX28, checkBoxX29, checkBoxX30, checkBoxX31,
                checkBoxX32, checkBoxX33, checkBoxX34, checkBoxX35, checkBoxX36, checkBoxX37, checkBoxX38, checkBoxX39
            };
            Button[] yButtons =
            {
                buttonY0, buttonY1, buttonY2, buttonY3, buttonY4, buttonY5, buttonY6, buttonY7,
                buttonY8, buttonY9, buttonY10, buttonY11, buttonY12, buttonY13, buttonY14, buttonY15,
                buttonY16, buttonY17, buttonY18, buttonY19, buttonY20, buttonY21, buttonY22, buttonY23
            };
            Button[] motorButtons =
            {
                buttonM0, buttonM1, buttonM2, buttonM3, buttonM4, buttonM5, buttonM6, buttonM7
            };

            // Array.Copy takes the length of each destination array, so those arrays decide how
            // many controls are tracked. They must not be longer than these lists.
            Array.Copy(xBoxes, xStateCheckBoxes, xStateCheckBoxes.Length);
            Array.Copy(yButtons, yStateButtons, yStateButtons.Length);
            Array.Copy(motorButtons, motorStateButtons, motorStateButtons.Length);

            // Each handler is removed before it is added, so a second call never doubles it.
            foreach (Button button in yStateButtons)
            {
                // A null entry gets no handler.
                if (button != null)
                {
                    button.Click -= YIoButton_Click;
                    button.Click += YIoButton_Click;
                }
            }
            foreach (Button button in motorStateButtons)
            {
                if (button != null)
                {
                    button.Click -= MotorStateButton_Click;
                    button.Click += MotorStateButton_Click;
                }
            }
        }

        /// <summary>
        /// Toggles one Y output with command 0x19 [Y index][IO_SWITCH_TOGGLE]. The lamp follows the
        /// next heartbeat.
        /// </summary>
        private void YIoButton_Click(object sender, EventArgs e)
        {
            // The IO number is the sender's position in yStateButtons; a sender not in the array
            // is ignored.
            int index = Array.IndexOf(yStateButtons, sender as Button);
            if (index < 0)
            {
                return;
            }
            if (!CanToggleYIoButton(index))
            {
                SetStatus($"Y{index} 在多轴插补模式下为轴方向输出，不能切换");
                return;
            }
            if (!EnsureSerialConnected())
            {
                return;
            }

            // The two bytes are the Y index and IO_SWITCH_TOGGLE. No target level is sent, so the
            // output flips from whatever state it is in.
            byte[] payload = { (byte)index, IO_SWITCH_TOGGLE };
            bool ok = serial.SendCommandSync(0x19, payload, CMD_TIMEOUT_MS);
            SetStatus(ok
                ? $"Y{index} 已切换"
                : GetCommandFailureStatusText($"Y{index} 切换失败", $"Y{index} toggle failed"));
        }

        /// <summary>
        /// A motor button drawn as running stops the motor, otherwise it starts it at its default
        /// rate.
        /// </summary>
        private void MotorStateButton_Click(object sender, EventArgs e)
        {
            int index = Array.IndexOf(motorStateButtons, sender as Button);
            if (index < 0)
            {
                return;
            }
            if (!CanOperateMotorButton(index))
            {
                SetStatus($"M{index} 在当前模式下参与插补，不能单独测试");
                return;
            }

            // motorStateButtonActive holds the drawn state. It flips only when the stop or run
            // command succeeds, so a failed command leaves the button as it was.
            bool running = motorStateButtonActive[index];
            bool ok = running ? StopMotorDefaultTest(index) : RunMotorDefaultTest(index);
            if (ok)
            {
                ApplyMotorButtonState(index, !running);
            }
        }

        /// <summary>
        /// Example: in multi-axis mode Y2 is refused and Y5 is allowed. Outside that mode, every
        /// index within the array is allowed.
        /// </summary>
        private bool CanToggleYIoButton(int index)
        {
            // In multi-axis mode Y0-Y3 are the axis direction outputs and are read-only.
            return index >= 0 && index < yStateButtons.Length &&
                   !(IsMultiAxisInterpolationMode() && index <= Y_READONLY_MAX_INDEX);
        }

        private bool CanOperateMotorButton(int index)
        {
            // In multi-axis mode M0-M3 belong to the interpolation group.
            return index >= 0 && index < motorStateButtons.Length &&
                   !(IsMultiAxisInterpolationMode() && index < 4);
        }

        /// <summary>
        /// The slot control handlers send the active slot index as a single byte. They change local
        /// slot state only after the command is acknowledged; a failure only updates the status
        /// text.
        /// </summary>
        private void btnProgramRunHardStopClick()
        {
            byte[] slotData = new[] { (byte)_activeProgramIndex };
            string slotName = GetProgramSlotStatusName(_activeProgramIndex);
            if (SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_STOP_SLOT, slotData, CMD_TIMEOUT_MS))
            {
                TryMarkProgramSlotStopped(_activeProgramIndex);
                SetStatus($"{slotName}已执行立刻停机");
                UpdateProgramControlButtonStates();
            }
            else
            {
                SetStatus(GetCommandFailureStatusText($"{slotName}立刻停机失败", $"{slotName} hard stop failed"));
            }
        }

        private void btnProgramRunStopClick()
        {
            byte[] slotData = new[] { (byte)_activeProgramIndex };
            string slotName = GetProgramSlotStatusName(_activeProgramIndex);
            // The local slot is marked stopped on acknowledgment, before the controller finishes
            // its current instruction.
            if (SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_STOP_SLOT_BUFFERED, slotData, CMD_TIMEOUT_MS))
            {
                TryMarkProgramSlotStopped(_activeProgramIndex);
                SetStatus($"{slotName}已执行缓冲停机，当前指令完成后停止");
                UpdateProgramControlButtonStates();
            }
            else
            {
                SetStatus(GetCommandFailureStatusText($"{slotName}缓冲停机失败", $"{slotName} buffered stop failed"));
            }
        }

        private void btnProgramRunSoftPauseClick()
        {
            byte[] slotData = new[] { (byte)_activeProgramIndex };
            string slotName = GetProgramSlotStatusName(_activeProgramIndex);
            if (SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_PAUSE_SLOT, slotData, CMD_TIMEOUT_MS))
            {
                // TryMarkProgramSlotPaused chooses the message. When it returns false, the slot
                // was not running locally and the status says the pause had no effect.
                SetStatus(TryMarkProgramSlotPaused(_activeProgramIndex)
                    ? $"{slotName}已执行缓冲暂停，当前指令完成后暂停"
                    : $"{slotName}未在运行，缓冲暂停无动作");
                UpdateProgramControlButtonStates();
            }
            else
            {
                SetStatus(GetCommandFailureStatusText($"{slotName}缓冲暂停失败", $"{slotName} buffered pause failed"));
            }
        }

        private void btnProgramRunSingleStepClick()
        {
            byte[] slotData = new[] { (byte)_activeProgramIndex };
            string slotName = GetProgramSlotStatusName(_activeProgramIndex);
            // A single step leaves the local slot state unchanged; only the buttons are refreshed.
            if (SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_STEP_SLOT, slotData, CMD_TIMEOUT_MS))
            {
                SetStatus($"{slotName}已单步执行");
                UpdateProgramControlButtonStates();
            }
            else
            {
                SetStatus(GetCommandFailureStatusText($"{slotName}单步运行失败", $"{slotName} single step failed"));
            }
        }

        /// <summary>
        /// The handler is async void so it can await the reset and the reload. The connection is
        /// checked first, so no reset is attempted without a link.
        /// </summary>
        private async void btnSystemSoftResetClick()
        {
            if (!EnsureSerialConnected())
            {
                return;
            }
            await SendSystemResetAndRestartHostAsync("系统复位");
        }
    }
}
