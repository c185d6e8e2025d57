/*
 * Converts the controller's motion-system configuration between MotionSystemConfigModel and
 * numbered parameter groups exchanged over the serial link, and turns serial failures and deny
 * results into status text. The send side builds one byte array per group, with the group number,
 * group count and group index up front followed by 4-byte fields, and passes each array to
 * serial.SendCommandSync under outer command 3. The read side sends a one-byte request per group
 * under outer command 4. TryApplyMotorSpeedConfigPayload decodes a reply by its first byte and
 * pushes the result to the UI. Every group except 7 and 6 starts from the current UI values and
 * overwrites only its own fields, so group 7 has to be applied before groups 9 to 13.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Forms;
using OpenCvSharp;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Builds the group-7 parameter block but does not send it, so the caller owns the send and
        /// its error handling. The size is 3 header bytes plus 24 four-byte fields, which is 99
        /// bytes, or 103 when the trailing R-angle field is included. The Write*BE helpers advance
        /// offset through the buffer in the same order the reader in
        /// TryApplyMotorSpeedConfigPayload expects, so reordering the writes without changing the
        /// reader would shift every later field.
        /// </summary>
        private byte[] BuildMotionSystemConfigParam(MotionSystemConfigModel config, byte configGroupCount, bool includeRAnglePulseEquivalent)
        {
            byte[] param = new byte[
                1 + /* parser command */
                1 + /* total config group count */
                1 + /* config group index */
                sizeof(uint) * 20 + /* start/end/acc + home speeds + init enable + init XYZR + run-end enable + run-end XYZR + max X/Y/Z/R */
                sizeof(uint) + /* vision enable */
                sizeof(uint) + /* arc acceleration */
                sizeof(uint) + /* pulse equivalent */
                sizeof(uint) + /* reset rate */
                (includeRAnglePulseEquivalent ? sizeof(uint) : 0)]; /* R-angle pulse equivalent */
            int offset = 0;
            // First byte selects group 7, the same number the read request and the payload decoder
            // use for this block.
            param[offset++] = 7;
            param[offset++] = configGroupCount;
            // The group index is fixed at 0 here, unlike the Send*Config methods, which take it as
            // a parameter.
            param[offset++] = 0;
            WriteUInt32BE(param, ref offset, config.StartRateHz);
            WriteUInt32BE(param, ref offset, config.EndRateHz);
            WriteUInt32BE(param, ref offset, config.AccelerationStepsPerS2);
            WriteUInt32BE(param, ref offset, config.HomeSearchRateHz);
            WriteUInt32BE(param, ref offset, config.HomeBackoffRateHz);
            WriteUInt32BE(param, ref offset, config.HomeLatchRateHz);
            WriteUInt32BE(param, ref offset, config.HomeInitEnabled ? 1u : 0u);
            WriteInt32BE(param, ref offset, config.HomeInitX);
            WriteInt32BE(param, ref offset, config.HomeInitY);
            WriteInt32BE(param, ref offset, config.HomeInitZ);
            WriteInt32BE(param, ref offset, config.HomeInitR);
            WriteUInt32BE(param, ref offset, config.RunEndEnabled ? 1u : 0u);
            WriteInt32BE(param, ref offset, config.RunEndX);
            WriteInt32BE(param, ref offset, config.RunEndY);
            WriteInt32BE(param, ref offset, config.RunEndZ);
            WriteInt32BE(param, ref offset, config.RunEndR);
            WriteUInt32BE(param, ref offset, config.AxisMaxX);
            WriteUInt32BE(param, ref offset, config.AxisMaxY);
            WriteUInt32BE(param, ref offset, config.AxisMaxZ);
            WriteUInt32BE(param, ref offset, config.AxisMaxR);
            WriteUInt32BE(param, ref offset, config.VisionEnabled ? 1u : 0u);
            WriteUInt32BE(param, ref offset, config.ArcAccelerationStepsPerS2);
            WriteUInt32BE(param, ref offset, config.PulseEquivalentNm);
            WriteUInt32BE(param, ref offset, config.ResetRateHz);
            // Leaving this field out makes the block 4 bytes shorter. The decoder copes with that
            // length and uses DefaultRAnglePulseEquivalentX1000 in its place.
            if (includeRAnglePulseEquivalent)
            {
                WriteUInt32BE(param, ref offset, config.RAnglePulseEquivalentX1000);
            }

            return param;
        }

        /// <summary>
        /// Checks the error text by ordinal substring match for the ACK-timeout message. A null
        /// error is treated as empty and gives false.
        /// </summary>
        private static bool IsAckTimeoutError(string? error)
        {
            return (error ?? string.Empty).Contains("等待ACK超时", StringComparison.Ordinal);
        }

        /// <summary>
        /// Joins the group label with the current serial or deny reason from
        /// GetSerialSyncErrorText, so callers get a message that names the group that failed.
        /// </summary>
        private string BuildSetConfigSendError(string groupName)
        {
            return groupName + " SET_CONFIG 失败: " + GetSerialSyncErrorText();
        }

        /// <summary>
        /// Sends group 9, the arc and per-axis rate limits, as 3 header bytes plus five 4-byte
        /// fields, 23 bytes in all. The call blocks until SendCommandSync returns or
        /// CMD_TIMEOUT_SET_CONFIG_MS passes, and its bool is the result.
        /// </summary>
        private bool SendMotionRateLimitConfig(
            MotionSystemConfigModel config,
            byte totalCount = 1,
            byte index = 0)
        {
            // With no serial object nothing is sent and false is returned. The port's open or
            // connected state is not checked here and is left to SendCommandSync.
            if (serial == null)
                return false;

            byte[] param = new byte[
                1 +   /* parser command */
                1 +   /* total config group count */
                1 +   /* config group index */
                sizeof(uint) * 5]; /* ARC + X/Y/Z/R */
            int offset = 0;
            param[offset++] = 9;
            param[offset++] = totalCount;
            param[offset++] = index;
            WriteUInt32BE(param, ref offset, config.ArcMaxRateHz);
            WriteUInt32BE(param, ref offset, config.AxisMaxRateX);
            WriteUInt32BE(param, ref offset, config.AxisMaxRateY);
            WriteUInt32BE(param, ref offset, config.AxisMaxRateZ);
            WriteUInt32BE(param, ref offset, config.AxisMaxRateR);
            return serial.SendCommandSync(
                3,
                param,
                CMD_TIMEOUT_SET_CONFIG_MS);
        }

        /// <summary>
        /// Sends group 10, the machine mode flags, as four 4-byte values, each 1 or 0.
        /// </summary>
        private bool SendMachineModeConfig(
            MotionSystemConfigModel config,
            byte totalCount = 1,
            byte index = 0)
        {
            if (serial == null)
                return false;

            byte[] param = new byte[
                1 +   /* parser command */
                1 +   /* total config group count */
                1 +   /* config group index */
                sizeof(uint) * 4]; /* CNC/R-axis/R-axis-limit/auto reset */
            int offset = 0;
            param[offset++] = 10;
            param[offset++] = totalCount;
            param[offset++] = index;
            WriteUInt32BE(param, ref offset, config.CncInterpolationEnabled ? 1u : 0u);
            // The R-axis flag is sent only together with CNC interpolation. For example,
            // RAxisEnabled true with CNC off sends 0.
            WriteUInt32BE(param, ref offset, config.CncInterpolationEnabled && config.RAxisEnabled ? 1u : 0u);
            // The R-axis limit needs CNC and the R axis both on. On the read side, group 10
            // likewise clears the limit flag when the R axis is off.
            WriteUInt32BE(param, ref offset, config.CncInterpolationEnabled && config.RAxisEnabled && config.RAxisLimitEnabled ? 1u : 0u);
            // Auto multi-axis reset is also forced to 0 when CNC interpolation is off.
            WriteUInt32BE(param, ref offset, config.CncInterpolationEnabled && config.AutoMultiAxisResetAfterSystemReset ? 1u : 0u);
            return serial.SendCommandSync(
                3,
                param,
                CMD_TIMEOUT_SET_CONFIG_MS);
        }

        /// <summary>
        /// Sends group 11, the protocol port and the trace port. The decoder rejects a reply whose
        /// port values fail IsValidCommPort.
        /// </summary>
        private bool SendCommPortConfig(
            MotionSystemConfigModel config,
            byte totalCount = 1,
            byte index = 0)
        {
            if (serial == null)
                return false;

            byte[] param = new byte[
                1 +   /* parser command */
                1 +   /* total config group count */
                1 +   /* config group index */
                sizeof(uint) * 2]; /* protocol + trace */
            int offset = 0;
            param[offset++] = 11;
            param[offset++] = totalCount;
            param[offset++] = index;
            // The enum is narrowed to a byte and then widened to a 4-byte field. The decoder
            // reverses this with (GarriroCommPort)(byte).
            WriteUInt32BE(param, ref offset, (byte)config.ProtocolPort);
            WriteUInt32BE(param, ref offset, (byte)config.TracePort);
            return serial.SendCommandSync(
                3,
                param,
                CMD_TIMEOUT_SET_CONFIG_MS);
        }

        /// <summary>
        /// Sends group 12 as one 12-byte record per physical button: enabled flag, X input and
        /// button type. With PhysicalSystemButtonCount buttons the block is 3 + count × 12 bytes,
        /// and that is the newest layout the decoder accepts.
        /// </summary>
        private bool SendSystemButtonConfig(
            MotionSystemConfigModel config,
            byte totalCount = 1,
            byte index = 0)
        {
            if (serial == null)
                return false;

            // The Normalize calls give arrays that can be indexed up to PhysicalSystemButtonCount
            // in the loop below, whatever the config arrays hold.
            var buttonInputs = NormalizePhysicalButtonInputs(config.PhysicalButtonInputs);
            var buttonTypes = NormalizePhysicalButtonTypes(config.PhysicalButtonTypes);
            byte[] param = new byte[
                1 +   /* parser command */
                1 +   /* total config group count */
                1 +   /* config group index */
                PhysicalSystemButtonCount * (sizeof(uint) * 3)]; /* 14 buttons x (enabled + input + type) */
            int offset = 0;
            param[offset++] = 12;
            param[offset++] = totalCount;
            param[offset++] = index;
            for (int i = 0; i < PhysicalSystemButtonCount; i++)
            {
                // uint.MaxValue marks an unassigned button. The enabled flag is derived from it,
                // and the sentinel is still written as the input value.
                WriteUInt32BE(param, ref offset, buttonInputs[i] != uint.MaxValue ? 1u : 0u);
                WriteUInt32BE(param, ref offset, buttonInputs[i]);
                WriteUInt32BE(param, ref offset, buttonTypes[i]);
            }

            return serial.SendCommandSync(
                3,
                param,
                CMD_TIMEOUT_SET_CONFIG_MS);
        }

        /// <summary>
        /// Sends group 13, eight default motor rates for X/Y/Z/R and P/C/E/W. Each rate comes from
        /// GetModeMotorDefaultRateHz for the current CNC interpolation setting.
        /// </summary>
        private bool SendRunMotorDefaultRateConfig(
            MotionSystemConfigModel config,
            byte totalCount = 1,
            byte index = 0)
        {
            if (serial == null)
                return false;

            // Normalizes the model before the eight per-index lookups below read its motor rate
            // fields.
            NormalizeMotorDefaultRates(ref config);
            byte[] param = new byte[
                1 +   /* parser command */
                1 +   /* total config group count */
                1 +   /* config group index */
                8 * sizeof(uint)]; /* X/Y/Z/R + P/C/E/W */
            int offset = 0;
            param[offset++] = 13;
            param[offset++] = totalCount;
            param[offset++] = index;
            for (int i = 0; i < 8; i++)
            {
                // Index i runs 0 to 7 in the order given in the size comment above. The decoder
                // writes the values back by the same index.
                uint speed = GetModeMotorDefaultRateHz(config, i, config.CncInterpolationEnabled);
                WriteUInt32BE(param, ref offset, speed);
            }

            return serial.SendCommandSync(
                3,
                param,
                CMD_TIMEOUT_SET_CONFIG_MS);
        }

        /// <summary>
        /// Requests groups 7, 9, 10, 11, 12 and 13 in that order. It only sends the requests and
        /// returns whether each send succeeded, while the replies are decoded by
        /// TryApplyMotorSpeedConfigPayload. When the machine is not connected it shows a message
        /// box only if showMessageOnDisconnected is set, and it always updates the status and calls
        /// ShowAllSystemModeSettingsTabsAfterMcuReadFailure before returning false.
        /// </summary>
        private bool RequestMotorSpeedConfigFromMcu(bool showMessageOnDisconnected = true)
        {
            if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
            {
                if (showMessageOnDisconnected)
                {
                    MessageBox.Show("机器未连接，无法读取运动系统参数");
                }
                SetStatus("运动系统参数读取失败: 机器未连接");
                ShowAllSystemModeSettingsTabsAfterMcuReadFailure();
                return false;
            }

            // Group 7 is requested first and is the only request whose failure stops the sequence.
            // Its reply rebuilds the whole model and resets the mode and rate-limit fields that
            // the later groups overlay onto the UI values.
            byte[] motionParam = new byte[] { 7 };
            if (!serial.SendCommandSync(4, motionParam, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                SetStatus("运动系统参数读取失败: " + GetSerialSyncErrorText());
                ShowAllSystemModeSettingsTabsAfterMcuReadFailure();
                return false;
            }

            // Once group 7 is sent, each later request is tried even if an earlier one failed.
            // Each failure overwrites the status, so only the last failed group's message stays
            // visible.
            bool allRequestsSent = true;
            byte[] rateParam = new byte[] { 9 };
            if (!serial.SendCommandSync(4, rateParam, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                allRequestsSent = false;
                SetStatus("运动限速参数读取失败: " + GetSerialSyncErrorText());
            }

            byte[] modeParam = new byte[] { 10 };
            if (!serial.SendCommandSync(4, modeParam, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                allRequestsSent = false;
                SetStatus("机器模式参数读取失败: " + GetSerialSyncErrorText());
            }

            byte[] commParam = new byte[] { 11 };
            if (!serial.SendCommandSync(4, commParam, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                allRequestsSent = false;
                SetStatus("通信端口参数读取失败: " + GetSerialSyncErrorText());
            }

            byte[] systemButtonParam = new byte[] { 12 };
            if (!serial.SendCommandSync(4, systemButtonParam, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                allRequestsSent = false;
                SetStatus("系统按钮参数读取失败: " + GetSerialSyncErrorText());
            }

            byte[] motorRateParam = new byte[] { 13 };
            if (!serial.SendCommandSync(4, motorRateParam, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                allRequestsSent = false;
                SetStatus("非插补电机默认速度读取失败: " + GetSerialSyncErrorText());
            }

            // The failure tab handling runs once after all requests, not for each failed group.
            if (!allRequestsSent)
            {
                ShowAllSystemModeSettingsTabsAfterMcuReadFailure();
            }

            return allRequestsSent;
        }

        /// <summary>
        /// Returns the deny reason when the last command was denied, otherwise
        /// serial.LastSyncError. A missing serial object or blank error text gives the localized
        /// "Unknown reason".
        /// </summary>
        private string GetSerialSyncErrorText()
        {
            // The deny check comes first because a denied command also leaves LastSyncError set to
            // the raw "RESULT=RES_DENY" text. The decoded reason is more useful to show.
            if (IsLastCommandDenied())
                return GetLastDenyReasonStatusText();

            string error = serial?.LastSyncError ?? string.Empty;
            if (string.IsNullOrWhiteSpace(error))
                return LocalText("未知原因", "Unknown reason");
            return error;
        }

        private string LocalText(string zh, string en)
        {
            return _uiLanguage == UiLanguage.Chinese ? zh : en;
        }

        /// <summary>
        /// Counts as denied only when the result status is RES_DENY and the sync error text is
        /// exactly "RESULT=RES_DENY". A deny status with any other error text returns false.
        /// </summary>
        private bool IsLastCommandDenied()
        {
            // Short-circuits on a null serial, so neither property is read without a port object.
            return serial != null &&
                   serial.LastResultStatus == RESULT_STATUS.RES_DENY &&
                   string.Equals(serial.LastSyncError, "RESULT=RES_DENY", StringComparison.Ordinal);
        }

        private string GetCommandFailureStatusText(string fallbackZh, string fallbackEn)
        {
            if (!IsLastCommandDenied())
                return LocalText(fallbackZh, fallbackEn);
            return GetLastDenyReasonStatusText();
        }

        /// <summary>
        /// Reads the deny reason from the first byte of the last result payload.
        /// </summary>
        private string GetLastDenyReasonStatusText()
        {
            byte[] payload = serial?.GetLastResultPayloadSnapshot() ?? Array.Empty<byte>();
            // An empty payload, or a missing serial object, maps to DENY_REASON.NONE. NONE has no
            // case in the switch below, so it falls through to the generic "Command denied" text.
            DENY_REASON reason = payload.Length > 0 ? (DENY_REASON)payload[0] : DENY_REASON.NONE;
            return GetDenyReasonStatusText(reason);
        }

        /// <summary>
        /// Maps each known deny reason to Chinese or English text through LocalText. Any value
        /// without a case, including NONE and out-of-range bytes, gives the generic denied message.
        /// </summary>
        private string GetDenyReasonStatusText(DENY_REASON reason)
        {
            return reason switch
            {
                DENY_REASON.BUTTON_PRESSED => LocalText("运行被互锁禁止：有按钮正在按下", "Run blocked: a button is currently pressed"),
                DENY_REASON.LONG_COMMAND_ACTIVE => LocalText("运行被互锁禁止：当前长命令未完成", "Run blocked: the current long command is not complete"),
                DENY_REASON.MOTOR_BUSY => LocalText("运行被互锁禁止：电机动作未完成", "Run blocked: motor action is not complete"),
                DENY_REASON.SYSTEM_RESET_REQUIRED => LocalText("系统需要复位后才能运行", "System reset is required before running"),
                DENY_REASON.RUN_INTERLOCK => LocalText("运行被互锁禁止", "Run blocked by interlock"),
                _ => LocalText("命令被拒绝", "Command denied"),
            };
        }

        /// <summary>
        /// Picks the Chinese or English name table by _uiLanguage. An index outside
        /// 0..PhysicalSystemButtonCount-1, or past the end of the chosen table, comes back as its
        /// invariant-culture number.
        /// </summary>
        private string GetPhysicalSystemButtonDisplayName(int index)
        {
            if (index < 0 || index >= PhysicalSystemButtonCount)
                return index.ToString(CultureInfo.InvariantCulture);
            string[] names = _uiLanguage == UiLanguage.Chinese
                ? PhysicalSystemButtonNames
                : PhysicalSystemButtonEnglishNames;
            // Checked separately because the name tables may be shorter than
            // PhysicalSystemButtonCount.
            return index < names.Length ? names[index] : index.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Scans buttons in index order and fails at the first X input that is already used by an
        /// earlier button. For example, if buttons 2 and 5 both use input 4, reason names input 4,
        /// then button 2 as the earlier owner and button 5 as the rejected one. The loop stops at
        /// the shorter of PhysicalSystemButtonCount and inputs.Length.
        /// </summary>
        private bool TryValidateUniquePhysicalButtonInputs(uint[] inputs, out string reason)
        {
            reason = string.Empty;
            var usedInputs = new Dictionary<uint, int>();
            for (int i = 0; i < PhysicalSystemButtonCount && i < inputs.Length; i++)
            {
                uint input = inputs[i];
                // Unassigned buttons (uint.MaxValue) and inputs at or above PhysicalXInputCount
                // are left out of the duplicate check. Out-of-range inputs are rejected separately
                // when a group-12 payload is applied.
                if (input == uint.MaxValue || input >= PhysicalXInputCount)
                    continue;

                // The dictionary maps each input to the first button that used it, so the message
                // always names the earliest owner.
                if (usedInputs.TryGetValue(input, out int previousIndex))
                {
                    string xName = GetXInputDisplayText(unchecked((int)input));
                    string previousButton = GetPhysicalSystemButtonDisplayName(previousIndex);
                    string currentButton = GetPhysicalSystemButtonDisplayName(i);
                    reason = LocalText(
                        $"{xName} 已被 {previousButton} 使用，不能再分配给 {currentButton}",
                        $"{xName} is already assigned to {previousButton}; it cannot also be assigned to {currentButton}");
                    return false;
                }

                usedInputs[input] = i;
            }

            return true;
        }

        /// <summary>
        /// Decodes one configuration reply whose first byte is the group number, merges it into a
        /// model, validates it, pushes it to the UI with UpdateMotionSystemUi and sets a status
        /// line. Any rejection returns false before the UI is touched. Null, empty, too short or
        /// unknown-group payloads give false.
        /// </summary>
        private bool TryApplyMotorSpeedConfigPayload(byte[] payload)
        {
            if (payload == null || payload.Length == 0)
                return false;

            bool systemConfigPayload = false;
            bool systemButtonPayload = false;
            bool motorRatePayload = false;
            MotionSystemConfigModel config;
            // Group 6 carries only start rate, end rate and acceleration in 13 bytes. Every other
            // field comes from CreateDefaultMotionSystemConfig.
            if (payload[0] == 6)
            {
                if (payload.Length < 13)
                    return false;

                // Because the rest is defaults, group 6 passes the zero check below only if those
                // defaults are nonzero for every checked field.
                config = CreateDefaultMotionSystemConfig();
                config.StartRateHz = ParseUInt32Be(payload[1], payload[2], payload[3], payload[4]);
                config.EndRateHz = ParseUInt32Be(payload[5], payload[6], payload[7], payload[8]);
                config.AccelerationStepsPerS2 = ParseUInt32Be(payload[9], payload[10], payload[11], payload[12]);
            }
            else if (payload[0] == 7)
            {
                // 77 bytes is the shortest group-7 layout accepted.
                if (payload.Length < 77)
                    return false;

                systemConfigPayload = true;
                // Payload 7 is versioned by length. 77 bytes is the oldest layout, 85 adds
                // HomeInitR and RunEndR, 93 adds the R-axis maximum after Z, 97 adds reset rate and
                // 101 adds the trailing R-angle value.
                bool hasRunEndConfig = payload.Length >= 85;
                bool hasAxisMaxR = payload.Length >= 93;
                int axisMaxOffset = hasRunEndConfig ? 65 : 57;
                // Worked offsets for a 101-byte payload: axis max at 65..80, vision flag at 81,
                // arc acceleration at 85, pulse equivalent at 89, reset at 93, R-angle at 97. For
                // a 77-byte payload the vision offset is 69 and the arc acceleration offset is 73.
                int visionOffset = hasRunEndConfig
                    ? (hasAxisMaxR ? 81 : 77)
                    : 69;
                int arcAccelerationOffset = hasRunEndConfig
                    ? (hasAxisMaxR ? 85 : 81)
                    : 73;
                // Only layouts that have the run-end block can carry a pulse equivalent. -1 makes
                // the field initializer below fall back to DefaultPulseEquivalentNm.
                int pulseEquivalentOffset = hasRunEndConfig
                    ? (hasAxisMaxR ? 89 : 85)
                    : -1;
                // Reset and R-angle fields are located by total length only. A payload shorter
                // than 97 bytes has no reset rate field.
                int resetOffset = payload.Length >= 97 ? 93 : -1;
                int rAnglePulseEquivalentOffset = payload.Length >= 101 ? 97 : -1;
                // Group 7 builds a fresh model rather than overlaying the UI. Fields missing from
                // older layouts fall back: HomeInitR, RunEndR and AxisMaxR become 0, ResetRateHz
                // copies the home search rate from bytes 13..16, and pulse equivalent and R-angle
                // use their defaults. Rate limits and mode flags always take defaults with CNC
                // off, and the comm ports come from the current combo box selections, not from the
                // payload.
                config = new MotionSystemConfigModel
                {
                    StartRateHz = ParseUInt32Be(payload[1], payload[2], payload[3], payload[4]),
                    EndRateHz = ParseUInt32Be(payload[5], payload[6], payload[7], payload[8]),
                    AccelerationStepsPerS2 = ParseUInt32Be(payload[9], payload[10], payload[11], payload[12]),
                    HomeSearchRateHz = ParseUInt32Be(payload[13], payload[14], payload[15], payload[16]),
                    HomeBackoffRateHz = ParseUInt32Be(payload[17], payload[18], payload[19], payload[20]),
                    HomeLatchRateHz = ParseUInt32Be(payload[21], payload[22], payload[23], payload[24]),
                    HomeInitEnabled = ParseUInt32Be(payload[25], payload[26], payload[27], payload[28]) != 0,
                    HomeInitX = ParseInt32Be(payload[29], payload[30], payload[31], payload[32]),
                    HomeInitY = ParseInt32Be(payload[33], payload[34], payload[35], payload[36]),
                    HomeInitZ = ParseInt32Be(payload[37], payload[38], payload[39], payload[40]),
                    HomeInitR = hasRunEndConfig ? ParseInt32Be(payload[41], payload[42], payload[43], payload[44]) : 0,
                    RunEndEnabled = hasRunEndConfig
                        ? ParseUInt32Be(payload[45], payload[46], payload[47], payload[48]) != 0
                        : ParseUInt32Be(payload[41], payload[42], payload[43], payload[44]) != 0,
                    RunEndX = hasRunEndConfig
                        ? ParseInt32Be(payload[49], payload[50], payload[51], payload[52])
                        : ParseInt32Be(payload[45], payload[46], payload[47], payload[48]),
                    RunEndY = hasRunEndConfig
                        ? ParseInt32Be(payload[53], payload[54], payload[55], payload[56])
                        : ParseInt32Be(payload[49], payload[50], payload[51], payload[52]),
                    RunEndZ = hasRunEndConfig
                        ? ParseInt32Be(payload[57], payload[58], payload[59], payload[60])
                        : ParseInt32Be(payload[53], payload[54], payload[55], payload[56]),
                    RunEndR = hasRunEndConfig ? ParseInt32Be(payload[61], payload[62], payload[63], payload[64]) : 0,
                    AxisMaxX = ParseUInt32Be(payload[axisMaxOffset], payload[axisMaxOffset + 1], payload[axisMaxOffset + 2], payload[axisMaxOffset + 3]),
                    AxisMaxY = ParseUInt32Be(payload[axisMaxOffset + 4], payload[axisMaxOffset + 5], payload[axisMaxOffset + 6], payload[axisMaxOffset + 7]),
                    AxisMaxZ = ParseUInt32Be(payload[axisMaxOffset + 8], payload[axisMaxOffset + 9], payload[axisMaxOffset + 10], payload[axisMaxOffset + 11]),
                    AxisMaxR = hasAxisMaxR ? ParseUInt32Be(payload[axisMaxOffset + 12], payload[axisMaxOffset + 13], payload[axisMaxOffset + 14], payload[axisMaxOffset + 15]) : 0,
                    VisionEnabled = payload.Length > visionOffset + 3 ? ParseUInt32Be(payload[visionOffset], payload[visionOffset + 1], payload[visionOffset + 2], payload[visionOffset + 3]) != 0 : false,
                    ArcAccelerationStepsPerS2 = payload.Length > arcAccelerationOffset + 3 ? ParseUInt32Be(payload[arcAccelerationOffset], payload[arcAccelerationOffset + 1], payload[arcAccelerationOffset + 2], payload[arcAccelerationOffset + 3]) : DefaultArcAccelerationStepsPerS2,
                    PulseEquivalentNm = pulseEquivalentOffset >= 0 && payload.Length > pulseEquivalentOffset + 3 ? ParseUInt32Be(payload[pulseEquivalentOffset], payload[pulseEquivalentOffset + 1], payload[pulseEquivalentOffset + 2], payload[pulseEquivalentOffset + 3]) : DefaultPulseEquivalentNm,
                    ResetRateHz = resetOffset >= 0 ? ParseUInt32Be(payload[resetOffset], payload[resetOffset + 1], payload[resetOffset + 2], payload[resetOffset + 3]) : ParseUInt32Be(payload[13], payload[14], payload[15], payload[16]),
                    RAnglePulseEquivalentX1000 = rAnglePulseEquivalentOffset >= 0 ? ParseUInt32Be(payload[rAnglePulseEquivalentOffset], payload[rAnglePulseEquivalentOffset + 1], payload[rAnglePulseEquivalentOffset + 2], payload[rAnglePulseEquivalentOffset + 3]) : DefaultRAnglePulseEquivalentX1000,
                    ArcMaxRateHz = DefaultArcMaxRateHz,
                    AxisMaxRateX = DefaultAxisMaxRateX,
                    AxisMaxRateY = DefaultAxisMaxRateY,
                    AxisMaxRateZ = DefaultAxisMaxRateZ,
                    AxisMaxRateR = DefaultAxisMaxRateR,
                    CncInterpolationEnabled = false,
                    RAxisEnabled = false,
                    RAxisLimitEnabled = false,
                    AutoMultiAxisResetAfterSystemReset = false,
                    ProtocolPort = GetSelectedCommPort(comboProtocolPort, GarriroCommPort.Ttl),
                    TracePort = GetSelectedCommPort(comboTracePort, GarriroCommPort.Ch340)
                };
            }
            else if (payload[0] == 9)
            {
                // Group 9 needs at least four rate fields, 17 bytes. A fifth field, for the R
                // axis, is read only at 21 bytes or more, otherwise DefaultAxisMaxRateR is used.
                if (payload.Length < 17)
                    return false;

                // Groups 9 to 13 overlay onto the values currently in the UI inputs. If those
                // cannot be read, defaults are used instead, so fields outside this group keep
                // whatever the UI shows.
                if (!TryReadMotionSystemConfigInputs(out config, out _))
                {
                    config = CreateDefaultMotionSystemConfig();
                }
                config.ArcMaxRateHz = ParseUInt32Be(payload[1], payload[2], payload[3], payload[4]);
                config.AxisMaxRateX = ParseUInt32Be(payload[5], payload[6], payload[7], payload[8]);
                config.AxisMaxRateY = ParseUInt32Be(payload[9], payload[10], payload[11], payload[12]);
                config.AxisMaxRateZ = ParseUInt32Be(payload[13], payload[14], payload[15], payload[16]);
                // Lets a shorter 17-byte reply from a controller without an R-axis rate still be
                // accepted.
                config.AxisMaxRateR = payload.Length >= 21 ? ParseUInt32Be(payload[17], payload[18], payload[19], payload[20]) : DefaultAxisMaxRateR;
            }
            else if (payload[0] == 10)
            {
                // Each group-10 flag is optional by length. For example, a 9-byte reply sets CNC
                // and the R axis, and clears the R-axis limit and auto reset.
                if (payload.Length < 5)
                    return false;

                if (!TryReadMotionSystemConfigInputs(out config, out _))
                {
                    config = CreateDefaultMotionSystemConfig();
                }
                config.CncInterpolationEnabled = ParseUInt32Be(payload[1], payload[2], payload[3], payload[4]) != 0;
                config.RAxisEnabled = payload.Length >= 9 ? ParseUInt32Be(payload[5], payload[6], payload[7], payload[8]) != 0 : false;
                // The limit flag is only kept when the R axis is on, matching how
                // SendMachineModeConfig gates it. Unlike the send side, the received R-axis flag
                // is not gated on CNC.
                config.RAxisLimitEnabled = payload.Length >= 13 ? config.RAxisEnabled && ParseUInt32Be(payload[9], payload[10], payload[11], payload[12]) != 0 : false;
                config.AutoMultiAxisResetAfterSystemReset = payload.Length >= 17 ? ParseUInt32Be(payload[13], payload[14], payload[15], payload[16]) != 0 : false;
            }
            else if (payload[0] == 11)
            {
                if (payload.Length < 9)
                    return false;

                if (!TryReadMotionSystemConfigInputs(out config, out _))
                {
                    config = CreateDefaultMotionSystemConfig();
                }

                uint protocolPort = ParseUInt32Be(payload[1], payload[2], payload[3], payload[4]);
                uint tracePort = ParseUInt32Be(payload[5], payload[6], payload[7], payload[8]);
                // An invalid port value rejects the whole reply, so neither port is changed.
                if (!IsValidCommPort(protocolPort) || !IsValidCommPort(tracePort))
                    return false;

                config.ProtocolPort = (GarriroCommPort)(byte)protocolPort;
                config.TracePort = (GarriroCommPort)(byte)tracePort;
            }
            else if (payload[0] == 12)
            {
                // Group 12 can arrive in three layouts, and the code tries them from newest to
                // oldest. The minimum length of 33 is the oldest layout: one group byte plus four
                // enable/input pairs.
                if (payload.Length < 33)
                    return false;

                systemButtonPayload = true;
                if (!TryReadMotionSystemConfigInputs(out config, out _))
                {
                    config = CreateDefaultMotionSystemConfig();
                }
                var buttonInputs = NormalizePhysicalButtonInputs(config.PhysicalButtonInputs);
                var buttonTypes = NormalizePhysicalButtonTypes(config.PhysicalButtonTypes);
                // Uses the newest 12-byte records (enabled, input, type) only when there are at
                // least 10 of them, which means 121 bytes or more. For example, 169 bytes gives 14
                // records. Records beyond PhysicalSystemButtonCount are ignored, and buttons past
                // the record count keep their current values.
                int buttonRecordCount = (payload.Length - 1) / 12;
                if (buttonRecordCount >= 10)
                {
                    int configuredColumns = Math.Min(PhysicalSystemButtonCount, buttonRecordCount);
                    for (int i = 0; i < configuredColumns; i++)
                    {
                        int offset = 1 + i * 12;
                        bool enabled = ParseUInt32Be(payload[offset], payload[offset + 1], payload[offset + 2], payload[offset + 3]) != 0;
                        uint xInput = ParseUInt32Be(payload[offset + 4], payload[offset + 5], payload[offset + 6], payload[offset + 7]);
                        uint physicalType = ParseUInt32Be(payload[offset + 8], payload[offset + 9], payload[offset + 10], payload[offset + 11]);
                        buttonInputs[i] = enabled ? xInput : uint.MaxValue;
                        // Any type value other than PhysicalButtonTypeHold is stored as momentary.
                        buttonTypes[i] = physicalType == PhysicalButtonTypeHold ? PhysicalButtonTypeHold : PhysicalButtonTypeMomentary;
                    }
                }
                else
                {
                    // Falls back to 8-byte records (enabled, input) with at least 10 records,
                    // which means 81 to 120 bytes. Button types are left as currently configured.
                    int legacyButtonRecordCount = (payload.Length - 1) / 8;
                    if (legacyButtonRecordCount >= 10)
                    {
                        int legacyConfiguredColumns = Math.Min(PhysicalSystemButtonCount, legacyButtonRecordCount);
                        for (int i = 0; i < legacyConfiguredColumns; i++)
                        {
                            int offset = 1 + i * 8;
                            bool enabled = ParseUInt32Be(payload[offset], payload[offset + 1], payload[offset + 2], payload[offset + 3]) != 0;
                            uint xInput = ParseUInt32Be(payload[offset + 4], payload[offset + 5], payload[offset + 6], payload[offset + 7]);
                            buttonInputs[i] = enabled ? xInput : uint.MaxValue;
                        }
                    }
                    else
                    {
                        // The oldest layout fills only buttons 7, 2, 3 and 8, in the order of the
                        // locals below. All other buttons keep their current inputs.
                        bool emergencyStopEnabled = ParseUInt32Be(payload[1], payload[2], payload[3], payload[4]) != 0;
                        buttonInputs[7] = emergencyStopEnabled ? ParseUInt32Be(payload[5], payload[6], payload[7], payload[8]) : uint.MaxValue;
                        bool systemResetEnabled = ParseUInt32Be(payload[9], payload[10], payload[11], payload[12]) != 0;
                        buttonInputs[2] = systemResetEnabled ? ParseUInt32Be(payload[13], payload[14], payload[15], payload[16]) : uint.MaxValue;
                        bool originEnabled = ParseUInt32Be(payload[17], payload[18], payload[19], payload[20]) != 0;
                        buttonInputs[3] = originEnabled ? ParseUInt32Be(payload[21], payload[22], payload[23], payload[24]) : uint.MaxValue;
                        bool emptyBoxEnabled = ParseUInt32Be(payload[25], payload[26], payload[27], payload[28]) != 0;
                        buttonInputs[8] = emptyBoxEnabled ? ParseUInt32Be(payload[29], payload[30], payload[31], payload[32]) : uint.MaxValue;
                    }
                }

                config.PhysicalButtonInputs = buttonInputs;
                config.PhysicalButtonTypes = buttonTypes;
                // Runs after the arrays are stored so the legacy single-button fields are derived
                // from the updated arrays.
                SyncLegacyPhysicalButtonFields(ref config);
            }
            else if (payload[0] == 13)
            {
                // Group 13 needs eight 4-byte rates, which is 33 bytes.
                if (payload.Length < 33)
                    return false;

                motorRatePayload = true;
                if (!TryReadMotionSystemConfigInputs(out config, out _))
                {
                    config = CreateDefaultMotionSystemConfig();
                }

                NormalizeMotorDefaultRates(ref config);
                for (int i = 0; i < 8; i++)
                {
                    int offset = 1 + i * sizeof(uint);
                    uint speed = ParseUInt32Be(payload[offset], payload[offset + 1], payload[offset + 2], payload[offset + 3]);
                    // A zero rate or one above ProgramRunMotorMaxSpeedHz rejects the whole reply.
                    // The model may already be partly updated at that point, but it is local and
                    // is never applied.
                    if (speed == 0 || speed > ProgramRunMotorMaxSpeedHz)
                        return false;
                    SetMotorDefaultRateHz(ref config, i, speed);
                    // With CNC on, rates for indices 4 to 7 are also copied into
                    // MultiAxisAuxMotorDefaultRateHz at the same index.
                    if (config.CncInterpolationEnabled && i >= 4)
                    {
                        config.MultiAxisAuxMotorDefaultRateHz[i] = speed;
                    }
                }
            }
            else
            {
                return false;
            }

            // The zero check covers groups 6, 7, 9, 10 and 11. Button and motor-rate replies skip
            // it because they leave those fields as read from the UI. AxisMaxR is not in the list,
            // so an older group-7 layout with AxisMaxR = 0 still passes.
            if (!systemButtonPayload && !motorRatePayload)
            {
                if (config.StartRateHz == 0 || config.EndRateHz == 0 || config.AccelerationStepsPerS2 == 0 ||
                    config.HomeSearchRateHz == 0 || config.HomeBackoffRateHz == 0 || config.HomeLatchRateHz == 0 ||
                    config.ResetRateHz == 0 ||
                    config.AxisMaxX == 0 || config.AxisMaxY == 0 || config.AxisMaxZ == 0 ||
                    config.PulseEquivalentNm == 0 || config.RAnglePulseEquivalentX1000 == 0 ||
                    config.ArcAccelerationStepsPerS2 == 0 ||
                    config.ArcMaxRateHz == 0 || config.AxisMaxRateX == 0 || config.AxisMaxRateY == 0 ||
                    config.AxisMaxRateZ == 0 || config.AxisMaxRateR == 0)
                    return false;
            }

            // Rejects a button reply that assigns any input at or above PhysicalXInputCount.
            // Duplicate assignments are not checked here.
            if (systemButtonPayload)
            {
                var buttonValues = NormalizePhysicalButtonInputs(config.PhysicalButtonInputs);
                if (buttonValues.Any(input => input != uint.MaxValue && input >= PhysicalXInputCount))
                    return false;
            }

            // Skipped for group 13, which sets the motor default rates itself.
            if (!motorRatePayload)
            {
                PreserveIndependentMotorSettings(ref config);
            }
            UpdateMotionSystemUi(config, true);
            // Vision is switched by a full group-7 read and by the mode group 10 that follows it,
            // and only if CNC interpolation is on. Group 7 always sets CNC to false, so it turns
            // vision off and group 10 turns it back on when CNC is enabled.
            if (systemConfigPayload || payload[0] == 10)
            {
                ApplyVisionEnabledRuntime(config.CncInterpolationEnabled && config.VisionEnabled);
            }
            // Group 13 gets a fixed message and group 12 lists the button inputs. Groups 6, 7, 9,
            // 10 and 11 all produce the full parameter summary.
            string status;
            if (!motorRatePayload)
            {
                if (!systemButtonPayload)
                {
                    status = $"运动系统参数已读取: 直线最高速度={config.EndRateHz}, 直线加速度={config.AccelerationStepsPerS2}, 圆弧最高速度={config.ArcMaxRateHz}, 圆弧加速度={config.ArcAccelerationStepsPerS2}, Reset速度={config.ResetRateHz}, 脉冲当量={config.PulseEquivalentNm}nm/pulse, R轴脉冲角度当量={FormatRAnglePulseEquivalent(config.RAnglePulseEquivalentX1000)}n脉冲/度, CNC插补={(config.CncInterpolationEnabled ? "启用" : "禁用")}, R轴={(config.RAxisEnabled ? "启用" : "禁用")}, R轴原点X3={(config.RAxisLimitEnabled ? "启用" : "禁用")}";
                }
                else
                {
                    status = "系统按钮参数已读取: " + FormatSystemButtonInputs(config);
                }
            }
            else
            {
                status = "非插补电机默认速度已读取";
            }
            // Checked after ApplyVisionEnabledRuntime. For a group-7 reply, a nonblank
            // _lastVisionInitError replaces the whole summary with the vision failure text.
            if (systemConfigPayload && !string.IsNullOrWhiteSpace(_lastVisionInitError))
            {
                status = "运动系统参数已读取，但视觉初始化失败: " + _lastVisionInitError;
            }
            SetStatus(status);
            return true;
        }
    }
}
