/*
 * Arranges the program tab and related motion-settings controls for two layouts chosen by a
 * multi-axis flag. When the flag is true, controls get fixed pixel positions; when it is false,
 * sizes are computed from the tab's client area. ApplyMotionSystemModeLayout reads the mode and
 * calls ApplyProgramTabModeLayout, which places the task panel first and the editor panel second;
 * the editor layouts then place their button rows and grid columns through the static helpers. The
 * same part also switches vision at run time, either starting the camera singleton or shutting it
 * down while keeping the last init error. It also sends motion-system settings from the UI to a
 * connected machine, then refreshes the UI and the vision state.
 */
using OpenCvSharp;
using System.IO.Ports;
#pragma warning disable CA1416 // 此项目仅面向 Windows
namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Null controls are skipped, so callers can pass optional controls without checking them
        /// first.
        /// </summary>
        private static void SetControlVisible(Control? control, bool visible)
        {
            if (control is not null)
            {
                control.Visible = visible;
            }
        }

        /// <summary>
        /// Every button positioned in this part goes through here. AutoSize is switched off so the
        /// explicit width and height hold, and the text is centred in the fixed box. A null button
        /// returns with nothing changed.
        /// </summary>
        private static void SetProgramTaskButtonBounds(Button? button, bool visible, int x, int y, int width, int height)
        {
            if (button is null)
            {
                return;
            }

            button.Visible = visible;
            button.AutoSize = false;
            button.TextAlign = ContentAlignment.MiddleCenter;
            button.SetBounds(x, y, width, height);
        }

        private static int GetProgramTaskButtonRequiredWidth(Button button)
        {
            var textSize = TextRenderer.MeasureText(button.Text, button.Font);
            // Text width plus 28 pixels of padding, floored at 96. For example, text 50 wide gives
            // 96, and text 90 wide gives 118.
            return Math.Max(96, textSize.Width + 28);
        }

        /// <summary>按序等分编辑按钮行。</summary>
        private static void LayoutProgramButtonRow(IReadOnlyList<Button> buttons, int y, int innerWidth, int minimumButtonWidth)
        {
            if (buttons.Count == 0)
            {
                return;
            }

            // The row width is innerWidth floored at the minimum, and evenWidth shares it after
            // taking out the 8-pixel gaps. For example, innerWidth 440 with four buttons and
            // minimum 110 gives (440 - 24) / 4 = 104, which is raised to 110. The row then ends at
            // x 10 + 3 * 118 + 110 = 474, beyond innerWidth, because the minimum wins over
            // fitting.
            var buttonWidth = Math.Max(minimumButtonWidth, innerWidth);
            var evenWidth = Math.Max(minimumButtonWidth, (buttonWidth - 8 * (buttons.Count - 1)) / buttons.Count);
            for (var i = 0; i < buttons.Count; i++)
            {
                // Buttons start at x 10 and step by their width plus an 8-pixel gap, all 28 high
                // on one row.
                SetProgramTaskButtonBounds(buttons[i], true, 10 + (evenWidth + 8) * i, y, evenWidth, 28);
            }
        }

        private static int LayoutProgramButtonRows(
            IReadOnlyList<Button> buttons,
            int y,
            int innerWidth,
            int minimumButtonWidth)
        {
            if (buttons.Count == 0)
            {
                return y;
            }

            // The cell width is the widest button text plus 18 pixels, never less than
            // minimumButtonWidth, so every cell in the grid is the same width.
            var buttonWidth = minimumButtonWidth;
            foreach (var button in buttons)
            {
                var preferredWidth = TextRenderer.MeasureText(button.Text, button.Font).Width + 18;
                buttonWidth = Math.Max(buttonWidth, preferredWidth);
            }

            var columns = buttons.Count;
            // All buttons stay in one row if they fit. Otherwise the count starts at no more than
            // 3 columns and drops until the row fits or only one column is left. For example, 5
            // buttons 120 wide in 400 pixels need 632 on one row; 3 columns need 376, so the
            // result is 3 columns and 2 rows.
            if (buttonWidth * columns + 8 * (columns - 1) > innerWidth)
            {
                columns = Math.Min(3, buttons.Count);
                while (columns > 1 && buttonWidth * columns + 8 * (columns - 1) > innerWidth)
                {
                    columns--;
                }
            }

            // Columns stretch to fill the inner width but never shrink below the measured width.
            // In the 400-pixel example each becomes (400 - 16) / 3 = 128.
            var evenWidth = Math.Max(buttonWidth, (innerWidth - 8 * (columns - 1)) / columns);
            var rows = (buttons.Count + columns - 1) / columns;
            for (var i = 0; i < buttons.Count; i++)
            {
                var row = i / columns;
                var column = i % columns;
                // Rows step by 36 pixels, a 28-pixel button plus an 8-pixel gap, and columns step
                // by width plus 8.
                SetProgramTaskButtonBounds(
                    buttons[i],
                    true,
                    10 + (evenWidth + 8) * column,
                    y + 36 * row,
                    evenWidth,
                    28);
            }

            // Returns the bottom edge of the last row, not the next free y. Two rows starting at y
            // give y + 56 + 8 = y + 64, which matches the second row's top at y + 36 plus 28.
            return y + rows * 28 + (rows - 1) * 8;
        }

        /// <summary>
        /// Places the six run-control buttons on one row with 4-pixel gaps and returns the row's
        /// bottom (y + 28), which callers use to place the sequence grid below it.
        /// </summary>
        private int LayoutCurrentProgramTaskButtons(int y, int innerWidth)
        {
            var buttons = new[]
            {
                btnProgramRunSingle,
                btnProgramRunHardStop,
                btnProgramRunStop,
                btnProgramRunPause,
                btnProgramRunSoftPause,
                btnProgramRunSingleStep
            };

            var totalWidth = Math.Max(360, innerWidth);
            var gap = 4;
            // The row is at least 360 wide and each button at least 54. For example, innerWidth
            // 455 gives (455 - 20) / 6 = 72 per button.
            var width = Math.Max(54, (totalWidth - gap * (buttons.Length - 1)) / buttons.Length);

            for (var index = 0; index < buttons.Length; index++)
            {
                var button = buttons[index];
                if (button is null)
                {
                    continue;
                }

                // A button not yet at 8 points gets a new 8-point font, so all run buttons keep the
                // same compact size whatever font they had before; later passes create none.
                if (button.Font.Size != 8.0F) button.Font = new Font(button.Font.FontFamily, 8.0F, button.Font.Style);
                // x comes from the array index, so a null button leaves its slot empty instead of
                // shifting the later buttons left.
                SetProgramTaskButtonBounds(button, true, 10 + (width + gap) * index, y, width, 28);
            }

            return y + 28;
        }

        /// <summary>
        /// Lays the buttons out as a grid of at most 4 columns inside the group box, with 5-pixel
        /// gaps and 26-pixel cells, and then resizes the box to fit. With no buttons the box is
        /// only set to 60 high.
        /// </summary>
        private static void LayoutGeneralProgramTaskButtons(GroupBox groupBox, IReadOnlyList<Button> buttons)
        {
            if (buttons.Count == 0)
            {
                groupBox.Height = 60;
                return;
            }

            // The space inside the box is its client width minus a 12-pixel margin on each side,
            // never under 72.
            var availableWidth = Math.Max(72, groupBox.ClientSize.Width - 24);
            var buttonWidth = 72;
            foreach (var button in buttons)
            {
                var preferredWidth = TextRenderer.MeasureText(button.Text, button.Font).Width + 18;
                buttonWidth = Math.Max(buttonWidth, preferredWidth);
            }

            var columns = buttons.Count;
            // The column count works as in LayoutProgramButtonRows: one row if everything fits,
            // otherwise at most 4 columns, reduced until the row fits or a single column is left.
            if (buttonWidth * columns + 5 * (columns - 1) > availableWidth)
            {
                columns = Math.Min(4, buttons.Count);
                while (columns > 1 && buttonWidth * columns + 5 * (columns - 1) > availableWidth)
                {
                    columns--;
                }
            }

            var cellWidth = Math.Max(buttonWidth, (availableWidth - 5 * (columns - 1)) / columns);
            var rows = (buttons.Count + columns - 1) / columns;
            for (var i = 0; i < buttons.Count; i++)
            {
                var row = i / columns;
                var column = i % columns;
                SetProgramTaskButtonBounds(
                    buttons[i],
                    true,
                    12 + (cellWidth + 5) * column,
                    20 + 31 * row,
                    cellWidth,
                    26);
            }

            // The height is the 20-pixel top, plus the rows and their 5-pixel gaps, plus 8 below,
            // floored at 68. Two rows give 20 + 52 + 5 + 8 = 85; one row gives 54, which is raised
            // to 68.
            groupBox.Height = Math.Max(68, 20 + rows * 26 + (rows - 1) * 5 + 8);
        }

        /// <summary>
        /// Fill columns share the leftover width in proportion to FillWeight, while None columns
        /// keep a fixed Width. Multi-axis mode uses narrower fixed widths and drops the minimums to
        /// 5 so the grids fit the narrow fixed panel. The types grid splits 65:35 in multi-axis
        /// mode and 58:42 otherwise.
        /// </summary>
        private void ApplyProgramGridColumnLayout(bool multiAxis)
        {
            dgvProgramTypes!.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill; // 列宽填充表格（FillWeight 比例）
            colProgramTypeCommand!.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colProgramTypeDescription!.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colProgramTypeCommand.FillWeight = multiAxis ? 65F : 58F;
            colProgramTypeDescription.FillWeight = multiAxis ? 35F : 42F;
            colProgramTypeCommand.MinimumWidth = multiAxis ? 5 : 150;
            colProgramTypeDescription.MinimumWidth = multiAxis ? 5 : 120;

            dgvProgramParams!.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            colProgramParamName!.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            colProgramParamValue!.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            colProgramParamDescription!.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colProgramParamName.Width = multiAxis ? 60 : 96;
            colProgramParamValue.Width = multiAxis ? 70 : 126;
            colProgramParamDescription.MinimumWidth = multiAxis ? 5 : 120;

            dgvProgramSequence!.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            colProgramSeqIndex!.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            colProgramSeqIndex.Width = multiAxis ? 38 : 46;
            
            colProgramSeqType!.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // Type, label and summary share the sequence grid 25:25:50 in both modes; only their
            // minimum widths depend on the mode.
            colProgramSeqType.FillWeight = multiAxis ? 25F : 25F;
            colProgramSeqType.MinimumWidth = multiAxis ? 5 : 150;

            colProgramSeqLabel!.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colProgramSeqLabel.FillWeight = multiAxis ? 25F : 25F;
            colProgramSeqLabel.MinimumWidth = multiAxis ? 5 : 120;

            colProgramSeqSummary!.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colProgramSeqSummary.FillWeight = multiAxis ? 50F : 50F;
            colProgramSeqSummary.MinimumWidth = multiAxis ? 5 : 300;

            colProgramSeqSize!.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            colProgramSeqSize.Width = multiAxis ? 52 : 58;
        }

        /// <summary>
        /// Multi-axis editor layout with hard-coded positions: types and parameters stacked on the
        /// left, and the sequence box 475 wide beside them ending at x 743. This leaves room for
        /// the point panels placed at x 749.
        /// </summary>
        private void RestoreProgramEditorPanelLayout()
        {
            groupBoxProgramTypes!.SetBounds(12, 88, 250, 355);
            groupBoxProgramTypes.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            dgvProgramTypes!.Dock = DockStyle.None;
            dgvProgramTypes.SetBounds(10, 24, 230, 257);
            SetProgramTaskButtonBounds(btnProgramLoadFromFile, true, 6, 287, 112, 28);
            SetProgramTaskButtonBounds(btnProgramReadAllFromMcu, true, 124, 287, 112, 28);
            SetProgramTaskButtonBounds(btnProgramSaveToFile, true, 6, 321, 230, 28);

            groupBoxProgramParams!.SetBounds(12, 449, 250, 197);
            groupBoxProgramParams.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            dgvProgramParams!.Dock = DockStyle.None;
            dgvProgramParams.SetBounds(10, 16, 230, 186);

            groupBoxProgramSequence!.SetBounds(268, 88, 475, 571);
            groupBoxProgramSequence.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            // The tops are written as 32 - 10 and 68 - 10, which is 22 and 58, the same rows the
            // general layout uses.
            SetProgramTaskButtonBounds(btnProgramReadFromMcu, true, 10, 32 - 10, 110, 28);
            SetProgramTaskButtonBounds(btnProgramDownloadToMcu, true, 126, 32 - 10, 110, 28);
            SetProgramTaskButtonBounds(btnProgramLoadSlotFromLocal, true, 242, 32 - 10, 110, 28);
            SetProgramTaskButtonBounds(btnProgramSaveSlotToLocal, true, 358, 32 - 10, 110, 28);
            SetProgramTaskButtonBounds(btnProgramAddSelectedOp, true, 10, 68 - 10, 84, 28);
            SetProgramTaskButtonBounds(btnProgramSeqDelete, true, 104, 68 - 10, 84, 28);
            SetProgramTaskButtonBounds(btnProgramSeqInsert, true, 198, 68 - 10, 84, 28);
            SetProgramTaskButtonBounds(btnProgramSeqUp, true, 292, 68 - 10, 84, 28);
            SetProgramTaskButtonBounds(btnProgramSeqDown, true, 384, 68 - 10, 84, 28);
            // Six run buttons across 455 pixels get (455 - 20) / 6 = 72 each, and the row's bottom
            // is 94 + 28 = 122.
            var runButtonBottom = LayoutCurrentProgramTaskButtons(94, 455);
            dgvProgramSequence!.Dock = DockStyle.None;
            // With the run row ending at 122, the grid top is max(128, 128) = 128, and its height
            // is max(220, 568 - 128) = 440.
            var sequenceTop = Math.Max(128, runButtonBottom + 6);
            dgvProgramSequence.SetBounds(3, sequenceTop, 469, Math.Max(220, 568 - sequenceTop));
            // The bounds are set before docking so the grid carries the 440-pixel height into
            // DockStyle.Bottom, which keeps that height, stretches the width and pins the grid to
            // the box's bottom edge.
            dgvProgramSequence.Dock = DockStyle.Bottom;
            ApplyProgramGridColumnLayout(multiAxis: true);
        }

        private void ApplyGeneralProgramEditorPanelLayout()
        {
            // Content starts 6 pixels below the lower of the select-program box and groupBox1.
            // groupBox1 has just been placed by the task panel layout, which is why that layout
            // must run first.
            var contentTop = Math.Max(groupBoxSelectProgram!.Bottom, groupBox1?.Bottom ?? 0) + 6;
            var clientWidth = Math.Max(1120, tabpageProgram!.ClientSize.Width);
            var clientHeight = Math.Max(560, tabpageProgram.ClientSize.Height);
            var innerWidth = Math.Max(960, clientWidth - 2 * 12);
            var panelHeight = Math.Max(360, clientHeight - contentTop - 10);
            var typesWidth = Math.Min(340, Math.Max(310, innerWidth / 4));
            var paramsWidth = Math.Min(360, Math.Max(330, innerWidth / 4));
            // Example at client width 1400: innerWidth is 1376, types is min(340, max(310, 344)) =
            // 340, params is min(360, max(330, 344)) = 344, and the sequence box gets 1376 - 340 -
            // 344 - 20 = 672.
            var sequenceWidth = innerWidth - typesWidth - paramsWidth - 2 * 10;
            // At the minimum client width of 1120, innerWidth 1096 gives 310 + 330 and leaves 436
            // for the sequence box. That is under 460, so the side panels shrink to 300 and 310,
            // leaving 466.
            if (sequenceWidth < 460)
            {
                typesWidth = 300;
                paramsWidth = 310;
                sequenceWidth = innerWidth - typesWidth - paramsWidth - 2 * 10;
            }

            var paramsLeft = 12 + typesWidth + 10;
            var sequenceLeft = paramsLeft + paramsWidth + 10;

            groupBoxProgramTypes!.SetBounds(12, contentTop, typesWidth, panelHeight);
            groupBoxProgramTypes.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
            var typesListWidth = Math.Max(160, groupBoxProgramTypes.ClientSize.Width - 2 * 10);
            var typesButtonWidth = Math.Max(120, (typesListWidth - 8) / 2);
            // typesListHeight is the client height less 66. It is used as the y of the two file
            // buttons, and the grid above them ends 8 pixels higher (24 + height - 32).
            var typesListHeight = Math.Max(64, groupBoxProgramTypes.ClientSize.Height - 66);
                dgvProgramTypes!.Dock = DockStyle.None;
            dgvProgramTypes.SetBounds(10, 24, typesListWidth, Math.Max(150, typesListHeight - 32));
            SetProgramTaskButtonBounds(btnProgramLoadFromFile, true, 10, typesListHeight, typesButtonWidth, 28);
            SetProgramTaskButtonBounds(btnProgramReadAllFromMcu, true, 10 + typesButtonWidth + 8, typesListHeight, typesButtonWidth, 28);
            // The save button spans the full list width on a second row, 34 pixels below the
            // load/read pair.
            SetProgramTaskButtonBounds(btnProgramSaveToFile, true, 10, typesListHeight + 28 + 6, typesListWidth, 28);

            groupBoxProgramParams!.SetBounds(paramsLeft, contentTop, paramsWidth, panelHeight);
            groupBoxProgramParams.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
            dgvProgramParams!.Dock = DockStyle.None;
            // The parameter grid fills the box inside 10-pixel side margins, from y 24 down to 10
            // pixels above the bottom edge, with each dimension floored at 180.
            dgvProgramParams.SetBounds(10, 24, Math.Max(180, groupBoxProgramParams.ClientSize.Width - 2 * 10), Math.Max(180, groupBoxProgramParams.ClientSize.Height - 20 - 14));

            groupBoxProgramSequence!.SetBounds(sequenceLeft, contentTop, sequenceWidth, panelHeight);
            groupBoxProgramSequence.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            var sequenceWidthInner = Math.Max(440, groupBoxProgramSequence.ClientSize.Width - 2 * 10);
            // The four slot buttons go on the row at y 22 with a minimum of 110 each, and the five
            // edit buttons go at y 58 with a minimum of 84, stretched evenly across the inner
            // width.
            LayoutProgramButtonRow(new[] { btnProgramReadFromMcu!, btnProgramDownloadToMcu!, btnProgramLoadSlotFromLocal!, btnProgramSaveSlotToLocal! }, 22, sequenceWidthInner, 110);
            LayoutProgramButtonRow(new[] { btnProgramAddSelectedOp!, btnProgramSeqDelete!, btnProgramSeqInsert!, btnProgramSeqUp!, btnProgramSeqDown! }, 68 - 10, sequenceWidthInner, 84);
            var runButtonBottom = LayoutCurrentProgramTaskButtons(94, sequenceWidthInner);
            dgvProgramSequence!.Dock = DockStyle.None;
            var sequenceTop = Math.Max(128, runButtonBottom + 6);
            var sequenceListWidth = Math.Max(440, groupBoxProgramSequence.ClientSize.Width - 2 * 10);
            // Unlike the multi-axis layout, the sequence grid is not docked. It is sized to end 10
            // pixels above the box bottom, with a height of at least 220.
            var sequenceListHeight = Math.Max(220, groupBoxProgramSequence.ClientSize.Height - sequenceTop - 10);
            dgvProgramSequence.SetBounds(10, sequenceTop, sequenceListWidth, sequenceListHeight);
            ApplyProgramGridColumnLayout(multiAxis: false);
        }

        private void ApplyProgramEditorPanelLayout(bool multiAxis)
        {
            if (multiAxis)
            {
                RestoreProgramEditorPanelLayout();
                return;
            }

            ApplyGeneralProgramEditorPanelLayout();
        }

        /// <summary>
        /// The five point-related group boxes are shown only in multi-axis mode. In both modes the
        /// reset run button is hidden by zero bounds.
        /// </summary>
        private void ApplyProgramTaskPanelLayout(bool multiAxis)
        {
            SetControlVisible(groupBoxProgramPointMatrix, multiAxis);
            SetControlVisible(groupBoxProgramOffsets, multiAxis);
            SetControlVisible(groupBoxProgramJog, multiAxis);
            SetControlVisible(groupBoxProgramPointActions, multiAxis);
            SetControlVisible(groupBoxProgramPoints, multiAxis);

            if (multiAxis)
            {
                // The point panels form a fixed column at x 749, just right of the multi-axis
                // sequence box, and the point list sits further right at x 1007.
                groupBoxProgramPointMatrix?.SetBounds(749, 11, 244, 112);
                groupBoxProgramOffsets?.SetBounds(749, 127, 244, 108);
                groupBoxProgramJog?.SetBounds(749, 235, 244, 233);
                groupBoxProgramPointActions?.SetBounds(749, 464, 244, 40);
                groupBoxProgramPoints?.SetBounds(1007, 12, 329, 625);
                SetProgramTaskButtonBounds(btnProgramPointLoadFromLocal, true, 18, 92, 90, 28);
                SetProgramTaskButtonBounds(btnProgramPointReadFromMcu, true, 114, 92, 90, 28);
                SetProgramTaskButtonBounds(btnProgramPointDownloadToMcu, true, 210, 92, 102, 28);
                if (groupBoxProgramPoints is not null && dgvProgramPoints is not null)
                {
                    dgvProgramPoints.Dock = DockStyle.None;
                    dgvProgramPoints.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
                    // The point grid starts at y 126, below the three point buttons at y 92, and
                    // fills the rest of the box inside 3-pixel margins, floored at 120 each way.
                    dgvProgramPoints.SetBounds(3, 126, Math.Max(120, groupBoxProgramPoints.ClientSize.Width - 2 * 3), Math.Max(120, groupBoxProgramPoints.ClientSize.Height - 3 - 126));
                }

                if (groupBox1 is not null)
                {
                    groupBox1.SetBounds(749, 507, 244, 108);
                    groupBox1.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                    LayoutOperationPanelEntryButton();
                }

                SetProgramTaskButtonBounds(btnProgramRunReset, false, 0, 0, 0, 0);
            }
            else
            {
                if (groupBox1 is not null)
                {
                    // In general mode groupBox1 sits 9 pixels right of the select-program box,
                    // with the same top and height. It stretches to 12 pixels short of the tab's
                    // right edge, and its width is at least 360.
                    var clientWidth = Math.Max(1120, tabpageProgram!.ClientSize.Width);
                    var left = groupBoxSelectProgram!.Right + 9;
                    groupBox1.SetBounds(left, groupBoxSelectProgram.Top, Math.Max(360, clientWidth - left - 12), groupBoxSelectProgram.Height);
                    groupBox1.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                    LayoutOperationPanelEntryButton();
                }

                SetProgramTaskButtonBounds(btnProgramRunReset, false, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// The task panel goes first because the general editor layout reads groupBox1's bottom to
        /// find where its content starts.
        /// </summary>
        private void ApplyProgramTabModeLayout(bool multiAxis)
        {
            ApplyProgramTaskPanelLayout(multiAxis);
            ApplyProgramEditorPanelLayout(multiAxis);
        }

        private void ApplyMotionSystemModeLayout()
        {
            // The mode is read once, and the same value drives the tab layout, the reset controls
            // and the motor grids.
            var multiAxis = IsMultiAxisInterpolationMode();
            SyncSystemModeSettingsTabs(selectCommonTab: false);
            ApplyProgramTabModeLayout(multiAxis);

            if (_groupBoxMultiAxisHomingSettings is not null)
            {
                // The group title follows the UI language, and Chinese is the fallback for any
                // other value.
                _groupBoxMultiAxisHomingSettings.Text = _uiLanguage switch
                {
                    UiLanguage.English => "Multi-Axis Homing and Travel",
                    UiLanguage.Portuguese => "Home multi-eixos e curso",
                    _ => "多轴回零与行程参数"
                };
            }

            // The physical multi-axis reset controls are both hidden and disabled outside
            // multi-axis mode.
            SetControlVisible(lblPhysicalMultiAxisResetButton, multiAxis);
            SetControlVisible(comboPhysicalMultiAxisResetInput, multiAxis);
            SetControlVisible(comboPhysicalMultiAxisResetBtnType, multiAxis);
            SetControlVisible(checkBoxAutoMultiAxisResetAfterSystemReset, multiAxis);

            if (lblPhysicalMultiAxisResetButton is not null)
            {
                lblPhysicalMultiAxisResetButton.Enabled = multiAxis;
            }

            if (comboPhysicalMultiAxisResetInput is not null)
            {
                comboPhysicalMultiAxisResetInput.Enabled = multiAxis;
            }

            if (comboPhysicalMultiAxisResetBtnType is not null)
            {
                comboPhysicalMultiAxisResetBtnType.Enabled = multiAxis;
            }

            if (checkBoxAutoMultiAxisResetAfterSystemReset is not null)
            {
                checkBoxAutoMultiAxisResetAfterSystemReset.Enabled = multiAxis;
            }

            // The motor speed config buttons are shown in both modes.
            if (btnLoadMotorSpeedConfigFromFile is not null)
            {
                btnLoadMotorSpeedConfigFromFile.Visible = true;
            }

            if (btnReadMotorSpeedConfig is not null)
            {
                btnReadMotorSpeedConfig.Visible = true;
            }

            if (btnSaveMotorSpeedConfig is not null)
            {
                btnSaveMotorSpeedConfig.Visible = true;
            }

            // ApplyCompactMotorGrids does not read its flag; both motor grids are compacted
            // whichever mode is active.
            ApplyCompactMotorGrids(multiAxis);
        }

        private static void ApplyCompactFonts(float size, params Control?[] controls)
        {
            foreach (var control in controls)
            {
                // A new font is built only when the size differs by more than 0.05 points, so
                // repeated layout passes do not keep replacing fonts that are already right.
                if (control is not null && Math.Abs(control.Font.Size - size) > 0.05F)
                {
                    control.Font = new Font(control.Font.FontFamily, size, control.Font.Style);
                }
            }
        }

        private static void ApplyCompactMotorGrid(DataGridView? grid)
        {
            if (grid is null)
            {
                return;
            }

            ApplyCompactFonts(8.25F, grid);
            grid.ColumnHeadersHeight = 24;
            grid.RowTemplate.Height = 23;
            foreach (DataGridViewRow row in grid.Rows)
            {
                // Existing rows are resized one by one, because RowTemplate.Height only applies to
                // rows added afterwards.
                row.Height = 23;
            }
        }

        private void ApplyCompactMotorGrids(bool multiAxis)
        {
            ApplyCompactMotorGrid(_generalMotorSettingsGrid);
            ApplyCompactMotorGrid(_multiAxisAuxMotorSettingsGrid);
        }

        private void ApplyVisionEnabledRuntime(bool enabled)
        {
            // The flag is set first. When enabling, it is then overwritten with the camera start
            // result, so a failed start leaves vision off.
            _visionEnabled = enabled;

            if (!enabled)
            {
                _lastVisionInitError = string.Empty;
                CameraManager.Instance.Shutdown();
                SetStatus("视觉未启用: 已跳过相机初始化");
                return;
            }

            // Vision only stays enabled if EnsureVisionCameraStarted returns true.
            _visionEnabled = EnsureVisionCameraStarted();
        }

        /// <summary>
        /// Opens the camera and starts grabbing only if it is not already grabbing, then starts
        /// auto grab. Success clears the last error and returns true.
        /// </summary>
        private bool EnsureVisionCameraStarted()
        {
            AppendRuntimeLog("VISION", "开始初始化相机");
            try
            {
                var camera = CameraManager.Instance;
                camera.OpenCamera();
                if (!camera.IsGrabbing)
                {
                    camera.StartGrabbing();
                }

                camera.StartAutoGrab();
                _lastVisionInitError = string.Empty;
                AppendRuntimeLog("VISION", "相机初始化完成");
                SetStatus("视觉已启用: 相机初始化完成");
                return true;
            }
            catch (Exception ex)
            {
                // On any exception the camera is shut down, vision is turned off and the message
                // is kept as the last init error. The full exception is logged, and a warning
                // dialog shows before false is returned.
                CameraManager.Instance.Shutdown();
                _visionEnabled = false;
                _lastVisionInitError = ex.Message;
                AppendRuntimeLog("VISION", $"相机初始化失败: {ex}");
                var text = "已启用视觉，但初始化相机失败：" + ex.Message
                    + "\r\n\r\n任务将继续运行，并临时关闭视觉。界面会保留“启用视觉”勾选，"
                    + "表示MCU中保存的配置仍然启用；请检查相机连接/驱动后重启或重新读取系统参数。";
                MessageBox.Show(this, text, "相机初始化失败", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                SetStatus("相机初始化失败，已临时关闭视觉: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: read and validate the UI inputs, require an open and
        /// connected serial link, ask the user to confirm the overwrite, then send. Each failure or
        /// cancel reports a message and stops before anything further happens.
        /// </summary>
        private void ApplyMotorSpeedConfigFromUi()
        {
            if (!TryReadMotionSystemConfigInputs(out var config, out var error))
            {
                MessageBox.Show(error);
                return;
            }

            if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
            {
                MessageBox.Show("机器未连接，无法下发运动系统参数");
                SetStatus("运动系统参数未下发: 机器未连接");
                return;
            }

            if (!ConfirmMotionSystemConfigOverwrite())
            {
                SetStatus("运动系统参数下载保存已取消");
                return;
            }

            if (!SendMotionSystemConfig(config, out error))
            {
                var errorMessage = "运动系统参数下发失败: " + error;
                MessageBox.Show(errorMessage);
                SetStatus(errorMessage);
                return;
            }

            // The saved baseline is updated only after a successful send, so the UI's saved state
            // matches what the machine accepted.
            UpdateMotionSystemUi(config, updateSavedBaseline: true);
            // Vision runs only when both CNC interpolation and the vision flag are enabled in the
            // sent config.
            ApplyVisionEnabledRuntime(config.CncInterpolationEnabled && config.VisionEnabled);

            SetStatus($"运动系统参数已保存: 直线最高速度={config.EndRateHz}, 直线加速度={config.AccelerationStepsPerS2}, 圆弧最高速度={config.ArcMaxRateHz}, 圆弧加速度={config.ArcAccelerationStepsPerS2}, Reset速度={config.ResetRateHz}, 脉冲当量={config.PulseEquivalentNm}nm/pulse, R轴脉冲角度当量={FormatRAnglePulseEquivalent(config.RAnglePulseEquivalentX1000)}n脉冲/度, CNC插补={(config.CncInterpolationEnabled ? "启用" : "禁用")}, R轴={(config.RAxisEnabled ? "启用" : "禁用")}, R轴原点X3={(config.RAxisLimitEnabled ? "启用" : "禁用")}");
        }

        private string GetMotionSystemConfigLocalDirectory()
        {
            // Local motion-system config files are kept in the data directory's SystemSettings
            // subfolder.
            return GetDataSubDirectory("SystemSettings");
        }
    }
}
