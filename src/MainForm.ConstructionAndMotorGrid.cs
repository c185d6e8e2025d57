/*
 * Builds the main window and sets up its operation panel, physical-button type pickers,
 * window-title version and motor default-speed grids. The constructor calls InitializeComponent
 * first, then wires event handlers onto designer controls, skipping any that are null. The version
 * shown in the title comes from the nearest git repository's newest V-prefixed tag, bumped when
 * commits or uncommitted changes follow it, and falls back to the packaged product version. The
 * motor grids commit each edit at once, keep the Actual column in step with the Rate column, and
 * raise the shared dirty indicators unless `_motionSystemUiLoading` is set.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO.Ports;
using System.Net.Http;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TimerLib = System.Threading.Timer;
using Timer = System.Windows.Forms.Timer;
using OpenCvSharp;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        private AffineData affineData = new AffineData();
        private Dictionary<string, Action> buttonClickHandlers = new();
        private DateTime _homeCommandStartedUtc = DateTime.MinValue;
        private Rectangle selectedBaseRoiRect = Rectangle.Empty;
        /// <summary>
        /// Fixed length of 16 slots; each entry stays null until assigned.
        /// </summary>
        private readonly Mat[] calibImgs = new Mat[16];
        private Mat cameraMatrix = new Mat();
        private Mat distCoeffs = new Mat();
        private List<Mat> objPtsList = new List<Mat>();
        private List<Mat> imgPtsList = new List<Mat>();

        private List<VisionROIDefine> _roiDefines = new List<VisionROIDefine>();
        private BindingList<VisionROIDefine> roiList = new BindingList<VisionROIDefine>();
        private BindingSource bsRoi = new BindingSource();
        private BindingSource bsRule = new BindingSource();
        private MachinePosition machinePos = new MachinePosition();
        /// <summary>
        /// The heartbeat byte buffers and the I/O status arrays below are allocated once at fixed
        /// sizes and then reused, so the same array instances last for the life of the form.
        /// </summary>
        private readonly byte[] heartbeatYBytes = new byte[HEARTBEAT_IO_GROUP_BYTES];
        private readonly byte[] heartbeatXBytes = new byte[HEARTBEAT_IO_GROUP_BYTES];
        private DateTime lastHeartbeatLocalTime = DateTime.MinValue;
        private readonly Button[] yStateButtons = new Button[Y_IO_STATUS_COUNT];
        /// <summary>
        /// Index-aligned with yStateButtons: entry i holds the active flag for button i. The motor
        /// button arrays follow the same pairing.
        /// </summary>
        private readonly bool[] yStateButtonActive = new bool[Y_IO_STATUS_COUNT];
        private readonly CheckBox[] xStateCheckBoxes = new CheckBox[X_IO_STATUS_COUNT];
        private readonly Button[] motorStateButtons = new Button[DisplayMotorNameCount];
        private readonly bool[] motorStateButtonActive = new bool[DisplayMotorNameCount];
        private PixelPulseRatioConfig pixelPulseRatio = PixelPulseRatioConfig.CreateDefault();
        private DisplayNameConfig displayNames = DisplayNameConfig.CreateDefault();
        /// <summary>
        /// The ordinal comparer makes text-resource keys match case-sensitively and the same in
        /// every culture.
        /// </summary>
        private Dictionary<string, UiTextEntry> uiTextResources = new(StringComparer.Ordinal);
        /// <summary>
        /// Filled at construction with ProgramSlotCount default models, so any slot index from 0 to
        /// ProgramSlotCount - 1 is valid before any program is loaded.
        /// </summary>
        private readonly List<ProgramSlotModel> _programSlots = Enumerable.Range(0, ProgramSlotCount)
            .Select(_ => CreateDefaultProgramSlotModel())
            .ToList();
        private readonly List<ProgramPointFileItem> _programPoints = new();
        /// <summary>
        /// Starts at -1, which lies outside every valid grid row index.
        /// </summary>
        private int _programParamSourceRowIndex = -1;
        private readonly HashSet<int> _programLabelMismatchSlots = new();
        /// <summary>
        /// Maps a slot index to the set of row indices in that slot that are flagged as label
        /// mismatches.
        /// </summary>
        private readonly Dictionary<int, HashSet<int>> _programLabelMismatchRowsBySlot = new();
        private readonly HashSet<int> _programPointLabelMismatchRows = new();
        private readonly RadioButton[] _programSelectors = new RadioButton[ProgramSlotCount];
        private readonly System.Windows.Forms.Label[] _programSelectorNameLabels = new System.Windows.Forms.Label[ProgramSlotCount];
        private readonly System.Windows.Forms.Label[] _programSelectorStatusLabels = new System.Windows.Forms.Label[ProgramSlotCount];
        private readonly ProgramSlotUiState[] _programSlotUiStates = new ProgramSlotUiState[ProgramSlotCount];
        private readonly Dictionary<byte, ushort> _taskStackBaselineFreeWords = new();
        private string _lastVisionInitError = string.Empty;

        private Timer timerUI = new Timer();

        public MainForm()
        {
            // Must run first, because every later call and handler reads controls that the
            // designer code creates.
            InitializeComponent();
            EnsureOperationPanelEntryButton();
            ApplyVersionToWindowTitle();
            ApplyBranding();
            InitPhysicalButtonTypeUi();
            // The general and multi-axis auxiliary motor grids exist only once this returns,
            // before the layout and dirty-tracking setup that follows.
            InitMotorDefaultSpeedUi();
            InitModeSpecificMotionLayout();
            if (checkBoxRAxisEnabled != null)
            {
                checkBoxRAxisEnabled.CheckedChanged += (_, _) => UpdateRAxisLimitVisibility();
            }
            if (checkBoxVisionEnabled != null)
            {
                // Switching vision on or off changes which program types are listed, so the list
                // and the parameter grid are rebuilt together.
                checkBoxVisionEnabled.CheckedChanged += (_, _) =>
                {
                    // Reload the program list and refresh the active type block.
                    InitProgramTypeList();
                    RefreshProgramParamGrid();
                };
            }
            if (radioButtonMultiAxisInterpolationMode != null)
            {
                // These are read-only indicators and avoid being clicked accidentally.
                radioButtonGeneralMode.AutoCheck = false;
                radioButtonMultiAxisInterpolationMode.AutoCheck = false;
                radioButtonMultiAxisInterpolationMode.CheckedChanged += (_, _) => OnMotionSystemModeChanged();
            }
            if (tabControlSystemModeSettings != null)
            {
                // Changing the settings sub-tab while values are being loaded in code must not
                // recompute the dirty state, so the handler returns early during loading.
                tabControlSystemModeSettings.SelectedIndexChanged += (_, _) =>
                {
                    if (_motionSystemUiLoading)
                        return;

                    UpdateMotionSystemDirtyIndicators();
                };
            }
            if (tabMain != null)
            {
                tabMain.SelectedIndexChanged += (_, _) =>
                {
                    // When the user opens the system configuration tab, it always starts on the
                    // common settings page.
                    if (ReferenceEquals(tabMain.SelectedTab, tabSysConfig))
                        ShowCommonSystemSettingsTab();
                };
            }
            // Re-runs the program tab layout on every resize, using whichever motion mode is
            // active at that moment.
            tabpageProgram.Resize += (_, _) => ApplyProgramTabModeLayout(IsMultiAxisInterpolationMode());
            ApplyMotionSystemModeLayout();
            InitMotionSystemDirtyTracking();
            BindMyButtons();
            ApplyPhysicalSystemButtonText();
            InitProgramTabUi();
            InitHomePrecisionMonitorUi();
        }

        private void EnsureOperationPanelEntryButton()
        {
            EnsureOperationPanelForm();
        }

        private void EnsureOperationPanelForm()
        {
            // The property pattern fails on null as well as on a disposed form, so a panel the
            // user has closed is replaced by a fresh instance.
            if (_operationPanelForm is { IsDisposed: false })
            {
                return;
            }

            _operationPanelForm = new OperationPanelForm();
        }

        private Button[] GetTaskPageGlobalButtons()
        {
            return new[]
            {
                btnSystemStart,
                btnSystemHardStop,
                btnSystemSoftStop,
                btnSystemHardPause,
                btnSystemSoftPause,
                btnSystemSoftReset,
                btnProgramRunReset
            };
        }

        private Button[] GetOperationPanelButtons()
        {
            // Returns an empty array while no panel exists, so callers can concatenate or
            // enumerate without a null check.
            return _operationPanelForm?.OperationButtons ?? Array.Empty<Button>();
        }

        private void ShowOperationPanel()
        {
            EnsureOperationPanelForm();

            // Text and counters are refreshed before Show so the panel never appears with stale
            // values. Passing this as owner keeps the panel above the main form.
            var form = _operationPanelForm;
            form.Text = T("OperationPanel.Title");
            ApplyOperationPanelButtonText();
            UpdateCounterDisplay();
            form.Show(this);
            form.Activate();
        }

        private void LayoutOperationPanelEntryButton()
        {
            if (groupBox1 == null)
                return;

            if (btnOpenOperationPanel == null)
                return;

            // The global buttons that sit directly inside groupBox1 are hidden; buttons with any
            // other parent are left as they are.
            foreach (var button in GetTaskPageGlobalButtons().Concat(GetOperationPanelButtons()))
            {
                if (ReferenceEquals(button.Parent, groupBox1))
                    button.Visible = false;
            }

            groupBox1.Text = T("Control.groupBoxOperation.Text");
            btnTaskPageMultiAxisReset.Text = GetAxisResetButtonText();
            SetControlText(btnTaskPageSystemReset, "Control.lblPhysicalSystemResetButton.Text");

            // For example, with a client width of 300, width is 276 and halfWidth is 134. The
            // reset buttons then start at x 12 and x 154 on one row, and the entry button spans
            // 276 pixels on the row below. Both values have floors, so a very narrow box still
            // gets buttons of at least 150 and 80 pixels.
            int width = Math.Max(150, groupBox1.ClientSize.Width - 24);
            int halfWidth = Math.Max(80, (width - 8) / 2);
            // Only ever grows the box, making room for the two button rows at y 28 and y 66.
            groupBox1.Height = Math.Max(groupBox1.Height, 108);
            btnTaskPageMultiAxisReset.Visible = true;
            btnTaskPageSystemReset.Visible = true;
            btnTaskPageMultiAxisReset.SetBounds(12, 28, halfWidth, 30);
            btnTaskPageSystemReset.SetBounds(12 + halfWidth + 8, 28, halfWidth, 30);
            btnOpenOperationPanel.Text = T("Control.btnOpenOperationPanel.Text");
            btnOpenOperationPanel.Visible = true;
            btnOpenOperationPanel.SetBounds(12, 66, width, 30);
        }

        private void ApplyOperationPanelButtonText()
        {
            SetControlText(btnOperationRun, "Control.lblPhysicalRunButton.Text");
            SetControlText(btnOperationSingleRun, "Control.lblPhysicalSingleRunButton.Text");
            SetControlText(btnOperationRunResume, "Control.lblPhysicalRunResumeButton.Text");
            SetControlText(btnOperationHardStop, "Control.lblPhysicalHardStopButton.Text");
            SetControlText(btnOperationSoftStop, "Control.lblPhysicalSoftStopButton.Text");
            SetControlText(btnOperationHardPause, "Control.lblPhysicalHardPauseButton.Text");
            SetControlText(btnOperationSoftPause, "Control.lblPhysicalSoftPauseButton.Text");
            SetControlText(btnOperationResume, "Control.lblPhysicalResumeButton.Text");
            SetControlText(btnOperationSystemReset, "Control.lblPhysicalSystemResetButton.Text");
            SetControlText(btnOperationRunSoftPauseResume, "Control.lblPhysicalRunSoftPauseResumeButton.Text");
            SetControlText(btnOperationRunPauseResume, "Control.lblPhysicalRunPauseResumeButton.Text");
            SetControlText(btnOperationHardStopReset, "Control.lblPhysicalHardStopResetButton.Text");
            SetControlText(btnOperationHardPauseResume, "Control.lblPhysicalHardPauseResumeButton.Text");
            // Only this button and the panel form are null-checked here; the counter labels are
            // touched only once a panel instance exists.
            if (btnOperationMultiAxisReset != null)
                btnOperationMultiAxisReset.Text = GetAxisResetButtonText();
            if (_operationPanelForm != null)
            {
                _operationPanelForm.lblCounterTotalTitle.Text = T("Counter.Total");
                _operationPanelForm.lblCounterFromTitle.Text = T("Counter.From");
                _operationPanelForm.btnOperationResetCount.Text = T("Control.btnTaskPageResetCount.Text");
            }
        }

        private void ApplyVersionToWindowTitle()
        {
            string version = GetApplicationDisplayVersion();
            if (!string.IsNullOrWhiteSpace(version))
            {
                // Appends to the designer title, so for version 1.06 a title "X" becomes "X
                // V1.06". An empty version leaves the title unchanged.
                Text = $"{Text} V{version}";
            }
        }

        private void ApplyBranding()
        {
            Icon? icon = AppBranding.LoadIcon();
            // If no icon loads, the icon set in the designer stays.
            if (icon != null)
            {
                Icon = icon;
            }
        }

        private void InitPhysicalButtonTypeUi()
        {
            var combos = GetPhysicalButtonTypeCombos();

            // Positions in the combo array are matched against MomentaryOnlyPhysicalButtonIndices
            // by index, so reordering GetPhysicalButtonTypeCombos changes which buttons are locked
            // to momentary.
            for (int i = 0; i < combos.Length; i++)
            {
                FillPhysicalButtonTypeCombo(combos[i], PhysicalButtonTypeMomentary, IsMomentaryOnlyPhysicalButtonIndex(i));
            }
        }

        private ComboBox[] GetPhysicalButtonTypeCombos()
        {
            // The order of this array is significant: each index is the one checked against
            // MomentaryOnlyPhysicalButtonIndices.
            return new[]
            {
                comboRunBtnType,
                comboPhysicalHardStopBtnType,
                comboPhysicalSoftStopBtnType,
                comboPhysicalHardPauseBtnType,
                comboPhysicalSoftPauseBtnType,
                comboPhysicalResumeBtnType,
                comboPhysicalSystemResetBtnType,
                comboPhysicalRunSoftPauseResumeBtnType,
                comboPhysicalRunPauseResumeBtnType,
                comboPhysicalHardStopResetBtnType,
                comboPhysicalHardPauseResumeBtnType,
                comboPhysicalMultiAxisResetBtnType,
                comboPhysicalRunResumeBtnType,
                comboPhysicalSingleRunBtnType
            };
        }

        private static bool IsMomentaryOnlyPhysicalButtonIndex(int index)
        {
            return Array.IndexOf(MomentaryOnlyPhysicalButtonIndices, index) >= 0;
        }

        private void FillPhysicalButtonTypeCombo(
            ComboBox? combo,
            uint selectedType,
            bool lockedToMomentary)
        {
            if (combo == null)
                return;

            // Items are rebuilt from translated text, so this also serves as a refresh after a
            // language change. Item 0 is always Momentary, and item 1 is Hold when present.
            combo.Items.Clear();
            combo.Items.Add(T("PhysicalButtonType.Momentary"));
            if (!lockedToMomentary)
            {
                combo.Items.Add(T("PhysicalButtonType.Hold"));
            }

            // A locked combo is forced to Momentary whatever value was requested, then disabled
            // and removed from the tab order so it cannot change.
            SelectPhysicalButtonTypeCombo(combo, lockedToMomentary ? PhysicalButtonTypeMomentary : selectedType);
            combo.Enabled = !lockedToMomentary;
            combo.TabStop = !lockedToMomentary;
        }

        private static void SelectPhysicalButtonTypeCombo(ComboBox? combo, uint type)
        {
            if (combo == null)
                return;

            // Hold selects index 1 only when that item exists. Any other value, or Hold on a
            // locked combo with a single item, selects index 0.
            combo.SelectedIndex = type == PhysicalButtonTypeHold && combo.Items.Count > 1 ? 1 : 0;
        }

        private static uint GetSelectedPhysicalButtonType(ComboBox? combo)
        {
            // Only index 1 reads as Hold. Index 0, no selection (-1) and a null combo all read as
            // Momentary.
            return combo?.SelectedIndex == 1 ? PhysicalButtonTypeHold : PhysicalButtonTypeMomentary;
        }
        private static bool PhysicalButtonTypeComboEquals(ComboBox? combo, uint expected)
        {
            uint actualType = GetSelectedPhysicalButtonType(combo);
            // Normalises the expected value the same way, so any value other than Hold compares as
            // Momentary.
            uint expectedType = expected == PhysicalButtonTypeHold ? PhysicalButtonTypeHold : PhysicalButtonTypeMomentary;
            return actualType == expectedType;
        }
        private static string GetApplicationDisplayVersion()
        {
            // The packaged version is the fallback for every git step that fails: no repository,
            // git not runnable, or no parsable tag.
            string packagedVersion = GetPackagedApplicationVersion();
            string? repoRoot = FindGitRepositoryRoot();
            if (string.IsNullOrWhiteSpace(repoRoot))
            {
                return packagedVersion;
            }

            // The tags are listed newest first by version sort, so the first line that parses is
            // the highest matching version.
            if (!TryRunGit(repoRoot, new[] { "tag", "--list", "V[0-9]*", "--sort=-v:refname" }, out string tagOutput))
            {
                return packagedVersion;
            }

            string? latestTag = tagOutput
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim())
                .FirstOrDefault(line => TryParseVersionTag(line, out _, out _, out _));

            if (string.IsNullOrWhiteSpace(latestTag) ||
                !TryParseVersionTag(latestTag, out int major, out int minor, out int minorWidth))
            {
                return packagedVersion;
            }

            // Worked example: with latest tag V1.05, a clean tree and no later commits give
            // "1.05". Commits after the tag give "1.06". Uncommitted changes give "1.06*", whether
            // or not there are commits.
            bool hasDirtyWorktree = IsGitWorkingTreeDirty(repoRoot);
            bool hasCommitsAfterTag = HasGitCommitsAfterTag(repoRoot, latestTag);
            if (hasDirtyWorktree || hasCommitsAfterTag)
            {
                string version = FormatVersion(major, minor + 1, minorWidth);
                return hasDirtyWorktree ? version + "*" : version;
            }

            return FormatVersion(major, minor, minorWidth);
        }

        private static string GetPackagedApplicationVersion()
        {
            // Drops anything after the first '+', so "1.2.3+abc" becomes "1.2.3". An empty result
            // falls back to AppFallbackVersion.
            string rawVersion = Application.ProductVersion.Split(new[] { '+' }, 2)[0].Trim();
            return string.IsNullOrWhiteSpace(rawVersion)
                ? AppFallbackVersion
                : rawVersion;
        }

        private static string? FindGitRepositoryRoot()
        {
            // Each candidate directory is walked up to the filesystem root. The first ancestor
            // containing a .git entry wins, whether that entry is a directory or a file.
            foreach (string? candidateRoot in new[] { AppContext.BaseDirectory, Application.StartupPath, Environment.CurrentDirectory })
            {
                if (string.IsNullOrWhiteSpace(candidateRoot))
                    continue;

                DirectoryInfo? dir = new DirectoryInfo(candidateRoot);
                while (dir != null)
                {
                    string gitPath = Path.Combine(dir.FullName, ".git");
                    if (Directory.Exists(gitPath) || File.Exists(gitPath))
                    {
                        return dir.FullName;
                    }

                    dir = dir.Parent;
                }
            }

            return null;
        }

        private static bool TryParseVersionTag(string text, out int major, out int minor, out int minorWidth)
        {
            major = 0;
            minor = 0;
            minorWidth = 2;

            // Only two-part tags match, with an optional V in either case. For example, "V1.05"
            // parses, while "V1.2.3" and "1.05-rc" are rejected.
            Match match = Regex.Match(text.Trim(), @"^V?(?<major>\d+)\.(?<minor>\d+)$", RegexOptions.IgnoreCase);
            if (!match.Success)
                return false;

            // NumberStyles.None accepts digits only, and a value too large for int makes TryParse
            // fail, so such tags are treated as unparsable.
            if (!int.TryParse(match.Groups["major"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out major) ||
                !int.TryParse(match.Groups["minor"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out minor))
            {
                return false;
            }

            // Keeps the digit count of the minor part so formatting preserves leading zeros. For
            // example, "05" gives width 2, so a bump to 6 prints as "06".
            minorWidth = Math.Max(1, match.Groups["minor"].Value.Length);
            return true;
        }

        private static string FormatVersion(int major, int minor, int minorWidth)
        {
            // Formatting uses the invariant culture, so the separator is always '.'. A minor value
            // with more digits than minorWidth is printed in full, so 99 + 1 at width 2 gives
            // "100".
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", major, minor.ToString($"D{minorWidth}", CultureInfo.InvariantCulture));
        }
        private static bool IsGitWorkingTreeDirty(string repoRoot)
        {
            // Any porcelain output counts as dirty. If git fails, the tree is reported as clean.
            return TryRunGit(repoRoot, new[] { "status", "--porcelain" }, out string output) &&
                   !string.IsNullOrWhiteSpace(output);
        }
        private static bool HasGitCommitsAfterTag(string repoRoot, string latestTag)
        {
            // Counts the commits reachable from HEAD but not from the tag. Failure or unparsable
            // output counts as no commits.
            if (!TryRunGit(repoRoot, new[] { "rev-list", $"{latestTag}..HEAD", "--count" }, out string output))
            {
                return false;
            }

            return int.TryParse(output.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int count) && count > 0;
        }
        private static bool TryRunGit(string repoRoot, IEnumerable<string> arguments, out string output)
        {
            // Output is set even when the call then returns false, so callers must check the
            // return value before using it.
            output = string.Empty;

            try
            {
                // The shell is bypassed so output can be redirected, and no console window is
                // shown.
                using var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "git",
                        WorkingDirectory = repoRoot,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                    }
                };

                // Each argument is quoted; backslashes before a quote or at the end are doubled.
                process.StartInfo.Arguments = string.Join(" ", new[] { "-c", $"safe.directory={repoRoot}" }.Concat(arguments)
                    .Select(a => "\"" + Regex.Replace(a, @"(\\*)(""|\z)", m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Length > 0 ? "\\\"" : "")) + "\""));

                // Both streams are read to the end before waiting, and stderr is read only to
                // drain it.
                if (!process.Start())
                {
                    return false;
                }

                output = process.StandardOutput.ReadToEnd();
                _ = process.StandardError.ReadToEnd();
                // Waits at most 1500 ms for exit. On timeout the process is killed, any error from
                // the kill is ignored, and the call reports failure.
                if (!process.WaitForExit(1500))
                {
                    try { process.Kill(); } catch { }
                    return false;
                }

                // A non-zero exit code is a failure even if some output was captured. Any
                // exception, for example when git cannot be started, also returns false.
                return process.ExitCode == 0;
            }
            catch
            {
                return false;
            }
        }
        private void InitMotorDefaultSpeedUi()
        {
            _groupBoxGeneralMotorSettings = groupBoxGeneralMotorSettings;
            _generalMotorSettingsGrid = CreateMotorSettingsGrid(includeHomeColumns: false);
            // The general grid gets one row per axis 0 to 7. The auxiliary grid below gets rows
            // only for axes 4 to 7, so its row 0 stands for axis 4.
            for (int axis = 0; axis < 8; axis++)
            {
                // Each row starts with the display name, the default rate as invariant text, and
                // the divider text derived from that rate, in column order Motor, Rate, Actual.
                _generalMotorSettingsGrid.Rows.Add(
                    GetMotorDisplayText(axis),
                    MotorDefaultRateHz.ToString(CultureInfo.InvariantCulture),
                    FormatMotorDivider(MotorDefaultRateHz));
            }
            _groupBoxGeneralMotorSettings.Controls.Add(_generalMotorSettingsGrid);

            _groupBoxMultiAxisAuxMotorSettings = groupBoxMultiAxisAuxMotorSettings;
            _multiAxisAuxMotorSettingsGrid = CreateMotorSettingsGrid(includeHomeColumns: false);
            for (int axis = 4; axis < 8; axis++)
            {
                _multiAxisAuxMotorSettingsGrid.Rows.Add(
                    GetMotorDisplayText(axis),
                    MotorDefaultRateHz.ToString(CultureInfo.InvariantCulture),
                    FormatMotorDivider(MotorDefaultRateHz));
            }
            _groupBoxMultiAxisAuxMotorSettings.Controls.Add(_multiAxisAuxMotorSettingsGrid);

            // Applied after both grids exist, because it sets text on them.
            ApplyMotorDefaultSpeedLanguage();
        }

        private System.Windows.Forms.DataGridView CreateMotorSettingsGrid(bool includeHomeColumns)
        {
            var grid = new System.Windows.Forms.DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                MultiSelect = false,
                SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect,
                AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = SystemColors.Window,
                BorderStyle = BorderStyle.FixedSingle,
                ColumnHeadersHeight = 28,
                RowTemplate = { Height = 26 }
            };

            // Column order is fixed, and the handlers below address columns by index: 0 Motor, 1
            // Rate, 2 Actual, then 3 to 6 for the home columns. Only Rate and the home columns
            // accept edits.
            grid.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn
            {
                Name = "Motor",
                ReadOnly = true,
                FillWeight = 165,
                MinimumWidth = 150
            });
            grid.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn
            {
                Name = "Rate",
                FillWeight = 85,
                MinimumWidth = 80
            });
            grid.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn
            {
                Name = "Actual",
                ReadOnly = true,
                FillWeight = 165,
                MinimumWidth = 150
            });
            // With home columns added, the grid has seven columns. That count is what the
            // home-cell logic checks before acting.
            if (includeHomeColumns)
            {
                grid.Columns.Add(new System.Windows.Forms.DataGridViewCheckBoxColumn
                {
                    Name = "HomeEnabled",
                    FillWeight = 68,
                    MinimumWidth = 65
                });
                grid.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn
                {
                    Name = "HomeRate",
                    FillWeight = 90,
                    MinimumWidth = 85
                });
                grid.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn
                {
                    Name = "MaxTravel",
                    FillWeight = 108,
                    MinimumWidth = 100
                });
                grid.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn
                {
                    Name = "PostResetPosition",
                    FillWeight = 108,
                    MinimumWidth = 100
                });
            }

            // Committing as soon as a cell is dirty makes CellValueChanged fire straight away, for
            // example on each checkbox click, instead of only when the cell loses focus.
            grid.CurrentCellDirtyStateChanged += (_, _) =>
            {
                if (grid.IsCurrentCellDirty)
                    grid.CommitEdit(System.Windows.Forms.DataGridViewDataErrorContexts.Commit);
            };
            grid.CellValueChanged += (_, e) => OnMotorSettingsGridCellValueChanged(grid, e.RowIndex, e.ColumnIndex);
            // Errors from bad cell values are suppressed, so invalid input does not throw an
            // exception.
            grid.DataError += (_, e) => e.ThrowException = false;

            return grid;
        }

        private void OnMotorSettingsGridCellValueChanged(
            System.Windows.Forms.DataGridView grid,
            int rowIndex,
            int columnIndex)
        {
            // Values written in code while loading must not trigger divider updates or dirty
            // flags.
            if (_motionSystemUiLoading)
                return;
            // Row index -1 is the header row and carries no data.
            if (rowIndex < 0)
                return;

            // An edit to Rate recomputes the read-only Actual column for that row.
            if (columnIndex == 1)
                UpdateMotorGridDivider(grid, rowIndex);
            // The home-enable toggle, column 3, is handled only on the general or auxiliary grid,
            // and only when that grid has the seven home columns.
            if (grid.Columns.Count >= 7 &&
                (ReferenceEquals(grid, _generalMotorSettingsGrid) ||
                 ReferenceEquals(grid, _multiAxisAuxMotorSettingsGrid)) &&
                columnIndex == 3)
            {
                UpdateMotorHomeCellState(grid, rowIndex);
            }
            UpdateMotionSystemDirtyIndicators();
        }

        private void UpdateGeneralMotorHomeCellState(int rowIndex)
        {
            UpdateMotorHomeCellState(_generalMotorSettingsGrid, rowIndex);
        }

        private void UpdateMultiAxisAuxMotorHomeCellState(int rowIndex)
        {
            UpdateMotorHomeCellState(_multiAxisAuxMotorSettingsGrid, rowIndex);
        }

        private void UpdateMotorHomeCellState(System.Windows.Forms.DataGridView? grid, int rowIndex)
        {
            // Out-of-range rows and grids without home columns are ignored, so this can be called
            // on any motor grid.
            if (grid == null || rowIndex < 0 || rowIndex >= grid.Rows.Count || grid.Columns.Count < 7)
                return;

            DataGridViewRow row = grid.Rows[rowIndex];
            // A null cell counts as not enabled.
            bool enabled = Convert.ToBoolean(row.Cells[3].Value ?? false, CultureInfo.InvariantCulture);
            for (int column = 4; column <= 6; column++)
            {
                if (!enabled)
                {
                    // Before showing the not-applicable text, the real value is stashed in the
                    // cell's Tag. The stash is skipped when the cell already shows that text, so
                    // calling this twice never overwrites the saved value with the placeholder.
                    string currentText = Convert.ToString(row.Cells[column].Value, CultureInfo.InvariantCulture) ?? string.Empty;
                    if (!string.Equals(currentText, T("MotorDefaults.NotApplicable"), StringComparison.Ordinal))
                        row.Cells[column].Tag = currentText;
                    row.Cells[column].Value = T("MotorDefaults.NotApplicable");
                }
                else if (string.Equals(Convert.ToString(row.Cells[column].Value, CultureInfo.InvariantCulture),
                    T("MotorDefaults.NotApplicable"), StringComparison.Ordinal))
                {
                    // Re-enabling restores the stashed value. Without one, HomeRate (column 4)
                    // copies the row's Rate value, and MaxTravel and PostResetPosition get "0".
                    string? storedText = row.Cells[column].Tag as string;
                    row.Cells[column].Value = !string.IsNullOrWhiteSpace(storedText)
                        ? storedText
                        : column == 4
                            ? Convert.ToString(row.Cells[1].Value, CultureInfo.InvariantCulture)
                            : "0";
                }
                // Read-only state and greyed colours follow the enable flag for all three home
                // cells, including ones whose value did not change.
                row.Cells[column].ReadOnly = !enabled;
                row.Cells[column].Style.BackColor = enabled
                    ? SystemColors.Window
                    : SystemColors.Control;
                row.Cells[column].Style.ForeColor = enabled
                    ? SystemColors.WindowText
                    : SystemColors.GrayText;
            }
        }
    }
}
