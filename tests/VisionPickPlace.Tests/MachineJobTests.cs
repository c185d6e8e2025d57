/*
 * Tests that drive MainForm through its own controls, private fields and private methods, which
 * the shared helpers reach by name through Field and Call. Pump waits up to the given milliseconds
 * for a condition, and PumpFor keeps the form running for a fixed time. Each test opens a
 * connected form, usually waits for the startup load of machine data, acts, and closes the form in
 * finally. TypeOnMachineConsole drives the machine side with commands such as unplug and err;
 * tests that raise an error type err 0 again at the end so it does not reach later tests. xUnit
 * runs the Machine collection one test at a time, so these tests never share the machine at once.
 */
using System.Collections;
using System.Reflection;
using System.Threading;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// The jobs a user does first: start the program, connect, watch the machine's live state, switch
/// outputs and motors, and move the machine. Each runs through the program's own buttons and
/// handlers against the stand-ins (run through stubs/run.sh).
/// </summary>
[Collection("Machine")]
public class MachineJobTests
{
    [Fact]
    public void StartWritesTheDataFilesAndShowsTheVersionInTheTitle()
    {
        // Deleting the settings and text files first means that finding them afterwards proves the
        // start wrote them.
        string dataDir = AppPaths.DataDirectory;
        Directory.CreateDirectory(dataDir);
        string settingsPath = Path.Combine(dataDir, "ui_settings.json");
        string textPath = Path.Combine(dataDir, "ui_text.json");
        string ratioPath = Path.Combine(dataDir, "default_pixel_pulse_ratio.json");
        File.Delete(settingsPath);
        File.Delete(textPath);
        // A ratio file with a zero pixel base is a bad value: the start keeps the defaults.
        File.WriteAllText(ratioPath, "{\"PixelBase\":0,\"PulseBase\":500}");

        MainForm form = ShowConnectedForm();
        try
        {
            string version = (string)Call(form, "GetApplicationDisplayVersion");
            Assert.False(string.IsNullOrWhiteSpace(version));
            Assert.Equal("VisionPickPlace V" + version, form.Text);

            Assert.Contains("zh-CN", File.ReadAllText(settingsPath));
            Assert.Contains("\"Control.btnProgramRunReset.Text\"", File.ReadAllText(textPath));
            // The ratio file with a zero pixel base was rejected, so the ratio stays at the
            // default 1.0 / 1.0.
            Assert.Equal(1.0, (double)Call(form, "GetPulsePerPixelRatio"));
        }
        finally
        {
            CloseForm(form);
            // Removing the bad ratio file keeps it from being read by later starts.
            File.Delete(ratioPath);
        }
    }

    [Fact]
    public void ConnectionComesBackAfterTheCableIsUnplugged()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            var connection = (ToolStripStatusLabel)Field(form, "tsLblMachineConn");
            Assert.Equal("机器: 已连接 /dev/ttyUSB0", connection.Text);

            TypeOnMachineConsole("unplug");
            // After unplug, the label must change within 5 s and the serial object must report
            // itself disconnected.
            Pump(() => connection.Text == "机器: 未连接", 5000);
            Assert.False(IsConnected(Field(form, "serial")));
            // A click while the cable is out sends nothing and says why.
            Click(((Button[])Field(form, "yStateButtons"))[10]);
            Assert.Equal("Device not connected, please connect the machine first", ((ToolStripStatusLabel)Field(form, "tsLblStatus")).Text);

            // The manager finds the machine again by itself; the heartbeats come back.
            DateTime dropped = DateTime.Now;
            Pump(() => connection.Text == "机器: 已连接 /dev/ttyUSB0", 15000);
            Pump(() => (DateTime)Field(form, "lastHeartbeatLocalTime") > dropped, 5000);
            // The slots are loaded once per run; a reconnect keeps what is shown.
            Assert.False((bool)Field(form, "_startupMcuLoadInProgress"));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void MachineSystemErrorShowsInTheStatusBarAndPromptsOnce()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            var lcState = (ToolStripStatusLabel)Field(form, "tsLblLcState");
            List<string> prompts = AnswerDialogs(() =>
            {
                TypeOnMachineConsole("err 7");
                Pump(() => lcState.Text == "SysError=7", 5000);
                // Later heartbeats carry the same code and must not prompt again.
                PumpFor(1000);
            });
            // Filtering on the prefix ignores other dialogs. Expecting exactly one text proves
            // that the repeated heartbeats with code 7 did not prompt again.
            Assert.Equal(new[] { "MCU error: 7" }, prompts.Where(text => text.StartsWith("MCU error")).ToArray());

            TypeOnMachineConsole("err 0");
            // err 0 clears the code, and the LC state label goes back to empty.
            Pump(() => lcState.Text.Length == 0, 5000);
        }
        finally
        {
            // Cleared again here so that an assertion failing earlier still leaves the machine
            // without an error.
            TypeOnMachineConsole("err 0");
            CloseForm(form);
        }
    }

    [Fact]
    public void CountersFollowTheMachineAndResetCountStartsFromZero()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            // The machine counts while a slot runs, so slot 0 gets a program and is started.
            var args = new object[] { CreateProgramSlot("DELAY_MS", "delay_ms", "500"), null, null };
            Assert.True((bool)Call(form, "TryBuildProgramSlotImage", args), (string)args[2]);
            Assert.True((bool)Call(form, "TrySendProgramSlotImage", 0, (byte[])args[1]));
            Assert.True((bool)Call(form, "SendProgramControlCommand", CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_SLOT, new byte[] { 0 }, 2000));

            var panel = (OperationPanelForm)Field(form, "_operationPanelForm");
            int startTotal = (int)Field(form, "heartbeatTotalCount");
            Pump(() => (int)Field(form, "heartbeatTotalCount") > startTotal, 10000);
            int total = (int)Field(form, "heartbeatTotalCount");
            // The total on the panel must equal the form's own heartbeat count once a new count
            // has arrived.
            Assert.Equal(total.ToString(), panel.lblCounterTotalValue.Text);

            Click(panel.btnOperationResetCount);
            // The reset shows 0 at once, without waiting for the machine.
            Assert.Equal("0", panel.lblCounterFromValue.Text);
            int resetAt = (int)Field(form, "heartbeatTotalCount");
            // The machine moved its own base: the next count shows as 1 since the reset.
            Pump(() => (int)Field(form, "heartbeatTotalCount") > resetAt, 10000);
            int now = (int)Field(form, "heartbeatTotalCount");
            // For example, if resetAt is 40 and the next heartbeat reports 41, From shows 1 and
            // Total shows 41.
            Assert.Equal((now - resetAt).ToString(), panel.lblCounterFromValue.Text);
            Assert.Equal(now.ToString(), panel.lblCounterTotalValue.Text);
        }
        finally
        {
            // A hard stop ends the running slot so it does not keep counting into other tests.
            Call(form, "SendSystemShortCommand", CMD_ID_SHORT.HOST_CMD_SYSTEM_HARD_STOP, "立刻停机");
            CloseForm(form);
        }
    }

    [Fact]
    public void MultiAxisModeKeepsY0ReadOnlyAndMotorButtonsRunAndStop()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            var status = (ToolStripStatusLabel)Field(form, "tsLblStatus");
            var yButtons = (Button[])Field(form, "yStateButtons");
            var yActive = (bool[])Field(form, "yStateButtonActive");
            var motorButtons = (Button[])Field(form, "motorStateButtons");
            var motorActive = (bool[])Field(form, "motorStateButtonActive");
            List<string> prompts = AnswerDialogs(() =>
            {
                SwitchMode(form, multiAxis: true);

                // Y0-Y3 are the axis direction outputs: nothing goes to the machine.
                Click(yButtons[0]);
                Assert.Equal("Y0 在多轴插补模式下为轴方向输出，不能切换", status.Text);
                // PumpFor leaves time for any reply; the button still being inactive afterwards
                // shows that no output was switched.
                PumpFor(600);
                Assert.False(yActive[0]);

                Click(motorButtons[0]);
                Assert.Equal("M0 在当前模式下参与插补，不能单独测试", status.Text);
                Assert.False(motorActive[0]);

                Click(motorButtons[5]);
                // The frequency between this prefix and suffix comes from the settings, so only
                // the two ends are checked.
                Assert.StartsWith("M5 已按 ", status.Text);
                Assert.EndsWith(" Hz 设置启动", status.Text);
                Assert.True(motorActive[5]);
                Click(motorButtons[5]);
                Assert.Equal("M5 已停止", status.Text);
                Assert.False(motorActive[5]);

                // An empty default speed is refused before anything is sent.
                var auxGrid = (DataGridView)Field(form, "_multiAxisAuxMotorSettingsGrid");
                // Index 6 - 4 picks M6's row, because this grid's rows start at M4; column 1 holds
                // the default speed.
                auxGrid.Rows[6 - 4].Cells[1].Value = string.Empty;
                Click(motorButtons[6]);
                Assert.False(motorActive[6]);
                // The status bar still shows the earlier M5 text, so the refusal went only to a
                // dialog, whose text is checked after the block.
                Assert.Equal("M5 已停止", status.Text);
                // Restoring a valid speed keeps the grid usable after this test.
                auxGrid.Rows[6 - 4].Cells[1].Value = "4000";
            });
            Assert.Contains(prompts, text => text.StartsWith("M6 默认速度必须在 1-"));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void JogAndMoveToSelectedPointMoveTheMachine()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            SwitchMode(form, multiAxis: true);
            object pos = Field(form, "machinePos");
            var jog = (Jog)Field(form, "jogProgram");
            int startX = Axis(pos, "X");
            int startY = Axis(pos, "Y");

            // One step (1000 pulses) from where the machine stands.
            Click((Button)Field(jog, "btnXPlus"));
            // One step moves X alone; Y must stay where it was.
            Pump(() => Axis(pos, "X") == startX + 1000 && Axis(pos, "Y") == startY, 5000);

            var grid = (DataGridView)Field(form, "dgvProgramPoints");
            var add = (Button)form.Controls.Find("btnProgramPointAdd", true).Single();
            Click(add);
            // Two rows are added so that row index 1 exists for the target point.
            Click(add);
            SetPoint(form, grid, 1, "5000", "3000", "200", "0");
            Click((Button)Field(form, "btnProgramMoveToSelectedPoint"));
            Pump(() => Axis(pos, "X") == 5000 && Axis(pos, "Y") == 3000 && Axis(pos, "Z") == 200 && Axis(pos, "R") == 0, 5000);

            // A jog past zero shows the negative position the machine reports.
            ((NumericUpDown)Field(jog, "nudStep")).Value = 6000;
            Click((Button)Field(jog, "btnXMinus"));
            // From X = 5000, a step of 6000 gives 5000 - 6000 = -1000, and the next plus step
            // returns to 5000.
            Pump(() => Axis(pos, "X") == -1000, 5000);
            Click((Button)Field(jog, "btnXPlus"));
            Pump(() => Axis(pos, "X") == 5000, 5000);

            // A negative coordinate is refused and the machine stays where it is.
            SetPoint(form, grid, 0, "-100", "0", "0", "0");
            List<string> prompts = AnswerDialogs(() => Click((Button)Field(form, "btnProgramMoveToSelectedPoint")));
            // Row index 0 is shown as row 1 in the message, and all four coordinates are listed.
            Assert.Equal(new[] { "点表第 1 行坐标不能为负数: X=-100, Y=0, Z=0, R=0" }, prompts.ToArray());
            PumpFor(600);
            // After the refusal and a 600 ms wait, X is still at its last position.
            Assert.Equal(5000, Axis(pos, "X"));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void HomingAndSystemResetButtonsReachTheMachine()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            var status = (ToolStripStatusLabel)Field(form, "tsLblStatus");
            object pos = Field(form, "machinePos");
            AnswerDialogs(() =>
            {
                SwitchMode(form, multiAxis: true);
                Click((Button)Field((Jog)Field(form, "jogProgram"), "btnYPlus"));
                // Moving Y away from zero first gives the reset something to home.
                Pump(() => Axis(pos, "Y") > 0, 5000);

                // Multi-axis reset homes all four axes with command 10.
                Click((Button)Field(form, "btnTaskPageMultiAxisReset"));
                Pump(() => status.Text == "Home completed", 10000);
                Pump(() => Axis(pos, "X") == 0 && Axis(pos, "Y") == 0 && Axis(pos, "Z") == 0 && Axis(pos, "R") == 0, 5000);

                // A system reset clears the machine's error and reloads the machine data.
                TypeOnMachineConsole("err 9");
                Pump(() => Convert.ToInt32(Field(form, "heartbeatSysError")) == 9, 5000);
                var texts = new List<string>();
                // Every status text is collected because the reload messages replace each other
                // quickly; looking only at the current text could miss the ones asserted below.
                status.TextChanged += (_, _) => texts.Add(status.Text);
                Click((Button)Field(form, "btnTaskPageSystemReset"));
                Pump(() => texts.Any(text => text.StartsWith("全部读取完成")), 30000);
                Pump(() => !(bool)Field(form, "_startupMcuLoadInProgress"), 30000);
                Pump(() => Convert.ToInt32(Field(form, "heartbeatSysError")) == 0, 5000);
                Assert.Contains("系统复位已执行，正在重新加载机器数据", texts);

                // Outside multi-axis mode the button only explains itself.
                SwitchMode(form, multiAxis: false);
                Click((Button)Field(form, "btnTaskPageMultiAxisReset"));
                // Back in single mode the button only sets this text and sends nothing.
                Assert.Equal("多轴复位仅在插补模式下可用", status.Text);
            });
        }
        finally
        {
            // Cleared here too, so a failure partway through does not leave error 9 on the
            // machine.
            TypeOnMachineConsole("err 0");
            CloseForm(form);
        }
    }

    /// <summary>
    /// Sets one point-table row. The cell names come from the form's column fields, so the helper
    /// follows any renamed column.
    /// </summary>
    private static void SetPoint(MainForm form, DataGridView grid, int row, string x, string y, string z, string r)
    {
        DataGridViewRow point = grid.Rows[row];
        point.Cells[((DataGridViewColumn)Field(form, "colProgramPointY")).Name].Value = y;
        point.Cells[((DataGridViewColumn)Field(form, "colProgramPointZ")).Name].Value = z;
        point.Cells[((DataGridViewColumn)Field(form, "colProgramPointR")).Name].Value = r;
        // X is typed into the cell editor; ending the edit commits it.
        grid.CurrentCell = point.Cells[((DataGridViewColumn)Field(form, "colProgramPointX")).Name];
        Assert.True(grid.BeginEdit(true));
        grid.EditingControl.Text = x;
        grid.NotifyCurrentCellDirty(true);
        grid.EndEdit();
        // The cell holding the typed string shows that EndEdit committed the editor text.
        Assert.Equal(x, grid.CurrentCell.Value);
    }
}
