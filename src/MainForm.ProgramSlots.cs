/*
 * Manages the program slots of the main form: it builds and lays out the selector row (a radio
 * button with a name label and a status label per slot) and moves each slot's operations and the
 * shared point list between the `_programSlots` array and the sequence, parameter and point grids.
 * Switching slots saves the active slot from the grids before loading the new one, so the array
 * holds the latest edits. Loading flags are set while grids are filled, and the save methods
 * return early while their flag is set. The rest resolves slot display names and loads and saves
 * the display-name dictionaries kept in the project default file under the data directory.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.IO.Ports;
using System.Runtime.InteropServices;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using ComboBox = System.Windows.Forms.ComboBox;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Copies the designer's name and status labels into the two arrays so that every other
        /// method can reach slot i's labels by index. Entries still null in these arrays are
        /// skipped by the wiring and layout loops and filled by EnsureProgramSlotSelectorLabels.
        /// </summary>
        private void InitializeProgramSlotSelectorLabelReferences()
        {
            _programSelectorNameLabels[0] = lblProgramSlotName0;
            _programSelectorNameLabels[1] = lblProgramSlotName1;
            _programSelectorNameLabels[2] = lblProgramSlotName2;
            _programSelectorNameLabels[3] = lblProgramSlotName3;
            _programSelectorNameLabels[4] = lblProgramSlotName4;
            _programSelectorNameLabels[5] = lblProgramSlotName5;
            _programSelectorNameLabels[6] = lblProgramSlotName6;
            _programSelectorNameLabels[7] = lblProgramSlotName7;
            _programSelectorNameLabels[8] = lblProgramSlotName8;
            _programSelectorNameLabels[9] = lblProgramSlotName9;
            _programSelectorNameLabels[10] = lblProgramSlotName10;
            _programSelectorStatusLabels[0] = lblProgramSlotStatus0;
            _programSelectorStatusLabels[1] = lblProgramSlotStatus1;
            _programSelectorStatusLabels[2] = lblProgramSlotStatus2;
            _programSelectorStatusLabels[3] = lblProgramSlotStatus3;
            _programSelectorStatusLabels[4] = lblProgramSlotStatus4;
            _programSelectorStatusLabels[5] = lblProgramSlotStatus5;
            _programSelectorStatusLabels[6] = lblProgramSlotStatus6;
            _programSelectorStatusLabels[7] = lblProgramSlotStatus7;
            _programSelectorStatusLabels[8] = lblProgramSlotStatus8;
            _programSelectorStatusLabels[9] = lblProgramSlotStatus9;
            _programSelectorStatusLabels[10] = lblProgramSlotStatus10;
        }

        private void WireProgramSlotNameLabelEvents()
        {
            // ProgramSlotCount matches the eleven array entries filled in
            // InitializeProgramSlotSelectorLabelReferences.
            for (int i = 0; i < ProgramSlotCount; i++)
            {
                // A slot without a name label is skipped, so its name cannot be renamed by
                // double-click.
                Label? label = _programSelectorNameLabels[i];
                if (label == null)
                {
                    continue;
                }

                // The slot index is stored in Tag because all labels share one handler, and the
                // handler reads the index back from the sender.
                label.Tag = i;
                // Detaching first means that calling this method again never attaches the handler
                // twice. The instruction test slot is left without a handler, so its name cannot
                // be renamed this way.
                label.DoubleClick -= ProgramSlotNameLabel_DoubleClick;
                if (!IsProgramTestSlot(i))
                {
                    label.DoubleClick += ProgramSlotNameLabel_DoubleClick;
                }
            }
        }

        private void ProgramSlotNameLabel_DoubleClick(object? sender, EventArgs e)
        {
            // Clicks from controls that are not labels, or labels whose Tag is not an int, are
            // ignored.
            if (sender is Label label
                && label.Tag is int slotIndex)
            {
                RenameProgramSlot(slotIndex);
            }
        }

        /// <summary>
        /// Builds labels at runtime for slots that have a radio button but no status label. Both
        /// labels are created together, and the new one replaces any name label already stored for
        /// that index. Slots with no radio button get no labels. The method does nothing until the
        /// group box exists.
        /// </summary>
        private void EnsureProgramSlotSelectorLabels()
        {
            if (groupBoxSelectProgram == null)
            {
                return;
            }

            for (int i = 0; i < _programSelectors.Length; i++)
            {
                if (_programSelectors[i] == null || _programSelectorStatusLabels[i] != null)
                {
                    continue;
                }

                // The 58x14 size and the missing location are provisional;
                // LayoutProgramSlotSelectorVisuals later sets the final position and cell width.
                Label nameLabel = new Label
                {
                    Name = $"lblProgramSlotName{i}",
                    AutoSize = false,
                    Size = new Size(58, 14),
                    TextAlign = ContentAlignment.MiddleCenter,
                    Font = new Font(Font.FontFamily, 8f, FontStyle.Regular),
                    Text = GetDefaultProgramSlotDisplayName(i),
                    ForeColor = SystemColors.ControlText
                };
                nameLabel.Tag = i;

                // A new status label starts with the Empty text and colour until a real slot state
                // is applied.
                Label statusLabel = new Label
                {
                    Name = $"lblProgramSlotStatus{i}",
                    AutoSize = false,
                    Size = new Size(58, 14),
                    TextAlign = ContentAlignment.MiddleCenter,
                    Font = new Font(Font.FontFamily, 8f, FontStyle.Regular),
                    Text = GetProgramSlotUiStateText(ProgramSlotUiState.Empty),
                    ForeColor = ProgramSlotEmptyColor
                };

                _programSelectorNameLabels[i] = nameLabel;
                _programSelectorStatusLabels[i] = statusLabel;
                // The labels join the group box's controls, and BringToFront puts them on top of
                // the z-order so other controls in the group do not cover them.
                groupBoxSelectProgram.Controls.Add(nameLabel);
                groupBoxSelectProgram.Controls.Add(statusLabel);
                nameLabel.BringToFront();
                statusLabel.BringToFront();
            }
        }

        /// <summary>
        /// Splits the group box's client width, less 8 px padding on each side, into
        /// ProgramSlotCount equal cells. Cell edges are rounded from the same fractional positions,
        /// so neighbouring cells share an edge. Example with a client width of 600 and 11 slots:
        /// the usable width is 584 and the slot width is about 53.09. Slot 0 spans 8–61 and slot 1
        /// spans 61–114. Slot 10 spans 539–592.
        /// </summary>
        private void LayoutProgramSlotSelectorVisuals()
        {
            if (groupBoxSelectProgram == null)
            {
                return;
            }

            const int groupLeftPadding = 8;
            int columnWidth = groupBoxSelectProgram.ClientSize.Width - (groupLeftPadding * 2);
            // If the usable width gives less than one pixel per cell, the current layout is left
            // untouched.
            if (columnWidth <= ProgramSlotCount)
            {
                return;
            }

            double slotWidth = columnWidth / (double)ProgramSlotCount;
            for (int i = 0; i < ProgramSlotCount; i++)
            {
                RadioButton? selector = _programSelectors[i];
                Label? nameLabel = _programSelectorNameLabels[i];
                Label? statusLabel = _programSelectorStatusLabels[i];
                if (selector == null || nameLabel == null || statusLabel == null)
                {
                    continue;
                }

                int startX = groupLeftPadding + (int)Math.Round(i * slotWidth, MidpointRounding.AwayFromZero);
                // The last cell always ends at the right padding, so rounding leftovers are
                // absorbed there instead of leaving a gap.
                int endX = i == ProgramSlotCount - 1
                    ? groupBoxSelectProgram.ClientSize.Width - groupLeftPadding
                    : groupLeftPadding + (int)Math.Round((i + 1) * slotWidth, MidpointRounding.AwayFromZero);
                // The width is clamped to at least 1 so that sizes set from it are never zero or
                // negative.
                int cellWidth = Math.Max(1, endX - startX);

                selector.AutoSize = true;
                // The instruction test slot shows a short localized caption; every other slot
                // shows its index written with invariant digits.
                selector.Text = IsProgramTestSlot(i) ? T("Program.InstructionTestShort") : i.ToString(CultureInfo.InvariantCulture);
                // Centres the radio button in its cell using its preferred width, on the row at
                // y 18 above the name and status rows. If the button is wider than the cell, it
                // starts at the cell's left edge.
                selector.Location = new Point(startX + Math.Max(0, (cellWidth - selector.PreferredSize.Width) / 2), 18);

                // The name row sits at y 36 and the status row at y 52; both span the whole cell
                // width with a height of 14.
                nameLabel.Location = new Point(startX, 36);
                nameLabel.Size = new Size(cellWidth, 14);

                statusLabel.Location = new Point(startX, 52);
                statusLabel.Size = new Size(cellWidth, 14);
            }
        }

        /// <summary>
        /// Out-of-range indexes and the slot that is already active are ignored, so no save or
        /// reload happens. Saving must come first, because LoadProgramSlotIntoUi replaces
        /// _activeProgramIndex and clears the grids that the save reads.
        /// </summary>
        private void SwitchActiveProgramSlot(int newIndex)
        {
            if (newIndex < 0 || newIndex >= ProgramSlotCount || newIndex == _activeProgramIndex)
            {
                return;
            }

            SaveActiveProgramSlotFromUi();
            LoadProgramSlotIntoUi(newIndex);
        }

        /// <summary>
        /// Saves and reloads only when another slot is active; the radio buttons are then set so
        /// that only the test slot is checked, whether or not a switch happened.
        /// </summary>
        private void ActivateProgramTestSlot(bool showProgramEditor)
        {
            if (_activeProgramIndex != ProgramTestSlotIndex)
            {
                SaveActiveProgramSlotFromUi();
                LoadProgramSlotIntoUi(ProgramTestSlotIndex);
            }

            // The flag stays true while the Checked values are set from code and is reset after
            // the loop.
            _programSlotSwitching = true;
            for (int i = 0; i < ProgramSlotCount; i++)
            {
                if (_programSelectors[i] != null)
                {
                    _programSelectors[i]!.Checked = (i == ProgramTestSlotIndex);
                    UpdateProgramSlotSelectorEmphasis(i);
                }
            }
            _programSlotSwitching = false;

            // The program tab is selected only when the caller asks for it and both tab controls
            // exist.
            if (showProgramEditor && tabMain != null && tabpageProgram != null)
            {
                tabMain.SelectedTab = tabpageProgram;
            }
        }

        /// <summary>
        /// The monitor grid is saved into the test slot first. If another slot was active, the
        /// activation's load already shows that content in the editor. If the test slot was already
        /// active, the activation skips its load, so the explicit reload puts the monitor-grid
        /// edits into the editor grids.
        /// </summary>
        private void ActivateProgramTestSlotFromMonitorGrid()
        {
            bool wasInstructionTestSlotActive = _activeProgramIndex == ProgramTestSlotIndex;
            SaveInstructionTestSlotFromGrid();
            ActivateProgramTestSlot(showProgramEditor: false);
            if (wasInstructionTestSlotActive)
            {
                LoadProgramSlotIntoUi(ProgramTestSlotIndex);
            }
        }

        /// <summary>
        /// Scans indexes 0 through ProgramSlotCount - 2, leaving out the highest index, which
        /// IsAnyProgramSlotActive below does include.
        /// </summary>
        private bool IsAnySystemProgramActive()
        {
            for (int i = 0; i < ProgramSlotCount - 1; i++)
            {
                if (IsProgramSlotActive(i))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsAnyProgramSlotActive()
        {
            for (int i = 0; i < ProgramSlotCount; i++)
            {
                if (IsProgramSlotActive(i))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsProgramTestActive()
        {
            return IsProgramSlotActive(ProgramTestSlotIndex);
        }

        /// <summary>
        /// A slot counts as active only while Running or Paused; out-of-range indexes and the
        /// Empty, Stopped, Done and Error states return false.
        /// </summary>
        private bool IsProgramSlotActive(int slotIndex)
        {
            return slotIndex >= 0
                && slotIndex < ProgramSlotCount
                && (_programSlotUiStates[slotIndex] == ProgramSlotUiState.Running
                    || _programSlotUiStates[slotIndex] == ProgramSlotUiState.Paused);
        }

        /// <summary>
        /// Pending cell edits are committed and the parameter grid is synced first, so the rows
        /// read below hold what the user last typed. A fresh model keeps only the slot's existing
        /// name, and each non-new row's operation goes through CloneProgramOperationModel before it
        /// is stored.
        /// </summary>
        private void SaveActiveProgramSlotFromUi()
        {
            CommitProgramEditorEdits();
            SyncProgramParamsFromGrid();

            ProgramSlotModel slot = new ProgramSlotModel();
            slot.Name = _programSlots[_activeProgramIndex].Name;

            foreach (DataGridViewRow row in dgvProgramSequence.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }

                ProgramOperationRowModel operation = GetProgramOperationModel(row);
                slot.Operations.Add(CloneProgramOperationModel(operation));
            }

            // Points live in one list that is not indexed by slot, so they are saved along with
            // whichever slot is active.
            SaveProgramPointsFromUi();
            NormalizeProgramSlotModel(slot);
            // The array entry is replaced, and the slot's UI state is then recomputed from the new
            // content.
            _programSlots[_activeProgramIndex] = slot;
            UpdateProgramSlotUiStateFromContent(_activeProgramIndex);
            UpdateProgramUsageMonitor();
        }

        /// <summary>
        /// Returns while the point grid is being filled, so a half-loaded grid never replaces the
        /// list. Otherwise it rebuilds the list from every non-new row. A null label cell becomes
        /// an empty string, and each coordinate cell goes through ParseProgramPointCell.
        /// </summary>
        private void SaveProgramPointsFromUi()
        {
            if (_programPointGridLoading)
            {
                return;
            }

            _programPoints.Clear();
            foreach (DataGridViewRow row in dgvProgramPoints.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }

                _programPoints.Add(new ProgramPointFileItem
                {
                    Label = Convert.ToString(row.Cells[colProgramPointLabel.Name].Value, CultureInfo.InvariantCulture) ?? string.Empty,
                    X = ParseProgramPointCell(row.Cells[colProgramPointX.Name].Value),
                    Y = ParseProgramPointCell(row.Cells[colProgramPointY.Name].Value),
                    Z = ParseProgramPointCell(row.Cells[colProgramPointZ.Name].Value),
                    R = ParseProgramPointCell(row.Cells[colProgramPointR.Name].Value)
                });
            }
        }

        /// <summary>
        /// Each point is copied into a new item with its label defaulted to empty, so later edits
        /// to _programPoints do not touch the caller's objects. The mismatch row set is cleared
        /// too; with null input, both collections stay empty.
        /// </summary>
        private void ReplaceProgramPoints(IEnumerable<ProgramPointFileItem> points)
        {
            _programPoints.Clear();
            _programPointLabelMismatchRows.Clear();
            if (points == null)
            {
                return;
            }

            foreach (ProgramPointFileItem point in points)
            {
                _programPoints.Add(new ProgramPointFileItem
                {
                    Label = point.Label ?? string.Empty,
                    X = point.X,
                    Y = point.Y,
                    Z = point.Z,
                    R = point.R
                });
            }
        }

        /// <summary>
        /// The loading flag is set while rows are added and reset in finally, even if filling
        /// fails. Coordinates are written with the invariant culture, and the second column is
        /// filled with an empty string. The usage monitor is refreshed only after the flag is
        /// cleared.
        /// </summary>
        private void LoadProgramPointsIntoUi()
        {
            _programPointGridLoading = true;
            try
            {
                dgvProgramPoints.Rows.Clear();
                foreach (ProgramPointFileItem point in _programPoints)
                {
                    dgvProgramPoints.Rows.Add(
                        point.Label ?? string.Empty,
                        string.Empty,
                        point.X.ToString(CultureInfo.InvariantCulture),
                        point.Y.ToString(CultureInfo.InvariantCulture),
                        point.Z.ToString(CultureInfo.InvariantCulture),
                        point.R.ToString(CultureInfo.InvariantCulture));
                }

                // Styling comes after all rows exist, because _programPointLabelMismatchRows holds
                // row positions in the grid.
                RenumberProgramPointRows();
                ApplyProgramPointLabelMismatchStyles();
            }
            finally
            {
                _programPointGridLoading = false;
            }

            UpdateProgramUsageMonitor();
        }

        private void OnProgramPointsEdited()
        {
            if (_programPointGridLoading)
            {
                return;
            }

            SaveProgramPointsFromUi();
            // The usage update commits the open cell, which raises CellValueChanged again; the
            // flag keeps that nested event from re-entering here while the edit is being closed.
            _programPointGridLoading = true;
            try
            {
                UpdateProgramUsageMonitor();
            }
            finally
            {
                _programPointGridLoading = false;
            }
        }

        /// <summary>
        /// All three editor grids are committed, and then Validate runs validation on the form's
        /// active control so that its pending input is processed before the grids are read.
        /// </summary>
        private void CommitProgramEditorEdits()
        {
            CommitProgramGridEdit(dgvProgramParams);
            CommitProgramGridEdit(dgvProgramSequence);
            CommitProgramGridEdit(dgvProgramPoints);
            Validate();
        }

        /// <summary>
        /// CommitEdit pushes a dirty cell's value into the cell, and EndEdit then leaves edit mode;
        /// a null grid is ignored.
        /// </summary>
        private static void CommitProgramGridEdit(DataGridView grid)
        {
            if (grid == null)
            {
                return;
            }

            if (grid.IsCurrentCellDirty)
            {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }

            if (grid.IsCurrentCellInEditMode)
            {
                grid.EndEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// _activeProgramIndex is set before the grids are rebuilt. The parameter source row is
        /// reset to -1 so that no row from the previous slot stays selected as the parameter
        /// source. Operations, points, renumbering and mismatch styling all run under
        /// _programUiLoading.
        /// </summary>
        private void LoadProgramSlotIntoUi(int slotIndex)
        {
            _programUiLoading = true;
            try
            {
                _activeProgramIndex = slotIndex;
                _programParamSourceRowIndex = -1;
                dgvProgramSequence.Rows.Clear();
                dgvProgramParams.Rows.Clear();

                ProgramSlotModel slot = _programSlots[slotIndex];
                // Normalization changes the stored model in place before its operations are read.
                NormalizeProgramSlotModel(slot);

                foreach (ProgramOperationRowModel operation in slot.Operations)
                {
                    // Each row is appended at the current row count, so the grid keeps the model's
                    // order.
                    InsertProgramOperationRow(dgvProgramSequence.Rows.Count, CloneProgramOperationModel(operation), false);
                }

                LoadProgramPointsIntoUi();
                RenumberProgramOperationRows();
                ApplyProgramLabelMismatchStyles(slotIndex);
            }
            finally
            {
                _programUiLoading = false;
            }

            // The first row is selected and parameters are refreshed only when the slot has
            // operations. An empty slot leaves the parameter grid cleared.
            if (dgvProgramSequence.Rows.Count > 0)
            {
                SelectProgramOperationRow(0);
                RefreshProgramParamGrid();
            }

            UpdateProgramGroupTitles();
            ApplyProgramSlotUiState(slotIndex);
            UpdateProgramUsageMonitor();
        }

        /// <summary>
        /// Looks up the set of mismatched row indexes for this slot. If the slot has no entry,
        /// mismatchRows is null and every label cell gets the normal colour. Example: with the set
        /// {2}, only row 2's label cell is drawn in LabelMismatchColor.
        /// </summary>
        private void ApplyProgramLabelMismatchStyles(int slotIndex)
        {
            _programLabelMismatchRowsBySlot.TryGetValue(slotIndex, out HashSet<int>? mismatchRows);
            for (int i = 0; i < dgvProgramSequence.Rows.Count; i++)
            {
                DataGridViewRow row = dgvProgramSequence.Rows[i];
                if (row.IsNewRow)
                {
                    continue;
                }

                row.Cells[colProgramSeqLabel.Name].Style.ForeColor =
                    mismatchRows != null && mismatchRows.Contains(i)
                        ? LabelMismatchColor
                        : SystemColors.WindowText;
            }
        }

        /// <summary>
        /// Same colouring as above for the point grid, using the single set that
        /// ReplaceProgramPoints clears.
        /// </summary>
        private void ApplyProgramPointLabelMismatchStyles()
        {
            for (int i = 0; i < dgvProgramPoints.Rows.Count; i++)
            {
                DataGridViewRow row = dgvProgramPoints.Rows[i];
                if (row.IsNewRow)
                {
                    continue;
                }

                row.Cells[colProgramPointLabel.Name].Style.ForeColor =
                    _programPointLabelMismatchRows.Contains(i)
                        ? LabelMismatchColor
                        : SystemColors.WindowText;
            }
        }

        /// <summary>
        /// Loads the instruction test slot into the monitor page's grid under
        /// _instructionTestGridLoading. It does nothing if that grid does not exist, and it selects
        /// the first row only after the flag is cleared.
        /// </summary>
        private void LoadInstructionTestSlotIntoGrid()
        {
            if (dgvInstructionTestSequence == null)
            {
                return;
            }

            _instructionTestGridLoading = true;
            try
            {
                dgvInstructionTestSequence.Rows.Clear();

                ProgramSlotModel slot = _programSlots[ProgramTestSlotIndex];
                NormalizeProgramSlotModel(slot);
                foreach (ProgramOperationRowModel operation in slot.Operations)
                {
                    InsertInstructionTestOperationRow(
                        dgvInstructionTestSequence.Rows.Count,
                        CloneProgramOperationModel(operation),
                        false);
                }

                RenumberInstructionTestOperationRows();
            }
            finally
            {
                _instructionTestGridLoading = false;
            }

            if (dgvInstructionTestSequence.Rows.Count > 0)
            {
                SelectInstructionTestOperationRow(0);
            }
        }

        /// <summary>
        /// Skipped while the monitor grid is being filled. Otherwise it builds a fresh model from
        /// the non-new rows, keeps the stored name, and replaces the test slot's array entry.
        /// </summary>
        private void SaveInstructionTestSlotFromGrid()
        {
            if (dgvInstructionTestSequence == null || _instructionTestGridLoading)
            {
                return;
            }

            CommitProgramGridEdit(dgvInstructionTestSequence);

            ProgramSlotModel slot = new ProgramSlotModel
            {
                Name = _programSlots[ProgramTestSlotIndex].Name
            };
            foreach (DataGridViewRow row in dgvInstructionTestSequence.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }

                ProgramOperationRowModel operation = GetInstructionTestOperationModel(row);
                slot.Operations.Add(CloneProgramOperationModel(operation));
            }

            NormalizeProgramSlotModel(slot);
            _programSlots[ProgramTestSlotIndex] = slot;
            UpdateProgramSlotUiStateFromContent(ProgramTestSlotIndex);
            UpdateProgramUsageMonitor();
        }

        /// <summary>
        /// The sequence and parameter group titles insert the active slot's display name into
        /// localized format strings.
        /// </summary>
        private void UpdateProgramGroupTitles()
        {
            string displayName = GetProgramSlotDisplayName(_activeProgramIndex);
            groupBoxSelectProgram.Text = T("Program.SelectTitle");
            groupBoxProgramSequence.Text = string.Format(CultureInfo.InvariantCulture, T("Program.Group.SequenceFormat"), displayName);
            groupBoxProgramParams.Text = string.Format(CultureInfo.InvariantCulture, T("Program.Group.ParamsFormat"), displayName);
            groupBoxProgramPoints.Text = T("Program.Group.PointMatrix");
        }

        /// <summary>
        /// Re-normalizes each row's model and rewrites the row's displayed text from it, in both
        /// the editor grid and, when present, the monitor grid. It then refreshes the parameter
        /// grid.
        /// </summary>
        private void RefreshProgramOperationDisplayTexts()
        {
            foreach (DataGridViewRow row in dgvProgramSequence.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }

                ProgramOperationRowModel operation = GetProgramOperationModel(row);
                NormalizeProgramOperationModel(operation);
                UpdateProgramOperationRowFromModel(row, operation);
            }

            if (dgvInstructionTestSequence != null)
            {
                foreach (DataGridViewRow row in dgvInstructionTestSequence.Rows)
                {
                    if (row.IsNewRow)
                    {
                        continue;
                    }

                    ProgramOperationRowModel operation = GetInstructionTestOperationModel(row);
                    NormalizeProgramOperationModel(operation);
                    UpdateInstructionTestOperationRowFromModel(row, operation);
                }
            }

            RefreshProgramParamGrid();
        }

        /// <summary>
        /// A slot is empty when it is null, has no operations after normalization, or starts with
        /// an END operation (case-insensitive). Normalization changes the passed model in place.
        /// </summary>
        private static bool IsProgramSlotEmpty(ProgramSlotModel? slot)
        {
            if (slot == null)
            {
                return true;
            }

            NormalizeProgramSlotModel(slot);
            if (slot.Operations.Count == 0)
            {
                return true;
            }

            return string.Equals(slot.Operations[0].Type, "END", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Values outside the listed states fall back to the Stopped text; the colour lookup below
        /// falls back the same way.
        /// </summary>
        private string GetProgramSlotUiStateText(ProgramSlotUiState state)
        {
            return state switch
            {
                ProgramSlotUiState.Empty => T("ProgramSlot.State.Empty"),
                ProgramSlotUiState.Stopped => T("ProgramSlot.State.Stopped"),
                ProgramSlotUiState.Running => T("ProgramSlot.State.Running"),
                ProgramSlotUiState.Paused => T("ProgramSlot.State.Paused"),
                ProgramSlotUiState.Done => T("ProgramSlot.State.Done"),
                ProgramSlotUiState.Error => T("ProgramSlot.State.Error"),
                _ => T("ProgramSlot.State.Stopped")
            };
        }

        private static Color GetProgramSlotUiStateColor(ProgramSlotUiState state)
        {
            return state switch
            {
                ProgramSlotUiState.Empty => ProgramSlotEmptyColor,
                ProgramSlotUiState.Stopped => ProgramSlotStoppedColor,
                ProgramSlotUiState.Running => ProgramSlotRunningColor,
                ProgramSlotUiState.Paused => ProgramSlotPausedColor,
                ProgramSlotUiState.Done => ProgramSlotDoneColor,
                ProgramSlotUiState.Error => ProgramSlotErrorColor,
                _ => ProgramSlotStoppedColor
            };
        }

        /// <summary>
        /// Resolution order: an out-of-range index gives an empty string, and the test slot gives
        /// its localized name. Otherwise a non-blank display-dictionary entry wins, then the stored
        /// name, unless that name is blank or matches a default pattern. Example: slot 3 stored as
        /// "Task 3", with no dictionary entry, shows the localized default for slot 3 instead.
        /// </summary>
        private string GetProgramSlotDisplayName(int slotIndex)
        {
            if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
            {
                return string.Empty;
            }

            if (IsProgramTestSlot(slotIndex))
            {
                return T("Program.InstructionTest");
            }

            string displayDictionaryName = GetProgramDisplayDictionaryName(slotIndex);
            if (!string.IsNullOrWhiteSpace(displayDictionaryName))
            {
                return displayDictionaryName;
            }

            string slotName = _programSlots[slotIndex].Name;
            if (string.IsNullOrWhiteSpace(slotName) || IsDefaultProgramSlotDisplayName(slotIndex, slotName))
            {
                return GetDefaultProgramSlotDisplayName(slotIndex);
            }

            return slotName.Trim();
        }

        /// <summary>
        /// The format receives the slot index itself, so the text depends on the current localized
        /// DisplayNames.ProgramFormat string.
        /// </summary>
        private string GetProgramSlotKeyText(int slotIndex)
        {
            return IsProgramTestSlot(slotIndex)
                ? T("Program.InstructionTest")
                : string.Format(CultureInfo.InvariantCulture, T("DisplayNames.ProgramFormat"), slotIndex);
        }

        private string GetDefaultProgramSlotDisplayName(int slotIndex)
        {
            return GetProgramSlotKeyText(slotIndex);
        }

        /// <summary>
        /// These stored default names are fixed strings that do not go through T, so they stay the
        /// same whatever the UI language.
        /// </summary>
        private static string GetDefaultProgramSlotName(int slotIndex)
        {
            return IsProgramTestSlot(slotIndex) ? "指令测试" : $"任务{slotIndex}";
        }

        /// <summary>
        /// A blank name counts as a default. The two Chinese forms must match exactly, while the
        /// English forms ignore case and may have a space or none. Example for slot 4: "program 4"
        /// and "TASK4" match, but "Program 04" does not.
        /// </summary>
        private static bool IsDefaultProgramSlotDisplayName(int slotIndex, string? name)
        {
            string normalized = (name ?? string.Empty).Trim();
            if (normalized.Length == 0)
            {
                return true;
            }

            return string.Equals(normalized, $"任务{slotIndex}", StringComparison.Ordinal)
                || string.Equals(normalized, $"程序{slotIndex}", StringComparison.Ordinal)
                || string.Equals(normalized, $"Task {slotIndex}", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalized, $"Program {slotIndex}", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalized, $"Task{slotIndex}", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalized, $"Program{slotIndex}", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsProgramTestSlot(int slotIndex)
        {
            return slotIndex == ProgramTestSlotIndex;
        }

        /// <summary>
        /// Produces the same text as GetProgramSlotKeyText for every index.
        /// </summary>
        private string GetProgramSlotStatusName(int slotIndex)
        {
            return IsProgramTestSlot(slotIndex)
                ? T("Program.InstructionTest")
                : string.Format(CultureInfo.InvariantCulture, T("DisplayNames.ProgramFormat"), slotIndex);
        }

        /// <summary>
        /// The test slot always gets its fixed default, whatever name is passed in. Other slots
        /// keep their trimmed name, or get the default when it is blank.
        /// </summary>
        private static string NormalizeProgramSlotName(int slotIndex, string? name)
        {
            if (IsProgramTestSlot(slotIndex))
            {
                return GetDefaultProgramSlotName(slotIndex);
            }

            string normalized = (name ?? string.Empty).Trim();
            return string.IsNullOrWhiteSpace(normalized)
                ? GetDefaultProgramSlotName(slotIndex)
                : normalized;
        }

        /// <summary>
        /// Dictionaries that are null are created with case-insensitive keys. Every expected key
        /// (X0…, Y0…, M0…, Program0…, Variable0…) is then added with an empty value if missing, and
        /// entries already present are left unchanged.
        /// </summary>
        private static void EnsureDisplayNameDefaults(DisplayNameConfig config)
        {
            config.X ??= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            config.Y ??= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            config.M ??= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            config.Programs ??= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            config.Variables ??= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < DisplayXNameCount; i++)
            {
                if (!config.X.ContainsKey($"X{i}")) config.X.Add($"X{i}", string.Empty);
            }

            for (int i = 0; i < Y_IO_STATUS_COUNT; i++)
            {
                if (!config.Y.ContainsKey($"Y{i}")) config.Y.Add($"Y{i}", string.Empty);
            }

            for (int i = 0; i < DisplayMotorNameCount; i++)
            {
                if (!config.M.ContainsKey($"M{i}")) config.M.Add($"M{i}", string.Empty);
            }

            for (int i = 0; i < ProgramSlotCount; i++)
            {
                if (!config.Programs.ContainsKey($"Program{i}")) config.Programs.Add($"Program{i}", string.Empty);
            }

            for (int i = 0; i < ProgramVariableCount; i++)
            {
                if (!config.Variables.ContainsKey($"Variable{i}")) config.Variables.Add($"Variable{i}", string.Empty);
            }
        }

        /// <summary>
        /// Each section is copied into a new case-insensitive dictionary, with a null section
        /// treated as empty. A source section whose keys differ only in case makes the copy throw;
        /// LoadDisplayNames catches that.
        /// </summary>
        private static DisplayNameConfig CloneDisplayNameConfig(DisplayNameConfig source)
        {
            DisplayNameConfig clone = new DisplayNameConfig
            {
                X = new Dictionary<string, string>(source.X ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase),
                Y = new Dictionary<string, string>(source.Y ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase),
                M = new Dictionary<string, string>(source.M ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase),
                Programs = new Dictionary<string, string>(source.Programs ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase),
                Variables = new Dictionary<string, string>(source.Variables ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase)
            };
            EnsureDisplayNameDefaults(clone);
            return clone;
        }

        private string GetDisplayNameFilePath()
        {
            return Path.Combine(GetDisplayNameLocalDirectory(), DisplayNameFileName);
        }

        /// <summary>
        /// A non-blank dataDir wins; otherwise data lives in a "Data" folder under the
        /// application's base directory, and the subfolders below are built from that root.
        /// </summary>
        private string GetDataRootDirectory()
        {
            if (!string.IsNullOrWhiteSpace(dataDir))
            {
                return dataDir;
            }

            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        }

        private string GetDataSubDirectory(string directoryName)
        {
            return Path.Combine(GetDataRootDirectory(), directoryName);
        }

        private string GetDisplayNameLocalDirectory()
        {
            return GetDataSubDirectory("DisplayNames");
        }

        private string GetPointMatrixLocalDirectory()
        {
            return GetDataSubDirectory("PointMatrix");
        }

        private string GetProjectDefaultLocalDirectory()
        {
            return GetDataSubDirectory("ProjectDefault");
        }

        /// <summary>
        /// Always starts from the built-in defaults, so every early return leaves a complete
        /// configuration. A failed load whose message is not exactly the not-found text returns
        /// here. A missing file falls through to the next check, which also keeps the defaults
        /// because projectConfig is null.
        /// </summary>
        private void LoadDisplayNames()
        {
            displayNames = DisplayNameConfig.CreateDefault();

            ProgramFileModel? projectConfig = LoadProjectDefaultFileModel(out string? loadMessage);
            if (projectConfig == null
                && !string.Equals(loadMessage, "未找到 config_default.json", StringComparison.Ordinal))
            {
                EnsureDisplayNameDefaults(displayNames);
                return;
            }

            if (projectConfig?.DisplayNames == null)
            {
                EnsureDisplayNameDefaults(displayNames);
                return;
            }

            // If the clone throws, displayNames still holds the defaults created above, which are
            // then filled in.
            try
            {
                displayNames = CloneDisplayNameConfig(projectConfig.DisplayNames);
                EnsureDisplayNameDefaults(displayNames);
            }
            catch
            {
                EnsureDisplayNameDefaults(displayNames);
            }
        }

        /// <summary>
        /// A null result throws InvalidDataException and leaves displayNames unchanged; otherwise
        /// the loaded object is used directly, without cloning, and its missing keys are filled in.
        /// </summary>
        private void LoadDisplayNamesFromFile(string filePath)
        {
            DisplayNameConfig? loaded = LoadDisplayNamesFromConfigFile(filePath);
            if (loaded == null)
            {
                throw new InvalidDataException("显示名称字典文件为空或格式不正确");
            }

            displayNames = loaded;
            EnsureDisplayNameDefaults(displayNames);
        }

        private void SaveDisplayNames()
        {
            SaveDisplayNamesToFile(GetProjectDefaultFilePath());
        }

        /// <summary>
        /// Read-modify-write: the existing project file model is loaded so that its other sections
        /// are written back unchanged. Only DisplayNames is replaced, with a clone of the current
        /// dictionaries. The target directory is created first. If the existing file cannot be
        /// loaded, the method throws before anything is written.
        /// </summary>
        private void SaveDisplayNamesToFile(string filePath)
        {
            EnsureDisplayNameDefaults(displayNames);

            string? directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // IncludeFields keeps the other sections whose values are fields (SystemSettings).
            JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, IncludeFields = true };
            if (!TryLoadProjectDefaultModelForSectionUpdate(filePath, out ProgramFileModel model, out string errorMessage))
            {
                throw new InvalidDataException(errorMessage);
            }

            // Null Programs and Points lists become empty lists before the model is written.
            model.Programs ??= new List<ProgramSlotFileItem>();
            model.Points ??= new List<ProgramPointFileItem>();
            model.DisplayNames = CloneDisplayNameConfig(displayNames);
            string json = JsonSerializer.Serialize(model, options);
            File.WriteAllText(filePath, json);
        }
    }
}
