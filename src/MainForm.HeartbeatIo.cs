/*
 * Turns controller heartbeat and monitor payloads into form state: program slot states, IO
 * indicator bytes, lifecycle id and state, cycle counters and task stack statistics. Multi-byte
 * fields read from incoming frames are little-endian, while ROI configuration records sent back
 * over serial are written big-endian. Heartbeat parsing only fills heartbeatYBytes and
 * heartbeatXBytes; painting happens later on the UI timer through UpdateIoStatusUI, gated by
 * hasHeartbeatIoSnapshot. Task stack usage is measured against per-task baselines kept in
 * _taskStackBaselineFreeWords across frames, with _captureTaskStackBaseline forcing a fresh
 * capture for one frame.
 */
using System.Security.Cryptography;
using static VisionPickPlace.MainForm;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Zero is shown as "-"; any other value is read as hundredths, so 1234 becomes "12.34",
        /// and invariant culture keeps the decimal point as '.' whatever the machine locale.
        /// </summary>
        private static string FormatCentValue(ushort value)
        {
            return value == 0 ? "-" : (value / 100.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Only checks that the home statistics block is present and moves pos past it, so later
        /// fields of the monitor payload are read from the right place; the values themselves are
        /// discarded.
        /// </summary>
        private bool UpdateHomePrecisionStatsFromMonitorPayload(byte[] data, ref int pos, out string error)
        {
            error = string.Empty;

            const int motorCount = 5;
            // Five header bytes plus eight bytes per motor: 5 + 5 * 8 = 45 bytes.
            const int homeStatsSize = 5 + motorCount * 8;
            // On short data pos is left unchanged and the caller gets false with the error text.
            if (data.Length < pos + homeStatsSize)
            {
                error = "回零重复定位统计长度不足";
                return false;
            }

            // 回零统计：cycle3 + dualResult1 + motorMask1 + per-motor(times_x100 + mean_x100 + max_x100 + sigma_x100)
            // 这里仅跳过，不再在MainForm展示统计值。
            pos += homeStatsSize;
            return true;
        }

        /// <summary>
        /// Rebuilds the grid on every call from stackCount entries of MONITOR_STACK_ITEM_BYTES
        /// each, starting at offset; an entry is task id (1 byte), stack size in words (2 bytes),
        /// free words (2 bytes). The caller must make sure data holds all entries, since indexing
        /// is not checked here.
        /// </summary>
        private void UpdateTaskStackStats(byte[] data, int offset, int stackCount)
        {
            // With no grid, nothing is read and the baseline capture flag stays set for the next
            // call.
            if (dgvTaskStackStats is null)
            {
                return;
            }

            dgvTaskStackStats.Rows.Clear();

            ushort minFreeWords = ushort.MaxValue;
            string minFreeTaskName = string.Empty;

            for (int i = 0; i < stackCount; i++)
            {
                int entryOffset = offset + i * MONITOR_STACK_ITEM_BYTES;
                byte taskId = data[entryOffset];
                ushort stackWords = ParseUInt16Le(data, entryOffset + 1);
                ushort freeWords = ParseUInt16Le(data, entryOffset + 3);
                // A task's baseline free-word count is stored the first time its id appears, or
                // for every task when a recapture was requested.
                if (_captureTaskStackBaseline || !_taskStackBaselineFreeWords.ContainsKey(taskId))
                {
                    _taskStackBaselineFreeWords[taskId] = freeWords;
                }

                int usedWords;
                if (_taskStackBaselineFreeWords.TryGetValue(taskId, out ushort baselineFreeWords))
                {
                    // Usage is measured against the baseline rather than the stack size, e.g.
                    // baseline 200 free and now 150 free gives 50; if free words rise above the
                    // baseline the result is clamped to 0.
                    usedWords = Math.Max(0, baselineFreeWords - freeWords);
                }
                else
                {
                    usedWords = Math.Max(0, (int)stackWords - freeWords);
                }

                string taskName = GetTaskStackName(taskId);
                int rowIndex = dgvTaskStackStats.Rows.Add(taskName, stackWords, freeWords, usedWords);

                // Red below 32 free words, orange below 64, default colour otherwise.
                if (freeWords < 32)
                {
                    dgvTaskStackStats.Rows[rowIndex].DefaultCellStyle.ForeColor = Color.Red;
                }
                else if (freeWords < 64)
                {
                    dgvTaskStackStats.Rows[rowIndex].DefaultCellStyle.ForeColor = Color.DarkOrange;
                }
                else
                {
                    dgvTaskStackStats.Rows[rowIndex].DefaultCellStyle.ForeColor = SystemColors.ControlText;
                }

                if (freeWords < minFreeWords)
                {
                    minFreeWords = freeWords;
                    minFreeTaskName = taskName;
                }
            }

            // Clearing the flag limits a requested recapture to this one frame; later frames
            // compare against it.
            _captureTaskStackBaseline = false;
        }

        /// <summary>
        /// Ids 0 and 1 are fixed tasks, 2..12 are the 11 program slots (program id = id - 2, or the
        /// test name when that slot is the test slot), 13..17 are UART receive tasks 1..5, 18 is
        /// the transmit demo, and anything else falls back to "task_&lt;id&gt;". For example id 15
        /// gives "uart3_rx" and id 7 gives program 5.
        /// </summary>
        private static string GetTaskStackName(byte id)
        {
            if (id == 0)
            {
                return "garriro_cmd";
            }

            if (id == 1)
            {
                return "garriro_hb";
            }

            const int programTaskBase = 2;
            const int programTaskCount = 11;
            if (id >= programTaskBase && id < programTaskBase + programTaskCount)
            {
                int programId = id - programTaskBase;
                if (IsProgramTestSlot(programId))
                {
                    return "garriro_test";
                }
                else
                {
                    return $"garriro_p{programId}";
                }
            }

            const int uartTaskBase = programTaskBase + programTaskCount;
            const int uartTaskCount = 5;
            if (id >= uartTaskBase && id < uartTaskBase + uartTaskCount)
            {
                return $"uart{id - uartTaskBase + 1}_rx";
            }
            if (id == uartTaskBase + uartTaskCount)
            {
                return "uart1_tx_demo";
            }

            return $"task_{id}";
        }

        /// <summary>
        /// Payloads shorter than HEARTBEAT_SYS_ERROR_OFFSET are ignored; a payload of exactly that
        /// length uses the legacy slot count, a longer one the full count, and _programSlotUiStates
        /// must have at least that many entries.
        /// </summary>
        private void SyncProgramSlotStatesFromHeartbeat(byte[] data)
        {
            if (data.Length < HEARTBEAT_SYS_ERROR_OFFSET)
            {
                return;
            }

            int count = data.Length > HEARTBEAT_SYS_ERROR_OFFSET ? HEARTBEAT_PROGRAM_TASK_STATE_COUNT : HEARTBEAT_LEGACY_PROGRAM_TASK_STATE_COUNT;
            for (int i = 0; i < count; i++)
            {
                byte packed = data[HEARTBEAT_PROGRAM_TASK_STATE_OFFSET + i];
                // Each slot byte packs status in the low nibble and run mode in the high nibble,
                // e.g. 0x12 gives status 2 with run mode 1, which maps to Running.
                byte status = (byte)(packed & 0x0F);
                byte runMode = (byte)((packed >> 4) & 0x0F);

                var current = _programSlotUiStates[i];
                var next = current;

                // Status 4 always becomes Error; status 3 becomes Done only from Running or
                // Paused, so an idle slot does not show Done; other status and mode pairs keep the
                // current state.
                if (status == 4)
                {
                    next = ProgramSlotUiState.Error;
                }
                else if (status == 3)
                {
                    if (current == ProgramSlotUiState.Running || current == ProgramSlotUiState.Paused)
                    {
                        next = ProgramSlotUiState.Done;
                    }
                }
                else if (runMode == 1 && status == 2)
                {
                    next = ProgramSlotUiState.Running;
                }
                else if (runMode == 2 && status == 2)
                {
                    next = ProgramSlotUiState.Paused;
                }

                // UI setters run only on a transition, so repeated identical heartbeats do not
                // repaint the slot.
                if (next != current)
                {
                    SetProgramSlotUiState(i, next);
                    SetProgramSlotStatusBar(i, next);
                }
            }
        }

        /// <summary>
        /// 更新所有 Jog 面板上的位置显示
        /// </summary>
        private void UpdateJogDisplays(int x, int y, int z, int r)
        {
            // Every jog panel found under this form gets the same four axis values.
            foreach (var jog in EnumerateJogControls(this))
            {
                jog.SetPosition(x, y, z, r);
            }
        }

        /// <summary>
        /// 提取会驱动 Y/X IO 指示灯刷新的快照
        /// </summary>
        /// <remarks>
        /// - 正常心跳：Y_Status 起始于负载偏移 16，X_Status 起始于负载偏移 24
        /// - 旧版短负载：Y_Status 在 7..9，X_Status 在 10..13
        /// </remarks>
        private bool TryReadHeartbeatIoSnapshot(byte[] data)
        {
            // A full heartbeat reaches the lifecycle info offset; fixed blocks are copied from the
            // Y and X offsets, sized by the two buffers' lengths.
            if (data.Length >= HEARTBEAT_LCM_INFO_OFFSET)
            {
                Array.Copy(data, HEARTBEAT_Y_STATUS_OFFSET, heartbeatYBytes, 0, heartbeatYBytes.Length);
                Array.Copy(data, HEARTBEAT_X_STATUS_OFFSET, heartbeatXBytes, 0, heartbeatXBytes.Length);
                return true;
            }

            // Legacy short payloads hold the bytes in reverse order, so data[9] becomes Y byte 0
            // and data[13] becomes X byte 0; buffers are cleared first so bytes not filled read as
            // off. The buffers must hold at least 3 and 4 bytes.
            if (data.Length >= 20)
            {
                Array.Clear(heartbeatYBytes, 0, heartbeatYBytes.Length);
                Array.Clear(heartbeatXBytes, 0, heartbeatXBytes.Length);
                heartbeatYBytes[0] = data[9];
                heartbeatYBytes[1] = data[8];
                heartbeatYBytes[2] = data[7];
                heartbeatXBytes[0] = data[13];
                heartbeatXBytes[1] = data[12];
                heartbeatXBytes[2] = data[11];
                heartbeatXBytes[3] = data[10];
                return true;
            }

            // Too short for either layout: both buffers are zeroed and false tells the caller
            // there is no snapshot.
            Array.Clear(heartbeatYBytes, 0, heartbeatYBytes.Length);
            Array.Clear(heartbeatXBytes, 0, heartbeatXBytes.Length);
            return false;
        }
        /// <summary>
        /// Needs HEARTBEAT_LCM_INFO_BYTES at offset; on short data the previous id and state are
        /// kept.
        /// </summary>
        private bool TryReadHeartbeatLifecycleInfo(byte[] data, int offset)
        {
            if (data.Length < offset + HEARTBEAT_LCM_INFO_BYTES)
            {
                return false;
            }

            heartbeatLcmId = data[offset];
            heartbeatLcState = data[offset + 1];
            return true;
        }

        /// <summary>
        /// Two consecutive 32-bit fields: the count-from value at the counter offset and the total
        /// four bytes later; the display refreshes only when both are present.
        /// </summary>
        private bool TryReadHeartbeatCounter(byte[] data)
        {
            if (data.Length < HEARTBEAT_COUNTER_OFFSET + HEARTBEAT_COUNTER_BYTES)
            {
                return false;
            }

            heartbeatCountFrom = (int)ParseUInt32Le(data, HEARTBEAT_COUNTER_OFFSET);
            heartbeatTotalCount = (int)ParseUInt32Le(data, HEARTBEAT_COUNTER_OFFSET + 4);
            UpdateCounterDisplay();
            return true;
        }
        private void UpdateCounterDisplay()
        {
            // The shown current count is total minus count-from, clamped at 0; e.g. total 1500 and
            // from 1200 shows 300. Labels are skipped when the operation panel is closed or
            // disposed.
            int current = Math.Max(0, heartbeatTotalCount - heartbeatCountFrom);
            if (_operationPanelForm is not null && !_operationPanelForm.IsDisposed)
            {
                _operationPanelForm.lblCounterFromValue.Text = current.ToString(System.Globalization.CultureInfo.InvariantCulture);
                _operationPanelForm.lblCounterTotalValue.Text = heartbeatTotalCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// 按示教器布局刷新 Y/X IO 指示灯
        /// </summary>
        private void UpdateIoStatusUI()
        {
            // Without a snapshot every indicator is turned off, motor buttons included.
            if (!hasHeartbeatIoSnapshot)
            {
                ClearIoStatusUI();
                return;
            }

            UpdateYIoButtonGroup(heartbeatYBytes, true);
            // X checkboxes are passed checkedWhenBitSet = false, so an input shows checked when
            // its bit is 0.
            UpdateIoGroup(xStateCheckBoxes, heartbeatXBytes, true, false);
        }

        private void ClearIoStatusUI()
        {
            UpdateYIoButtonGroup(Array.Empty<byte>(), false);
            UpdateIoGroup(xStateCheckBoxes, Array.Empty<byte>(), false, false);
            ClearMotorButtonStates();
        }

        /// <summary>
        /// Button i reads bit i % 8 of byte i / 8, e.g. button 10 uses byte 1 bit 2; buttons beyond
        /// the supplied bytes, or with no data, show off.
        /// </summary>
        private void UpdateYIoButtonGroup(byte[] rawBytes, bool hasData)
        {
            for (int i = 0; i < yStateButtons.Length; i++)
            {
                bool isOn = false;

                if (hasData)
                {
                    int byteIndex = i / 8;
                    if (byteIndex < rawBytes.Length)
                    {
                        int bitIndex = i % 8;
                        isOn = ((rawBytes[byteIndex] >> bitIndex) & 0x01) != 0;
                    }
                }

                ApplyYIoButtonState(i, isOn);
            }
        }

        private void UpdateIoGroup(CheckBox?[] boxes, byte[] rawBytes, bool hasData, bool checkedWhenBitSet)
        {
            for (int i = 0; i < boxes.Length; i++)
            {
                var checkBox = boxes[i];
                if (checkBox is null)
                {
                    continue;
                }

                bool isOn = false;
                if (hasData)
                {
                    int byteIndex = i / 8;
                    if (byteIndex < rawBytes.Length)
                    {
                        int bitIndex = i % 8;
                        bool bitIsOne = ((rawBytes[byteIndex] >> bitIndex) & 0x01) != 0;
                        isOn = checkedWhenBitSet ? bitIsOne : !bitIsOne;
                    }
                }

                // Skips controls already in the wanted checked state and colour, so unchanged bits
                // cause no property writes on each timer tick.
                if (checkBox.Checked == isOn && checkBox.ForeColor == (isOn ? IoActiveColor : IoInactiveColor))
                {
                    continue;
                }

                ApplyIoCheckBoxState(checkBox, isOn);
            }
        }

        /// <summary>
        /// Out-of-range indexes and empty slots are ignored; yStateButtonActive is kept in step
        /// with what the button shows, and the button stays enabled while the cursor signals
        /// whether it can be toggled.
        /// </summary>
        private void ApplyYIoButtonState(int index, bool isOn)
        {
            if (index < 0 || index >= yStateButtons.Length)
            {
                return;
            }

            var button = yStateButtons[index];
            if (button is null)
            {
                return;
            }

            yStateButtonActive[index] = isOn;
            button.Text = GetYButtonDisplayText(index, isOn);
            button.BackColor = isOn ? IoActiveColor : SystemColors.Control;
            button.ForeColor = isOn ? Color.White : IoInactiveColor;
            button.Enabled = true;
            button.Cursor = CanToggleYIoButton(index) ? Cursors.Hand : Cursors.No;
        }

        /// <summary>
        /// Same pattern as the Y buttons, recording running state in motorStateButtonActive and
        /// signalling operability through the cursor.
        /// </summary>
        private void ApplyMotorButtonState(int index, bool isRunning)
        {
            if (index < 0 || index >= motorStateButtons.Length)
            {
                return;
            }

            var button = motorStateButtons[index];
            if (button is null)
            {
                return;
            }

            motorStateButtonActive[index] = isRunning;
            button.Text = GetMotorButtonDisplayText(index, isRunning);
            button.BackColor = isRunning ? IoActiveColor : SystemColors.Control;
            button.ForeColor = isRunning ? Color.White : IoInactiveColor;
            button.Enabled = true;
            button.Cursor = CanOperateMotorButton(index) ? Cursors.Hand : Cursors.No;
        }

        private void ClearMotorButtonStates()
        {
            for (int i = 0; i < motorStateButtons.Length; i++)
            {
                ApplyMotorButtonState(i, false);
            }
        }

        private static void ApplyIoCheckBoxState(CheckBox checkBox, bool isOn)
        {
            checkBox.Checked = isOn;
            checkBox.ForeColor = isOn ? IoActiveColor : IoInactiveColor;
        }

        /// <summary>
        /// UI 定时刷新：刷新 IO 灯状态。
        /// </summary>
        private void timerUI_Tick(object? sender, EventArgs e)
        {
            UpdateIoStatusUI();
        }
        /// <summary>
        /// Builds a 15-byte record: type, total count and index at bytes 0..2, then ROI id, x and y
        /// as big-endian 32-bit values at bytes 3, 7 and 11; it is sent as command 3 and waits up
        /// to the set-config timeout, returning the send result.
        /// </summary>
        private bool SendRoiConfigRecord(byte type, byte totalCount, byte index, int roiId, int x, int y)
        {
            byte[] payload = new byte[3 + 3 * 4];
            int offset = 0;
            payload[offset++] = type;
            payload[offset++] = totalCount;
            payload[offset++] = index;
            WriteInt32BE(payload, ref offset, roiId);
            WriteInt32BE(payload, ref offset, x);
            WriteInt32BE(payload, ref offset, y);

            return serial.SendCommandSync(3, payload, CMD_TIMEOUT_SET_CONFIG_MS);
        }

        /// <summary>
        /// Uses the first ROI with a matching Id and rounds its machine coordinates to integers; on
        /// failure all outputs stay 0 and reason says why.
        /// </summary>
        private bool TryResolveRoiMachinePositionById(int roiIdValue, out int roiId, out int x, out int y, out string reason)
        {
            roiId = 0;
            x = 0;
            y = 0;
            reason = string.Empty;

            var roi = roiList.FirstOrDefault(r => r.Id == roiIdValue);
            if (roi == null)
            {
                reason = $"ROI Id={roiIdValue} not found";
                return false;
            }
            if (!TryRoundToInt32(roi.Mx, out x) ||
                !TryRoundToInt32(roi.My, out y))
            {
                reason = $"ROI Id={roi.Id} Mx/My out of int32 range: ({roi.Mx},{roi.My})";
                return false;
            }

            roiId = roi.Id;
            return true;
        }

        /// <summary>
        /// NaN and infinities are rejected, and the range check runs before the cast so
        /// out-of-range values are refused rather than converted. Math.Round uses banker's rounding
        /// here: 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        private static bool TryRoundToInt32(double value, out int result)
        {
            result = 0;
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return false;
            }
            double rounded = Math.Round(value);
            if (rounded < int.MinValue || rounded > int.MaxValue)
            {
                return false;
            }
            result = (int)rounded;
            return true;
        }

        /// <summary>
        /// A missing ROI id is sent as 0 in the protocol.
        /// </summary>
        private static int GetProtocolRoiIdOrZero(int? roiId)
        {
            return roiId ?? 0;
        }

        private void treeDisplayNames_AfterSelect_1(object? sender, TreeViewEventArgs e)
        {

        }

        /// <summary>
        /// Releases the designer component container only on explicit disposal, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
