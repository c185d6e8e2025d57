/*
 * Builds and localizes the motor default-speed grids, the program editor tab, the system monitor
 * grids and the global-variable debug grid, and sends the matching test commands over the serial
 * link. Motor rates are read from column 1 of the active motor grid and shown as a divider and an
 * actual rate. Test, variable-read, write and clear commands each check the connection, build a
 * small byte payload and call SendCommandSync, then report through SetStatus. InitProgramTabUi
 * wires the slot selectors before it selects slot 0, and uses _programSlotSwitching so that
 * selection does not trigger a second slot switch. The usage grid keeps one row per program slot
 * plus a final point-table row, which EnsureProgramUsageGridRows restores before any row is
 * written.
 */
using System.Globalization;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using WinFormsFlowLayoutPanel = System.Windows.Forms.FlowLayoutPanel;

namespace VisionPickPlace;

public partial class MainForm : Form
{
    /// <summary>
    /// Relabels both motor-settings group boxes and their grid headers in the current language; it
    /// does nothing until all four controls exist.
    /// </summary>
    private void ApplyMotorDefaultSpeedLanguage()
    {
        if (_groupBoxGeneralMotorSettings == null || _groupBoxMultiAxisAuxMotorSettings == null ||
            _generalMotorSettingsGrid == null || _multiAxisAuxMotorSettingsGrid == null)
        {
            return;
        }

        _groupBoxGeneralMotorSettings.Text = T("MotorDefaults.Group");
        _groupBoxMultiAxisAuxMotorSettings.Text = T("MotorDefaults.Group");
        string[] headers =
        [
            T("MotorDefaults.Motor"),
            T("MotorDefaults.RequestedRate"),
            T("MotorDefaults.DividerAndActual")
        ];
        // Both grids share the same first three column meanings (motor, requested rate,
        // divider/actual), so one header array serves both.
        for (int i = 0; i < headers.Length; i++)
        {
            _generalMotorSettingsGrid.Columns[i].HeaderText = headers[i];
            _multiAxisAuxMotorSettingsGrid.Columns[i].HeaderText = headers[i];
        }

        ApplyMotorHomeGridHeaders(_generalMotorSettingsGrid);
        ApplyMotorHomeGridHeaders(_multiAxisAuxMotorSettingsGrid);
    }

    /// <summary>
    /// Home-related headers exist only on grids with at least seven columns; narrower grids keep
    /// their first three headers and are left alone here.
    /// </summary>
    private void ApplyMotorHomeGridHeaders(DataGridView grid)
    {
        if (grid.Columns.Count < 7)
        {
            return;
        }

        grid.Columns[3].HeaderText = T("MotorDefaults.HomeEnabled");
        grid.Columns[4].HeaderText = T("MotorDefaults.HomeRate");
        grid.Columns[5].HeaderText = T("MotorDefaults.MaxTravel");
        grid.Columns[6].HeaderText = T("MotorDefaults.PostResetPosition");
    }

    /// <summary>
    /// Returns a localized text for the requested rate, or an invalid-rate text when the rate is
    /// zero or above ProgramRunMotorMaxSpeedHz.
    /// </summary>
    private string FormatMotorDivider(uint requestedRate)
    {
        if (requestedRate == 0 || requestedRate > ProgramRunMotorMaxSpeedHz)
        {
            return T("MotorDefaults.InvalidRate");
        }

        // Integer division picks the divider, with a floor of 2. Say the base were 1,000,000 Hz
        // and the request 300,000 Hz: 1,000,000 / 300,000 = 3, and the actual rate is 1,000,000 /
        // 3 = 333,333 Hz. Because the divider is rounded down, the actual rate is never below the
        // request unless the floor of 2 applies.
        uint divider = Math.Max(2u, MotorPulseBaseFrequencyHz / requestedRate);
        uint actualRate = MotorPulseBaseFrequencyHz / divider;
        return string.Format(CultureInfo.InvariantCulture, T("MotorDefaults.DividerFormat"), MotorPulseBaseFrequencyHz, divider, actualRate);
    }

    /// <summary>
    /// Recomputes the divider cell (column 2) from the rate text in column 1 of the given row.
    /// Non-numeric, negative or empty text shows the invalid-rate message instead.
    /// </summary>
    private void UpdateMotorGridDivider(DataGridView grid, int rowIndex)
    {
        string rateText = Convert.ToString(grid.Rows[rowIndex].Cells[1].Value, CultureInfo.InvariantCulture) ?? string.Empty;
        grid.Rows[rowIndex].Cells[2].Value = uint.TryParse(rateText, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint rateHz)
            ? FormatMotorDivider(rateHz)
            : T("MotorDefaults.InvalidRate");
    }

    /// <summary>
    /// Reads a motor's default rate from whichever grid the current mode shows, and succeeds only
    /// for a parsable rate in 1..ProgramRunMotorMaxSpeedHz.
    /// </summary>
    private bool TryGetMotorDefaultRateFromUi(int motorIndex, out uint rateHz)
    {
        DataGridView? grid = IsMultiAxisInterpolationMode() ? _multiAxisAuxMotorSettingsGrid : _generalMotorSettingsGrid;
        // The multi-axis grid lists motors from index 4 up, so motor 5 maps to row 1 there. Motors
        // 0–3 give a negative row, which the bounds check below rejects.
        int gridRow = IsMultiAxisInterpolationMode() ? motorIndex - 4 : motorIndex;
        rateHz = 0;
        return grid != null &&
               gridRow >= 0 && gridRow < grid.Rows.Count &&
               uint.TryParse(Convert.ToString(grid.Rows[gridRow].Cells[1].Value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out rateHz) &&
               rateHz > 0 && rateHz <= ProgramRunMotorMaxSpeedHz;
    }

    /// <summary>
    /// Falls back to MotorDefaultRateHz whenever the UI value is missing or out of range, so
    /// callers always get a usable rate.
    /// </summary>
    private uint GetMotorDefaultRateFromUiOrDefault(int motorIndex)
    {
        return TryGetMotorDefaultRateFromUi(motorIndex, out uint rateHz) ? rateHz : MotorDefaultRateHz;
    }

    /// <summary>
    /// Starts one motor at its UI default rate. It checks, in order, the motor index against the
    /// mode, the rate, and the connection, and sends nothing if any check fails.
    /// </summary>
    private bool RunMotorDefaultTest(int motorIndex)
    {
        // Only indices 0–7 are accepted. In multi-axis interpolation mode, motors 0–3 are also
        // refused here.
        if (motorIndex < 0 || motorIndex >= 8 || (IsMultiAxisInterpolationMode() && motorIndex < 4))
        {
            SetStatus($"M{motorIndex} 在当前模式下参与插补，不能单独测试");
            return false;
        }

        if (!TryGetMotorDefaultRateFromUi(motorIndex, out uint rateHz))
        {
            MessageBox.Show($"M{motorIndex} 默认速度必须在 1-{ProgramRunMotorMaxSpeedHz} Hz 之间");
            return false;
        }

        if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
        {
            SetStatus($"M{motorIndex} 测试未启动: 机器未连接");
            return false;
        }

        // Payload layout is six bytes: motor index, a fixed 1, then the rate written by
        // WriteUInt32BE into bytes 2–5.
        byte[] payload = new byte[6];
        payload[0] = (byte)motorIndex;
        payload[1] = 1;
        int offset = 2;
        WriteUInt32BE(payload, ref offset, rateHz);

        bool ok = serial.SendCommandSync(0x17, payload, CMD_TIMEOUT_SET_CONFIG_MS);
        SetStatus(ok
            ? $"M{motorIndex} 已按 {rateHz} Hz 设置启动"
            : $"M{motorIndex} 启动失败: {GetSerialSyncErrorText()}");
        return ok;
    }

    /// <summary>
    /// Stops one motor test. Unlike the start path, there is no index or mode check here; only the
    /// connection is checked before sending.
    /// </summary>
    private bool StopMotorDefaultTest(int motorIndex)
    {
        if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
        {
            SetStatus($"M{motorIndex} 测试未停止: 机器未连接");
            return false;
        }

        byte[] payload = [(byte)motorIndex];
        bool ok = serial.SendCommandSync(0x18, payload, CMD_TIMEOUT_SET_CONFIG_MS);
        SetStatus(ok ? $"M{motorIndex} 已停止" : $"M{motorIndex} 停止失败: {GetSerialSyncErrorText()}");
        return ok;
    }

    /// <summary>
    /// Stores the designer group box in the field used by other layout code and hides the
    /// vision-enabled label.
    /// </summary>
    private void InitModeSpecificMotionLayout()
    {
        _groupBoxMultiAxisHomingSettings = groupBoxMultiAxisHomingSettings;
        lblVisionEnabled.Visible = false;
    }

    private static void SetCompactControlBounds(Control control, int x, int y, int width, int height)
    {
        control.SetBounds(x, y, width, height);
    }

    /// <summary>
    /// Places the four axis text boxes in one row, 50 px wide at a 56 px pitch starting at x=470.
    /// The optional enabled checkbox sits 1 px lower to line up with them.
    /// </summary>
    private static void SetAxisRowBounds(TextBox x, TextBox y, TextBox z, TextBox r, CheckBox? enabled, int top)
    {
        x.SetBounds(470, top, 50, 23);
        y.SetBounds(526, top, 50, 23);
        z.SetBounds(582, top, 50, 23);
        r.SetBounds(638, top, 50, 23);
        enabled?.SetBounds(698, top + 1, 70, 21);
    }

    /// <summary>
    /// Sets up the program tab: the type list, usage grid, grid behaviour and event wiring, then
    /// the slot selectors, and finally loads slot 0 into the editor.
    /// </summary>
    private void InitProgramTabUi()
    {
        InitProgramTypeList();
        InitializeProgramUsageGrid();
        dgvProgramSequence.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvProgramSequence.MultiSelect = false;
        dgvProgramSequence.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvProgramPoints.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvProgramPoints.MultiSelect = true;
        dgvProgramPoints.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvProgramParams.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvProgramParams.MultiSelect = false;
        dgvProgramParams.CurrentCellDirtyStateChanged += dgvProgramParams_CurrentCellDirtyStateChanged;
        dgvProgramParams.CellValueChanged += dgvProgramParams_CellValueChanged;
        dgvProgramParams.CellEndEdit += dgvProgramParams_CellEndEdit;
        dgvProgramParams.EditingControlShowing += dgvProgramParams_EditingControlShowing;
        dgvProgramParams.DataError += dgvProgramParams_DataError;
        RegisterProgramGridFullTextToolTips();
        // Changing the selected sequence row rebuilds the parameter grid for that step, and adding
        // or removing rows refreshes the usage monitor.
        dgvProgramSequence.SelectionChanged += (_, _) => RefreshProgramParamGrid();
        dgvProgramSequence.CellEndEdit += dgvProgramSequence_CellEndEdit;
        dgvProgramSequence.RowsAdded += (_, _) => UpdateProgramUsageMonitor();
        dgvProgramSequence.RowsRemoved += (_, _) => UpdateProgramUsageMonitor();
        // Any structural or value change to the points grid goes through OnProgramPointsEdited.
        dgvProgramPoints.RowsAdded += (_, _) => OnProgramPointsEdited();
        dgvProgramPoints.RowsRemoved += (_, _) => OnProgramPointsEdited();
        dgvProgramPoints.CellValueChanged += (_, _) => OnProgramPointsEdited();
        dgvProgramPoints.CellEndEdit += (_, _) => OnProgramPointsEdited();
        // Must run before rbProgram0 is checked below, because it fills _programSelectors and
        // attaches the CheckedChanged handlers that react to that check.
        InitializeProgramSlotSelectors();

        // Preselects the first operation type so the type grid starts with a current row.
        if (dgvProgramTypes.Rows.Count > 0)
        {
            dgvProgramTypes.ClearSelection();
            dgvProgramTypes.Rows[0].Selected = true;
            dgvProgramTypes.CurrentCell = dgvProgramTypes.Rows[0].Cells[colProgramTypeCommand.Name];
        }

        // An empty slot 0 is seeded with the demo program, and the per-slot UI states are rebuilt
        // from the new content.
        if (IsProgramSlotEmpty(_programSlots[0]))
        {
            _programSlots[0] = CreateProgramIoDelayLoopDemoSlotModel();
            ResetAllProgramSlotUiStatesFromContent();
        }

        // The switching flag makes the selector handler skip SwitchActiveProgramSlot while
        // rbProgram0 is checked from code. LoadProgramSlotIntoUi then loads the slot once,
        // explicitly.
        _programSlotSwitching = true;
        rbProgram0.Checked = true;
        _programSlotSwitching = false;
        LoadProgramSlotIntoUi(0);
        UpdateProgramUsageMonitor();
    }

    /// <summary>
    /// Shows each cell's full formatted text as a tooltip on the five program-related grids.
    /// </summary>
    private void RegisterProgramGridFullTextToolTips()
    {
        foreach (DataGridView grid in new[] { dgvProgramTypes, dgvProgramParams, dgvProgramSequence, dgvProgramPoints, dgvInstructionTestSequence })
        {
            grid.ShowCellToolTips = true;
            // Unsubscribing before subscribing keeps a single handler per grid even if this method
            // runs more than once.
            grid.CellToolTipTextNeeded -= ProgramGrid_CellToolTipTextNeeded;
            grid.CellToolTipTextNeeded += ProgramGrid_CellToolTipTextNeeded;
        }
    }

    /// <summary>
    /// Supplies the tooltip from the cell's formatted value. Header cells (index −1) are skipped,
    /// and blank or whitespace-only text yields no tooltip.
    /// </summary>
    private static void ProgramGrid_CellToolTipTextNeeded(object? sender, DataGridViewCellToolTipTextNeededEventArgs e)
    {
        if (sender is not DataGridView grid || e.RowIndex < 0 || e.ColumnIndex < 0)
        {
            return;
        }

        string text = grid.Rows[e.RowIndex].Cells[e.ColumnIndex].FormattedValue?.ToString() ?? string.Empty;
        e.ToolTipText = string.IsNullOrWhiteSpace(text) ? string.Empty : text;
    }

    /// <summary>
    /// Rebuilds the pulse-timing and task-stack monitor grids from scratch. The pulse grid gets one
    /// placeholder row of dashes until real data arrives.
    /// </summary>
    private void InitHomePrecisionMonitorUi()
    {
        dgvPulseIsrStats.Columns.Clear();
        dgvPulseIsrStats.Rows.Clear();
        dgvPulseIsrStats.Columns.Add("LastUs", T("Monitor.Pulse.LastUs"));
        dgvPulseIsrStats.Columns.Add("MaxUs", T("Monitor.Pulse.MaxUs"));
        dgvPulseIsrStats.Columns.Add("Interval", T("Monitor.Pulse.Interval"));
        dgvPulseIsrStats.Columns.Add("Load", T("Monitor.Pulse.Load"));
        dgvPulseIsrStats.Rows.Add("-", "-", "-", "-");

        dgvTaskStackStats.Columns.Clear();
        dgvTaskStackStats.Rows.Clear();
        dgvTaskStackStats.Columns.Add("TaskName", T("Monitor.Stack.Task"));
        dgvTaskStackStats.Columns.Add("StackWords", T("Monitor.Stack.Depth"));
        dgvTaskStackStats.Columns.Add("FreeWords", T("Monitor.Stack.MinFree"));
        dgvTaskStackStats.Columns.Add("UsedWords", T("Monitor.Stack.MaxUsed"));
        // Header texts are set first in the current language, then reapplied by
        // ApplySystemMonitorLanguage, before the global-variable grid is built.
        ApplySystemMonitorLanguage();
        InitializeGlobalVariableDebugGrid();
    }

    /// <summary>
    /// Builds a one-row grid with one unsortable column per program variable, headed V0, V1, … with
    /// the display text as a header tooltip. Every value starts as "0".
    /// </summary>
    private void InitializeGlobalVariableDebugGrid()
    {
        dgvGlobalVariables.Columns.Clear();
        dgvGlobalVariables.Rows.Clear();
        dgvGlobalVariables.SelectionMode = DataGridViewSelectionMode.CellSelect;
        dgvGlobalVariables.MultiSelect = false;
        dgvGlobalVariables.EditMode = DataGridViewEditMode.EditOnEnter;

        for (int i = 0; i < ProgramVariableCount; i++)
        {
            DataGridViewTextBoxColumn column = new()
            {
                Name = $"colGlobalVariable{i}",
                HeaderText = $"V{i}",
                SortMode = DataGridViewColumnSortMode.NotSortable,
                MinimumWidth = 32
            };
            column.HeaderCell.ToolTipText = GetProgramVariableDisplayText(i);
            dgvGlobalVariables.Columns.Add(column);
        }

        // The spread turns the repeated "0" strings into the object array that Rows.Add expects,
        // giving exactly one cell per column.
        dgvGlobalVariables.Rows.Add([.. Enumerable.Repeat<object>("0", ProgramVariableCount)]);
        dgvGlobalVariables.Rows[0].Height = 28;
        dgvGlobalVariables.CurrentCell = dgvGlobalVariables.Rows[0].Cells[0];
    }

    /// <summary>
    /// Reads all program variables from the controller into row 0. When showStatus is false,
    /// failures return false without any status message.
    /// </summary>
    private bool RefreshGlobalVariablesFromMcu(bool showStatus = true)
    {
        if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
        {
            if (showStatus)
            {
                SetStatus("读取全局变量失败: 机器未连接");
            }
            return false;
        }

        byte[] payload = [GlobalVariableDebugReadAction];
        bool ok = serial.SendCommandSync(0x1B, payload, CMD_TIMEOUT_SET_CONFIG_MS);
        if (!ok)
        {
            if (showStatus)
            {
                SetStatus("读取全局变量失败");
            }
            return false;
        }

        // The reply must hold at least 80 bytes before any value is decoded.
        byte[] result = serial.GetLastResultPayloadSnapshot();
        if (result.Length < 80)
        {
            if (showStatus)
            {
                SetStatus($"读取全局变量失败: 数据长度 {result.Length}");
            }
            return false;
        }

        // Recreates the single value row if the grid was cleared, so the writes below have a row
        // to target.
        if (dgvGlobalVariables.Rows.Count == 0)
        {
            dgvGlobalVariables.Rows.Add();
        }

        for (int i = 0; i < ProgramVariableCount; i++)
        {
            // Variable i comes from bytes i*4 to i*4+3 of the reply. For example, V3 is read from
            // offset 12.
            uint value = ParseUInt32Le(result, i * 4);
            dgvGlobalVariables.Rows[0].Cells[i].Value = value.ToString(CultureInfo.InvariantCulture);
        }

        if (showStatus)
        {
            SetStatus("已读取20个全局变量");
        }
        return true;
    }

    /// <summary>
    /// Sends the value in the current cell to the controller, using the cell's column as the
    /// variable index.
    /// </summary>
    private bool WriteSelectedGlobalVariableToMcu()
    {
        if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
        {
            SetStatus("写入全局变量失败: 机器未连接");
            return false;
        }

        // Ending the edit first commits any text still being typed, so Value holds what the user
        // sees.
        dgvGlobalVariables.EndEdit();
        DataGridViewCell? current = dgvGlobalVariables.CurrentCell;
        // Only row 0 holds values, and the column must lie within the variable range.
        if (current == null || current.RowIndex != 0 || current.ColumnIndex < 0 || current.ColumnIndex >= ProgramVariableCount)
        {
            SetStatus("请先选择一个全局变量");
            return false;
        }

        string text = current.Value?.ToString()?.Trim() ?? string.Empty;
        // Negative numbers, decimals and blank text all fail the unsigned parse and are not sent.
        if (!uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint value))
        {
            SetStatus($"V{current.ColumnIndex}数值无效: {text}");
            return false;
        }

        // Six-byte payload: the write action, the variable index, then the value written by
        // WriteUInt32BE into bytes 2–5.
        byte[] payload = new byte[6];
        int offset = 0;
        payload[offset++] = GlobalVariableDebugWriteAction;
        payload[offset++] = (byte)current.ColumnIndex;
        WriteUInt32BE(payload, ref offset, value);

        bool ok = serial.SendCommandSync(0x1B, payload, CMD_TIMEOUT_SET_CONFIG_MS);
        if (!ok)
        {
            SetStatus($"写入V{current.ColumnIndex}失败");
            return false;
        }

        SetStatus($"已写入V{current.ColumnIndex}={value}");
        return true;
    }

    /// <summary>
    /// Asks the controller to zero every variable, and sets the grid cells to "0" only after the
    /// command succeeds.
    /// </summary>
    private bool ClearGlobalVariablesOnMcu()
    {
        if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
        {
            SetStatus("全局变量清零失败: 机器未连接");
            return false;
        }

        byte[] payload = [GlobalVariableDebugClearAction];
        bool ok = serial.SendCommandSync(0x1B, payload, CMD_TIMEOUT_SET_CONFIG_MS);
        if (!ok)
        {
            SetStatus("全局变量清零失败");
            return false;
        }

        for (int i = 0; i < ProgramVariableCount; i++)
        {
            dgvGlobalVariables.Rows[0].Cells[i].Value = "0";
        }

        SetStatus("20个全局变量已全部清零");
        return true;
    }

    /// <summary>
    /// Lays out the usage monitor buttons and builds the usage grid, with one row per program slot
    /// followed by one point-table row.
    /// </summary>
    private void InitializeProgramUsageGrid()
    {
        if (dgvProgramUsage == null)
        {
            return;
        }

        lblProgramUsageTotal.Location = new Point(8, 244);
        if (btnProgramUsageStatFromMcu != null)
        {
            btnProgramUsageStatFromMcu.Location = new Point(830, 8);
            btnProgramUsageStatFromMcu.Size = new Size(140, 28);
            btnProgramUsageStatFromMcu.Text = T("Control.btnProgramUsageStatFromMcu.Text");
        }
        if (btnClearSystemMonitorStats != null)
        {
            btnClearSystemMonitorStats.Location = new Point(980, 8);
            btnClearSystemMonitorStats.Size = new Size(110, 28);
            btnClearSystemMonitorStats.Text = T("Control.btnClearSystemMonitorStats.Text");
        }
        dgvProgramUsage.Columns.Clear();
        dgvProgramUsage.Rows.Clear();
        dgvProgramUsage.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvProgramUsage.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvProgramUsage.MultiSelect = false;
        dgvProgramUsage.Columns.Add(new DataGridViewTextBoxColumn { Name = "colUsageSlot", HeaderText = T("Monitor.ProgramUsage.Slot"), FillWeight = 55F });
        dgvProgramUsage.Columns.Add(new DataGridViewTextBoxColumn { Name = "colUsageName", HeaderText = T("Monitor.ProgramUsage.TaskName"), FillWeight = 110F });
        dgvProgramUsage.Columns.Add(new DataGridViewTextBoxColumn { Name = "colUsageUsed", HeaderText = T("Monitor.ProgramUsage.UsedBytes"), FillWeight = 75F });
        dgvProgramUsage.Columns.Add(new DataGridViewTextBoxColumn { Name = "colUsageCapacity", HeaderText = T("Monitor.ProgramUsage.CapacityBytes"), FillWeight = 80F });
        dgvProgramUsage.Columns.Add(new DataGridViewTextBoxColumn { Name = "colUsageStatus", HeaderText = T("Monitor.ProgramUsage.Status"), FillWeight = 95F });

        // The used-bytes column starts blank, and capacity shows each slot's maximum image size
        // until real usage figures are written.
        for (int slot = 0; slot < ProgramSlotCount; slot++)
        {
            dgvProgramUsage.Rows.Add(
                GetProgramSlotKeyText(slot),
                GetProgramSlotDisplayName(slot),
                "",
                ProgramOpSlotMaxImageSize.ToString(CultureInfo.InvariantCulture),
                T("ProgramUsage.Local"));
        }

        dgvProgramUsage.Rows.Add(
            T("ProgramUsage.PointTable"),
            T("ProgramUsage.GlobalPointTable"),
            "",
            ProgramPointTableMaxImageSize.ToString(CultureInfo.InvariantCulture),
            T("ProgramUsage.Local"));
    }

    /// <summary>
    /// Overwrites one slot's usage row, ignoring indexes outside 0..ProgramSlotCount−1. A blank
    /// name falls back to the slot's default display name.
    /// </summary>
    private void SetProgramUsageGridRow(int slotIndex, string name, int usedBytes, int capacityBytes,
        string status, Color foreColor)
    {
        if (dgvProgramUsage == null || slotIndex < 0 || slotIndex >= ProgramSlotCount)
        {
            return;
        }

        // Restores any missing rows first, so row slotIndex exists even if the grid was cleared.
        EnsureProgramUsageGridRows();
        DataGridViewRow row = dgvProgramUsage.Rows[slotIndex];
        row.Cells["colUsageSlot"].Value = GetProgramSlotKeyText(slotIndex);
        row.Cells["colUsageName"].Value = string.IsNullOrWhiteSpace(name) ? GetDefaultProgramSlotDisplayName(slotIndex) : name.Trim();
        row.Cells["colUsageUsed"].Value = usedBytes.ToString(CultureInfo.InvariantCulture);
        row.Cells["colUsageCapacity"].Value = capacityBytes.ToString(CultureInfo.InvariantCulture);
        row.Cells["colUsageStatus"].Value = status;
        row.DefaultCellStyle.ForeColor = foreColor;
    }

    /// <summary>
    /// Writes the point-table row, which always sits at index ProgramSlotCount right after the slot
    /// rows.
    /// </summary>
    private void SetPointUsageGridRow(int localBytes, int mcuBytes, int capacityBytes, string status, Color foreColor)
    {
        if (dgvProgramUsage == null)
        {
            return;
        }

        EnsureProgramUsageGridRows();
        DataGridViewRow row = dgvProgramUsage.Rows[ProgramSlotCount];
        row.Cells["colUsageSlot"].Value = T("ProgramUsage.PointTable");
        row.Cells["colUsageName"].Value = T("ProgramUsage.GlobalPointTable");
        // Shows a single byte count when local and controller sizes agree; otherwise both values
        // go through the localized format.
        row.Cells["colUsageUsed"].Value = localBytes == mcuBytes
            ? localBytes.ToString(CultureInfo.InvariantCulture)
            : string.Format(CultureInfo.InvariantCulture, T("ProgramUsage.LocalMcuBytesFormat"), localBytes, mcuBytes);
        row.Cells["colUsageCapacity"].Value = capacityBytes.ToString(CultureInfo.InvariantCulture);
        row.Cells["colUsageStatus"].Value = status;
        row.DefaultCellStyle.ForeColor = foreColor;
    }

    /// <summary>
    /// Adds missing slot rows in order, then the point-table row. From an empty grid this adds
    /// ProgramSlotCount slot rows plus one point row.
    /// </summary>
    private void EnsureProgramUsageGridRows()
    {
        if (dgvProgramUsage == null)
        {
            return;
        }

        while (dgvProgramUsage.Rows.Count < ProgramSlotCount)
        {
            int slot = dgvProgramUsage.Rows.Count;
            dgvProgramUsage.Rows.Add(
                GetProgramSlotKeyText(slot),
                GetProgramSlotDisplayName(slot),
                "",
                ProgramOpSlotMaxImageSize.ToString(CultureInfo.InvariantCulture),
                T("ProgramUsage.Local"));
        }

        // The point row is added only when the count equals ProgramSlotCount exactly, so a grid
        // that already has it, or has extra rows, gets no duplicate.
        if (dgvProgramUsage.Rows.Count == ProgramSlotCount)
        {
            dgvProgramUsage.Rows.Add(
                T("ProgramUsage.PointTable"),
                T("ProgramUsage.GlobalPointTable"),
                "",
                ProgramPointTableMaxImageSize.ToString(CultureInfo.InvariantCulture),
                T("ProgramUsage.Local"));
        }
    }

    /// <summary>
    /// Rebuilds the operation-type picker from the fixed list, filtered by the current mode and
    /// vision setting.
    /// </summary>
    private void InitProgramTypeList()
    {
        dgvProgramTypes.Rows.Clear();

        ProgramOperationTypeOption[] all =
        [
            CreateProgramOperationTypeOption("MOVE_POINT_ID"),
            CreateProgramOperationTypeOption("MOVE_XYZR"),
            CreateProgramOperationTypeOption("MOVE_XYZ_WITH_OFFSET"),
            CreateProgramOperationTypeOption("MOVE_RELATIVE"),
            CreateProgramOperationTypeOption("ARC_XY"),
            CreateProgramOperationTypeOption("ELLIPSE_XY"),
            CreateProgramOperationTypeOption("PICK_PLACE"),
            CreateProgramOperationTypeOption("PICK"),
            CreateProgramOperationTypeOption("PLACE"),
            CreateProgramOperationTypeOption("HOME"),
            CreateProgramOperationTypeOption("RESET_AXIS"),
            CreateProgramOperationTypeOption("SET_SPEED_HZ"),
            CreateProgramOperationTypeOption("TEST_PRECISION"),
            CreateProgramOperationTypeOption("REQUEST_ROI_OFFSET"),
            CreateProgramOperationTypeOption("OFFSET_COMPENSATION"),
            CreateProgramOperationTypeOption("IO_WRITE"),
            CreateProgramOperationTypeOption("DELAY_MS"),
            CreateProgramOperationTypeOption("SET_VAR"),
            CreateProgramOperationTypeOption("JUMP"),
            CreateProgramOperationTypeOption("JUMP_IF_INPUT"),
            CreateProgramOperationTypeOption("RUN_MOTOR"),
            CreateProgramOperationTypeOption("SET_MOTOR_SPEED"),
            CreateProgramOperationTypeOption("STOP_MOTOR"),
            CreateProgramOperationTypeOption("RUN_INDEXER"),
            CreateProgramOperationTypeOption("END")
        ];

        bool multiAxisMode = IsMultiAxisInterpolationMode();
        // Vision operations require multi-axis mode and vision enabled. The checkbox wins;
        // _visionEnabled is used only when the checkbox is null.
        bool visionEnabled = multiAxisMode && (checkBoxVisionEnabled?.Checked ?? _visionEnabled);
        foreach (ProgramOperationTypeOption option in all)
        {
            // Outside multi-axis mode, interpolation-only operation types are left out.
            if (!multiAxisMode && MultiAxisInterpolationOperationTypes.Contains(option.Type))
            {
                continue;
            }

            if (!visionEnabled && VisionOperationTypes.Contains(option.Type))
            {
                continue;
            }

            int rowIndex = dgvProgramTypes.Rows.Add(GetProgramOperationDisplayType(option.Type), option.Description);
            // Each row keeps its option object in Tag, so the selected type can be read back
            // without parsing the display text.
            dgvProgramTypes.Rows[rowIndex].Tag = option;
        }
    }

    /// <summary>
    /// Pairs the internal type key with its localized description, looked up under "ProgramOp."
    /// plus the key.
    /// </summary>
    private ProgramOperationTypeOption CreateProgramOperationTypeOption(string type)
    {
        return new ProgramOperationTypeOption(type, T("ProgramOp." + type));
    }

    /// <summary>
    /// Fills the selector array (slots 0–9 plus the test slot), sets up labels and layout, and
    /// attaches the CheckedChanged handlers that switch the active slot.
    /// </summary>
    private void InitializeProgramSlotSelectors()
    {
        _programSelectors[0] = rbProgram0;
        _programSelectors[1] = rbProgram1;
        _programSelectors[2] = rbProgram2;
        _programSelectors[3] = rbProgram3;
        _programSelectors[4] = rbProgram4;
        _programSelectors[5] = rbProgram5;
        _programSelectors[6] = rbProgram6;
        _programSelectors[7] = rbProgram7;
        _programSelectors[8] = rbProgram8;
        _programSelectors[9] = rbProgram9;
        _programSelectors[ProgramTestSlotIndex] = rbProgramTest;
        InitializeProgramSlotSelectorLabelReferences();
        EnsureProgramSlotSelectorLabels();
        WireProgramSlotNameLabelEvents();
        LayoutProgramSlotSelectorVisuals();
        groupBoxSelectProgram.Resize += (_, _) => LayoutProgramSlotSelectorVisuals();

        for (int i = 0; i < ProgramSlotCount; i++)
        {
            // Copies the loop variable so each handler keeps its own slot index.
            int index = i;
            RadioButton? selector = _programSelectors[i];
            if (selector != null)
            {
                selector.CheckedChanged += (_, _) =>
                {
                    // Emphasis is refreshed on both check and uncheck. A slot switch happens only
                    // when the selector becomes checked and no switch from code is in progress.
                    UpdateProgramSlotSelectorEmphasis(index);
                    if (!_programSlotSwitching && _programSelectors[index].Checked)
                    {
                        SwitchActiveProgramSlot(index);
                    }
                };
            }
        }

        // Rebuilds the slot UI states and then refreshes every selector's emphasis, so the display
        // matches the slot contents before any user selection.
        ResetAllProgramSlotUiStatesFromContent();
        for (int i = 0; i < ProgramSlotCount; i++)
        {
            UpdateProgramSlotSelectorEmphasis(i);
        }
    }
}
