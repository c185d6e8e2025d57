/*
 * Reads the motion system settings from the form's text boxes, check boxes, combo boxes and two
 * motor grids into a MotionSystemConfigModel, checks them, and moves them between the form,
 * standalone JSON files, the shared config_default.json and the MCU. Every save and download path
 * starts with TryReadMotionSystemConfigInputs, so nothing is written until all fields parse and
 * pass their cross-field checks. Both load paths run IsMotionSystemConfigValid before
 * UpdateMotionSystemUi. Saving to config_default.json keeps the file's other sections, writes the
 * file first and only then sends the settings over serial. The send splits the config into a main
 * frame plus five section frames in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.IO;
using System.Windows.Forms;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Checks a config that comes from a file rather than from the form, and returns false with
        /// a user-facing reason at the first rule that fails. The model is a struct, because
        /// callers read it through SystemSettings.HasValue, so the legacy import and rate
        /// normalization below change only this method's copy. The caller's value stays as it was
        /// loaded.
        /// </summary>
        private static bool IsMotionSystemConfigValid(MotionSystemConfigModel config, out string reason)
        {
            reason = string.Empty;
            // Both calls run before any check, so older files whose button or rate data sit in
            // legacy fields are judged on the normalized values.
            ImportLegacyPhysicalButtonFields(ref config);
            NormalizeMotorDefaultRates(ref config);
            // Every motor from M0 to M7 needs a default rate from 1 to ProgramRunMotorMaxSpeedHz
            // inclusive. A rate of 0 or one above the limit rejects the whole config.
            for (int motorId = 0; motorId < 8; motorId++)
            {
                uint defaultRate = GetMotorDefaultRateHz(config, motorId);
                if (defaultRate == 0 || defaultRate > ProgramRunMotorMaxSpeedHz)
                {
                    reason = $"M{motorId} 默认速度必须在 1-12000 Hz 之间";
                    return false;
                }

                // A missing MotorHomeEnabled array counts as "home disabled" through the
                // null-conditional index. When homing is enabled, a missing rate or travel array
                // reads as 0 and then fails the checks below.
                if (config.MotorHomeEnabled?[motorId] == true)
                {
                    uint homeRate = config.MotorHomeRateHz?[motorId] ?? 0u;
                    uint homeTravel = config.MotorHomeMaxTravel?[motorId] ?? 0u;
                    uint postResetPos = config.MotorPostResetPosition?[motorId] ?? 0u;
                    if (homeRate == 0 || homeRate > ProgramRunMotorMaxSpeedHz)
                    {
                        reason = $"M{motorId} Home速度必须在 1-12000 Hz 之间";
                        return false;
                    }

                    if (homeTravel == 0)
                    {
                        reason = $"M{motorId} 启用原点后，最大行程必须大于 0";
                        return false;
                    }

                    // The post-reset position may equal the travel but not exceed it. With a
                    // travel of 1000, a position of 1000 passes and 1001 is rejected.
                    if (postResetPos > homeTravel)
                    {
                        reason = $"M{motorId} 复位后位置不能超过最大行程";
                        return false;
                    }
                }
            }

            // Only M4 to M7 have interpolation-mode auxiliary settings, so this loop indexes those
            // arrays by motor ID 4 to 7, not from 0. The rules match the general loop above.
            for (int motorId = 4; motorId < 8; motorId++)
            {
                uint auxiliaryDefaultRate = GetMultiAxisAuxMotorDefaultRateHz(config, motorId);
                if (auxiliaryDefaultRate == 0 || auxiliaryDefaultRate > ProgramRunMotorMaxSpeedHz)
                {
                    reason = $"插补模式 M{motorId} 默认速度必须在 1-12000 Hz 之间";
                    return false;
                }

                if (config.MultiAxisAuxMotorHomeEnabled?[motorId] == true)
                {
                    uint homeRate = config.MultiAxisAuxMotorHomeRateHz?[motorId] ?? 0u;
                    uint homeTravel = config.MultiAxisAuxMotorHomeMaxTravel?[motorId] ?? 0u;
                    uint postResetPos = config.MultiAxisAuxMotorPostResetPosition?[motorId] ?? 0u;
                    if (homeRate == 0 || homeRate > ProgramRunMotorMaxSpeedHz)
                    {
                        reason = $"插补模式 M{motorId} Home速度必须在 1-12000 Hz 之间";
                        return false;
                    }

                    if (homeTravel == 0)
                    {
                        reason = $"插补模式 M{motorId} 启用原点后，最大行程必须大于 0";
                        return false;
                    }

                    if (postResetPos > homeTravel)
                    {
                        reason = $"插补模式 M{motorId} 复位后位置不能超过最大行程";
                        return false;
                    }
                }
            }

            // These global checks run after the per-motor loops, so a bad motor row is reported
            // before a bad global rate.
            if (config.StartRateHz == 0)
            {
                reason = "起步速度必须大于 0";
                return false;
            }

            // The linear maximum must be at least the start rate. A start of 500 Hz with a maximum
            // of 400 Hz is rejected.
            if (config.EndRateHz == 0 || config.EndRateHz < config.StartRateHz)
            {
                reason = "直线插补主轴最大速度无效";
                return false;
            }

            // The arc maximum is held to the same "not below the start rate" rule as the linear
            // maximum, and both arc accelerations must be non-zero.
            if (config.AccelerationStepsPerS2 == 0 || config.ArcAccelerationStepsPerS2 == 0 || config.ArcMaxRateHz == 0 || config.ArcMaxRateHz < config.StartRateHz)
            {
                reason = "插补速度或加速度无效";
                return false;
            }

            if (config.HomeSearchRateHz == 0 || config.HomeBackoffRateHz == 0 || config.HomeLatchRateHz == 0 || config.ResetRateHz == 0)
            {
                reason = "Home/Reset 速度无效";
                return false;
            }

            if (config.PulseEquivalentNm == 0 || config.RAnglePulseEquivalentX1000 == 0)
            {
                reason = "脉冲当量无效";
                return false;
            }

            if (config.AxisMaxX == 0 || config.AxisMaxY == 0 || config.AxisMaxZ == 0)
            {
                reason = "XYZ轴最大脉冲无效";
                return false;
            }

            // Negatives are rejected first, so the uint casts in the next two checks cannot wrap a
            // negative into a huge value. R positions are only checked for sign, since no R
            // maximum takes part here.
            if (config.HomeInitX < 0 || config.HomeInitY < 0 || config.HomeInitZ < 0 || config.HomeInitR < 0 ||
                config.RunEndX < 0 || config.RunEndY < 0 || config.RunEndZ < 0 || config.RunEndR < 0)
            {
                reason = "位置参数不能小于 0";
                return false;
            }

            // Each X, Y and Z position must lie within its axis maximum in pulses. For example,
            // AxisMaxX 10000 with HomeInitX 12000 fails.
            if ((uint)config.HomeInitX > config.AxisMaxX || (uint)config.HomeInitY > config.AxisMaxY || (uint)config.HomeInitZ > config.AxisMaxZ)
            {
                reason = "Home 后初始位置不能超过XYZ轴最大脉冲";
                return false;
            }

            if ((uint)config.RunEndX > config.AxisMaxX || (uint)config.RunEndY > config.AxisMaxY || (uint)config.RunEndZ > config.AxisMaxZ)
            {
                reason = "运行结束位置不能超过XYZ轴最大脉冲";
                return false;
            }

            // An unused input (SystemButtonInputUnused) is exempt from the range check. Any other
            // input must be below PhysicalXInputCount.
            if (NormalizePhysicalButtonInputs(config.PhysicalButtonInputs).Any(input => input != SystemButtonInputUnused && input >= PhysicalXInputCount))
            {
                reason = "启用物理系统按钮时必须选择 X0-X39";
                return false;
            }

            // Every normalized button type must be one of the two known kinds; any other value
            // rejects the config.
            if (NormalizePhysicalButtonTypes(config.PhysicalButtonTypes).Any(type => type != PhysicalButtonTypeMomentary && type != PhysicalButtonTypeHold))
            {
                reason = "系统按钮类型无效";
                return false;
            }

            // The protocol and trace links cannot share one port.
            if (config.ProtocolPort == config.TracePort)
            {
                reason = "通讯端口和跟踪端口不能为同一个端口";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads and validates the form, asks for a target path in the local system-settings
        /// folder, and writes the settings wrapped in a MotionSystemConfigFileModel. It returns
        /// true only when the file was written. The MCU is not contacted.
        /// </summary>
        private bool SaveMotionSystemConfigToFile()
        {
            if (!TryReadMotionSystemConfigInputs(out MotionSystemConfigModel config, out string error))
            {
                MessageBox.Show("系统参数保存到文件失败: " + error);
                SetStatus(LocalText("系统参数保存到文件失败: " + error, "System settings save-to-file failed: " + error));
                return false;
            }

            string directory = GetMotionSystemConfigLocalDirectory();
            string path = SelectJsonFilePathToSave(directory, "系统参数.json", "系统参数文件 (*.json)|*.json|所有文件 (*.*)|*.*");
            // A blank path from the save dialog ends the save quietly, with no message and no
            // status change.
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                var document = new MotionSystemConfigFileModel { SystemSettings = config };
                // IncludeFields is needed because the model stores its values in public fields,
                // which the form reads into with out arguments, and System.Text.Json skips fields
                // unless told to include them. Indented output keeps the file readable by hand.
                var options = new JsonSerializerOptions { WriteIndented = true, IncludeFields = true };
                File.WriteAllText(path, JsonSerializer.Serialize(document, options));
                SetStatus("系统参数已保存到文件: " + Path.GetFileName(path));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("系统参数保存到文件失败: " + ex.Message);
                SetStatus("系统参数保存到文件失败");
                return false;
            }
        }

        /// <summary>
        /// Reads the form, asks the user to confirm an overwrite, stores the settings in
        /// config_default.json, then downloads them to the MCU. The file write comes first, so a
        /// failed or impossible download still leaves the new settings on disk. Those cases return
        /// false with a message saying the file was saved. True means both the file and the MCU got
        /// the settings.
        /// </summary>
        private bool SaveMotionSystemConfigSectionToConfigDefault()
        {
            if (!TryReadMotionSystemConfigInputs(out MotionSystemConfigModel config, out string error))
            {
                MessageBox.Show("系统参数保存失败: " + error);
                SetStatus(LocalText("系统参数保存失败: " + error, "System settings save failed: " + error));
                return false;
            }

            // The confirmation comes before anything is written, so declining leaves both the file
            // and the controller untouched.
            if (!ConfirmMotionSystemConfigOverwrite())
            {
                SetStatus("系统参数下载保存已取消");
                return false;
            }

            string path = GetProjectDefaultFilePath();
            // Set once the file write succeeds, so the catch below can tell the user whether the
            // file was saved before the exception.
            bool localFileSaved = false;
            try
            {
                if (!TrySaveMotionSystemConfigSectionToConfigDefault(config, out string saveToLocalFileErrorMessage))
                {
                    MessageBox.Show("系统参数保存到 config_default.json 失败: " + saveToLocalFileErrorMessage);
                    SetStatus("系统参数保存到 config_default.json 失败");
                    return false;
                }
                localFileSaved = true;

                // Checked after the file write, so the settings survive even when no machine is
                // connected.
                if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
                {
                    MessageBox.Show("系统参数已保存到 config_default.json，但机器未连接，无法下载到MCU");
                    SetStatus("系统参数已保存到 config_default.json，MCU 未下载: 机器未连接");
                    return false;
                }

                if (!SendMotionSystemConfig(config, out string downloadError))
                {
                    MessageBox.Show("系统参数已保存到 config_default.json，但 MCU 下发失败: " + downloadError);
                    SetStatus("系统参数已保存到 config_default.json，MCU 下发失败: " + downloadError);
                    return false;
                }

                // The UI and the vision runtime are updated only after a full download. Vision is
                // turned on only when the interpolation-mode radio button and the vision box are
                // both checked.
                UpdateMotionSystemUi(config, true);
                ApplyVisionEnabledRuntime(config.CncInterpolationEnabled && config.VisionEnabled);
                SetStatus("系统参数已保存到 config_default.json 并下载到 MCU");
                return true;
            }
            catch (Exception ex)
            {
                if (localFileSaved)
                {
                    MessageBox.Show("系统参数已保存到 config_default.json，但下载到 MCU 失败: " + ex.Message);
                    SetStatus("系统参数已保存到 config_default.json，MCU 下载失败");
                    return false;
                }

                MessageBox.Show("系统参数保存到 config_default.json 失败: " + ex.Message);
                SetStatus("系统参数保存到 config_default.json 失败");
                return false;
            }
        }

        /// <summary>
        /// Replaces only the SystemSettings section of config_default.json. The existing file is
        /// loaded first, so its programs and points are written back unchanged. Any exception,
        /// including a failed directory creation, becomes a false return with the exception text in
        /// error.
        /// </summary>
        private bool TrySaveMotionSystemConfigSectionToConfigDefault(MotionSystemConfigModel config, out string error)
        {
            string path = GetProjectDefaultFilePath();
            try
            {
                // The folder is created before the load, so a first save on a new machine does not
                // fail just because the folder is missing.
                Directory.CreateDirectory(GetProjectDefaultLocalDirectory());
                if (!TryLoadProjectDefaultModelForSectionUpdate(path, out ProgramFileModel? model, out string loadError))
                {
                    error = loadError;
                    return false;
                }

                // Null program or point lists are replaced with empty lists before the model is
                // serialized.
                model.Programs ??= new List<ProgramSlotFileItem>();
                model.Points ??= new List<ProgramPointFileItem>();
                model.SystemSettings = config;
                File.WriteAllText(path, SerializeProgramFileModel(model));
                error = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Lets the user pick a JSON file, reads its SystemSettings section, and shows it on the
        /// form only if IsMotionSystemConfigValid passes. Nothing is sent to the MCU. Cancelling
        /// the dialog returns false with no message.
        /// </summary>
        private bool LoadMotionSystemConfigFromFile()
        {
            string directory = GetMotionSystemConfigLocalDirectory();
            // The folder is created so that the dialog's InitialDirectory exists on first use.
            Directory.CreateDirectory(directory);
            using var dialog = new OpenFileDialog
            {
                Filter = "系统参数文件 (*.json)|*.json|工程/任务文件 (*.json)|*.json|所有文件 (*.*)|*.*",
                InitialDirectory = directory
            };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            try
            {
                string text = File.ReadAllText(dialog.FileName);
                var options = new JsonSerializerOptions { IncludeFields = true };
                MotionSystemConfigFileModel? document = JsonSerializer.Deserialize<MotionSystemConfigFileModel>(text, options);
                // A file whose JSON is the literal null deserializes to a null document and is
                // reported as empty or malformed. Syntax errors throw instead and reach the catch
                // below.
                if (document == null)
                {
                    MessageBox.Show("系统参数文件为空或格式不正确");
                    SetStatus("系统参数从文件加载失败");
                    return false;
                }

                MotionSystemConfigModel config = document.SystemSettings;
                if (!IsMotionSystemConfigValid(config, out string validationReason))
                {
                    MessageBox.Show("系统参数文件无效: " + validationReason);
                    SetStatus("系统参数从文件加载失败");
                    return false;
                }

                // The load paths pass false as the second argument, while the MCU download path
                // passes true after a successful send.
                UpdateMotionSystemUi(config, false);
                SetStatus("系统参数已从文件加载: " + Path.GetFileName(dialog.FileName));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("系统参数从文件加载失败: " + ex.Message);
                SetStatus("系统参数从文件加载失败");
                return false;
            }
        }

        /// <summary>
        /// Loads the SystemSettings section from config_default.json, validates it and shows it on
        /// the form. A missing file model and a missing section both give the same "no section"
        /// message.
        /// </summary>
        private bool LoadMotionSystemConfigSectionFromConfigDefault()
        {
            string path = GetProjectDefaultFilePath();
            try
            {
                ProgramFileModel? defaultModel = LoadProjectDefaultModelFromSpecificFile(path);
                if (defaultModel == null || !defaultModel.SystemSettings.HasValue)
                {
                    MessageBox.Show("config_default.json 中没有系统参数 section");
                    SetStatus("系统参数从 config_default.json 加载失败");
                    return false;
                }

                MotionSystemConfigModel config = defaultModel.SystemSettings.Value;
                if (!IsMotionSystemConfigValid(config, out string validationReason))
                {
                    MessageBox.Show("config_default.json 系统参数无效: " + validationReason);
                    SetStatus("系统参数从 config_default.json 加载失败");
                    return false;
                }

                UpdateMotionSystemUi(config, false);
                SetStatus("系统参数已从 config_default.json 加载");
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("系统参数从 config_default.json 加载失败: " + ex.Message);
                SetStatus("系统参数从 config_default.json 加载失败");
                return false;
            }
        }

        /// <summary>
        /// Asks before the settings are written to the MCU. No is the default button, so pressing
        /// Enter cancels. Only an explicit Yes returns true.
        /// </summary>
        private bool ConfirmMotionSystemConfigOverwrite()
        {
            return MessageBox.Show(
                    this,
                    "下载到MCU将把当前界面的运动系统参数写入MCU，并覆盖控制器中已保存的系统参数。\r\n\r\n是否确认继续？",
                    "确认覆盖系统参数",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>
        /// Builds a config from the form controls, starting from the default config so any field
        /// not read here keeps its default. Parsing stops at the first invalid field and sets
        /// reason. Cross-field rules, such as the maximum versus the start rate and positions
        /// versus axis limits, run last, once every field is known. On failure the partly filled
        /// config should not be used.
        /// </summary>
        private bool TryReadMotionSystemConfigInputs(out MotionSystemConfigModel config, out string reason)
        {
            config = CreateDefaultMotionSystemConfig();
            reason = string.Empty;

            // The controls may not exist yet, for example before the settings page has been built,
            // so one check covers them all rather than failing with a null reference later.
            if (txtMotorStartRate == null || txtMotorEndRate == null || txtMotorAcceleration == null ||
                txtArcAcceleration == null || txtArcMaxSpeed == null || txtPulseEquivalentNm == null ||
                txtRAnglePulseEquivalent == null || txtHomeSpeed == null || txtHomeBackoffSpeed == null ||
                txtHomeLatchSpeed == null || txtResetSpeed == null || txtHomeInitX == null ||
                txtHomeInitY == null || txtHomeInitZ == null || txtHomeInitR == null ||
                txtRunEndX == null || txtRunEndY == null || txtRunEndZ == null ||
                txtRunEndR == null || txtAxisMaxX == null || txtAxisMaxY == null || txtAxisMaxZ == null || txtAxisMaxR == null ||
                checkBoxHomeInitEnabled == null || checkBoxRunEndEnabled == null ||
                checkBoxVisionEnabled == null || radioButtonMultiAxisInterpolationMode == null ||
                checkBoxRAxisEnabled == null || checkBoxRAxisLimitEnabled == null || checkBoxAutoMultiAxisResetAfterSystemReset == null)
            {
                reason = "运动系统参数控件未初始化";
                return false;
            }

            ComboBox[] physicalInputCombos = GetPhysicalButtonInputCombos();
            ComboBox[] physicalTypeCombos = GetPhysicalButtonTypeCombos();
            if (physicalInputCombos.Any(combo => combo == null) || physicalTypeCombos.Any(combo => combo == null))
            {
                reason = "系统按钮参数控件未初始化";
                return false;
            }

            // uint.TryParse rejects signs, decimals and empty text after trimming, so "-5", "1.5"
            // and "" all fail here, and an explicit 0 is rejected too. Each rate is parsed
            // straight into its config field.
            if (!uint.TryParse(txtMotorStartRate.Text.Trim(), out config.StartRateHz) || config.StartRateHz == 0)
            {
                reason = "起步速度必须是大于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtMotorEndRate.Text.Trim(), out config.EndRateHz) || config.EndRateHz == 0)
            {
                reason = "多轴直线插补主轴最大速度必须是大于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtMotorAcceleration.Text.Trim(), out config.AccelerationStepsPerS2) || config.AccelerationStepsPerS2 == 0)
            {
                reason = "多轴插补运动主轴加速度必须是大于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtArcAcceleration.Text.Trim(), out config.ArcAccelerationStepsPerS2) || config.ArcAccelerationStepsPerS2 == 0)
            {
                reason = "圆弧插补主轴加速度必须是大于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtArcMaxSpeed.Text.Trim(), out config.ArcMaxRateHz) || config.ArcMaxRateHz == 0)
            {
                reason = "圆弧插补主轴最大速度必须是大于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtPulseEquivalentNm.Text.Trim(), out config.PulseEquivalentNm) || config.PulseEquivalentNm == 0)
            {
                reason = "脉冲当量必须是大于 0 的整数，单位 nm/pulse";
                return false;
            }

            // Parsing the R angle equivalent goes through a separate helper because the field
            // takes a decimal number. The result is stored scaled by 1000.
            if (!TryParseRAnglePulseEquivalent(txtRAnglePulseEquivalent.Text, out config.RAnglePulseEquivalentX1000))
            {
                reason = "R轴脉冲角度当量必须是大于 0 的数字，单位 n脉冲/度";
                return false;
            }

            // No separate per-axis maximum rate is read from the form. Every axis takes the linear
            // interpolation maximum, so X, Y, Z and R share one limit.
            config.AxisMaxRateX = config.EndRateHz;
            config.AxisMaxRateY = config.EndRateHz;
            config.AxisMaxRateZ = config.EndRateHz;
            config.AxisMaxRateR = config.EndRateHz;

            if (!uint.TryParse(txtHomeSpeed.Text.Trim(), out config.HomeSearchRateHz) || config.HomeSearchRateHz == 0)
            {
                reason = "Home 搜索速度必须是大于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtHomeBackoffSpeed.Text.Trim(), out config.HomeBackoffRateHz) || config.HomeBackoffRateHz == 0)
            {
                reason = "Home 退开速度必须是大于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtHomeLatchSpeed.Text.Trim(), out config.HomeLatchRateHz) || config.HomeLatchRateHz == 0)
            {
                reason = "Home 贴近速度必须是大于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtResetSpeed.Text.Trim(), out config.ResetRateHz) || config.ResetRateHz == 0)
            {
                reason = "Reset 速度必须是大于 0 的整数";
                return false;
            }

            // Positions are parsed as signed integers so that a negative entry gets the "must be ≥
            // 0" message instead of a parse failure. The || chain stops at the first failing axis.
            if (!int.TryParse(txtHomeInitX.Text.Trim(), out config.HomeInitX) || config.HomeInitX < 0 ||
                !int.TryParse(txtHomeInitY.Text.Trim(), out config.HomeInitY) || config.HomeInitY < 0 ||
                !int.TryParse(txtHomeInitZ.Text.Trim(), out config.HomeInitZ) || config.HomeInitZ < 0 ||
                !int.TryParse(txtHomeInitR.Text.Trim(), out config.HomeInitR) || config.HomeInitR < 0)
            {
                reason = "Home 后初始位置必须是大于等于 0 的整数";
                return false;
            }

            if (!int.TryParse(txtRunEndX.Text.Trim(), out config.RunEndX) || config.RunEndX < 0 ||
                !int.TryParse(txtRunEndY.Text.Trim(), out config.RunEndY) || config.RunEndY < 0 ||
                !int.TryParse(txtRunEndZ.Text.Trim(), out config.RunEndZ) || config.RunEndZ < 0 ||
                !int.TryParse(txtRunEndR.Text.Trim(), out config.RunEndR) || config.RunEndR < 0)
            {
                reason = "运行结束位置必须是大于等于 0 的整数";
                return false;
            }

            if (!uint.TryParse(txtAxisMaxX.Text.Trim(), out config.AxisMaxX) || config.AxisMaxX == 0 ||
                !uint.TryParse(txtAxisMaxY.Text.Trim(), out config.AxisMaxY) || config.AxisMaxY == 0 ||
                !uint.TryParse(txtAxisMaxZ.Text.Trim(), out config.AxisMaxZ) || config.AxisMaxZ == 0)
            {
                reason = "XYZ轴最大脉冲必须是大于 0 的整数";
                return false;
            }
            // The R maximum is not bounded like X, Y and Z: 0 is allowed, and text that is not a
            // number gives 0.
            uint.TryParse(txtAxisMaxR.Text.Trim(), out config.AxisMaxR);

            config.HomeInitEnabled = checkBoxHomeInitEnabled.Checked;
            config.RunEndEnabled = checkBoxRunEndEnabled.Checked;
            config.VisionEnabled = checkBoxVisionEnabled.Checked;
            config.CncInterpolationEnabled = radioButtonMultiAxisInterpolationMode.Checked;
            config.RAxisEnabled = checkBoxRAxisEnabled.Checked;
            // The R limit switch and the automatic multi-axis reset count only when their parent
            // option is on. A checked child box with its parent off stores false.
            config.RAxisLimitEnabled = config.RAxisEnabled && checkBoxRAxisLimitEnabled.Checked;
            config.AutoMultiAxisResetAfterSystemReset = config.CncInterpolationEnabled && checkBoxAutoMultiAxisResetAfterSystemReset.Checked;
            config.ProtocolPort = GetSelectedCommPort(comboProtocolPort, GarriroCommPort.Ttl);
            config.TracePort = GetSelectedCommPort(comboTracePort, GarriroCommPort.Ch340);
            // This gives the same port rule as IsMotionSystemConfigValid, checked here so the form
            // reports it before the button and grid fields are read.
            if (config.ProtocolPort == config.TracePort)
            {
                reason = "通讯端口和跟踪端口不能为同一个端口";
                return false;
            }
            // One slot per physical system button, filled from the matching combo box by index.
            // The combo arrays must therefore hold at least PhysicalSystemButtonCount entries.
            config.PhysicalButtonInputs = new uint[PhysicalSystemButtonCount];
            for (int i = 0; i < PhysicalSystemButtonCount; i++)
            {
                config.PhysicalButtonInputs[i] = GetSelectedXInput(physicalInputCombos[i]);
            }
            // The uniqueness helper writes its own reason, so this branch only returns.
            if (!TryValidateUniquePhysicalButtonInputs(config.PhysicalButtonInputs, out reason))
            {
                return false;
            }
            config.PhysicalButtonTypes = new uint[PhysicalSystemButtonCount];
            for (int i = 0; i < PhysicalSystemButtonCount; i++)
            {
                // Buttons that can only be momentary ignore their type combo. Every other button
                // takes the selected type.
                config.PhysicalButtonTypes[i] = IsMomentaryOnlyPhysicalButtonIndex(i)
                    ? PhysicalButtonTypeMomentary
                    : GetSelectedPhysicalButtonType(physicalTypeCombos[i]);
            }
            // The array values are copied into the legacy single-button fields after both arrays
            // are complete, so both forms in the saved model agree.
            SyncLegacyPhysicalButtonFields(ref config);

            if (_generalMotorSettingsGrid == null || _multiAxisAuxMotorSettingsGrid == null)
            {
                reason = "电机参数表未初始化";
                return false;
            }
            // Normalization runs before any per-motor rate is written, so SetMotorDefaultRateHz
            // writes into the normalized rate storage.
            NormalizeMotorDefaultRates(ref config);
            // Grid columns are read by position: 1 is the default rate, 3 the home check box, 4
            // the home rate, 5 the maximum travel and 6 the post-reset position. A grid with fewer
            // than 7 columns has no home data, and homing is cleared for every motor.
            bool hasHomeColumns = _generalMotorSettingsGrid.Columns.Count >= 7;
            // Rows 0 to 7 of the general grid are read as M0 to M7, so the grid must have at least
            // eight rows. The home arrays from the default config are written by the same index.
            for (int motorId = 0; motorId < 8; motorId++)
            {
                DataGridViewRow generalRow = _generalMotorSettingsGrid.Rows[motorId];
                if (!TryReadMotorGridUInt(generalRow.Cells[1], out uint defaultRate) || defaultRate == 0 || defaultRate > ProgramRunMotorMaxSpeedHz)
                {
                    reason = $"M{motorId} 默认速度必须在 1-12000 Hz 之间";
                    return false;
                }
                SetMotorDefaultRateHz(ref config, motorId, defaultRate);

                if (!hasHomeColumns)
                {
                    config.MotorHomeEnabled[motorId] = false;
                    config.MotorHomeRateHz[motorId] = 0;
                    config.MotorHomeMaxTravel[motorId] = 0;
                    config.MotorPostResetPosition[motorId] = 0;
                    continue;
                }

                // An empty check box cell has a null value, and the ?? false turns it into "home
                // disabled".
                bool homeEnabled = Convert.ToBoolean(generalRow.Cells[3].Value ?? false, CultureInfo.InvariantCulture);
                config.MotorHomeEnabled[motorId] = homeEnabled;
                // Disabling homing zeroes that motor's home rate, travel and post-reset position,
                // so stale numbers are not saved with the flag off.
                if (!homeEnabled)
                {
                    config.MotorHomeRateHz[motorId] = 0;
                    config.MotorHomeMaxTravel[motorId] = 0;
                    config.MotorPostResetPosition[motorId] = 0;
                    continue;
                }

                if (!TryReadMotorGridUInt(generalRow.Cells[4], out uint homeRate) || homeRate == 0 || homeRate > ProgramRunMotorMaxSpeedHz)
                {
                    reason = $"M{motorId} Home速度必须在 1-12000 Hz 之间";
                    return false;
                }
                if (!TryReadMotorGridUInt(generalRow.Cells[5], out uint maxTravel) || maxTravel == 0)
                {
                    reason = $"M{motorId} 启用原点后，最大行程必须大于 0";
                    return false;
                }
                // Zero is a valid post-reset position, but the position may not pass the travel
                // just read. With a travel of 500, a value of 600 fails.
                if (!TryReadMotorGridUInt(generalRow.Cells[6], out uint postResetPosition) || postResetPosition > maxTravel)
                {
                    reason = $"M{motorId} 复位后位置必须是 0 到最大行程之间的整数";
                    return false;
                }

                config.MotorHomeRateHz[motorId] = homeRate;
                config.MotorHomeMaxTravel[motorId] = maxTravel;
                config.MotorPostResetPosition[motorId] = postResetPosition;
            }

            bool auxHasHomeColumns = _multiAxisAuxMotorSettingsGrid.Columns.Count >= 7;
            for (int rowIndex = 0; rowIndex < _multiAxisAuxMotorSettingsGrid.Rows.Count; rowIndex++)
            {
                // The auxiliary grid's first row is M4, so row index 2 stores into slot 6 of the
                // interpolation-mode arrays.
                int motorId = rowIndex + 4;
                DataGridViewRow auxRow = _multiAxisAuxMotorSettingsGrid.Rows[rowIndex];
                if (!TryReadMotorGridUInt(auxRow.Cells[1], out uint defaultRate) || defaultRate == 0 || defaultRate > ProgramRunMotorMaxSpeedHz)
                {
                    reason = $"插补模式 M{motorId} 默认速度必须在 1-12000 Hz 之间";
                    return false;
                }
                config.MultiAxisAuxMotorDefaultRateHz[motorId] = defaultRate;

                if (!auxHasHomeColumns)
                {
                    config.MultiAxisAuxMotorHomeEnabled[motorId] = false;
                    config.MultiAxisAuxMotorHomeRateHz[motorId] = 0;
                    config.MultiAxisAuxMotorHomeMaxTravel[motorId] = 0;
                    config.MultiAxisAuxMotorPostResetPosition[motorId] = 0;
                    continue;
                }

                bool homeEnabled = Convert.ToBoolean(auxRow.Cells[3].Value ?? false, CultureInfo.InvariantCulture);
                config.MultiAxisAuxMotorHomeEnabled[motorId] = homeEnabled;
                if (!homeEnabled)
                {
                    config.MultiAxisAuxMotorHomeRateHz[motorId] = 0;
                    config.MultiAxisAuxMotorHomeMaxTravel[motorId] = 0;
                    config.MultiAxisAuxMotorPostResetPosition[motorId] = 0;
                    continue;
                }

                if (!TryReadMotorGridUInt(auxRow.Cells[4], out uint homeRate) || homeRate == 0 || homeRate > ProgramRunMotorMaxSpeedHz)
                {
                    reason = $"插补模式 M{motorId} Home速度必须在 1-12000 Hz 之间";
                    return false;
                }
                if (!TryReadMotorGridUInt(auxRow.Cells[5], out uint maxTravel) || maxTravel == 0)
                {
                    reason = $"插补模式 M{motorId} 启用原点后，最大行程必须大于 0";
                    return false;
                }
                if (!TryReadMotorGridUInt(auxRow.Cells[6], out uint postResetPosition) || postResetPosition > maxTravel)
                {
                    reason = $"插补模式 M{motorId} 复位后位置必须是 0 到最大行程之间的整数";
                    return false;
                }

                config.MultiAxisAuxMotorHomeRateHz[motorId] = homeRate;
                config.MultiAxisAuxMotorHomeMaxTravel[motorId] = maxTravel;
                config.MultiAxisAuxMotorPostResetPosition[motorId] = postResetPosition;
            }

            // These two rate rules need both the start rate and the maxima, so they run only after
            // all fields have parsed.
            if (config.EndRateHz < config.StartRateHz)
            {
                reason = "多轴直线插补主轴最大速度不能小于起步速度";
                return false;
            }

            if (config.ArcMaxRateHz < config.StartRateHz)
            {
                reason = "圆弧插补主轴最大速度不能小于起步速度";
                return false;
            }

            // The casts follow the non-negative checks in the parsing above, so each comparison is
            // between two non-negative pulse counts. AxisMaxR is not used, which leaves the R
            // positions unbounded here.
            if ((uint)config.HomeInitX > config.AxisMaxX || (uint)config.HomeInitY > config.AxisMaxY || (uint)config.HomeInitZ > config.AxisMaxZ)
            {
                reason = "Home 后初始位置不能超过XYZ轴最大脉冲";
                return false;
            }

            if ((uint)config.RunEndX > config.AxisMaxX || (uint)config.RunEndY > config.AxisMaxY || (uint)config.RunEndZ > config.AxisMaxZ)
            {
                reason = "运行结束位置不能超过XYZ轴最大脉冲";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the settings when the caller needs only success or failure and discards the error
        /// text.
        /// </summary>
        private bool SendMotionSystemConfig(MotionSystemConfigModel config)
        {
            return SendMotionSystemConfig(config, out _);
        }

        /// <summary>
        /// Downloads the config to the controller as six SET_CONFIG frames sent in a fixed order.
        /// Each frame waits for its acknowledgment before the next is sent. The first failure stops
        /// the sequence and returns an error naming that section, so a failed call can leave the
        /// controller holding only the earlier sections.
        /// </summary>
        private bool SendMotionSystemConfig(MotionSystemConfigModel config, out string error)
        {
            error = string.Empty;
            if (serial == null)
            {
                error = "串口对象未初始化";
                return false;
            }

            // 先发带R轴脉冲角度当量的长帧；仅在 ACK 超时时，再用不含R轴脉冲角度当量的兼容帧重试一次。
            byte[] longParam = BuildMotionSystemConfigParam(config, 6, includeRAnglePulseEquivalent: true);
            if (!serial.SendCommandSync(3, longParam, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                // The first error is captured before any retry, because the retry would replace
                // the text GetSerialSyncErrorText returns. Any failure other than an ACK timeout
                // is reported immediately without retrying.
                string firstError = GetSerialSyncErrorText();
                if (!IsAckTimeoutError(firstError))
                {
                    error = BuildSetConfigSendError("运动主配置");
                    return false;
                }

                byte[] compatParam = BuildMotionSystemConfigParam(config, 6, includeRAnglePulseEquivalent: false);
                if (!serial.SendCommandSync(3, compatParam, CMD_TIMEOUT_SET_CONFIG_MS))
                {
                    error = "运动主配置 SET_CONFIG 失败: " + firstError + "; 兼容短帧重试失败: " + GetSerialSyncErrorText();
                    return false;
                }
            }

            // The remaining sections pass 6 plus the sequence numbers 1 to 5 in this order: rate
            // limits, machine mode, comm ports, system buttons, then the default rates of motors
            // used outside interpolation.
            if (!SendMotionRateLimitConfig(config, 6, 1))
            {
                error = BuildSetConfigSendError("速度限制配置");
                return false;
            }
            if (!SendMachineModeConfig(config, 6, 2))
            {
                error = BuildSetConfigSendError("机器模式配置");
                return false;
            }
            if (!SendCommPortConfig(config, 6, 3))
            {
                error = BuildSetConfigSendError("通信端口配置");
                return false;
            }
            if (!SendSystemButtonConfig(config, 6, 4))
            {
                error = BuildSetConfigSendError("系统按钮配置");
                return false;
            }
            if (!SendRunMotorDefaultRateConfig(config, 6, 5))
            {
                error = BuildSetConfigSendError("非插补电机默认速度配置");
                return false;
            }

            return true;
        }
    }
}
