/*
 * Sets up the main form at startup and handles several persisted settings: the pixel-to-pulse
 * ratio, the editable display-name dictionary, and default motion-system values. MainForm_Load
 * wires timers and events, creates the data directory, then loads settings and builds their UI in
 * a fixed order, because several Init methods read fields that an earlier Load step fills. The
 * display-name tree and its single text editor share the selected node and the
 * _displayNameSelectionLoading flag, so edits are committed before the selection moves. The motor
 * helpers read and normalise per-motor arrays, choosing between normal and multi-axis tables by
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Maps an operation type string to a fixed default size. Alias pairs such as STOP_MOTOR
        /// and MOTOR_STOP, or RUN_INDEXER and INDEXER_RUN, share one value. Any unlisted or
        /// misspelled type falls through to 4, the same value as END, so a typo is not reported
        /// here.
        /// </summary>
        private static int GetProgramOperationDefaultSize(string opType)
        {
            // Matching is exact and case-sensitive, so "move_xyz" takes the default branch and
            // returns 4 rather than 20.
            switch (opType)
            {
                case "END":
                    return 4;
                case "TEST_PRECISION":
                    return 12;
                case "IO_WRITE":
                    return 8;
                case "DELAY_MS":
                    return 8;
                case "MOVE_POINT_ID":
                    return 8;
                case "PICK_PLACE":
                    return 28;
                case "MOVE_XYZ":
                case "MOVE_XYZR":
                    return 20;
                case "MOVE_XYZ_WITH_OFFSET":
                    return 16;
                case "MOVE_RELATIVE":
                    return 20;
                case "ARC_XY":
                    return 28;
                case "ELLIPSE_XY":
                    return 32;
                case "HOME":
                    return 8;
                case "RESET_AXIS":
                    return 8;
                case "SET_SPEED_HZ":
                    return 20;
                case "SET_VAR":
                    return 12;
                case "RUN_MOTOR":
                    return 12;
                case "SET_MOTOR_SPEED":
                    return 12;
                case "STOP_MOTOR":
                case "MOTOR_STOP":
                    return 8;
                case "SET_MOTOR_DIRECTION":
                    return 8;
                case "RUN_INDEXER":
                case "INDEXER_RUN":
                    return 8;
                case "REQUEST_ROI_OFFSET":
                    return 8;
                case "OFFSET_COMPENSATION":
                    return 12;
                case "PICK":
                    return 24;
                case "PLACE":
                    return 24;
                case "JUMP":
                    return 8;
                case "JUMP_IF_INPUT":
                    return 16;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Builds a throwaway default model for the type and summarises it, so the summary text
        /// always matches what a freshly inserted operation of that type would show.
        /// </summary>
        private string GetProgramOperationDefaultSummary(string opType)
        {
            ProgramOperationRowModel op = CreateDefaultProgramOperationModel(opType);
            return BuildProgramOperationSummary(op);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The I/O checkboxes are created before the 200 ms UI timer starts, so the first tick
            // has controls to update.
            InitIoStatusCheckBoxes();
            timerUI.Interval = 200;
            timerUI.Tick += timerUI_Tick;
            timerUI.Start();
            UserVisionControl.OnDistanceCalculated += UserVisionControl_OnDistanceCalculated;
            UserVisionControl.OnResetVision += UserVisionControl_OnResetVision;
            UserVisionControl.OnGetLastestCvCenter += UserVisionControl_OnGetLastestCvCenter;

            // 初始化数据目录
            dataDir = AppPaths.DataDirectory;
            // CreateDirectory is also a no-op when the folder exists; the check just keeps the
            // intent explicit. Every later path in this method is built under dataDir.
            if (!Directory.Exists(dataDir))
            {
                Directory.CreateDirectory(dataDir);
            }

            string customTextPath = GetUiTextCustomFilePath();
            string legacyCustomTextPath = Path.Combine(AppPaths.AppDirectory, UiTextCustomFileName);
            // Copies the custom UI text file from the application folder into the data folder
            // once. After that the data-folder copy exists and always wins, so later edits to the
            // legacy copy are ignored.
            if (!File.Exists(customTextPath) && File.Exists(legacyCustomTextPath))
            {
                File.Copy(legacyCustomTextPath, customTextPath);
            }

            // Order matters here: display names must be loaded before the tree is built and the
            // names are applied, the ROI JSON is loaded before its grid is initialised, and the
            // affine JSON after its grid has its columns.
            LoadUiSettings();
            // LoadPixelPulseRatio must stay ahead of InitPixelPulseRatioUi, because that Init ends
            // by showing the values currently held in pixelPulseRatio.
            LoadDisplayNames();
            InitDisplayNameUi();
            ApplyDisplayNames();
            LoadPixelPulseRatio();
            InitPixelPulseRatioUi();
            InitCommPortConfigUi();
            InitUiLanguageConfigUi();
            InitSystemButtonConfigUi();
            // Fills the motion-system UI with built-in defaults rather than saved values; the
            // boolean argument is passed through as given.
            UpdateMotionSystemUi(CreateDefaultMotionSystemConfig(), true);

            // 尝试自动加载设计数据
            string defaultRoiPath = Path.Combine(dataDir, "default_roi.json");
            // A missing default_roi.json is not an error: the ROI list simply starts as it was.
            if (File.Exists(defaultRoiPath)) LoadRoisFromJson(defaultRoiPath);

            InitAffineGrid();
            string defaultAffinePath = Path.Combine(dataDir, "default_affine.json");
            if (File.Exists(defaultAffinePath)) LoadAffineFromJson(defaultAffinePath);
            InitRoiGrid();
            InitPropertyGridRoiRule();
            InitRoiBinding();
            BindJogControlsToSerial();
            // UI text and language are applied near the end, after the controls built at runtime
            // above (such as the ratio group box) already exist.
            LoadUiTextResources();
            ApplyUiLanguage();
            AutoSelectSerialPort();
        }

        private string GetPixelPulseRatioFilePath()
        {
            return Path.Combine(dataDir, PixelPulseRatioFileName);
        }

        /// <summary>
        /// Returns pulses per pixel as PulseBase / PixelBase. For example, 500 pulses over 200
        /// pixels gives 2.5. A non-positive PixelBase is treated as 1, so the method never divides
        /// by zero and returns PulseBase itself in that case.
        /// </summary>
        internal double GetPulsePerPixelRatio()
        {
            double pixelBase = pixelPulseRatio.PixelBase;
            if (pixelBase <= 0.0)
                pixelBase = 1.0;
            return pixelPulseRatio.PulseBase / pixelBase;
        }

        /// <summary>
        /// Starts from the defaults so pixelPulseRatio is never null. If the file is missing, the
        /// defaults are written out at once so a file exists for later edits.
        /// </summary>
        private void LoadPixelPulseRatio()
        {
            pixelPulseRatio = PixelPulseRatioConfig.CreateDefault();
            string filePath = GetPixelPulseRatioFilePath();
            if (!File.Exists(filePath))
            {
                SavePixelPulseRatio();
                return;
            }

            try
            {
                PixelPulseRatioConfig loaded = JsonSerializer.Deserialize<PixelPulseRatioConfig>(File.ReadAllText(filePath));
                // A file that deserialises to null, or holds a zero or negative base, is ignored
                // and the defaults stay in use; the bad file is left on disk unchanged.
                if (loaded != null && loaded.PixelBase > 0.0 && loaded.PulseBase > 0.0)
                {
                    pixelPulseRatio = loaded;
                }
            }
            catch
            {
                // keep default
            }
        }

        /// <summary>
        /// Overwrites the whole file with indented JSON of the current model. An I/O failure is not
        /// caught here and reaches the caller.
        /// </summary>
        private void SavePixelPulseRatio()
        {
            string path = GetPixelPulseRatioFilePath();
            var options = new JsonSerializerOptions { WriteIndented = true };
            string json = JsonSerializer.Serialize(pixelPulseRatio, options);
            File.WriteAllText(path, json);
        }

        /// <summary>
        /// Each control is null-checked because these fields stay null until InitPixelPulseRatioUi
        /// has built them. The bases show four decimals and the ratio six; for example, 500 over
        /// 200 shows 500.0000, 200.0000 and 2.500000.
        /// </summary>
        private void UpdateRatioUiFromModel()
        {
            if (txtRatioPixels != null)
            {
                txtRatioPixels.Text = pixelPulseRatio.PixelBase.ToString("F4");
            }
            if (txtRatioPulses != null)
            {
                txtRatioPulses.Text = pixelPulseRatio.PulseBase.ToString("F4");
            }
            if (lblPulsePerPixelValue != null)
            {
                lblPulsePerPixelValue.Text = GetPulsePerPixelRatio().ToString("F6");
            }
        }

        /// <summary>
        /// Parses both text boxes and, only if both are positive numbers, copies them into the
        /// shared model. It then reformats the boxes from the model. Pass saveToFile=false to
        /// update only memory and the display.
        /// </summary>
        private void ApplyPixelPulseRatioFromUi(bool saveToFile)
        {
            if (txtRatioPixels == null || txtRatioPulses == null)
                return;

            // double.TryParse uses the current culture here, so the decimal separator the user
            // must type follows the system locale. The || chain stops at the first failure, and on
            // any failure the model keeps its old values.
            if (!double.TryParse(txtRatioPixels.Text.Trim(), out double pixelBase)
                || !double.TryParse(txtRatioPulses.Text.Trim(), out double pulseBase)
                || pixelBase <= 0.0
                || pulseBase <= 0.0)
            {
                MessageBox.Show("Pixel/Pulse 基准值必须是大于0的数字");
                return;
            }

            pixelPulseRatio.PixelBase = pixelBase;
            pixelPulseRatio.PulseBase = pulseBase;
            UpdateRatioUiFromModel();
            if (saveToFile)
            {
                SavePixelPulseRatio();
                SetStatus($"Ratio saved: {pulseBase:F4}/{pixelBase:F4} pulse/px");
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling this method more than once never
        /// attaches a handler twice or saves a name twice per click.
        /// </summary>
        private void InitDisplayNameUi()
        {
            btnReloadDisplayNames.Click -= btnReloadDisplayNames_Click;
            btnReloadDisplayNames.Click += btnReloadDisplayNames_Click;
            btnSaveDisplayNames.Click -= btnSaveDisplayNames_Click;
            btnSaveDisplayNames.Click += btnSaveDisplayNames_Click;
            treeDisplayNames.BeforeSelect -= treeDisplayNames_BeforeSelect;
            treeDisplayNames.BeforeSelect += treeDisplayNames_BeforeSelect;
            treeDisplayNames.AfterSelect -= treeDisplayNames_AfterSelect;
            treeDisplayNames.AfterSelect += treeDisplayNames_AfterSelect;
            PopulateDisplayNameTree();
        }

        /// <summary>
        /// Reloads the dictionary from the project default file, discarding in-memory edits that
        /// were not saved.
        /// </summary>
        private void btnReloadDisplayNames_Click(object sender, EventArgs e)
        {
            LoadDisplayNamesFromSelectedFile();
        }

        private void btnSaveDisplayNames_Click(object sender, EventArgs e)
        {
            SaveDisplayNamesFromTree();
        }

        /// <summary>
        /// Rebuilds every group from the in-memory dictionaries and then tries to restore the
        /// previous selection by category and key. The selected tag is captured before
        /// Nodes.Clear(), because after the clear there is no node left to read it from.
        /// </summary>
        private void PopulateDisplayNameTree()
        {
            if (treeDisplayNames == null)
            {
                return;
            }

            DisplayNameRowTag selectedTag = treeDisplayNames.SelectedNode?.Tag as DisplayNameRowTag;

            treeDisplayNames.BeginUpdate();
            treeDisplayNames.Nodes.Clear();
            // Groups are added in a fixed order (X, Y, M, Program, Variable), and the fallback
            // below selects the first child of whichever group comes first.
            AddDisplayNameTreeGroup(T("DisplayNames.XInputs"), "X", displayNames.X, DisplayXNameCount);
            AddDisplayNameTreeGroup(T("DisplayNames.YOutputs"), "Y", displayNames.Y, Y_IO_STATUS_COUNT);
            AddDisplayNameTreeGroup(T("DisplayNames.Motors"), "M", displayNames.M, DisplayMotorNameCount);
            AddDisplayNameTreeGroup(T("DisplayNames.Programs"), "Program", displayNames.Programs, ProgramSlotCount);
            AddDisplayNameTreeGroup(T("DisplayNames.Variables"), "Variable", displayNames.Variables, ProgramVariableCount);
            treeDisplayNames.CollapseAll();
            treeDisplayNames.EndUpdate();

            // When the old node is found again, TrySelectDisplayNameNode changes the selection and
            // AfterSelect refreshes the editor, so nothing more is needed here.
            if (selectedTag != null && TrySelectDisplayNameNode(selectedTag))
            {
                return;
            }

            if (treeDisplayNames.Nodes.Count > 0)
            {
                treeDisplayNames.Nodes[0].Expand();
                if (treeDisplayNames.Nodes[0].Nodes.Count > 0)
                {
                    // Assigning SelectedNode raises AfterSelect, which loads the editor, so this
                    // path returns without calling LoadSelectedDisplayNameNode itself.
                    treeDisplayNames.SelectedNode = treeDisplayNames.Nodes[0].Nodes[0];
                    return;
                }
            }

            // Reached only when nothing can be selected. Loading with no tagged node clears and
            // disables the editor.
            LoadSelectedDisplayNameNode();
        }

        /// <summary>
        /// Adds one group node with count children keyed prefix+index. For example, prefix "Y" with
        /// count 3 gives Y0, Y1 and Y2. Each child's Name holds the raw key and its Tag holds the
        /// category and key that the editor methods match on.
        /// </summary>
        private void AddDisplayNameTreeGroup(string groupText, string keyPrefix, Dictionary<string, string> names, int count)
        {
            if (treeDisplayNames == null)
            {
                return;
            }

            TreeNode groupNode = new TreeNode(groupText);
            for (int index = 0; index < count; index++)
            {
                string rawKey = $"{keyPrefix}{index}";
                string visibleKey = GetDisplayVisibleKey(keyPrefix, index);
                string name = GetConfiguredDisplayName(names, rawKey);
                // A Program slot whose configured name is the default for that slot is shown
                // blank, so the tree text falls back to the visible key alone. GetDisplayNameByTag
                // applies the same rule so the editor shows the same thing.
                if (string.Equals(keyPrefix, "Program", StringComparison.Ordinal)
                    && IsDefaultProgramSlotDisplayName(index, name))
                {
                    name = string.Empty;
                }

                TreeNode node = new TreeNode(ComposeDisplayText(visibleKey, name))
                {
                    Name = rawKey,
                    Tag = new DisplayNameRowTag(keyPrefix, rawKey)
                };
                groupNode.Nodes.Add(node);
            }

            treeDisplayNames.Nodes.Add(groupNode);
        }

        /// <summary>
        /// Commits the editor first, so text the user typed without changing the selection is still
        /// written into the dictionary before it is saved.
        /// </summary>
        private void SaveDisplayNamesFromTree()
        {
            CommitSelectedDisplayName();

            string defaultPath = GetProjectDefaultFilePath();
            try
            {
                // If the save throws, the in-memory dictionary keeps the committed edit and
                // ApplyDisplayNames is skipped, so the rest of the UI keeps the old names until a
                // later successful save or reload.
                SaveDisplayNamesToFile(defaultPath);
                ApplyDisplayNames();
                SetStatus("显示名称字典已保存到 config_default.json");
            }
            catch (Exception ex)
            {
                MessageBox.Show("显示名称字典保存到 config_default.json 失败: " + ex.Message);
                SetStatus("显示名称字典保存到 config_default.json 失败");
            }
        }

        /// <summary>
        /// Whatever the method name says, the path is always the project default file; no file
        /// chooser is involved.
        /// </summary>
        private void LoadDisplayNamesFromSelectedFile()
        {
            string defaultPath = GetProjectDefaultFilePath();
            try
            {
                LoadDisplayNamesFromFile(defaultPath);
                ApplyDisplayNames();
                SetStatus("显示名称字典已从 config_default.json 加载");
            }
            catch (Exception ex)
            {
                MessageBox.Show("显示名称字典从 config_default.json 加载失败: " + ex.Message);
                SetStatus("显示名称字典从 config_default.json 加载失败");
            }
        }

        /// <summary>
        /// BeforeSelect fires while SelectedNode still points at the old node, which is why the
        /// commit happens here and not in AfterSelect.
        /// </summary>
        private void treeDisplayNames_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            CommitSelectedDisplayName();
        }

        private void treeDisplayNames_AfterSelect(object sender, TreeViewEventArgs e)
        {
            LoadSelectedDisplayNameNode();
        }

        /// <summary>
        /// Writes the editor text back into the dictionary for the selected node and refreshes that
        /// node's label. It does nothing while a load is in progress or when a group node (which
        /// has no tag) is selected.
        /// </summary>
        private void CommitSelectedDisplayName()
        {
            if (_displayNameSelectionLoading)
            {
                return;
            }

            DisplayNameRowTag tag = treeDisplayNames?.SelectedNode?.Tag as DisplayNameRowTag;
            if (tag == null)
            {
                return;
            }

            // The text is trimmed and stored even when empty, so clearing the box stores an empty
            // name rather than removing the key.
            string name = txtSelectedDisplayName.Text.Trim();
            SetDisplayNameByTag(tag, name);
            treeDisplayNames.SelectedNode.Text = ComposeDisplayText(GetDisplayVisibleKey(tag), name);
        }

        /// <summary>
        /// Shows the selected node's key and name in the editor. The flag is raised for the whole
        /// load, and the finally block clears it even if a step throws, so no commit can run
        /// against a half-loaded editor.
        /// </summary>
        private void LoadSelectedDisplayNameNode()
        {
            _displayNameSelectionLoading = true;
            try
            {
                DisplayNameRowTag tag = treeDisplayNames?.SelectedNode?.Tag as DisplayNameRowTag;
                // Group nodes and an empty selection both land here: the editor is cleared and
                // disabled so nothing can be typed against a missing key.
                if (tag == null)
                {
                    lblSelectedDisplayKey.Text = T("DisplayNames.SelectId");
                    txtSelectedDisplayName.Text = string.Empty;
                    txtSelectedDisplayName.Enabled = false;
                    return;
                }

                lblSelectedDisplayKey.Text = GetDisplayVisibleKey(tag);
                txtSelectedDisplayName.Text = GetDisplayNameByTag(tag);
                txtSelectedDisplayName.Enabled = true;
            }
            finally
            {
                _displayNameSelectionLoading = false;
            }
        }

        /// <summary>
        /// Searches only the two tree levels this code builds (groups, then entries), comparing
        /// category and key ordinally. It returns false when the key is no longer present, and the
        /// caller then falls back to the first entry.
        /// </summary>
        private bool TrySelectDisplayNameNode(DisplayNameRowTag tag)
        {
            foreach (TreeNode groupNode in treeDisplayNames.Nodes)
            {
                foreach (TreeNode node in groupNode.Nodes)
                {
                    if (node.Tag is DisplayNameRowTag nodeTag
                        && string.Equals(nodeTag.Category, tag.Category, StringComparison.Ordinal)
                        && string.Equals(nodeTag.Key, tag.Key, StringComparison.Ordinal))
                    {
                        groupNode.Expand();
                        // The names were just loaded: leaving the old node must not commit the
                        // editor's text into them (Mono keeps a cleared tree's SelectedNode).
                        _displayNameSelectionLoading = true;
                        treeDisplayNames.SelectedNode = node;
                        _displayNameSelectionLoading = false;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For a Program key such as "Program3", parses 3 and blanks the name if it equals that
        /// slot's default name. A key that does not parse falls through to the switch and returns
        /// the stored name unchanged. Unknown categories give an empty string.
        /// </summary>
        private string GetDisplayNameByTag(DisplayNameRowTag tag)
        {
            if (string.Equals(tag.Category, "Program", StringComparison.Ordinal)
                && tag.Key.StartsWith("Program", StringComparison.Ordinal)
                && int.TryParse(tag.Key.Substring("Program".Length), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int programIndex))
            {
                string programName = GetConfiguredDisplayName(displayNames.Programs, tag.Key);
                return IsDefaultProgramSlotDisplayName(programIndex, programName) ? string.Empty : programName;
            }

            switch (tag.Category)
            {
                case "X":
                    return GetConfiguredDisplayName(displayNames.X, tag.Key);
                case "Y":
                    return GetConfiguredDisplayName(displayNames.Y, tag.Key);
                case "M":
                    return GetConfiguredDisplayName(displayNames.M, tag.Key);
                case "Program":
                    return GetConfiguredDisplayName(displayNames.Programs, tag.Key);
                case "Variable":
                    return GetConfiguredDisplayName(displayNames.Variables, tag.Key);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The dictionary indexer adds a missing key or overwrites an existing one. An unknown
        /// category is silently ignored, so nothing is stored for it.
        /// </summary>
        private void SetDisplayNameByTag(DisplayNameRowTag tag, string name)
        {
            switch (tag.Category)
            {
                case "X":
                    displayNames.X[tag.Key] = name;
                    break;
                case "Y":
                    displayNames.Y[tag.Key] = name;
                    break;
                case "M":
                    displayNames.M[tag.Key] = name;
                    break;
                case "Program":
                    displayNames.Programs[tag.Key] = name;
                    break;
                case "Variable":
                    displayNames.Variables[tag.Key] = name;
                    break;
            }
        }

        /// <summary>
        /// Builds the label shown for an entry from its prefix and number. Program slots use either
        /// the instruction-test label or the program format, Variables use their own format, and
        /// all other prefixes are plain, such as "M2" for prefix M and index 2.
        /// </summary>
        private string GetDisplayVisibleKey(string keyPrefix, int index)
        {
            if (string.Equals(keyPrefix, "Program", StringComparison.Ordinal))
            {
                return IsProgramTestSlot(index)
                    ? T("Program.InstructionTest")
                    : string.Format(System.Globalization.CultureInfo.InvariantCulture, T("DisplayNames.ProgramFormat"), index);
            }

            if (string.Equals(keyPrefix, "Variable", StringComparison.Ordinal))
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, T("DisplayNames.VariableFormat"), index);
            }

            return $"{keyPrefix}{index}";
        }

        /// <summary>
        /// Same labelling as the index overload, but recovered from a tag by stripping the
        /// "Program" or "Variable" prefix. If the remainder does not parse as a number, the raw
        /// remainder is still passed to the format string instead of failing.
        /// </summary>
        private string GetDisplayVisibleKey(DisplayNameRowTag tag)
        {
            if (string.Equals(tag.Category, "Program", StringComparison.Ordinal))
            {
                string index = tag.Key.StartsWith("Program", StringComparison.Ordinal)
                    ? tag.Key.Substring("Program".Length)
                    : tag.Key;
                if (int.TryParse(index, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int programIndex)
                    && IsProgramTestSlot(programIndex))
                {
                    return T("Program.InstructionTest");
                }

                return string.Format(System.Globalization.CultureInfo.InvariantCulture, T("DisplayNames.ProgramFormat"), index);
            }

            if (string.Equals(tag.Category, "Variable", StringComparison.Ordinal))
            {
                string index = tag.Key.StartsWith("Variable", StringComparison.Ordinal)
                    ? tag.Key.Substring("Variable".Length)
                    : tag.Key;
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, T("DisplayNames.VariableFormat"), index);
            }

            return tag.Key;
        }

        private void InitPixelPulseRatioUi()
        {
            // The group box is built in code at fixed pixel positions and anchored to the
            // top-right of the calibration tab, so it stays aligned with that edge when the form
            // is resized.
            ratioGroupBox = new GroupBox
            {
                Name = "groupPixelPulseRatio",
                Text = "Pixel-Pulse Ratio",
                Size = new Size(340, 165),
                Location = new Point(565, 20),
                Anchor = AnchorStyles.Top | AnchorStyles.Right
            };

            Label lblPixelBase = new Label
            {
                AutoSize = true,
                Location = new Point(10, 28),
                Text = "Pixel Base"
            };

            txtRatioPixels = new TextBox
            {
                Name = "txtRatioPixels",
                Location = new Point(90, 25),
                Size = new Size(110, 23)
            };

            Label lblPulseBase = new Label
            {
                AutoSize = true,
                Location = new Point(10, 58),
                Text = "Pulse Base"
            };

            txtRatioPulses = new TextBox
            {
                Name = "txtRatioPulses",
                Location = new Point(90, 55),
                Size = new Size(110, 23)
            };

            Label lblRatio = new Label
            {
                AutoSize = true,
                Location = new Point(10, 90),
                Text = "Pulse/Pixel"
            };

            lblPulsePerPixelValue = new Label
            {
                AutoSize = true,
                Location = new Point(90, 90),
                Text = "0"
            };

            Button btnApply = new Button
            {
                Name = "btnApplyPixelPulseRatio",
                Text = "应用并保存",
                Size = new Size(80, 25),
                Location = new Point(120, 87)
            };
            // The Apply button always saves to disk; nothing in this group box applies the ratio
            // without saving.
            btnApply.Click += (_, __) => ApplyPixelPulseRatioFromUi(true);

            ratioGroupBox.Controls.Add(lblPixelBase);
            ratioGroupBox.Controls.Add(txtRatioPixels);
            ratioGroupBox.Controls.Add(lblPulseBase);
            ratioGroupBox.Controls.Add(txtRatioPulses);
            ratioGroupBox.Controls.Add(lblRatio);
            ratioGroupBox.Controls.Add(lblPulsePerPixelValue);
            ratioGroupBox.Controls.Add(btnApply);

            tabpageCalib.Controls.Add(ratioGroupBox);
            // Brought to the front so it draws above any designer control that occupies the same
            // area of the tab.
            ratioGroupBox.BringToFront();
            // Runs last, after every field it null-checks has been assigned, so the boxes show the
            // loaded ratio at once.
            UpdateRatioUiFromModel();
        }

        /// <summary>
        /// Formats a device payload in one of two layouts, chosen by length. Byte 0 is the axis
        /// index; an index outside YDirectionAxisNames becomes "Axis" plus the number. Payloads
        /// shorter than 2 bytes, or from 2 to 13 bytes, return false with an empty message.
        /// </summary>
        private static bool TryFormatTestPrecisionResult(byte[] payload, out string message)
        {
            message = string.Empty;
            if (payload == null || payload.Length < 2)
            {
                return false;
            }

            int axis = payload[0];
            string axisName = axis >= 0 && axis < YDirectionAxisNames.Length
                ? YDirectionAxisNames[axis]
                : $"Axis{axis}";
            // Layout of 32 or more bytes: 16-bit total and done counts at 2 and 4, test pulses at
            // 6, then hit count, average and maximum for the early group (10, 12, 16) and the late
            // group (20, 22, 26), and a centre hit count at 30. Each field is passed to the parser
            // in ascending byte order, and bytes past 31 are ignored.
            if (payload.Length >= 32)
            {
                ushort total = ParseUInt16Be(payload[2], payload[3]);
                ushort done = ParseUInt16Be(payload[4], payload[5]);
                uint testPulses = ParseUInt32Be(payload[6], payload[7], payload[8], payload[9]);
                ushort earlyHits = ParseUInt16Be(payload[10], payload[11]);
                uint earlyAvg = ParseUInt32Be(payload[12], payload[13], payload[14], payload[15]);
                uint earlyMax = ParseUInt32Be(payload[16], payload[17], payload[18], payload[19]);
                ushort lateHits = ParseUInt16Be(payload[20], payload[21]);
                uint lateAvg = ParseUInt32Be(payload[22], payload[23], payload[24], payload[25]);
                uint lateMax = ParseUInt32Be(payload[26], payload[27], payload[28], payload[29]);
                ushort centerHits = ParseUInt16Be(payload[30], payload[31]);
                message = $"{axisName}轴TestPrecision {done}/{total}次, Test={testPulses}脉冲: 提前hit {earlyHits}次 平均{earlyAvg} 最大{earlyMax}; 补偿hit {lateHits}次 平均{lateAvg} 最大{lateMax}; 正点hit {centerHits}次";
                return true;
            }

            // Layout of 14 to 31 bytes: byte 1 is a triggered flag, followed by expected and
            // actual pulse counts and a signed error at offsets 2, 6 and 10. The error is read
            // only to be reported when the flag is non-zero.
            if (payload.Length >= 14)
            {
                bool triggered = payload[1] != 0;
                uint expectedPulses = ParseUInt32Be(payload[2], payload[3], payload[4], payload[5]);
                uint actualPulses = ParseUInt32Be(payload[6], payload[7], payload[8], payload[9]);
                int error = ParseInt32Be(payload[10], payload[11], payload[12], payload[13]);
                if (!triggered)
                {
                    message = $"{axisName}轴回程 {actualPulses}/{expectedPulses} 脉冲未触发原点";
                    return true;
                }

                message = $"{axisName}轴触发原点: {actualPulses}/{expectedPulses}, 误差 {error} 脉冲";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Combines two bytes with the first as the high byte. For example, 0x01 and 0x2C give 256
        /// + 44 = 300.
        /// </summary>
        private static ushort ParseUInt16Be(byte b0, byte b1)
        {
            return (ushort)((b0 << 8) | b1);
        }

        /// <summary>
        /// Builds a complete default model from the Default constants. Motors 0 to 7 start at
        /// MotorDefaultRateHz, every per-motor home array has eight cleared entries, and each
        /// physical button starts disabled with its input set to uint.MaxValue.
        /// </summary>
        private MotionSystemConfigModel CreateDefaultMotionSystemConfig()
        {
            return new MotionSystemConfigModel
            {
                StartRateHz = DefaultMotorStartRateHz,
                EndRateHz = DefaultMotorEndRateHz,
                AccelerationStepsPerS2 = DefaultMotorAccelerationStepsPerS2,
                HomeSearchRateHz = DefaultHomeSearchRateHz,
                HomeBackoffRateHz = DefaultHomeBackoffRateHz,
                HomeLatchRateHz = DefaultHomeLatchRateHz,
                ResetRateHz = DefaultResetRateHz,
                HomeInitEnabled = DefaultHomeInitEnabled,
                HomeInitX = DefaultHomeInitX,
                HomeInitY = DefaultHomeInitY,
                HomeInitZ = DefaultHomeInitZ,
                HomeInitR = DefaultHomeInitR,
                RunEndEnabled = DefaultRunEndEnabled,
                RunEndX = DefaultRunEndX,
                RunEndY = DefaultRunEndY,
                RunEndZ = DefaultRunEndZ,
                RunEndR = DefaultRunEndR,
                AxisMaxX = DefaultAxisMaxX,
                AxisMaxY = DefaultAxisMaxY,
                AxisMaxZ = DefaultAxisMaxZ,
                AxisMaxR = DefaultAxisMaxR,
                VisionEnabled = DefaultVisionEnabled,
                ArcAccelerationStepsPerS2 = DefaultArcAccelerationStepsPerS2,
                ArcMaxRateHz = DefaultArcMaxRateHz,
                AxisMaxRateX = DefaultAxisMaxRateX,
                AxisMaxRateY = DefaultAxisMaxRateY,
                AxisMaxRateZ = DefaultAxisMaxRateZ,
                AxisMaxRateR = DefaultAxisMaxRateR,
                CncInterpolationEnabled = DefaultCncInterpolationEnabled,
                RAxisEnabled = DefaultRAxisEnabled,
                RAxisLimitEnabled = DefaultRAxisLimitEnabled,
                AutoMultiAxisResetAfterSystemReset = DefaultAutoMultiAxisResetAfterSystemReset,
                ProtocolPort = DefaultProtocolPort,
                TracePort = DefaultTracePort,
                PulseEquivalentNm = DefaultPulseEquivalentNm,
                RAnglePulseEquivalentX1000 = DefaultRAnglePulseEquivalentX1000,
                Motor0DefaultRateHz = MotorDefaultRateHz,
                Motor1DefaultRateHz = MotorDefaultRateHz,
                Motor2DefaultRateHz = MotorDefaultRateHz,
                Motor3DefaultRateHz = MotorDefaultRateHz,
                Motor4DefaultRateHz = MotorDefaultRateHz,
                Motor5DefaultRateHz = MotorDefaultRateHz,
                Motor6DefaultRateHz = MotorDefaultRateHz,
                Motor7DefaultRateHz = MotorDefaultRateHz,
                MultiAxisAuxMotorDefaultRateHz = new uint[] { 0, 0, 0, 0, MotorDefaultRateHz, MotorDefaultRateHz, MotorDefaultRateHz, MotorDefaultRateHz },
                MotorHomeEnabled = new bool[8],
                MotorHomeRateHz = new uint[8],
                MotorHomeMaxTravel = new uint[8],
                MotorPostResetPosition = new uint[8],
                MultiAxisAuxMotorHomeEnabled = new bool[8],
                MultiAxisAuxMotorHomeRateHz = new uint[8],
                MultiAxisAuxMotorHomeMaxTravel = new uint[8],
                MultiAxisAuxMotorPostResetPosition = new uint[8],
                PhysicalRunResumeEnabled = false,
                PhysicalRunResumeInput = uint.MaxValue,
                PhysicalSoftStopEnabled = false,
                PhysicalSoftStopInput = uint.MaxValue,
                PhysicalHardPauseEnabled = false,
                PhysicalHardPauseInput = uint.MaxValue,
                PhysicalEmergencyResetEnabled = false,
                PhysicalEmergencyResetInput = uint.MaxValue,
                PhysicalButtonInputs = NormalizePhysicalButtonInputs(null),
                PhysicalButtonTypes = NormalizePhysicalButtonTypes(null),
            };
        }

        /// <summary>
        /// Reads one of the eight named per-motor rate properties by index. Any index outside 0 to
        /// 7 returns 0, which NormalizeMotorDefaultRates treats as "not set".
        /// </summary>
        private static uint GetMotorDefaultRateHz(MotionSystemConfigModel config, int motorIndex)
        {
            switch (motorIndex)
            {
                case 0: return config.Motor0DefaultRateHz;
                case 1: return config.Motor1DefaultRateHz;
                case 2: return config.Motor2DefaultRateHz;
                case 3: return config.Motor3DefaultRateHz;
                case 4: return config.Motor4DefaultRateHz;
                case 5: return config.Motor5DefaultRateHz;
                case 6: return config.Motor6DefaultRateHz;
                case 7: return config.Motor7DefaultRateHz;
                default: return 0;
            }
        }

        /// <summary>
        /// Taken by ref so the assignment reaches the caller's variable. An index outside 0 to 7 is
        /// ignored without any error.
        /// </summary>
        private static void SetMotorDefaultRateHz(ref MotionSystemConfigModel config, int motorIndex, uint rateHz)
        {
            switch (motorIndex)
            {
                case 0: config.Motor0DefaultRateHz = rateHz; break;
                case 1: config.Motor1DefaultRateHz = rateHz; break;
                case 2: config.Motor2DefaultRateHz = rateHz; break;
                case 3: config.Motor3DefaultRateHz = rateHz; break;
                case 4: config.Motor4DefaultRateHz = rateHz; break;
                case 5: config.Motor5DefaultRateHz = rateHz; break;
                case 6: config.Motor6DefaultRateHz = rateHz; break;
                case 7: config.Motor7DefaultRateHz = rateHz; break;
            }
        }

        /// <summary>
        /// Repairs a loaded config in place. A zero rate for motors 0 to 7 becomes
        /// MotorDefaultRateHz; for example, Motor3DefaultRateHz = 0 becomes the default, while 1200
        /// is kept. Each array then goes through the shared normalisers.
        /// </summary>
        private static void NormalizeMotorDefaultRates(ref MotionSystemConfigModel config)
        {
            for (int i = 0; i < 8; i++)
            {
                if (GetMotorDefaultRateHz(config, i) == 0)
                {
                    SetMotorDefaultRateHz(ref config, i, MotorDefaultRateHz);
                }
            }

            config.MotorHomeEnabled = NormalizeBoolArray(config.MotorHomeEnabled);
            config.MotorHomeRateHz = NormalizeUIntArray(config.MotorHomeRateHz);
            config.MotorHomeMaxTravel = NormalizeUIntArray(config.MotorHomeMaxTravel);
            config.MotorPostResetPosition = NormalizeUIntArray(config.MotorPostResetPosition);
            config.MultiAxisAuxMotorDefaultRateHz = NormalizeUIntArray(config.MultiAxisAuxMotorDefaultRateHz);
            config.MultiAxisAuxMotorHomeEnabled = NormalizeBoolArray(config.MultiAxisAuxMotorHomeEnabled);
            config.MultiAxisAuxMotorHomeRateHz = NormalizeUIntArray(config.MultiAxisAuxMotorHomeRateHz);
            config.MultiAxisAuxMotorHomeMaxTravel = NormalizeUIntArray(config.MultiAxisAuxMotorHomeMaxTravel);
            config.MultiAxisAuxMotorPostResetPosition = NormalizeUIntArray(config.MultiAxisAuxMotorPostResetPosition);
            // Only auxiliary slots 4 to 7 get a default rate, which matches the default model
            // where slots 0 to 3 are 0. Indexing up to 7 relies on NormalizeUIntArray returning at
            // least eight elements.
            for (int i = 4; i < 8; i++)
            {
                if (config.MultiAxisAuxMotorDefaultRateHz[i] == 0)
                {
                    config.MultiAxisAuxMotorDefaultRateHz[i] = MotorDefaultRateHz;
                }
            }
        }

        /// <summary>
        /// A missing array or an out-of-range index returns MotorDefaultRateHz. A stored value is
        /// returned as it is, even when it is 0.
        /// </summary>
        private static uint GetMultiAxisAuxMotorDefaultRateHz(MotionSystemConfigModel config, int motorIndex)
        {
            if (config.MultiAxisAuxMotorDefaultRateHz == null || motorIndex < 0 || motorIndex >= config.MultiAxisAuxMotorDefaultRateHz.Length)
            {
                return MotorDefaultRateHz;
            }

            return config.MultiAxisAuxMotorDefaultRateHz[motorIndex];
        }

        /// <summary>
        /// In multi-axis mode, motors 0 to 3 are never reported as home-enabled, whatever the
        /// auxiliary array holds. Otherwise the array for the current mode is read, and a null
        /// array or out-of-range index gives false.
        /// </summary>
        private static bool GetModeMotorHomeEnabled(MotionSystemConfigModel config, int motorIndex, bool multiAxisMode)
        {
            if (multiAxisMode && motorIndex < 4)
            {
                return false;
            }

            bool[] source = multiAxisMode ? config.MultiAxisAuxMotorHomeEnabled : config.MotorHomeEnabled;
            return source != null && motorIndex >= 0 && motorIndex < source.Length && source[motorIndex];
        }

        /// <summary>
        /// Picks the auxiliary or normal home-rate table by mode. Unlike the home-enabled getter,
        /// it does not exclude motors 0 to 3 in multi-axis mode. A null table or bad index yields
        /// 0.
        /// </summary>
        private static uint GetModeMotorHomeRateHz(MotionSystemConfigModel config, int motorIndex, bool multiAxisMode)
        {
            uint[] source = multiAxisMode ? config.MultiAxisAuxMotorHomeRateHz : config.MotorHomeRateHz;
            if (source == null || motorIndex < 0 || motorIndex >= source.Length)
            {
                return 0;
            }

            return source[motorIndex];
        }

        /// <summary>
        /// Reads the home maximum travel the same way as the home rate, from the table for the
        /// current mode. A null table or an index outside its bounds returns 0.
        /// </summary>
        private static uint GetModeMotorHomeMaxTravel(MotionSystemConfigModel config, int motorIndex, bool multiAxisMode)
        {
            uint[] source = multiAxisMode ? config.MultiAxisAuxMotorHomeMaxTravel : config.MotorHomeMaxTravel;
            if (source == null || motorIndex < 0 || motorIndex >= source.Length)
            {
                return 0;
            }

            return source[motorIndex];
        }
    }
}
