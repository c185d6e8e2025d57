/*
 * Shows a motion-system configuration in the form's controls and marks each control whose value
 * differs from the last saved configuration. UpdateMotionSystemUi writes a config into text boxes,
 * check boxes, port combos, physical-button combos and two motor grids while
 * _motionSystemUiLoading is set. It can store that config as _savedMotionSystemConfig, then calls
 * UpdateMotionSystemDirtyIndicators, which compares each control against that baseline and
 * recolours it. Switching between general and multi-axis interpolation mode goes through
 * OnMotionSystemModeChanged, which redoes the layout, fixes program motor rows and refreshes the
 * dirty marks. SyncSystemModeSettingsTabs keeps only the common tab and the current mode's tab in
 * the settings tab control.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Windows.Forms;
using OpenCvSharp;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Clears the dirty mark from every motion-system control and motor grid cell. It is used
        /// when there is no saved baseline, since nothing can then be compared, so every control is
        /// shown as unchanged.
        /// </summary>
        private void ResetMotionSystemDirtyIndicators()
        {
            SetMotionSystemDirty(txtMotorStartRate, false);
            SetMotionSystemDirty(txtMotorEndRate, false);
            SetMotionSystemDirty(txtMotorAcceleration, false);
            SetMotionSystemDirty(txtArcAcceleration, false);
            SetMotionSystemDirty(txtArcMaxSpeed, false);
            SetMotionSystemDirty(txtPulseEquivalentNm, false);
            SetMotionSystemDirty(txtRAnglePulseEquivalent, false);
            SetMotionSystemDirty(txtHomeSpeed, false);
            SetMotionSystemDirty(txtHomeBackoffSpeed, false);
            SetMotionSystemDirty(txtHomeLatchSpeed, false);
            SetMotionSystemDirty(txtResetSpeed, false);
            SetMotionSystemDirty(txtHomeInitX, false);
            SetMotionSystemDirty(txtHomeInitY, false);
            SetMotionSystemDirty(txtHomeInitZ, false);
            SetMotionSystemDirty(txtHomeInitR, false);
            SetMotionSystemDirty(txtRunEndX, false);
            SetMotionSystemDirty(txtRunEndY, false);
            SetMotionSystemDirty(txtRunEndZ, false);
            SetMotionSystemDirty(txtRunEndR, false);
            SetMotionSystemDirty(txtAxisMaxX, false);
            SetMotionSystemDirty(txtAxisMaxY, false);
            SetMotionSystemDirty(txtAxisMaxZ, false);
            SetMotionSystemDirty(txtAxisMaxR, false);
            SetMotionSystemDirty(checkBoxHomeInitEnabled, false);
            SetMotionSystemDirty(checkBoxRunEndEnabled, false);
            SetMotionSystemDirty(checkBoxVisionEnabled, false);
            SetMotionSystemDirty(radioButtonMultiAxisInterpolationMode, false);
            SetMotionSystemDirty(checkBoxRAxisEnabled, false);
            SetMotionSystemDirty(checkBoxRAxisLimitEnabled, false);
            SetMotionSystemDirty(checkBoxAutoMultiAxisResetAfterSystemReset, false);
            SetMotionSystemDirty(comboProtocolPort, false);
            SetMotionSystemDirty(comboTracePort, false);
            // One dirty mark per physical-button combo; the count comes from
            // GetPhysicalButtonInputCombos and GetPhysicalButtonTypeCombos rather than a fixed
            // number.
            foreach (ComboBox combo in GetPhysicalButtonInputCombos())
            {
                SetMotionSystemDirty(combo, false);
            }

            foreach (ComboBox typeCombo in GetPhysicalButtonTypeCombos())
            {
                SetMotionSystemDirty(typeCombo, false);
            }

            ResetMotorGridDirtyIndicators();
        }

        /// <summary>
        /// Compares each control's current value with _savedMotionSystemConfig and colours it
        /// through SetMotionSystemDirty. It only reads controls, so it can run after any edit or
        /// mode change.
        /// </summary>
        private void UpdateMotionSystemDirtyIndicators()
        {
            // Skipped while UpdateMotionSystemUi is writing controls, because half the controls
            // would still hold old values. That method ends with its own call here once every
            // control holds the new values.
            if (_motionSystemUiLoading)
            {
                return;
            }

            // With no baseline there is nothing to compare against, so every mark is cleared
            // instead.
            if (!_savedMotionSystemConfig.HasValue)
            {
                ResetMotionSystemDirtyIndicators();
                return;
            }

            MotionSystemConfigModel saved = _savedMotionSystemConfig.Value;
            SetMotionSystemDirty(txtMotorStartRate, !TextBoxUIntEquals(txtMotorStartRate, saved.StartRateHz));
            SetMotionSystemDirty(txtMotorEndRate, !TextBoxUIntEquals(txtMotorEndRate, saved.EndRateHz));
            SetMotionSystemDirty(txtMotorAcceleration, !TextBoxUIntEquals(txtMotorAcceleration, saved.AccelerationStepsPerS2));
            SetMotionSystemDirty(txtArcAcceleration, !TextBoxUIntEquals(txtArcAcceleration, saved.ArcAccelerationStepsPerS2));
            SetMotionSystemDirty(txtArcMaxSpeed, !TextBoxUIntEquals(txtArcMaxSpeed, saved.ArcMaxRateHz));
            SetMotionSystemDirty(txtPulseEquivalentNm, !TextBoxUIntEquals(txtPulseEquivalentNm, saved.PulseEquivalentNm));
            // The R angle has its own comparer because the saved value is an integer scaled by
            // 1000 and the box shows it through FormatRAnglePulseEquivalent.
            SetMotionSystemDirty(txtRAnglePulseEquivalent, !TextBoxRAngleEquals(txtRAnglePulseEquivalent, saved.RAnglePulseEquivalentX1000));
            SetMotionSystemDirty(txtHomeSpeed, !TextBoxUIntEquals(txtHomeSpeed, saved.HomeSearchRateHz));
            SetMotionSystemDirty(txtHomeBackoffSpeed, !TextBoxUIntEquals(txtHomeBackoffSpeed, saved.HomeBackoffRateHz));
            SetMotionSystemDirty(txtHomeLatchSpeed, !TextBoxUIntEquals(txtHomeLatchSpeed, saved.HomeLatchRateHz));
            SetMotionSystemDirty(txtResetSpeed, !TextBoxUIntEquals(txtResetSpeed, saved.ResetRateHz));
            SetMotionSystemDirty(txtHomeInitX, !TextBoxIntEquals(txtHomeInitX, saved.HomeInitX));
            SetMotionSystemDirty(txtHomeInitY, !TextBoxIntEquals(txtHomeInitY, saved.HomeInitY));
            SetMotionSystemDirty(txtHomeInitZ, !TextBoxIntEquals(txtHomeInitZ, saved.HomeInitZ));
            SetMotionSystemDirty(txtHomeInitR, !TextBoxIntEquals(txtHomeInitR, saved.HomeInitR));
            SetMotionSystemDirty(txtRunEndX, !TextBoxIntEquals(txtRunEndX, saved.RunEndX));
            SetMotionSystemDirty(txtRunEndY, !TextBoxIntEquals(txtRunEndY, saved.RunEndY));
            SetMotionSystemDirty(txtRunEndZ, !TextBoxIntEquals(txtRunEndZ, saved.RunEndZ));
            SetMotionSystemDirty(txtRunEndR, !TextBoxIntEquals(txtRunEndR, saved.RunEndR));
            SetMotionSystemDirty(txtAxisMaxX, !TextBoxUIntEquals(txtAxisMaxX, saved.AxisMaxX));
            SetMotionSystemDirty(txtAxisMaxY, !TextBoxUIntEquals(txtAxisMaxY, saved.AxisMaxY));
            SetMotionSystemDirty(txtAxisMaxZ, !TextBoxUIntEquals(txtAxisMaxZ, saved.AxisMaxZ));
            SetMotionSystemDirty(txtAxisMaxR, !TextBoxUIntEquals(txtAxisMaxR, saved.AxisMaxR));
            SetMotionSystemDirty(checkBoxHomeInitEnabled, !CheckBoxEquals(checkBoxHomeInitEnabled, saved.HomeInitEnabled));
            SetMotionSystemDirty(checkBoxRunEndEnabled, !CheckBoxEquals(checkBoxRunEndEnabled, saved.RunEndEnabled));
            SetMotionSystemDirty(checkBoxVisionEnabled, !CheckBoxEquals(checkBoxVisionEnabled, saved.VisionEnabled));
            SetMotionSystemDirty(radioButtonMultiAxisInterpolationMode, !RadioButtonEquals(radioButtonMultiAxisInterpolationMode, saved.CncInterpolationEnabled));
            SetMotionSystemDirty(checkBoxRAxisEnabled, !CheckBoxEquals(checkBoxRAxisEnabled, saved.RAxisEnabled));
            // The limit box only counts as dirty while the R axis is enabled. When the R axis is
            // off, UpdateRAxisLimitVisibility hides the limit box and forces it unchecked, so a
            // saved true would otherwise always show as changed.
            bool rAxisEnabled = checkBoxRAxisEnabled?.Checked ?? false;
            bool rAxisLimitDirty = rAxisEnabled && !CheckBoxEquals(checkBoxRAxisLimitEnabled, saved.RAxisLimitEnabled);
            SetMotionSystemDirty(checkBoxRAxisLimitEnabled, rAxisLimitDirty);
            SetMotionSystemDirty(checkBoxAutoMultiAxisResetAfterSystemReset, !CheckBoxEquals(checkBoxAutoMultiAxisResetAfterSystemReset, saved.AutoMultiAxisResetAfterSystemReset));
            // Each port combo is read with its own second argument (Ttl for protocol, Ch340 for
            // trace) before being compared with the saved port.
            SetMotionSystemDirty(comboProtocolPort, GetSelectedCommPort(comboProtocolPort, GarriroCommPort.Ttl) != saved.ProtocolPort);
            SetMotionSystemDirty(comboTracePort, GetSelectedCommPort(comboTracePort, GarriroCommPort.Ch340) != saved.TracePort);
            // The saved arrays are normalised before indexing. The loops below read
            // savedButtons[i] and savedButtonTypes[i] for every combo, so the normalised arrays
            // must be at least as long as the combo lists.
            uint[] savedButtons = NormalizePhysicalButtonInputs(saved.PhysicalButtonInputs);
            uint[] savedButtonTypes = NormalizePhysicalButtonTypes(saved.PhysicalButtonTypes);
            ComboBox[] inputCombos = GetPhysicalButtonInputCombos();
            for (int i = 0; i < inputCombos.Length; i++)
            {
                SetMotionSystemDirty(inputCombos[i], !XInputComboEquals(inputCombos[i], savedButtons[i]));
            }

            ComboBox[] typeCombos = GetPhysicalButtonTypeCombos();
            for (int i = 0; i < typeCombos.Length; i++)
            {
                SetMotionSystemDirty(typeCombos[i], !PhysicalButtonTypeComboEquals(typeCombos[i], savedButtonTypes[i]));
            }

            // The motor grids are compared last, against the same saved snapshot.
            UpdateMotorGridDirtyIndicators(saved);
        }

        /// <summary>
        /// Restores the normal text colour in both motor grids. Editable cells become WindowText.
        /// Read-only cells are left alone, except those in column 3, the home-sequence flag, which
        /// are set to GrayText.
        /// </summary>
        private void ResetMotorGridDirtyIndicators()
        {
            DataGridView[] grids = new DataGridView[] { _generalMotorSettingsGrid, _multiAxisAuxMotorSettingsGrid };
            foreach (DataGridView grid in grids)
            {
                if (grid == null)
                {
                    continue;
                }

                foreach (DataGridViewRow row in grid.Rows)
                {
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        if (cell.ReadOnly && cell.ColumnIndex != 3)
                        {
                            continue;
                        }

                        cell.Style.ForeColor = cell.ReadOnly ? SystemColors.GrayText : SystemColors.WindowText;
                    }
                }
            }
        }

        /// <summary>
        /// Column meanings in both grids: 1 is the default rate, 3 is the home-sequence flag, 4 is
        /// the home rate, 5 is the home maximum travel and 6 is the post-reset position. Columns 4
        /// to 6 are only compared when the saved motor is on the home sequence.
        /// </summary>
        private void UpdateMotorGridDirtyIndicators(MotionSystemConfigModel saved)
        {
            // Rows are indexed directly, so the general grid must have at least 8 rows or
            // Rows[row] throws.
            const int motorRowCount = 8;
            if (_generalMotorSettingsGrid != null)
            {
                for (int row = 0; row < motorRowCount; row++)
                {
                    DataGridViewRow gridRow = _generalMotorSettingsGrid.Rows[row];
                    SetGridCellDirty(gridRow.Cells[1], !GridCellUIntEquals(gridRow.Cells[1], GetMotorDefaultRateHz(saved, row)));
                    // Grids with fewer than 7 columns hold only rate and divider columns, so the
                    // home columns are not touched.
                    if (_generalMotorSettingsGrid.Columns.Count >= 7)
                    {
                        // A null saved array means the motor is not on the home sequence. A
                        // missing home rate is compared with the motor's default rate, as it is
                        // shown; missing travel and position are compared as 0.
                        bool onHomeSequence = saved.MotorHomeEnabled?[row] ?? false;
                        // Column 3 holds a bool written by UpdateMotionSystemUi; a null cell value
                        // is read as false.
                        SetGridCellDirty(gridRow.Cells[3], Convert.ToBoolean(gridRow.Cells[3].Value ?? false, CultureInfo.InvariantCulture) != onHomeSequence);
                        if (onHomeSequence)
                        {
                            SetGridCellDirty(gridRow.Cells[4], !GridCellUIntEquals(gridRow.Cells[4], saved.MotorHomeRateHz?[row] ?? GetMotorDefaultRateHz(saved, row)));
                            SetGridCellDirty(gridRow.Cells[5], !GridCellUIntEquals(gridRow.Cells[5], saved.MotorHomeMaxTravel?[row] ?? 0));
                            SetGridCellDirty(gridRow.Cells[6], !GridCellUIntEquals(gridRow.Cells[6], saved.MotorPostResetPosition?[row] ?? 0));
                        }
                    }
                }
            }

            if (_multiAxisAuxMotorSettingsGrid != null)
            {
                int auxRowCount = _multiAxisAuxMotorSettingsGrid.Rows.Count;
                for (int row = 0; row < auxRowCount; row++)
                {
                    // Aux grid rows start at motor 4, and the saved arrays are indexed by motor
                    // number. For example, aux row 2 reads index 6 of each saved array.
                    int motorIndex = row + 4;
                    DataGridViewRow gridRow = _multiAxisAuxMotorSettingsGrid.Rows[row];
                    SetGridCellDirty(gridRow.Cells[1], !GridCellUIntEquals(gridRow.Cells[1], GetMultiAxisAuxMotorDefaultRateHz(saved, motorIndex)));
                    if (_multiAxisAuxMotorSettingsGrid.Columns.Count >= 7)
                    {
                        bool onHomeSequence = saved.MultiAxisAuxMotorHomeEnabled?[motorIndex] ?? false;
                        SetGridCellDirty(gridRow.Cells[3], Convert.ToBoolean(gridRow.Cells[3].Value ?? false, CultureInfo.InvariantCulture) != onHomeSequence);
                        if (onHomeSequence)
                        {
                            SetGridCellDirty(gridRow.Cells[4], !GridCellUIntEquals(gridRow.Cells[4], saved.MultiAxisAuxMotorHomeRateHz?[motorIndex] ?? GetMultiAxisAuxMotorDefaultRateHz(saved, motorIndex)));
                            SetGridCellDirty(gridRow.Cells[5], !GridCellUIntEquals(gridRow.Cells[5], saved.MultiAxisAuxMotorHomeMaxTravel?[motorIndex] ?? 0));
                            SetGridCellDirty(gridRow.Cells[6], !GridCellUIntEquals(gridRow.Cells[6], saved.MultiAxisAuxMotorPostResetPosition?[motorIndex] ?? 0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cell value is turned into invariant text and parsed as an unsigned integer. A null
        /// value becomes an empty string and fails the parse, so empty, negative or non-numeric
        /// cells count as not equal, and so as dirty. For example, "1200" against 1200 is equal;
        /// "-5" never is.
        /// </summary>
        private static bool GridCellUIntEquals(DataGridViewCell cell, uint expected)
        {
            string valueText = Convert.ToString(cell.Value, CultureInfo.InvariantCulture);
            return uint.TryParse(valueText, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint actual) && actual == expected;
        }

        /// <summary>
        /// A clean cell gets the same colour rule as ResetMotorGridDirtyIndicators: grey if
        /// read-only, normal text otherwise.
        /// </summary>
        private static void SetGridCellDirty(DataGridViewCell cell, bool dirty)
        {
            cell.Style.ForeColor = dirty ? MotionSystemDirtyColor : (cell.ReadOnly ? SystemColors.GrayText : SystemColors.WindowText);
        }

        /// <summary>
        /// Loads config into the controls. Legacy button fields and motor rates are normalised on
        /// this method's own copy first, so the controls and the stored baseline both hold the
        /// normalised values. If updateSavedBaseline is false, the old baseline is kept and any
        /// differences show as dirty.
        /// </summary>
        private void UpdateMotionSystemUi(MotionSystemConfigModel config, bool updateSavedBaseline = true)
        {
            ImportLegacyPhysicalButtonFields(ref config);
            NormalizeMotorDefaultRates(ref config);
            // The loading flag is cleared in finally, so a failing control assignment cannot leave
            // dirty tracking switched off.
            _motionSystemUiLoading = true;
            try
            {
                // The vision flag is also kept in a field, apart from its check box.
                _visionEnabled = config.VisionEnabled;
                txtMotorStartRate.Text = config.StartRateHz.ToString(CultureInfo.InvariantCulture);
                txtMotorEndRate.Text = config.EndRateHz.ToString(CultureInfo.InvariantCulture);
                txtMotorAcceleration.Text = config.AccelerationStepsPerS2.ToString(CultureInfo.InvariantCulture);
                txtArcAcceleration.Text = config.ArcAccelerationStepsPerS2.ToString(CultureInfo.InvariantCulture);
                txtPulseEquivalentNm.Text = config.PulseEquivalentNm.ToString(CultureInfo.InvariantCulture);
                txtRAnglePulseEquivalent.Text = FormatRAnglePulseEquivalent(config.RAnglePulseEquivalentX1000);
                txtArcMaxSpeed.Text = config.ArcMaxRateHz.ToString(CultureInfo.InvariantCulture);
                txtHomeSpeed.Text = config.HomeSearchRateHz.ToString(CultureInfo.InvariantCulture);
                // These three rate boxes may be absent, so each is null-checked before use.
                if (txtHomeBackoffSpeed != null)
                {
                    txtHomeBackoffSpeed.Text = config.HomeBackoffRateHz.ToString(CultureInfo.InvariantCulture);
                }

                if (txtHomeLatchSpeed != null)
                {
                    txtHomeLatchSpeed.Text = config.HomeLatchRateHz.ToString(CultureInfo.InvariantCulture);
                }

                if (txtResetSpeed != null)
                {
                    txtResetSpeed.Text = config.ResetRateHz.ToString(CultureInfo.InvariantCulture);
                }

                checkBoxHomeInitEnabled.Checked = config.HomeInitEnabled;
                txtHomeInitX.Text = config.HomeInitX.ToString(CultureInfo.InvariantCulture);
                txtHomeInitY.Text = config.HomeInitY.ToString(CultureInfo.InvariantCulture);
                txtHomeInitZ.Text = config.HomeInitZ.ToString(CultureInfo.InvariantCulture);
                txtHomeInitR.Text = config.HomeInitR.ToString(CultureInfo.InvariantCulture);
                checkBoxRunEndEnabled.Checked = config.RunEndEnabled;
                txtRunEndX.Text = config.RunEndX.ToString(CultureInfo.InvariantCulture);
                txtRunEndY.Text = config.RunEndY.ToString(CultureInfo.InvariantCulture);
                txtRunEndZ.Text = config.RunEndZ.ToString(CultureInfo.InvariantCulture);
                txtRunEndR.Text = config.RunEndR.ToString(CultureInfo.InvariantCulture);
                txtAxisMaxX.Text = config.AxisMaxX.ToString(CultureInfo.InvariantCulture);
                txtAxisMaxY.Text = config.AxisMaxY.ToString(CultureInfo.InvariantCulture);
                txtAxisMaxZ.Text = config.AxisMaxZ.ToString(CultureInfo.InvariantCulture);
                txtAxisMaxR.Text = config.AxisMaxR.ToString(CultureInfo.InvariantCulture);
                checkBoxVisionEnabled.Checked = config.VisionEnabled;
                // Both radio buttons are set explicitly from one flag, so exactly one of them ends
                // up checked.
                if (radioButtonGeneralMode != null && radioButtonMultiAxisInterpolationMode != null)
                {
                    radioButtonGeneralMode.Checked = !config.CncInterpolationEnabled;
                    radioButtonMultiAxisInterpolationMode.Checked = config.CncInterpolationEnabled;
                }

                if (checkBoxRAxisEnabled != null)
                {
                    checkBoxRAxisEnabled.Checked = config.RAxisEnabled;
                }

                if (checkBoxRAxisLimitEnabled != null)
                {
                    // Limit is shown checked only when the R axis is also enabled, matching the
                    // rule the dirty check uses.
                    checkBoxRAxisLimitEnabled.Checked = config.RAxisEnabled && config.RAxisLimitEnabled;
                }

                if (checkBoxAutoMultiAxisResetAfterSystemReset != null)
                {
                    checkBoxAutoMultiAxisResetAfterSystemReset.Checked = config.AutoMultiAxisResetAfterSystemReset;
                }

                // Runs after both R check boxes are set, so visibility follows the new R-axis
                // state.
                UpdateRAxisLimitVisibility();
                SelectCommPortCombo(comboProtocolPort, config.ProtocolPort);
                SelectCommPortCombo(comboTracePort, config.TracePort);
                // The normalised arrays are indexed once per combo, as in the dirty check.
                uint[] buttonInputs = NormalizePhysicalButtonInputs(config.PhysicalButtonInputs);
                uint[] buttonTypes = NormalizePhysicalButtonTypes(config.PhysicalButtonTypes);
                ComboBox[] buttonInputCombos = GetPhysicalButtonInputCombos();
                for (int i = 0; i < buttonInputCombos.Length; i++)
                {
                    SelectXInputCombo(buttonInputCombos[i], buttonInputs[i]);
                }
                ComboBox[] buttonTypeCombos = GetPhysicalButtonTypeCombos();
                for (int i = 0; i < buttonTypeCombos.Length; i++)
                {
                    // The third argument tells the fill whether this button index is
                    // momentary-only.
                    FillPhysicalButtonTypeCombo(buttonTypeCombos[i], buttonTypes[i], IsMomentaryOnlyPhysicalButtonIndex(i));
                }
                if (_generalMotorSettingsGrid != null)
                {
                    const int rowCount = 8;
                    for (int row = 0; row < rowCount; row++)
                    {
                        DataGridViewRow gridRow = _generalMotorSettingsGrid.Rows[row];
                        uint rateHz = GetMotorDefaultRateHz(config, row);
                        // Rates are stored as invariant strings, which GridCellUIntEquals parses
                        // back during the dirty check.
                        gridRow.Cells[1].Value = rateHz.ToString(CultureInfo.InvariantCulture);
                        gridRow.Cells[2].Value = FormatMotorDivider(rateHz);
                        if (_generalMotorSettingsGrid.Columns.Count >= 7)
                        {
                            bool onHomeSequence = config.MotorHomeEnabled?[row] ?? false;
                            gridRow.Cells[3].Value = onHomeSequence;
                            // When a motor is off the home sequence, columns 4 to 6 show the
                            // localised not-applicable text. Missing arrays fall back the same way
                            // the dirty check assumes: home rate to the row's default rate, travel
                            // and position to 0.
                            gridRow.Cells[4].Value = onHomeSequence ? (config.MotorHomeRateHz?[row] ?? rateHz).ToString(CultureInfo.InvariantCulture) : T("MotorDefaults.NotApplicable");
                            gridRow.Cells[5].Value = onHomeSequence ? (config.MotorHomeMaxTravel?[row] ?? 0).ToString(CultureInfo.InvariantCulture) : T("MotorDefaults.NotApplicable");
                            gridRow.Cells[6].Value = onHomeSequence ? (config.MotorPostResetPosition?[row] ?? 0).ToString(CultureInfo.InvariantCulture) : T("MotorDefaults.NotApplicable");
                            // Called after the row's values are written, so the cell state follows
                            // the new home flag.
                            UpdateGeneralMotorHomeCellState(row);
                        }
                    }
                }
                if (_multiAxisAuxMotorSettingsGrid != null)
                {
                    for (int row = 0; row < _multiAxisAuxMotorSettingsGrid.Rows.Count; row++)
                    {
                        // Same row-to-motor offset as in UpdateMotorGridDirtyIndicators: aux row 0
                        // is motor 4.
                        int motorIndex = row + 4;
                        uint rateHz = GetMultiAxisAuxMotorDefaultRateHz(config, motorIndex);
                        DataGridViewRow gridRow = _multiAxisAuxMotorSettingsGrid.Rows[row];
                        gridRow.Cells[1].Value = rateHz.ToString(CultureInfo.InvariantCulture);
                        gridRow.Cells[2].Value = FormatMotorDivider(rateHz);
                        if (_multiAxisAuxMotorSettingsGrid.Columns.Count >= 7)
                        {
                            bool onHomeSequence = config.MultiAxisAuxMotorHomeEnabled?[motorIndex] ?? false;
                            gridRow.Cells[3].Value = onHomeSequence;
                            gridRow.Cells[4].Value = onHomeSequence ? (config.MultiAxisAuxMotorHomeRateHz?[motorIndex] ?? rateHz).ToString(CultureInfo.InvariantCulture) : T("MotorDefaults.NotApplicable");
                            gridRow.Cells[5].Value = onHomeSequence ? (config.MultiAxisAuxMotorHomeMaxTravel?[motorIndex] ?? 0).ToString(CultureInfo.InvariantCulture) : T("MotorDefaults.NotApplicable");
                            gridRow.Cells[6].Value = onHomeSequence ? (config.MultiAxisAuxMotorPostResetPosition?[motorIndex] ?? 0).ToString(CultureInfo.InvariantCulture) : T("MotorDefaults.NotApplicable");
                            UpdateMultiAxisAuxMotorHomeCellState(row);
                        }
                    }
                }
            }
            finally
            {
                _motionSystemUiLoading = false;
            }

            // Layout and IO names are refreshed after the loading flag is cleared.
            ApplyMotionSystemModeLayout();
            ApplyIoDisplayNames();
            if (updateSavedBaseline)
            {
                // The baseline is the normalised config, the same values the controls now show, so
                // the dirty pass below starts from controls that match it.
                _savedMotionSystemConfig = config;
            }

            UpdateMotionSystemDirtyIndicators();
        }

        /// <summary>
        /// Shows and enables the R-axis limit box only while the R axis is enabled. Turning the R
        /// axis off also unchecks the limit box, so its previous value is lost from the form until
        /// the next load.
        /// </summary>
        private void UpdateRAxisLimitVisibility()
        {
            if (checkBoxRAxisEnabled == null || checkBoxRAxisLimitEnabled == null)
            {
                return;
            }

            bool rAxisEnabled = checkBoxRAxisEnabled.Checked;
            checkBoxRAxisLimitEnabled.Visible = rAxisEnabled;
            checkBoxRAxisLimitEnabled.Enabled = rAxisEnabled;
            if (!rAxisEnabled)
            {
                checkBoxRAxisLimitEnabled.Checked = false;
            }
        }

        private bool IsMultiAxisInterpolationMode()
        {
            // A missing radio button is treated as general mode.
            return radioButtonMultiAxisInterpolationMode?.Checked ?? false;
        }

        /// <summary>
        /// Brings every program operation's motor parameter in line with the current mode, using
        /// motor 4 as the fallback in multi-axis mode and motor 0 in general mode. Stored slots are
        /// always normalised. Visible rows in the program and instruction-test grids are redrawn
        /// only when the normaliser reports a change.
        /// </summary>
        private void NormalizeProgramMotorRowsForCurrentMode()
        {
            bool multiAxis = IsMultiAxisInterpolationMode();
            string fallbackMotor = (multiAxis ? 4 : 0)
                .ToString(CultureInfo.InvariantCulture);

            foreach (ProgramSlotModel slot in _programSlots)
            {
                foreach (ProgramOperationRowModel op in slot.Operations)
                {
                    NormalizeMotorParamRowForCurrentMode(op, multiAxis, fallbackMotor);
                }
            }

            foreach (DataGridViewRow row in dgvProgramSequence.Rows)
            {
                // Rows without an operation model in Tag are skipped.
                if (!(row.Tag is ProgramOperationRowModel op))
                {
                    continue;
                }

                if (NormalizeMotorParamRowForCurrentMode(op, multiAxis, fallbackMotor))
                {
                    UpdateProgramOperationRowFromModel(row, op);
                }
            }

            foreach (DataGridViewRow row in dgvInstructionTestSequence.Rows)
            {
                if (!(row.Tag is ProgramOperationRowModel op))
                {
                    continue;
                }

                if (NormalizeMotorParamRowForCurrentMode(op, multiAxis, fallbackMotor))
                {
                    UpdateInstructionTestOperationRowFromModel(row, op);
                }
            }
        }

        /// <summary>
        /// Order matters: the layout and IO names come first, then the program type list is rebuilt
        /// before motor rows are normalised and the parameter grid redrawn. The dirty marks are
        /// refreshed last because the mode radio itself is a compared control.
        /// </summary>
        private void OnMotionSystemModeChanged()
        {
            ApplyMotionSystemModeLayout();
            ApplyIoDisplayNames();
            InitProgramTypeList();
            NormalizeProgramMotorRowsForCurrentMode();
            RefreshProgramParamGrid();
            UpdateMotionSystemDirtyIndicators();
        }

        private void ShowCommonSystemSettingsTab()
        {
            // Resyncs the tabs and always selects the common tab.
            SyncSystemModeSettingsTabs(selectCommonTab: true);
        }

        /// <summary>
        /// Leaves only the common tab and the current mode's tab in the tab control, in that order.
        /// Pages are held in fields, so a removed page can be put back later. The previous
        /// selection is kept unless selectCommonTab is set or that page was removed.
        /// </summary>
        private void SyncSystemModeSettingsTabs(bool selectCommonTab)
        {
            if (tabControlSystemModeSettings == null ||
                tabPageCommonSettings == null ||
                tabPageMultiAxisModeSettings == null ||
                tabPageGeneralModeSettings == null)
            {
                return;
            }

            TabPage modePage = IsMultiAxisInterpolationMode() ? tabPageMultiAxisModeSettings : tabPageGeneralModeSettings;
            TabPage[] visiblePages = new TabPage[] { tabPageCommonSettings, modePage };
            TabPage[] allPages = new TabPage[]
            {
                tabPageCommonSettings,
                tabPageMultiAxisModeSettings,
                tabPageGeneralModeSettings
            };

            TabPage selectedPage = tabControlSystemModeSettings.SelectedTab;
            // Layout is suspended while pages are removed and inserted, and resumed in finally
            // even if a page operation throws.
            tabControlSystemModeSettings.SuspendLayout();
            try
            {
                foreach (TabPage page in allPages)
                {
                    // Array.IndexOf compares references here, so only the exact page objects in
                    // visiblePages are kept.
                    if (Array.IndexOf(visiblePages, page) < 0 && tabControlSystemModeSettings.TabPages.Contains(page))
                    {
                        tabControlSystemModeSettings.TabPages.Remove(page);
                    }
                }

                for (int i = 0; i < visiblePages.Length; i++)
                {
                    EnsureSystemModeSettingsTabPageAt(visiblePages[i], i);
                }

                // Titles are reapplied on every call through the translation lookup T.
                tabPageCommonSettings.Text = T("Control.tabPageCommonSettings.Text");
                tabPageGeneralModeSettings.Text = T("Control.tabPageGeneralModeSettings.Text");
                tabPageMultiAxisModeSettings.Text = T("Control.tabPageMultiAxisModeSettings.Text");

                if (selectCommonTab || selectedPage == null || !tabControlSystemModeSettings.TabPages.Contains(selectedPage))
                {
                    tabControlSystemModeSettings.SelectedTab = tabPageCommonSettings;
                }
                else
                {
                    tabControlSystemModeSettings.SelectedTab = selectedPage;
                }
            }
            finally
            {
                tabControlSystemModeSettings.ResumeLayout();
            }
        }

        /// <summary>
        /// Places page at index, inserting it or moving it if it is already present. The index is
        /// first clamped to the current page count, so an index past the end appends. If the page
        /// is already at the index, nothing changes.
        /// </summary>
        private void EnsureSystemModeSettingsTabPageAt(TabPage page, int index)
        {
            if (tabControlSystemModeSettings == null)
            {
                return;
            }

            index = Math.Min(index, tabControlSystemModeSettings.TabPages.Count);
            if (tabControlSystemModeSettings.TabPages.Contains(page))
            {
                int existingIndex = tabControlSystemModeSettings.TabPages.IndexOf(page);
                if (existingIndex == index)
                {
                    return;
                }

                tabControlSystemModeSettings.TabPages.Remove(page);
                // Removing a page that sat before the target shifts later pages left by one, so
                // the index is lowered to match. For example, moving C in [A,B,C] to index 0: C is
                // removed, leaving [A,B], and is inserted at 0, giving [C,A,B].
                if (existingIndex < index)
                {
                    index--;
                }
            }

            tabControlSystemModeSettings.TabPages.Insert(index, page);
        }

        /// <summary>
        /// Delegates to SyncSystemModeSettingsTabs with the common tab selected, which shows the
        /// common tab and the current mode's tab.
        /// </summary>
        private void ShowAllSystemModeSettingsTabsAfterMcuReadFailure()
        {
            SyncSystemModeSettingsTabs(selectCommonTab: true);
        }

        /// <summary>
        /// Sets the control's Top only when the control exists; a null control is ignored.
        /// </summary>
        private static void SetControlY(Control control, int y)
        {
            if (control != null)
            {
                control.Top = y;
            }
        }
    }
}
