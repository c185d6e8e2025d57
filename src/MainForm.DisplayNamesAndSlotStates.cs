using System.Collections.Concurrent;
using System.Globalization;
using System.IO.Ports;
using System.IO.Compression;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using OpenCvSharp;

namespace VisionPickPlace;

public partial class MainForm
{
    /// <summary>
    /// A null or whitespace-only name gives just the key; otherwise the trimmed name follows one
    /// space, e.g. key "X3" with " Vacuum " gives "X3 Vacuum".
    /// </summary>
    private static string ComposeDisplayText(string key, string configuredName)
    {
        configuredName = (configuredName ?? string.Empty).Trim();
        return string.IsNullOrWhiteSpace(configuredName) ? key : key + " " + configuredName;
    }

    /// <summary>
    /// Outside the Chinese UI any name that ContainsCjk flags is blanked before composing, even a
    /// mixed one, so "M2" with such a name shows as plain "M2" in English or Portuguese.
    /// </summary>
    private string ComposeDisplayTextForLanguage(string key, string configuredName)
    {
        configuredName = (configuredName ?? string.Empty).Trim();
        if (_uiLanguage != UiLanguage.Chinese && ContainsCjk(configuredName))
        {
            configuredName = string.Empty;
        }

        return ComposeDisplayText(key, configuredName);
    }

    /// <summary>
    /// Puts the name on a second line under the key for the compact IO status cells; no language
    /// filter is applied here.
    /// </summary>
    private static string ComposeIoStatusCellText(string key, string configuredName)
    {
        configuredName = (configuredName ?? string.Empty).Trim();
        return string.IsNullOrWhiteSpace(configuredName) ? key : key + Environment.NewLine + configuredName;
    }

    private string GetMotorDisplayText(int motorIndex)
    {
        // The same "M{n}" string is both the lookup key into displayNames.M and the visible
        // prefix.
        var key = $"M{motorIndex}";
        return ComposeDisplayTextForLanguage(key, GetConfiguredDisplayName(displayNames.M, key));
    }

    private string GetXInputDisplayText(int xIndex)
    {
        var key = $"X{xIndex}";
        return ComposeDisplayTextForLanguage(key, GetConfiguredDisplayName(displayNames.X, key));
    }

    private string GetYOutputDisplayText(int yIndex)
    {
        var key = $"Y{yIndex}";
        return ComposeDisplayTextForLanguage(key, GetConfiguredDisplayName(displayNames.Y, key));
    }

    private string GetMotorButtonDisplayText(int motorIndex, bool isRunning)
    {
        // Any language other than English and Portuguese falls through to the Chinese markers; the
        // configured motor name is not part of this text.
        var stateText = _uiLanguage switch
        {
            UiLanguage.English => isRunning ? "(Run)" : "(Stop)",
            UiLanguage.Portuguese => isRunning ? "(Exec.)" : "(Parar)",
            _ => isRunning ? "(运行)" : "(停止)"
        };

        return $"M{motorIndex} {stateText}";
    }

    private string GetYStatusDisplayText(int index, bool? isHighLevel)
    {
        var key = $"Y{index}";
        // In multi-axis interpolation mode, a Y index that has an entry in YDirectionAxisNames
        // shows a direction instead of its configured name.
        if (IsMultiAxisInterpolationMode() && index >= 0 && index < YDirectionAxisNames.Length)
        {
            var axisName = YDirectionAxisNames[index];
            // A high level picks the minus-direction format and a low level the plus-direction
            // format; null, meaning no level is known, picks the unknown format, and each format
            // gets the axis name.
            var stateText = isHighLevel.HasValue
                ? string.Format(
                    CultureInfo.InvariantCulture,
                    isHighLevel.Value ? T("Io.AxisDirectionMinus") : T("Io.AxisDirectionPlus"),
                    axisName)
                : string.Format(CultureInfo.InvariantCulture, T("Io.AxisDirectionUnknown"), axisName);
            return key + " " + stateText;
        }

        // Outside that case this uses ComposeDisplayText, not the language-filtered variant, so
        // configured Y names show in every language.
        return ComposeDisplayText(key, GetConfiguredDisplayName(displayNames.Y, key));
    }

    private string GetYButtonDisplayText(int index, bool isOn)
    {
        // The level is looked up only after a heartbeat snapshot has arrived; before that the
        // direction text shows as unknown.
        var displayText = GetYStatusDisplayText(index, hasHeartbeatIoSnapshot ? GetYDirectionHighLevel(index) : null);
        var stateText = _uiLanguage == UiLanguage.Chinese
            ? (isOn ? "(通)" : "(断)")
            : (isOn ? "(C)" : "(O)");
        // Keys hold no spaces, so the first space separates the key from the rest; the marker goes
        // after the key and the rest moves to a new line, e.g. "Y1 Clamp" with isOn in English
        // gives "Y1 (C)" then "Clamp".
        var separatorIndex = displayText.IndexOf(' ');
        // A label with no space (key only) just gets the marker appended on the same line.
        if (separatorIndex <= 0)
        {
            return displayText + " " + stateText;
        }

        var axisText = displayText[..separatorIndex];
        var nameText = displayText[(separatorIndex + 1)..];
        return $"{axisText} {stateText}{Environment.NewLine}{nameText}";
    }

    /// <summary>
    /// Reads an output's level from the heartbeat Y bytes, least significant bit first; indexes
    /// outside 0..3 return null.
    /// </summary>
    private bool? GetYDirectionHighLevel(int index)
    {
        if (!hasHeartbeatIoSnapshot || index < 0 || index > 3)
        {
            return null;
        }

        // Because the index is at most 3, the byte index is always 0; e.g. index 2 tests
        // (heartbeatYBytes[0] >> 2) & 1.
        var byteIndex = index / 8;
        // Guards an empty heartbeat array, which also yields null.
        if (byteIndex >= heartbeatYBytes.Length)
        {
            return null;
        }

        var bitIndex = index % 8;
        return ((heartbeatYBytes[byteIndex] >> bitIndex) & 0x01) != 0;
    }

    private string GetProgramDisplayDictionaryName(int slotIndex)
    {
        var configuredName = GetConfiguredDisplayName(displayNames.Programs, $"Program{slotIndex}");
        // Returns empty both when the name would be hidden for the current language and when
        // IsDefaultProgramSlotDisplayName says the slot still carries its default name.
        return _uiLanguage != UiLanguage.Chinese && ContainsCjk(configuredName) ? string.Empty :
            IsDefaultProgramSlotDisplayName(slotIndex, configuredName) ? string.Empty : configuredName;
    }

    private string GetProgramVariableDisplayText(int variableIndex)
    {
        var key = $"Variable{variableIndex}";
        // The base text is a localized format filled with the index, and the configured name is
        // stored under "Variable{n}".
        var baseText = string.Format(CultureInfo.InvariantCulture, T("DisplayNames.VariableFormat"), variableIndex);
        return ComposeDisplayTextForLanguage(baseText, GetConfiguredDisplayName(displayNames.Variables, key));
    }

    private IEnumerable<string> GetProgramVariableOptions()
    {
        // Position in this sequence equals the variable index, from 0 to ProgramVariableCount - 1.
        return Enumerable.Range(0, ProgramVariableCount).Select(GetProgramVariableDisplayText);
    }

    private IEnumerable<string> GetProgramSetVariableTargetOptions()
    {
        // The system count entry is appended last, so it sits at position ProgramVariableCount.
        return GetProgramVariableOptions().Concat(new[] { ProgramSystemCountVariableText });
    }

    private string GetProgramVariableDisplayValue(string value)
    {
        // The system count text in any letter case, or the raw "255" string (byte.MaxValue), both
        // display as the system count variable.
        if (IsProgramSystemCountVariable(value) ||
            string.Equals((value ?? string.Empty).Trim(), byte.MaxValue.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal))
        {
            return ProgramSystemCountVariableText;
        }

        // A value TryParseProgramVariableIndex accepts shows that variable's display text;
        // anything else is returned unchanged, with null becoming empty.
        return TryParseProgramVariableIndex(value ?? string.Empty, out var variableIndex)
            ? GetProgramVariableDisplayText(variableIndex)
            : value ?? string.Empty;
    }

    private static bool IsProgramSystemCountVariable(string value)
    {
        return string.Equals((value ?? string.Empty).Trim(), ProgramSystemCountVariableText, StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsProgramSystemCountVariable(byte variableIndex)
    {
        // Byte 255 is reserved for the system count variable, matching the "255" string case in
        // GetProgramVariableDisplayValue.
        return variableIndex == byte.MaxValue;
    }

    private IEnumerable<string> GetProgramPointIndexOptions()
    {
        // At least one numeric entry, "0", is offered even when there are no points; variable
        // names follow the numbers.
        var pointCount = Math.Max(_programPoints.Count, 1);
        return Enumerable.Range(0, pointCount)
            .Select(i => i.ToString(CultureInfo.InvariantCulture))
            .Concat(GetProgramVariableOptions());
    }

    private string GetProgramPointIndexDisplayValue(string value)
    {
        var text = (value ?? string.Empty).Trim();
        // A number with the ProgramPointIndexVariableFlag bit set encodes a variable reference,
        // and the bits under ProgramPointIndexVariableMask give its index.
        if (uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var encodedVariable) &&
            (encodedVariable & ProgramPointIndexVariableFlag) != 0)
        {
            const string variableText = "变量";
            var variableIndex = encodedVariable & ProgramPointIndexVariableMask;
            // The index is turned into a name with the fixed prefix and passed through
            // GetProgramVariableDisplayValue, so this path relies on TryParseProgramVariableIndex
            // accepting that prefix form.
            return GetProgramVariableDisplayValue(variableText + variableIndex.ToString(CultureInfo.InvariantCulture));
        }

        // The integer check stops plain point numbers from being read as variable names; such
        // numbers fall through and are returned trimmed.
        if (!uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _) &&
            TryParseProgramVariableIndex(text, out var namedVariableIndex))
        {
            return GetProgramVariableDisplayText(namedVariableIndex);
        }

        return text;
    }

    private void ApplyDisplayNames()
    {
        // IO labels first, then program slot labels, then the name tree, which is rebuilt last.
        ApplyIoDisplayNames();
        ApplyProgramDisplayNames();
        PopulateDisplayNameTree();
    }

    private void ApplyIoDisplayNames()
    {
        // Empty entries in the control arrays are skipped, so this can run before every control
        // exists.
        for (var i = 0; i < xStateCheckBoxes.Length; i++)
        {
            if (xStateCheckBoxes[i] is not null)
            {
                var key = $"X{i}";
                xStateCheckBoxes[i].Text = ComposeIoStatusCellText(key, GetConfiguredDisplayName(displayNames.X, key));
            }
        }

        for (var i = 0; i < yStateButtons.Length; i++)
        {
            if (yStateButtons[i] is not null)
            {
                // Y and motor buttons are repainted through their state appliers with the stored
                // active flags, so the new text keeps the current on/off look.
                ApplyYIoButtonState(i, yStateButtonActive[i]);
            }
        }

        for (var i = 0; i < motorStateButtons.Length; i++)
        {
            if (motorStateButtons[i] is not null)
            {
                ApplyMotorButtonState(i, motorStateButtonActive[i]);
            }
        }

        ApplyMotorGridDisplayNames();

        RefreshSystemButtonConfigComboText();
    }

    private void ApplyMotorGridDisplayNames()
    {
        if (_generalMotorSettingsGrid is not null)
        {
            // The general grid shows at most motors 0 to 7, one per row, limited by its row count.
            for (var motorIndex = 0; motorIndex < 8 && motorIndex < _generalMotorSettingsGrid.Rows.Count; motorIndex++)
            {
                _generalMotorSettingsGrid.Rows[motorIndex].Cells[0].Value = GetMotorDisplayText(motorIndex);
            }
        }

        if (_multiAxisAuxMotorSettingsGrid is not null)
        {
            for (var motorIndex = 0; motorIndex < _multiAxisAuxMotorSettingsGrid.Rows.Count; motorIndex++)
            {
                // Row r of the auxiliary grid shows motor r + 4, so row 0 is labelled as M4.
                _multiAxisAuxMotorSettingsGrid.Rows[motorIndex].Cells[0].Value = GetMotorDisplayText(motorIndex + 4);
            }
        }
    }

    private void ApplyProgramDisplayNames()
    {
        // Every slot is repainted before the layout, group titles, summaries and parameter grid
        // are refreshed, so those steps see the current names.
        for (var i = 0; i < ProgramSlotCount; i++)
        {
            ApplyProgramSlotUiState(i);
        }

        LayoutProgramSlotSelectorVisuals();
        UpdateProgramGroupTitles();
        RefreshProgramOperationSummaries();

        RefreshProgramParamGrid();
    }

    private void RenameProgramSlot(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return;
        }

        // The instruction test slot keeps a fixed name; only a status message is shown.
        if (IsProgramTestSlot(slotIndex))
        {
            SetStatus(T("Program.InstructionTest") + "名称固定");
            return;
        }

        // The active slot's on-screen edits are saved before the prompt, ahead of the redraw that
        // ApplyDisplayNames performs.
        SaveActiveProgramSlotFromUi();
        var inputName = Microsoft.VisualBasic.Interaction.InputBox(
            "请输入任务显示名称",
            "修改" + GetProgramSlotStatusName(slotIndex) + "名称",
            GetProgramSlotDisplayName(slotIndex));

        // Cancelling the dialog or entering only whitespace leaves the name unchanged, so a name
        // cannot be cleared from here.
        if (string.IsNullOrWhiteSpace(inputName))
        {
            return;
        }

        var key = $"Program{slotIndex}";
        // The previous value, or its absence, is kept so the dictionary can be put back if saving
        // fails.
        displayNames.Programs.TryGetValue(key, out var oldName);
        displayNames.Programs[key] = inputName.Trim();

        try
        {
            SaveDisplayNames();
            ApplyDisplayNames();
        }
        catch (Exception ex)
        {
            // A key that did not exist before is removed rather than set to null, so the in-memory
            // names return to their state before the edit.
            if (oldName is null)
            {
                displayNames.Programs.Remove(key);
            }
            else
            {
                displayNames.Programs[key] = oldName;
            }

            MessageBox.Show("任务名称保存到 config_default.json 失败: " + ex.Message);
            SetStatus("任务名称保存到 config_default.json 失败");
        }
    }

    private void ApplyProgramSlotUiState(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return;
        }

        // Slots with no selector control are left alone.
        var radio = _programSelectors[slotIndex];
        if (radio is null)
        {
            return;
        }

        var state = _programSlotUiStates[slotIndex];
        // The radio shows only the slot number, or the short test label for the test slot; the
        // name goes in a separate label.
        radio.Text = IsProgramTestSlot(slotIndex) ? T("Program.InstructionTestShort") : slotIndex.ToString(CultureInfo.InvariantCulture);
        radio.ForeColor = SystemColors.ControlText;
        var selectorNameLabel = _programSelectorNameLabels[slotIndex];
        var selectorStatusLabel = _programSelectorStatusLabels[slotIndex];
        if (selectorNameLabel is not null)
        {
            selectorNameLabel.Text = GetProgramSlotDisplayName(slotIndex);
        }

        if (selectorStatusLabel is not null)
        {
            // The status label takes its text and colour from a label mismatch first, then the
            // test slot's special state, and only otherwise from the slot's UI state.
            var hasLabelMismatch = _programLabelMismatchSlots.Contains(slotIndex);
            selectorStatusLabel.Text = hasLabelMismatch
                ? "指令不一致"
                : IsProgramTestSlot(slotIndex)
                    ? T("ProgramSlot.State.Special")
                    : GetProgramSlotUiStateText(state);
            selectorStatusLabel.ForeColor = hasLabelMismatch
                ? LabelMismatchColor
                : IsProgramTestSlot(slotIndex)
                    ? ProgramSlotSpecialColor
                    : GetProgramSlotUiStateColor(state);
        }

        if (IsProgramTestSlot(slotIndex))
        {
            UpdateInstructionTestStatus();
        }

        // Each call also refreshes emphasis and every shared control button, so setting one slot's
        // state updates the whole control bar.
        UpdateProgramSlotSelectorEmphasis(slotIndex);
        UpdateProgramControlButtonStates();
    }

    private void UpdateProgramControlButtonStates()
    {
        // The start button is orange if any slot is paused, red if any slot is running with none
        // paused, otherwise the default colour; the single-run button uses the same rule for the
        // active slot alone.
        var hasRunning = _programSlotUiStates.Any(s => s == ProgramSlotUiState.Running);
        var hasPaused = _programSlotUiStates.Any(s => s == ProgramSlotUiState.Paused);
        // _activeProgramIndex is used to index the state array directly, so it must be a valid
        // slot index.
        var isActiveRunning = _programSlotUiStates[_activeProgramIndex] == ProgramSlotUiState.Running;
        var isActivePaused = _programSlotUiStates[_activeProgramIndex] == ProgramSlotUiState.Paused;
        // Every button here is re-texted in the current language and enabled; this method never
        // disables one.
        if (btnSystemStart is not null)
        {
            btnSystemStart.Text = T("Control.btnSystemStart.Text");
            btnSystemStart.BackColor = hasPaused
                ? Color.DarkOrange
                : (hasRunning ? Color.Red : SystemColors.Control);
            btnSystemStart.Enabled = true;
        }

        if (btnOpenOperationPanel is not null)
        {
            btnOpenOperationPanel.Text = T("Control.btnOpenOperationPanel.Text");
            btnOpenOperationPanel.Enabled = true;
        }

        if (btnTaskPageMultiAxisReset is not null)
        {
            btnTaskPageMultiAxisReset.Text = GetAxisResetButtonText();
            btnTaskPageMultiAxisReset.Enabled = true;
        }

        if (btnTaskPageSystemReset is not null)
        {
            btnTaskPageSystemReset.Text = T("Control.lblPhysicalSystemResetButton.Text");
            btnTaskPageSystemReset.Enabled = true;
        }

        if (btnProgramRunSingle is not null)
        {
            btnProgramRunSingle.Text = T("Control.btnProgramRunSingle.Text");
            btnProgramRunSingle.BackColor = isActivePaused
                ? Color.DarkOrange
                : (isActiveRunning ? Color.Red : SystemColors.Control);
            btnProgramRunSingle.Enabled = true;
        }

        if (btnSystemHardStop is not null)
        {
            btnSystemHardStop.Text = T("Control.btnSystemHardStop.Text");
            btnSystemHardStop.Enabled = true;
        }

        if (btnSystemSoftStop is not null)
        {
            btnSystemSoftStop.Text = T("Control.btnSystemSoftStop.Text");
            btnSystemSoftStop.Enabled = true;
        }

        if (btnSystemHardPause is not null)
        {
            btnSystemHardPause.Text = T("Control.btnSystemHardPause.Text");
            btnSystemHardPause.Enabled = true;
        }

        if (btnSystemSoftPause is not null)
        {
            btnSystemSoftPause.Text = T("Control.btnSystemSoftPause.Text");
            btnSystemSoftPause.Enabled = true;
        }

        if (btnProgramRunHardStop is not null)
        {
            btnProgramRunHardStop.Text = T("Control.btnProgramRunHardStop.Text");
            btnProgramRunHardStop.Enabled = true;
        }

        if (btnProgramRunStop is not null)
        {
            btnProgramRunStop.Text = T("Control.btnProgramRunStop.Text");
            btnProgramRunStop.Enabled = true;
        }

        if (btnProgramRunPause is not null)
        {
            btnProgramRunPause.Text = T("Control.btnProgramRunPause.Text");
            btnProgramRunPause.Enabled = true;
        }

        if (btnProgramRunSoftPause is not null)
        {
            btnProgramRunSoftPause.Text = T("Control.btnProgramRunSoftPause.Text");
            btnProgramRunSoftPause.Enabled = true;
        }

        if (btnProgramRunSingleStep is not null)
        {
            btnProgramRunSingleStep.Text = T("Control.btnProgramRunSingleStep.Text");
            btnProgramRunSingleStep.Enabled = true;
        }

        if (btnProgramRunReset is not null)
        {
            btnProgramRunReset.Text = T("ProgramButton.Home");
            btnProgramRunReset.Enabled = true;
        }

        if (btnSystemSoftReset is not null)
        {
            btnSystemSoftReset.Text = T("Control.btnSystemSoftReset.Text");
            btnSystemSoftReset.BackColor = SystemColors.Control;
            btnSystemSoftReset.Enabled = true;
        }
    }

    private void UpdateProgramSlotSelectorEmphasis(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return;
        }

        var radio = _programSelectors[slotIndex];
        var nameLabel = _programSelectorNameLabels[slotIndex];
        var statusLabel = _programSelectorStatusLabels[slotIndex];
        // All three controls must exist; otherwise emphasis is skipped for this slot.
        if (radio is null || nameLabel is null || statusLabel is null)
        {
            return;
        }

        var isSelected = radio.Checked;
        var isSpecial = IsProgramTestSlot(slotIndex);
        var hasLabelMismatch = _programLabelMismatchSlots.Contains(slotIndex);
        // A new font is made only when the style changes, so repeated updates create none.
        var selectedStyle = isSelected ? FontStyle.Bold : FontStyle.Regular;
        // The test slot's status label is italic, and bold italic when that slot is selected.
        var statusStyle = isSpecial ? (isSelected ? FontStyle.Bold | FontStyle.Italic : FontStyle.Italic) : selectedStyle;
        if (radio.Font.Style != selectedStyle) radio.Font = new Font(radio.Font, selectedStyle);
        if (nameLabel.Font.Style != selectedStyle) nameLabel.Font = new Font(nameLabel.Font, selectedStyle);
        if (statusLabel.Font.Style != statusStyle) statusLabel.Font = new Font(statusLabel.Font, statusStyle);
        // Colour priority is label mismatch, then test slot, then the normal colour; a selected
        // name label turns navy.
        radio.ForeColor = hasLabelMismatch ? LabelMismatchColor : isSpecial ? ProgramSlotSpecialColor : SystemColors.ControlText;
        nameLabel.ForeColor = hasLabelMismatch ? LabelMismatchColor : isSpecial ? ProgramSlotSpecialColor : isSelected ? Color.Navy : SystemColors.ControlText;
        statusLabel.ForeColor = hasLabelMismatch ? LabelMismatchColor : isSpecial ? ProgramSlotSpecialColor : GetProgramSlotUiStateColor(_programSlotUiStates[slotIndex]);
    }

    /// <summary>
    /// The one place that writes a single slot's state; it stores the state first so
    /// ApplyProgramSlotUiState reads the new value.
    /// </summary>
    private void SetProgramSlotUiState(int slotIndex, ProgramSlotUiState state)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return;
        }

        _programSlotUiStates[slotIndex] = state;
        ApplyProgramSlotUiState(slotIndex);
    }

    private string GetProgramSlotStatusBarText(int slotIndex, ProgramSlotUiState state)
    {
        return $"{GetProgramSlotStatusName(slotIndex)} {GetProgramSlotDisplayName(slotIndex)}: {GetProgramSlotUiStateText(state)}";
    }

    private void UpdateInstructionTestStatus()
    {
        if (lblInstructionTestStatus is null)
        {
            return;
        }

        // The test slot's state is also shown in its own label, with the same text and colour
        // mapping the selector uses.
        lblInstructionTestStatus.Text = T("Program.InstructionTest") + ": " + GetProgramSlotUiStateText(_programSlotUiStates[ProgramTestSlotIndex]);
        lblInstructionTestStatus.ForeColor = GetProgramSlotUiStateColor(_programSlotUiStates[ProgramTestSlotIndex]);
    }

    private void SetProgramSlotStatusBar(int slotIndex, ProgramSlotUiState state)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return;
        }

        // Out-of-range slots leave the status bar unchanged.
        SetStatus(GetProgramSlotStatusBarText(slotIndex, state));
    }

    private void UpdateProgramSlotUiStateFromContent(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return;
        }

        var currentState = _programSlotUiStates[slotIndex];
        // Content edits never override a live Running or Paused state; the slot is only repainted.
        if (currentState is ProgramSlotUiState.Running or ProgramSlotUiState.Paused)
        {
            ApplyProgramSlotUiState(slotIndex);
            return;
        }

        // Any other state, including Done, becomes Empty or Stopped depending on whether the slot
        // has content.
        SetProgramSlotUiState(slotIndex, IsProgramSlotEmpty(_programSlots[slotIndex]) ? ProgramSlotUiState.Empty : ProgramSlotUiState.Stopped);
    }

    private void ResetAllProgramSlotUiStatesFromContent()
    {
        // Unlike the per-slot version this overwrites Running and Paused too, writing the array
        // directly before repainting each slot.
        for (var i = 0; i < ProgramSlotCount; i++)
        {
            _programSlotUiStates[i] = IsProgramSlotEmpty(_programSlots[i]) ? ProgramSlotUiState.Empty : ProgramSlotUiState.Stopped;
            ApplyProgramSlotUiState(i);
        }
    }

    private bool TryMarkProgramSlotRunning(int slotIndex)
    {
        // Saving happens before the bounds check so the emptiness test sees the operations
        // currently on screen.
        SaveActiveProgramSlotFromUi();
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return false;
        }

        // An empty slot is marked Empty and reported in the status bar instead of being started.
        if (IsProgramSlotEmpty(_programSlots[slotIndex]))
        {
            SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Empty);
            SetStatus(GetProgramSlotStatusName(slotIndex) + "为空，未启动");
            return false;
        }

        SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Running);
        return true;
    }

    private bool TryMarkProgramSlotPaused(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return false;
        }

        // Only a Running slot can be paused; any other state returns false and nothing changes.
        if (_programSlotUiStates[slotIndex] != ProgramSlotUiState.Running)
        {
            return false;
        }

        SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Paused);
        return true;
    }

    private bool TryMarkProgramSlotDone(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return false;
        }

        // Done can be set from any state, but an empty slot is set to Empty and reported as false.
        if (IsProgramSlotEmpty(_programSlots[slotIndex]))
        {
            SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Empty);
            return false;
        }

        SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Done);
        return true;
    }

    private bool TryMarkProgramSlotContinue(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return false;
        }

        // Only a Paused slot can continue; it goes back to Running.
        if (_programSlotUiStates[slotIndex] != ProgramSlotUiState.Paused)
        {
            return false;
        }

        SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Running);
        return true;
    }

    private bool TryMarkProgramSlotStopped(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return false;
        }

        // Stopped can be set from any state; an empty slot becomes Empty and returns false.
        if (IsProgramSlotEmpty(_programSlots[slotIndex]))
        {
            SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Empty);
            return false;
        }

        SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Stopped);
        return true;
    }

    private int MarkAllProgramSlotsRunning()
    {
        SaveActiveProgramSlotFromUi();
        var runnableCount = 0;
        // Only the first SystemProgramSlotCount slots are started, while
        // MarkAllProgramSlotsStopped covers all ProgramSlotCount slots; the return value counts
        // non-empty slots, e.g. three filled slots give 3.
        for (var slotIndex = 0; slotIndex < SystemProgramSlotCount; slotIndex++)
        {
            if (IsProgramSlotEmpty(_programSlots[slotIndex]))
            {
                SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Empty);
            }
            else
            {
                SetProgramSlotUiState(slotIndex, ProgramSlotUiState.Running);
                runnableCount++;
            }
        }

        return runnableCount;
    }

    private int MarkAllProgramSlotsStopped()
    {
        var stoppedCount = 0;
        for (var slot = 0; slot < ProgramSlotCount; slot++)
        {
            if (IsProgramSlotEmpty(_programSlots[slot]))
            {
                SetProgramSlotUiState(slot, ProgramSlotUiState.Empty);
            }
            else
            {
                SetProgramSlotUiState(slot, ProgramSlotUiState.Stopped);
                stoppedCount++;
            }
        }

        return stoppedCount;
    }

    private bool SendProgramControlCommand(
        CMD_ID_LONG cmd,
        byte[]? param = null,
        int timeoutMs = CMD_TIMEOUT_MS)
    {
        // Without an open, connected port nothing is sent: the status bar shows a message and
        // false is returned.
        if (serial is null || !serial.IsPortOpen || !serial.IsConnected)
        {
            SetStatus("Device not connected, please connect the machine first");
            return false;
        }

        // A null payload is sent as an empty byte array; the result is whatever SendCommandSync
        // reports.
        return serial.SendCommandSync((byte)cmd, param ?? Array.Empty<byte>(), timeoutMs);
    }

    private void StopProgramTasksBeforeStorageWrite()
    {
        // With no connection this returns silently, without the status message
        // SendProgramControlCommand would show.
        if (serial is null || !serial.IsPortOpen || !serial.IsConnected)
        {
            return;
        }

        var stopped = SendProgramControlCommand(CMD_ID_LONG.HOST_CMD_PROGRAM_STOP_ALL, timeoutMs: CMD_TIMEOUT_MS);
        // The 120 ms wait runs whether or not the stop command succeeded.
        Thread.Sleep(120);

        // Slot states are changed only when the device acknowledged the stop, so a failed command
        // leaves them as they were.
        if (stopped)
        {
            MarkAllProgramSlotsStopped();
        }
    }

    private static ProgramOperationRowModel CloneProgramOperationModel(ProgramOperationRowModel source)
    {
        // The copy gets its own parameter dictionary, so later edits to it do not touch the
        // source; the type is normalized and a null label becomes empty.
        return new ProgramOperationRowModel
        {
            Type = NormalizeProgramOperationType(source.Type),
            Label = source.Label ?? string.Empty,
            Parameters = new Dictionary<string, string>(source.Parameters, StringComparer.Ordinal)
        };
    }

    private static void PreserveMatchingProgramOperationLabels(ProgramSlotModel localSlot, ProgramSlotModel mcuSlot)
    {
        // Operations are paired by position up to the shorter list; extra operations on either
        // side are ignored.
        var count = Math.Min(localSlot.Operations.Count, mcuSlot.Operations.Count);
        for (var i = 0; i < count; i++)
        {
            var localOperation = localSlot.Operations[i];
            var mcuOperation = mcuSlot.Operations[i];
            if (!string.Equals(NormalizeProgramOperationType(localOperation.Type), NormalizeProgramOperationType(mcuOperation.Type), StringComparison.Ordinal) ||
                localOperation.Parameters.Count != mcuOperation.Parameters.Count)
            {
                continue;
            }

            // Equal counts and every local key found with an equal value means the two parameter
            // sets match exactly; only then does the local label replace the label on the device
            // copy.
            var sameParameters = !localOperation.Parameters.Any(pair =>
                !mcuOperation.Parameters.TryGetValue(pair.Key, out var value) ||
                !string.Equals(pair.Value, value, StringComparison.Ordinal));
            if (sameParameters)
            {
                mcuOperation.Label = localOperation.Label;
            }
        }
    }

    private static ProgramOperationRowModel CreateProgramEndOperationModel()
    {
        return CreateDefaultProgramOperationModel("END");
    }

    private static ProgramSlotModel CreateDefaultProgramSlotModel()
    {
        // A new slot holds a single END operation.
        return new ProgramSlotModel
        {
            Operations =
            {
                CreateProgramEndOperationModel()
            }
        };
    }

    /// <summary>
    /// Builds a loop that sets output 10 on, waits 200 ms, sets it off, waits 200 ms and jumps back
    /// to row 0; normalization appends END after the JUMP.
    /// </summary>
    private static ProgramSlotModel CreateProgramIoDelayLoopDemoSlotModel()
    {
        var slot = new ProgramSlotModel();
        var ioOn = CreateDefaultProgramOperationModel("IO_WRITE");
        ioOn.Parameters["io_index"] = "10";
        ioOn.Parameters["io_value"] = "1";
        slot.Operations.Add(ioOn);

        var delayOn = CreateDefaultProgramOperationModel("DELAY_MS");
        delayOn.Parameters["delay_ms"] = "200";
        slot.Operations.Add(delayOn);

        var ioOff = CreateDefaultProgramOperationModel("IO_WRITE");
        ioOff.Parameters["io_index"] = "10";
        ioOff.Parameters["io_value"] = "0";
        slot.Operations.Add(ioOff);

        var delayOff = CreateDefaultProgramOperationModel("DELAY_MS");
        delayOff.Parameters["delay_ms"] = "200";
        slot.Operations.Add(delayOff);

        var jump = CreateDefaultProgramOperationModel("JUMP");
        jump.Parameters["target_row"] = "0";
        slot.Operations.Add(jump);

        NormalizeProgramSlotModel(slot);
        return slot;
    }

    private static void NormalizeProgramSlotModel(ProgramSlotModel? slot)
    {
        // A null slot is ignored; null name and lists are replaced with empty ones before the
        // operations are touched.
        if (slot is null)
        {
            return;
        }

        slot.Name ??= string.Empty;
        slot.Operations ??= new List<ProgramOperationRowModel>();
        slot.Points ??= new List<ProgramPointFileItem>();
        foreach (var operation in slot.Operations)
        {
            NormalizeProgramOperationModel(operation);
        }

        // An empty operation list gets a single END and nothing else.
        if (slot.Operations.Count == 0)
        {
            slot.Operations.Add(CreateProgramEndOperationModel());
            return;
        }

        // The last type is trimmed but compared case-sensitively, so "end" in lower case still
        // gets an END appended after it.
        var lastType = slot.Operations[^1].Type?.Trim() ?? string.Empty;
        if (!string.Equals(lastType, "END", StringComparison.Ordinal))
        {
            slot.Operations.Add(CreateProgramEndOperationModel());
        }
    }

    private static string NormalizeProgramOperationType(string? opType)
    {
        var text = (opType ?? string.Empty).Trim();
        // Display names listed in ProgramOperationDisplayNameToType map to their type code; any
        // other text is returned trimmed as given.
        return ProgramOperationDisplayNameToType.TryGetValue(text, out var normalized) ? normalized : text;
    }

    private string GetProgramOperationDisplayType(string? opType)
    {
        var normalized = NormalizeProgramOperationType(opType);
        // Looks up "ProgramOp." plus the type code for localized text, falling back to the code
        // itself, e.g. an unknown type shows as its raw code.
        return TryGetUiText("ProgramOp." + normalized, out var text) ? text : normalized;
    }
}
