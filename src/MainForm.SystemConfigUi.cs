/*
 * Builds and refreshes the system-configuration part of the main form and converts stored physical
 * button settings between layouts. The Init methods fill the comm-port, UI-language and
 * physical-button combo boxes, and the change-tracking Init hooks the editable fields to
 * UpdateMotionSystemDirtyIndicators. When the language combo changes, the handler stores the new
 * _uiLanguage, saves settings and calls ApplyUiLanguage. ApplyUiLanguage re-translates the control
 * tree and refills each combo while keeping its current selection. The _uiLanguageSelectionLoading
 * flag is shared between the language combo's refill code and its handler, so selections made by
 * code are not treated as user choices. Static Normalize helpers give button arrays a fixed length
 * and map the older 12-entry layout, and the Sync and Import helpers keep those arrays and the
 * single legacy button fields consistent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Picks the multi-axis auxiliary array or the normal array by mode, then returns the entry
        /// for motorIndex. A null array or an index outside the array gives 0 instead of throwing.
        /// </summary>
        private static uint GetModeMotorPostResetPosition(MotionSystemConfigModel config, int motorIndex, bool multiAxisMode)
        {
            var positions = multiAxisMode ? config.MultiAxisAuxMotorPostResetPosition : config.MotorPostResetPosition;
            return positions != null && motorIndex >= 0 && motorIndex < positions.Length ? positions[motorIndex] : 0;
        }

        /// <summary>
        /// In multi-axis mode only motors 4 and up take the auxiliary default rate. For example,
        /// motor 5 in multi-axis mode uses GetMultiAxisAuxMotorDefaultRateHz, while motor 2 in
        /// either mode uses GetMotorDefaultRateHz.
        /// </summary>
        private static uint GetModeMotorDefaultRateHz(MotionSystemConfigModel config, int motorIndex, bool multiAxisMode)
        {
            return multiAxisMode && motorIndex >= 4
                ? GetMultiAxisAuxMotorDefaultRateHz(config, motorIndex)
                : GetMotorDefaultRateHz(config, motorIndex);
        }

        private static bool HasEnabledHomeMotorForMode(MotionSystemConfigModel config, bool multiAxisMode)
        {
            // 至少得有一个在用电机需要被回零。
            int start = multiAxisMode ? 4 : 0;
            // In multi-axis mode the scan starts at motor 4, so motors 0–3 never count there.
            // Indices always stop at 7.
            for (int i = start; i < 8; i++)
            {
                // Returns on the first motor whose home flag is set in the current mode. The
                // result is false only after all motors in range have been checked.
                if (GetModeMotorHomeEnabled(config, i, multiAxisMode)) return true;
            }
            return false;
        }

        private ComboBox[] GetPhysicalButtonInputCombos()
        {
            // Builds a new array of the fourteen input combos on each call, always in the same
            // order. Registration and refresh loops walk it in that order, and combos that are
            // null stay in the array.
            return new[]
            {
                comboPhysicalRunInput, comboPhysicalHardStopInput, comboPhysicalSoftStopInput, comboPhysicalHardPauseInput, comboPhysicalSoftPauseInput,
                comboPhysicalResumeInput, comboPhysicalSystemResetInput, comboPhysicalRunSoftPauseResumeInput, comboPhysicalRunPauseResumeInput,
                comboPhysicalHardStopResetInput, comboPhysicalHardPauseResumeInput, comboPhysicalMultiAxisResetInput, comboPhysicalRunResumeInput, comboPhysicalSingleRunInput
            };
        }

        /// <summary>
        /// Returns a new array of length PhysicalSystemButtonCount and never changes the source
        /// array. The 12-entry path writes up to slot 12, so it needs PhysicalSystemButtonCount to
        /// be at least 13.
        /// </summary>
        private static uint[] NormalizePhysicalButtonInputs(uint[] source)
        {
            var normalized = new uint[PhysicalSystemButtonCount];
            // Filling with uint.MaxValue first means that a null or short source leaves the slots
            // it does not cover marked as unused.
            for (int i = 0; i < normalized.Length; i++) normalized[i] = uint.MaxValue;
            if (source != null)
            {
                // A source of 12 entries uses the older layout without slot 7. Its first seven
                // entries keep their slots, and source[7] onward shift up by one starting at slot
                // 8. Slot 7 stays uint.MaxValue, which means unused.
                if (source.Length == 12)
                {
                    Array.Copy(source, 0, normalized, 0, 7);
                    Array.Copy(source, 7, normalized, 8, source.Length - 7);
                }
                else
                {
                    // Any other length is copied position by position. For example, a 5-entry
                    // source fills slots 0–4 and leaves the rest as unused, and entries past
                    // PhysicalSystemButtonCount are dropped.
                    Array.Copy(source, normalized, Math.Min(source.Length, normalized.Length));
                }
            }
            return normalized;
        }

        /// <summary>
        /// Uses the same 12-entry shift as the input array, so the type of each button stays
        /// aligned with its input. Any stored value other than PhysicalButtonTypeHold becomes
        /// PhysicalButtonTypeMomentary. Slots the source does not cover, including slot 7 in the
        /// 12-entry case, keep the array default of zero.
        /// </summary>
        private static uint[] NormalizePhysicalButtonTypes(uint[] source)
        {
            var normalized = new uint[PhysicalSystemButtonCount];
            if (source != null)
            {
                if (source.Length == 12)
                {
                    for (int i = 0; i < 7; i++) normalized[i] = source[i] == PhysicalButtonTypeHold ? PhysicalButtonTypeHold : PhysicalButtonTypeMomentary;
                    for (int i = 7; i < source.Length; i++) normalized[i + 1] = source[i] == PhysicalButtonTypeHold ? PhysicalButtonTypeHold : PhysicalButtonTypeMomentary;
                }
                else
                {
                    for (int i = 0; i < Math.Min(source.Length, normalized.Length); i++) normalized[i] = source[i] == PhysicalButtonTypeHold ? PhysicalButtonTypeHold : PhysicalButtonTypeMomentary;
                }
            }
            // Runs after the copy, so a momentary-only button stored as Hold is forced back to
            // momentary. Indices outside the array are skipped.
            foreach (int index in MomentaryOnlyPhysicalButtonIndices)
            {
                if (index >= 0 && index < normalized.Length) normalized[index] = PhysicalButtonTypeMomentary;
            }
            return normalized;
        }

        /// <summary>
        /// Normalizes both arrays first, so the fixed slot reads below cannot go out of range. Then
        /// it copies slots 8, 2, 3 and 9 into the single legacy input fields, and sets each Enabled
        /// flag true only when its slot is not uint.MaxValue. All updates go through the ref
        /// parameter, so the caller's config holds them.
        /// </summary>
        private static void SyncLegacyPhysicalButtonFields(ref MotionSystemConfigModel config)
        {
            config.PhysicalButtonInputs = NormalizePhysicalButtonInputs(config.PhysicalButtonInputs);
            config.PhysicalButtonTypes = NormalizePhysicalButtonTypes(config.PhysicalButtonTypes);
            config.PhysicalRunResumeInput = config.PhysicalButtonInputs[8];
            config.PhysicalRunResumeEnabled = config.PhysicalRunResumeInput != uint.MaxValue;
            config.PhysicalSoftStopInput = config.PhysicalButtonInputs[2];
            config.PhysicalSoftStopEnabled = config.PhysicalSoftStopInput != uint.MaxValue;
            config.PhysicalHardPauseInput = config.PhysicalButtonInputs[3];
            config.PhysicalHardPauseEnabled = config.PhysicalHardPauseInput != uint.MaxValue;
            config.PhysicalEmergencyResetInput = config.PhysicalButtonInputs[9];
            config.PhysicalEmergencyResetEnabled = config.PhysicalEmergencyResetInput != uint.MaxValue;
        }

        /// <summary>
        /// Moves values from the legacy single fields into the array, but only into slots that are
        /// still unused, so an existing array entry always wins. For example, if soft stop is
        /// enabled with input 4 and slot 2 is unused, slot 2 becomes 4. If slot 2 already holds 6,
        /// it stays 6. The closing Sync then rewrites PhysicalSoftStopInput to 6 so both forms
        /// agree.
        /// </summary>
        private static void ImportLegacyPhysicalButtonFields(ref MotionSystemConfigModel config)
        {
            uint[] inputs = NormalizePhysicalButtonInputs(config.PhysicalButtonInputs);
            if (config.PhysicalRunResumeEnabled && inputs[8] == uint.MaxValue) inputs[8] = config.PhysicalRunResumeInput;
            if (config.PhysicalSoftStopEnabled && inputs[2] == uint.MaxValue) inputs[2] = config.PhysicalSoftStopInput;
            if (config.PhysicalHardPauseEnabled && inputs[3] == uint.MaxValue) inputs[3] = config.PhysicalHardPauseInput;
            if (config.PhysicalEmergencyResetEnabled && inputs[9] == uint.MaxValue) inputs[9] = config.PhysicalEmergencyResetInput;
            config.PhysicalButtonInputs = inputs;
            SyncLegacyPhysicalButtonFields(ref config);
        }

        private static bool[] NormalizeBoolArray(bool[] source)
        {
            // Always returns eight flags. Missing entries are false and entries past the eighth
            // are dropped.
            var normalized = new bool[8];
            if (source != null) Array.Copy(source, normalized, Math.Min(source.Length, normalized.Length));
            return normalized;
        }

        private static uint[] NormalizeUIntArray(uint[] source)
        {
            // 8 轴固定语义，缺项补 0。
            var normalized = new uint[8];
            if (source != null) Array.Copy(source, normalized, Math.Min(source.Length, normalized.Length));
            return normalized;
        }

        private void InitCommPortConfigUi()
        {
            // Both combos are required, so nothing is filled when either one is missing. The
            // initial defaults are TTL for the protocol port and CH340 for the trace port.
            if (comboProtocolPort == null || comboTracePort == null) return;
            FillCommPortCombo(comboProtocolPort, GarriroCommPort.Ttl);
            FillCommPortCombo(comboTracePort, GarriroCommPort.Ch340);
        }

        private void InitUiLanguageConfigUi()
        {
            if (comboUiLanguage == null) return;
            // The flag is raised before the items are cleared and reselected, so
            // comboUiLanguage_SelectedIndexChanged ignores the selection made here and does not
            // save or re-apply the language.
            _uiLanguageSelectionLoading = true;
            comboUiLanguage.Items.Clear();
            comboUiLanguage.Items.Add(new UiLanguageOption(UiLanguage.Chinese, T("Ui.Language.Chinese")));
            comboUiLanguage.Items.Add(new UiLanguageOption(UiLanguage.English, T("Ui.Language.English")));
            comboUiLanguage.Items.Add(new UiLanguageOption(UiLanguage.Portuguese, T("Ui.Language.Portuguese")));
            SelectUiLanguageCombo(_uiLanguage);
            _uiLanguageSelectionLoading = false;
            // Removing the handler before adding it keeps exactly one subscription, even if this
            // method runs more than once. The handler is attached only after the initial
            // selection, so that selection never reaches it.
            comboUiLanguage.SelectedIndexChanged -= comboUiLanguage_SelectedIndexChanged;
            comboUiLanguage.SelectedIndexChanged += comboUiLanguage_SelectedIndexChanged;
        }

        private void InitSystemButtonConfigUi()
        {
            foreach (ComboBox combo in GetPhysicalButtonInputCombos())
            {
                // Every input combo starts on the Unused entry. Saved values are selected later.
                FillXInputCombo(combo, uint.MaxValue);
            }
        }

        /// <summary>
        /// Rebuilds the list with the Unused entry (uint.MaxValue) first, then one entry for each
        /// input from 0 to PhysicalXInputCount-1. As a result, item index i+1 holds input i. The
        /// drop-down is made at least 220 pixels wide so long translated names stay readable.
        /// </summary>
        private void FillXInputCombo(ComboBox combo, uint selectedInput)
        {
            if (combo == null) return;
            combo.Items.Clear();
            combo.DropDownWidth = Math.Max(combo.Width, 220);
            combo.Items.Add(new XInputOption(uint.MaxValue, T("SystemButton.Unused")));
            for (uint i = 0; i < PhysicalXInputCount; i++) combo.Items.Add(new XInputOption(i, GetXInputDisplayText((int)i)));
            SelectXInputCombo(combo, selectedInput);
        }

        private void RefreshSystemButtonConfigComboText()
        {
            foreach (ComboBox combo in GetPhysicalButtonInputCombos())
            {
                // The selection is read before refilling, because Items.Clear in FillXInputCombo
                // discards it. Reselecting by value then keeps the user's choice under the new
                // language's texts.
                uint selected = GetSelectedXInput(combo);
                FillXInputCombo(combo, selected);
            }
            ComboBox[] typeCombos = GetPhysicalButtonTypeCombos();
            for (int i = 0; i < typeCombos.Length; i++)
            {
                uint selectedType = GetSelectedPhysicalButtonType(typeCombos[i]);
                // Passes the combo's position in the type-combo array as the button index, so the
                // momentary-only restriction follows that array's order.
                FillPhysicalButtonTypeCombo(typeCombos[i], selectedType, IsMomentaryOnlyPhysicalButtonIndex(i));
            }
        }

        /// <summary>
        /// Matches by stored value, not by display text, so a selection still matches after
        /// translation. If nothing matches, it falls back to item 0, which for these combos is the
        /// Unused entry.
        /// </summary>
        private static void SelectXInputCombo(ComboBox combo, uint selectedInput)
        {
            if (combo == null) return;
            for (int i = 0; i < combo.Items.Count; i++)
            {
                if (combo.Items[i] is XInputOption option && option.Value == selectedInput)
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
            if (combo.Items.Count > 0) combo.SelectedIndex = 0;
        }

        private static uint GetSelectedXInput(ComboBox combo)
        {
            // A null combo or an empty selection both count as unused (uint.MaxValue).
            XInputOption option = combo?.SelectedItem as XInputOption;
            return option == null ? uint.MaxValue : option.Value;
        }

        private static bool XInputComboEquals(ComboBox combo, uint expected)
        {
            // A null combo compares as not equal even when expected is uint.MaxValue, although
            // GetSelectedXInput(null) would return uint.MaxValue.
            return combo != null && GetSelectedXInput(combo) == expected;
        }

        private string FormatSystemButtonInput(bool enabled, uint input)
        {
            // Shows the unused text when the button is disabled, has no input, or has an input
            // number at or above PhysicalXInputCount.
            return enabled && input != uint.MaxValue && input < PhysicalXInputCount ? GetXInputDisplayText((int)input) : T("SystemButton.Unused");
        }

        /// <summary>
        /// Normalizes first, so null or 12-entry arrays are read in the current slot order. Only
        /// assigned, in-range slots are listed, as name=input pairs joined by commas. For example,
        /// two assigned buttons give "A=x, B=y". If nothing is assigned, the single unused text is
        /// returned. PhysicalSystemButtonNames must have at least PhysicalSystemButtonCount
        /// entries.
        /// </summary>
        private string FormatSystemButtonInputs(MotionSystemConfigModel config)
        {
            uint[] inputs = NormalizePhysicalButtonInputs(config.PhysicalButtonInputs);
            var parts = new List<string>();
            for (int i = 0; i < PhysicalSystemButtonCount; i++)
            {
                if (inputs[i] != uint.MaxValue && inputs[i] < PhysicalXInputCount)
                    parts.Add(PhysicalSystemButtonNames[i] + "=" + GetXInputDisplayText((int)inputs[i]));
            }
            return parts.Count == 0 ? T("SystemButton.Unused") : string.Join(", ", parts);
        }

        private void SelectUiLanguageCombo(UiLanguage language)
        {
            if (comboUiLanguage == null) return;
            for (int i = 0; i < comboUiLanguage.Items.Count; i++)
            {
                if (comboUiLanguage.Items[i] is UiLanguageOption option && option.Language == language)
                {
                    comboUiLanguage.SelectedIndex = i;
                    return;
                }
            }
            // An unknown language falls back to the first item, Chinese in the lists built here,
            // but _uiLanguage itself is not changed.
            if (comboUiLanguage.Items.Count > 0) comboUiLanguage.SelectedIndex = 0;
        }

        private void comboUiLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes made by code while the list is being rebuilt, and a
            // reselection of the language already in use. Settings are saved before the UI is
            // re-translated.
            if (_uiLanguageSelectionLoading) return;
            var option = comboUiLanguage?.SelectedItem as UiLanguageOption;
            if (option == null || option.Language == _uiLanguage) return;
            _uiLanguage = option.Language;
            SaveUiSettings();
            ApplyUiLanguage();
        }

        private void ApplyUiLanguage()
        {
            // The recursive pass runs first. The specific refreshes below run after it, so their
            // texts are the ones that remain.
            ApplyUiLanguageToControl(this);
            if (comboUiLanguage != null)
            {
                // The language items carry translated names, so they are rebuilt under the loading
                // flag. This stops the rebuild from re-entering this method through the change
                // handler.
                _uiLanguageSelectionLoading = true;
                comboUiLanguage.Items.Clear();
                comboUiLanguage.Items.Add(new UiLanguageOption(UiLanguage.Chinese, T("Ui.Language.Chinese")));
                comboUiLanguage.Items.Add(new UiLanguageOption(UiLanguage.English, T("Ui.Language.English")));
                comboUiLanguage.Items.Add(new UiLanguageOption(UiLanguage.Portuguese, T("Ui.Language.Portuguese")));
                SelectUiLanguageCombo(_uiLanguage);
                _uiLanguageSelectionLoading = false;
            }
            // Each refresh reads its current selection before refilling, so switching the language
            // does not reset any chosen value.
            RefreshCommPortComboText();
            RefreshSystemButtonConfigComboText();
            InitProgramTypeList();
            ApplyMotorDefaultSpeedLanguage();
            ApplyDisplayNames();
            RefreshProgramOperationDisplayTexts();
            RefreshProgramParamGrid();
            UpdateProgramUsageMonitor();
            UpdateRAxisLimitVisibility();
            ApplyMotionSystemModeLayout();
            ApplyUnifiedConfigButtonText();
            ApplyPhysicalSystemButtonText();
            ApplySystemMonitorLanguage();
            ApplyStatusBarLanguage();
            UpdateProgramControlButtonStates();
        }

        private void ApplyStatusBarLanguage()
        {
            // The machine counts as connected only when serial exists, its port is open and the
            // link reports connected. The last port name is passed only in that case.
            bool isConnected = serial != null && serial.IsPortOpen && serial.IsConnected;
            string machinePortName = isConnected ? _lastMachinePortName : null;
            UpdateMachineConnectionStatus(isConnected, machinePortName);
            if (tsLblHeartbeat == null) return;
            // DateTime.MinValue marks that no heartbeat has been received yet. The label then
            // shows waiting or none, depending on the connection state.
            if (lastHeartbeatLocalTime == DateTime.MinValue)
            {
                tsLblHeartbeat.Text = isConnected
                    ? StartupText("心跳: 等待", "Heartbeat: Waiting")
                    : StartupText("心跳: 无", "Heartbeat: None");
                return;
            }
            // Chinese and English versions of the heartbeat line are both built and passed to
            // StartupText. Each shows the receive time, the X/Y/Z/R machine position and the
            // payload length.
            tsLblHeartbeat.Text = StartupText(
                string.Format("心跳: {0:HH:mm:ss} XYZR={1}/{2}/{3}/{4} Len={5}",
                    lastHeartbeatLocalTime,
                    machinePos.X,
                    machinePos.Y,
                    machinePos.Z,
                    machinePos.R,
                    lastHeartbeatPayloadLength),
                string.Format("Heartbeat: {0:HH:mm:ss} XYZR={1}/{2}/{3}/{4} Len={5}",
                    lastHeartbeatLocalTime,
                    machinePos.X,
                    machinePos.Y,
                    machinePos.Z,
                    machinePos.R,
                    lastHeartbeatPayloadLength));
        }

        private void ApplyPhysicalSystemButtonText()
        {
            // Sets each physical-button label from its own key, and SetControlText skips labels
            // that are null. The operation-panel buttons are then updated with their own texts.
            SetControlText(lblPhysicalRunButton, "Control.lblPhysicalRunButton.Text");
            SetControlText(lblPhysicalSingleRunButton, "Control.lblPhysicalSingleRunButton.Text");
            SetControlText(lblPhysicalRunResumeButton, "Control.lblPhysicalRunResumeButton.Text");
            SetControlText(lblPhysicalHardStopButton, "Control.lblPhysicalHardStopButton.Text");
            SetControlText(lblPhysicalSoftStopButton, "Control.lblPhysicalSoftStopButton.Text");
            SetControlText(lblPhysicalHardPauseButton, "Control.lblPhysicalHardPauseButton.Text");
            SetControlText(lblPhysicalSoftPauseButton, "Control.lblPhysicalSoftPauseButton.Text");
            SetControlText(lblPhysicalResumeButton, "Control.lblPhysicalResumeButton.Text");
            SetControlText(lblPhysicalSystemResetButton, "Control.lblPhysicalSystemResetButton.Text");
            SetControlText(lblPhysicalRunSoftPauseResumeButton, "Control.lblPhysicalRunSoftPauseResumeButton.Text");
            SetControlText(lblPhysicalRunPauseResumeButton, "Control.lblPhysicalRunPauseResumeButton.Text");
            SetControlText(lblPhysicalHardStopResetButton, "Control.lblPhysicalHardStopResetButton.Text");
            SetControlText(lblPhysicalHardPauseResumeButton, "Control.lblPhysicalHardPauseResumeButton.Text");
            SetControlText(lblPhysicalMultiAxisResetButton, "Control.lblPhysicalMultiAxisResetButton.Text");
            ApplyOperationPanelButtonText();
        }

        private void SetControlText(Control control, string key)
        {
            // A null control is skipped, so optional labels do not need their own checks.
            if (control != null) control.Text = T(key);
        }

        private void ApplySystemMonitorLanguage()
        {
            // Each control is checked for null before its text is set. Grid headers are set
            // through SetGridColumnHeader, which does its own checks.
            if (btnProgramUsageStatFromMcu != null) btnProgramUsageStatFromMcu.Text = T("Control.btnProgramUsageStatFromMcu.Text");
            if (btnClearSystemMonitorStats != null) btnClearSystemMonitorStats.Text = T("Control.btnClearSystemMonitorStats.Text");
            if (groupBoxProgramUsage != null) groupBoxProgramUsage.Text = T("Control.groupBoxProgramUsage.Text");
            if (groupBoxPulseIsrStats != null) groupBoxPulseIsrStats.Text = T("Control.groupBoxPulseIsrStats.Text");
            if (groupBoxTaskStackStats != null) groupBoxTaskStackStats.Text = T("Control.groupBoxTaskStackStats.Text");
            SetGridColumnHeader(dgvProgramUsage, "colUsageSlot", T("Monitor.ProgramUsage.Slot"));
            SetGridColumnHeader(dgvProgramUsage, "colUsageName", T("Monitor.ProgramUsage.TaskName"));
            SetGridColumnHeader(dgvProgramUsage, "colUsageUsed", T("Monitor.ProgramUsage.UsedBytes"));
            SetGridColumnHeader(dgvProgramUsage, "colUsageCapacity", T("Monitor.ProgramUsage.CapacityBytes"));
            SetGridColumnHeader(dgvProgramUsage, "colUsageStatus", T("Monitor.ProgramUsage.Status"));
            SetGridColumnHeader(dgvPulseIsrStats, "LastUs", T("Monitor.Pulse.LastUs"));
            SetGridColumnHeader(dgvPulseIsrStats, "MaxUs", T("Monitor.Pulse.MaxUs"));
            SetGridColumnHeader(dgvPulseIsrStats, "Interval", T("Monitor.Pulse.Interval"));
            SetGridColumnHeader(dgvPulseIsrStats, "Load", T("Monitor.Pulse.Load"));
            SetGridColumnHeader(dgvTaskStackStats, "TaskName", T("Monitor.Stack.Task"));
            SetGridColumnHeader(dgvTaskStackStats, "StackWords", T("Monitor.Stack.Depth"));
            SetGridColumnHeader(dgvTaskStackStats, "FreeWords", T("Monitor.Stack.MinFree"));
            SetGridColumnHeader(dgvTaskStackStats, "UsedWords", T("Monitor.Stack.MaxUsed"));
        }

        private static void SetGridColumnHeader(DataGridView grid, string columnName, string headerText)
        {
            // A null grid makes the comparison evaluate to null, which is not true, so both a
            // missing grid and a missing column are skipped without an error.
            if (grid?.Columns.Contains(columnName) == true)
            {
                grid.Columns[columnName].HeaderText = headerText;
            }
        }

        private void ApplyUnifiedConfigButtonText()
        {
            // Each button is null-checked separately, so one missing button does not stop the
            // others from being translated.
            if (btnProgramLoadFromFile != null) btnProgramLoadFromFile.Text = T("Control.btnProgramLoadFromFile.Text");
            if (btnProgramReadAllFromMcu != null) btnProgramReadAllFromMcu.Text = T("Control.btnProgramReadAllFromMcu.Text");
            if (btnProgramSaveToFile != null) btnProgramSaveToFile.Text = T("Control.btnProgramSaveToFile.Text");
            if (btnProgramDownloadToMcu != null) btnProgramDownloadToMcu.Text = T("Control.btnProgramDownloadToMcu.Text");
            if (btnProgramSaveSlotToLocal != null) btnProgramSaveSlotToLocal.Text = T("Control.btnProgramSaveSlotToLocal.Text");
            if (btnProgramPointLoadFromLocal != null) btnProgramPointLoadFromLocal.Text = T("Control.btnProgramPointLoadFromLocal.Text");
            if (btnProgramPointReadFromMcu != null) btnProgramPointReadFromMcu.Text = T("Control.btnProgramPointReadFromMcu.Text");
            if (btnProgramPointDownloadToMcu != null) btnProgramPointDownloadToMcu.Text = T("Control.btnProgramPointDownloadToMcu.Text");
            if (btnLoadMotorSpeedConfigFromFile != null) btnLoadMotorSpeedConfigFromFile.Text = T("Control.btnLoadMotorSpeedConfigFromFile.Text");
            if (btnReadMotorSpeedConfig != null) btnReadMotorSpeedConfig.Text = T("Control.btnReadMotorSpeedConfig.Text");
            if (btnSaveMotorSpeedConfig != null) btnSaveMotorSpeedConfig.Text = T("Control.btnSaveMotorSpeedConfig.Text");
        }

        private void ApplyUiLanguageToControl(Control control)
        {
            if (control == null) return;
            string translated;
            // The text is replaced only when the control is allowed to be localized and a
            // translation for its key exists. Otherwise the current text stays.
            if (ShouldLocalizeControlText(control) && TryGetUiText(GetControlTextKey(control), out translated))
            {
                control.Text = translated;
            }

            if (control is DataGridView grid)
            {
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    // Columns without a name are skipped. Named columns keep their header when no
                    // translation is found.
                    if (string.IsNullOrWhiteSpace(column.Name)) continue;
                    string headerText;
                    if (TryGetUiText(GetColumnHeaderTextKey(grid, column), out headerText))
                    {
                        column.HeaderText = headerText;
                    }
                }
            }

            if (control is ToolStrip strip)
            {
                // Only the strip's top-level items are visited. Drop-down sub-items are not
                // reached by this loop.
                foreach (ToolStripItem item in strip.Items)
                {
                    if (string.IsNullOrWhiteSpace(item.Name)) continue;
                    string itemText;
                    if (TryGetUiText(GetToolStripTextKey(item), out itemText))
                    {
                        item.Text = itemText;
                    }
                }
            }

            // Walks the whole child tree depth-first, so containers and their contents are
            // translated in one call on the form.
            foreach (Control child in control.Controls)
            {
                ApplyUiLanguageToControl(child);
            }
        }

        private void RefreshCommPortComboText()
        {
            if (comboProtocolPort == null || comboTracePort == null) return;
            // Reads both selections before refilling so they survive the rebuild. If nothing is
            // selected, the protocol combo uses TTL and the trace combo uses CH340, the same
            // defaults as at startup.
            GarriroCommPort selectedProtocolPort = GetSelectedCommPort(comboProtocolPort, GarriroCommPort.Ttl);
            GarriroCommPort selectedTracePort = GetSelectedCommPort(comboTracePort, GarriroCommPort.Ch340);
            FillCommPortCombo(comboProtocolPort, selectedProtocolPort);
            FillCommPortCombo(comboTracePort, selectedTracePort);
        }

        /// <summary>
        /// Returns new option objects on each call, so every refill gets its own items. Only the
        /// CH340 label depends on language: it is Chinese for Chinese and English for any other
        /// language.
        /// </summary>
        private CommPortOption[] CreateCommPortOptions()
        {
            return new[]
            {
                new CommPortOption(GarriroCommPort.Ch340, _uiLanguage == UiLanguage.Chinese ? "CH340串口" : "CH340 Serial Port"),
                new CommPortOption(GarriroCommPort.Ttl, "TTL"),
                new CommPortOption(GarriroCommPort.Rs232_1, "RS232-1"),
                new CommPortOption(GarriroCommPort.Rs485_1, "RS485-1"),
                new CommPortOption(GarriroCommPort.Rs485_2, "RS485-2")
            };
        }

        /// <summary>
        /// Does not check combo for null. Both current callers return early when either combo is
        /// missing.
        /// </summary>
        private void FillCommPortCombo(ComboBox combo, GarriroCommPort selectedPort)
        {
            combo.Items.Clear();
            combo.Items.AddRange(CreateCommPortOptions());
            SelectCommPortCombo(combo, selectedPort);
        }

        private static void SelectCommPortCombo(ComboBox combo, GarriroCommPort selectedPort)
        {
            if (combo == null) return;
            for (int i = 0; i < combo.Items.Count; i++)
            {
                CommPortOption option = combo.Items[i] as CommPortOption;
                if (option != null && option.Port == selectedPort)
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
            // A port not in the list falls back to the first option, CH340.
            if (combo.Items.Count > 0) combo.SelectedIndex = 0;
        }

        private static GarriroCommPort GetSelectedCommPort(ComboBox combo, GarriroCommPort fallback)
        {
            CommPortOption option = combo?.SelectedItem as CommPortOption;
            return option != null ? option.Port : fallback;
        }

        private static bool IsValidCommPort(uint value)
        {
            // Accepts the five raw values 0 through 4 and rejects everything above.
            return value <= 4u;
        }

        private static string FormatRAnglePulseEquivalent(uint valueX1000)
        {
            // Divides the stored scaled integer by RAnglePulseEquivalentScale. It prints up to
            // three decimals with invariant culture, so the separator is always a dot whatever the
            // system locale is.
            return (valueX1000 / RAnglePulseEquivalentScale).ToString("0.###", CultureInfo.InvariantCulture);
        }

        private static bool TryParseRAnglePulseEquivalent(string text, out uint valueX1000)
        {
            valueX1000 = 0;
            double value;
            // Surrounding whitespace is trimmed and invariant culture is used, so a comma is not
            // read as a decimal separator. Zero, negative and non-numeric input are rejected. Trim
            // means text must not be null.
            if (!double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value <= 0)
            {
                return false;
            }
            // Math.Round uses round-half-to-even by default. A positive input small enough to
            // round to 0 is rejected, and so is a value too large for uint.
            double scaled = Math.Round(value * RAnglePulseEquivalentScale);
            if (scaled <= 0 || scaled > uint.MaxValue) return false;
            valueX1000 = (uint)scaled;
            return true;
        }

        /// <summary>
        /// Hooks every editable motion-system field so that any change recomputes the dirty
        /// colours. The final call sets the colours for the values already loaded.
        /// </summary>
        private void InitMotionSystemDirtyTracking()
        {
            RegisterMotionDirtyTextBox(txtMotorStartRate);
            RegisterMotionDirtyTextBox(txtMotorEndRate);
            RegisterMotionDirtyTextBox(txtMotorAcceleration);
            RegisterMotionDirtyTextBox(txtArcAcceleration);
            RegisterMotionDirtyTextBox(txtArcMaxSpeed);
            RegisterMotionDirtyTextBox(txtPulseEquivalentNm);
            RegisterMotionDirtyTextBox(txtRAnglePulseEquivalent);
            RegisterMotionDirtyTextBox(txtHomeSpeed);
            RegisterMotionDirtyTextBox(txtHomeBackoffSpeed);
            RegisterMotionDirtyTextBox(txtHomeLatchSpeed);
            RegisterMotionDirtyTextBox(txtResetSpeed);
            RegisterMotionDirtyTextBox(txtHomeInitX);
            RegisterMotionDirtyTextBox(txtHomeInitY);
            RegisterMotionDirtyTextBox(txtHomeInitZ);
            RegisterMotionDirtyTextBox(txtHomeInitR);
            RegisterMotionDirtyTextBox(txtRunEndX);
            RegisterMotionDirtyTextBox(txtRunEndY);
            RegisterMotionDirtyTextBox(txtRunEndZ);
            RegisterMotionDirtyTextBox(txtRunEndR);
            RegisterMotionDirtyTextBox(txtAxisMaxX);
            RegisterMotionDirtyTextBox(txtAxisMaxY);
            RegisterMotionDirtyTextBox(txtAxisMaxZ);
            RegisterMotionDirtyTextBox(txtAxisMaxR);
            RegisterMotionDirtyCheckBox(checkBoxHomeInitEnabled);
            RegisterMotionDirtyCheckBox(checkBoxRunEndEnabled);
            RegisterMotionDirtyCheckBox(checkBoxVisionEnabled);
            RegisterMotionDirtyRadioButton(radioButtonMultiAxisInterpolationMode);
            RegisterMotionDirtyCheckBox(checkBoxRAxisEnabled);
            RegisterMotionDirtyCheckBox(checkBoxRAxisLimitEnabled);
            RegisterMotionDirtyCheckBox(checkBoxAutoMultiAxisResetAfterSystemReset);
            RegisterMotionDirtyComboBox(comboProtocolPort);
            RegisterMotionDirtyComboBox(comboTracePort);
            foreach (ComboBox combo in GetPhysicalButtonInputCombos())
                RegisterMotionDirtyComboBox(combo);
            foreach (ComboBox combo in GetPhysicalButtonTypeCombos())
                RegisterMotionDirtyComboBox(combo);
            UpdateMotionSystemDirtyIndicators();
        }

        private void RegisterMotionDirtyTextBox(TextBox textBox)
        {
            if (textBox == null) return;
            // The handler is an anonymous delegate with no stored reference, so it cannot be
            // removed. Running the registration twice would call the update twice for each change.
            textBox.TextChanged += delegate(object _, EventArgs __) { UpdateMotionSystemDirtyIndicators(); };
        }

        private void RegisterMotionDirtyCheckBox(CheckBox checkBox)
        {
            if (checkBox == null) return;
            checkBox.CheckedChanged += delegate(object _, EventArgs __) { UpdateMotionSystemDirtyIndicators(); };
        }

        private void RegisterMotionDirtyRadioButton(RadioButton radioButton)
        {
            if (radioButton == null) return;
            radioButton.CheckedChanged += delegate(object _, EventArgs __) { UpdateMotionSystemDirtyIndicators(); };
        }

        private void RegisterMotionDirtyComboBox(ComboBox comboBox)
        {
            if (comboBox == null) return;
            comboBox.SelectedIndexChanged += delegate(object _, EventArgs __) { UpdateMotionSystemDirtyIndicators(); };
        }

        /// <summary>
        /// A missing box or text that does not parse counts as not equal, so the field shows as
        /// changed. For example, " 120 " equals 120 after trimming, while "-1" fails uint parsing
        /// and is not equal to anything.
        /// </summary>
        private static bool TextBoxUIntEquals(TextBox textBox, uint expected)
        {
            uint value;
            return textBox != null &&
                uint.TryParse(textBox.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) &&
                value == expected;
        }

        private static bool TextBoxIntEquals(TextBox textBox, int expected)
        {
            int value;
            return textBox != null &&
                int.TryParse(textBox.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) &&
                value == expected;
        }

        /// <summary>
        /// Parses through the same scaling and rounding as saving, so different texts that round to
        /// the same stored value, such as "1" and "1.0", compare as equal.
        /// </summary>
        private static bool TextBoxRAngleEquals(TextBox textBox, uint expectedX1000)
        {
            uint value;
            return textBox != null &&
                TryParseRAnglePulseEquivalent(textBox.Text, out value) &&
                value == expectedX1000;
        }

        private static bool CheckBoxEquals(CheckBox checkBox, bool expected)
        {
            // A missing check box counts as not equal, as in the text comparisons.
            return checkBox != null && checkBox.Checked == expected;
        }

        private static bool RadioButtonEquals(RadioButton radioButton, bool expected)
        {
            return radioButton != null && radioButton.Checked == expected;
        }

        private static void SetMotionSystemDirty(Control control, bool dirty)
        {
            if (control == null) return;
            // Text boxes and combo boxes go back to WindowText and other controls go back to
            // ControlText. Clearing the dirty state restores the usual system colour for that kind
            // of control.
            Color normalColor = control is TextBox || control is ComboBox ? SystemColors.WindowText : SystemColors.ControlText;
            control.ForeColor = dirty ? MotionSystemDirtyColor : normalColor;
        }
    }
}
