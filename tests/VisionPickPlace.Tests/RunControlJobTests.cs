/*
 * Drives MainForm's run-control, global-variable and system-monitor buttons and checks the
 * per-slot UI states, the status-bar text and the monitor grids that result. Private fields and
 * methods are reached by reflection through the TestSupport helpers. Most tests open a connected
 * form, load slot 0 with a one-delay program through PutSlotZeroOnMachineAndEditor so the run
 * buttons have something to run, and close the form in a finally block. Machine behaviour such as
 * muting replies, denying runs or raising errors is switched with TypeOnMachineConsole and
 * switched back afterwards, so later tests in the "Machine" collection start from a normal
 * machine.
 */
using System.Collections;
using System.Threading;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// Run control (program tab and operation panel), the global variables and the system monitor,
/// driven through their buttons against the machine stand-in (run through stubs/run.sh).
/// </summary>
[Collection("Machine")]
public class RunControlJobTests
{
    [Fact]
    public void ProgramTabButtonsRunPauseResumeStepAndStopTheActiveSlot()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            PutSlotZeroOnMachineAndEditor(form);
            // The array is indexed by slot number; State compares each element's ToString, so the
            // expected values are enum member names such as "Running".
            var states = (Array)Field(form, "_programSlotUiStates");

            Click(Btn(form, "btnProgramRunSingle"));
            // Running is polled here and not asserted at once, so the test does not depend on when
            // the new state is set.
            Pump(() => State(states, 0) == "Running", 5000);

            // The pause shows once the machine's heartbeat reports the slot paused.
            Click(Btn(form, "btnProgramRunPause"));
            Pump(() => State(states, 0) == "Paused", 5000);

            // Run/resume on a paused slot resumes it.
            Click(Btn(form, "btnProgramRunSingle"));
            // The resume status text is checked at once, but the Running state is again waited
            // for.
            Assert.Equal("任务0已继续运行", StatusText(form));
            Pump(() => State(states, 0) == "Running", 5000);

            // Unlike the pause above, the soft pause sets Paused within the click handler, so it
            // is asserted without polling.
            Click(Btn(form, "btnProgramRunSoftPause"));
            Assert.Equal("Paused", State(states, 0));

            // Stopping from Paused goes straight to Stopped without waiting for the machine.
            Click(Btn(form, "btnProgramRunStop"));
            Assert.Equal("Stopped", State(states, 0));

            // A single step on the stopped slot is checked only by its status text; the slot state
            // is not asserted.
            Click(Btn(form, "btnProgramRunSingleStep"));
            Assert.Equal("任务0已单步执行", StatusText(form));

            // The slot is started again so the hard stop is tested from Running and not from
            // Stopped.
            Click(Btn(form, "btnProgramRunSingle"));
            Pump(() => State(states, 0) == "Running", 5000);
            Click(Btn(form, "btnProgramRunHardStop"));
            Assert.Equal("Stopped", State(states, 0));
            Assert.Equal("任务0已执行立刻停机", StatusText(form));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void OperationPanelRunsPausesResumesStopsAndResetsTheCount()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            PutSlotZeroOnMachineAndEditor(form);
            var states = (Array)Field(form, "_programSlotUiStates");

            // The panel form is created by this click and kept by MainForm in _operationPanelForm,
            // which is how the test reaches it.
            Click(Btn(form, "btnOpenOperationPanel"));
            var panel = (OperationPanelForm)Field(form, "_operationPanelForm");
            Assert.True(panel.Visible);

            // The panel's run/resume sets Running within the handler, with no polling.
            Click(Btn(form, "btnOperationRunResume"));
            Assert.Equal("Running", State(states, 0));
            Assert.StartsWith("已连续运行/继续", StatusText(form));

            // The machine counts while a slot runs; the count restarts from zero, the total stays.
            Pump(() => (int)Field(form, "heartbeatTotalCount") > (int)Field(form, "heartbeatCountFrom"), 8000);
            // The reset comes only after the total has moved past the baseline, so the reset
            // visibly changes something.
            Click(Btn(form, "btnOperationResetCount"));
            Assert.Equal("计数已清零，总数保持不变", StatusText(form));
            // The reset works by raising the baseline heartbeatCountFrom to the current total, not
            // by clearing the total; for example, a total of 12 leaves both fields at 12.
            Assert.Equal((int)Field(form, "heartbeatTotalCount"), (int)Field(form, "heartbeatCountFrom"));

            // The hold-to-pause button: pressed pauses, released resumes.
            Button holdPause = Btn(form, "btnOperationHardPauseResume");
            // OnMouseDown and OnMouseUp are raised separately because a Click would press and
            // release in one step and never show the held state.
            Mouse(holdPause, "OnMouseDown");
            Assert.Equal("Paused", State(states, 0));
            Mouse(holdPause, "OnMouseUp");
            Assert.Equal("Running", State(states, 0));

            Click(Btn(form, "btnOperationSoftPause"));
            Pump(() => State(states, 0) == "Paused", 5000);
            Click(Btn(form, "btnOperationResume"));
            Pump(() => State(states, 0) == "Running", 5000);

            // A pause the machine does not answer leaves the slot running.
            TypeOnMachineConsole("mute on");
            // The pause lets the console line take effect before the next button press.
            PumpFor(300);
            // This toggle would pause a running slot, but with the machine silent no reply comes
            // and the state stays Running.
            Click(Btn(form, "btnOperationRunPauseResume"));
            Assert.Equal("Running", State(states, 0));
            TypeOnMachineConsole("mute off");
            PumpFor(300);

            // The heartbeat never reports a slot stopped: the stop marks it, so it can run again.
            Click(Btn(form, "btnOperationHardStop"));
            // The status text confirms that the panel's hard stop stops every task and motor, not
            // only slot 0.
            Assert.Equal("已执行立刻停机，全部任务和电机已停止", StatusText(form));
            Assert.Equal("Stopped", State(states, 0));
            // The program tab's run starts the slot again right away, which works only because the
            // stop marked it Stopped.
            Click(Btn(form, "btnProgramRunSingle"));
            Assert.Equal("Running", State(states, 0));
            // The soft stop also marks the slot Stopped within its handler.
            Click(Btn(form, "btnOperationSoftStop"));
            Assert.Equal("Stopped", State(states, 0));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void OperationPanelRunLeavesTheInstructionTestSlotAlone()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            PutSlotZeroOnMachineAndEditor(form);
            var states = (Array)Field(form, "_programSlotUiStates");
            // The test page's 下载 puts a program in the instruction-test slot.
            Click(Btn(form, "btnInstructionTestInsert"));
            // AnswerDialogs collects the text of every dialog the action raises; an empty list
            // means the download finished without a prompt.
            Assert.Empty(AnswerDialogs(() => Click(Btn(form, "btnInstructionTestDownload"))));

            Click(Btn(form, "btnOpenOperationPanel"));
            // This is the run-only button, as opposed to the run/resume button pressed further
            // down.
            Click(Btn(form, "btnOperationRun"));
            Assert.StartsWith("已运行", StatusText(form));
            // The wait gives heartbeats time to arrive, so a slot started by mistake would show as
            // Running.
            PumpFor(600);
            Assert.Equal("Running", State(states, 0));
            // Index 10 is the instruction-test slot that the test name refers to; the run must not
            // start it.
            Assert.NotEqual("Running", State(states, 10));
            Click(Btn(form, "btnOperationRunResume"));
            Assert.StartsWith("已连续运行/继续", StatusText(form));
            // The hard stop leaves the machine idle for the tests that follow.
            Click(Btn(form, "btnOperationHardStop"));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void DeniedRunsShowTheMachinesReasonUntilTheSystemIsReset()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            PutSlotZeroOnMachineAndEditor(form);
            var states = (Array)Field(form, "_programSlotUiStates");

            // A run interlock on the machine (a button held down).
            TypeOnMachineConsole("deny 1");
            // Sleep is enough here because only the machine has to apply the console line; the
            // form needs no message pumping.
            Thread.Sleep(300);
            Click(Btn(form, "btnProgramRunSingle"));
            // The status text carries the reason the machine sent with its denial.
            Assert.Equal("运行被互锁禁止：有按钮正在按下", StatusText(form));
            Assert.NotEqual("Running", State(states, 0));
            // The interlock is lifted before the error is raised, so the next denial can come only
            // from the system error.
            TypeOnMachineConsole("deny off");

            // A system error: the heartbeat prompts once, then runs are denied until a reset.
            List<string> prompts = AnswerDialogs(() =>
            {
                // A non-zero error code makes the heartbeat report a system error.
                TypeOnMachineConsole("err 3");
                // The form's heartbeatSysError field turns from NoError to the reported error once
                // a heartbeat carrying it arrives.
                Pump(() => Field(form, "heartbeatSysError").ToString() != "NoError", 5000);
            });
            // Although many heartbeats carry the error, exactly one prompt is raised.
            Assert.Single(prompts);
            Click(Btn(form, "btnOperationRunResume"));
            Assert.Equal("系统需要复位后才能运行", StatusText(form));

            // The stop-and-reset button: pressed stops, released resets and reloads the machine data.
            Button stopReset = Btn(form, "btnOperationHardStopReset");
            // Pressing alone performs the hard stop; the reset waits for the release.
            Mouse(stopReset, "OnMouseDown");
            Assert.Equal("已执行立刻停机，全部任务和电机已停止", StatusText(form));
            Mouse(stopReset, "OnMouseUp");
            // Right after the release the status reports that the machine data is being reloaded.
            Assert.Equal("系统复位已执行，正在重新加载机器数据", StatusText(form));
            // All three conditions are required: the error is cleared, the reload message is gone
            // and the startup load has finished, so the next run starts on the reloaded data; the
            // wait is up to 30 s because the reload reads the machine data again.
            Pump(() => Field(form, "heartbeatSysError").ToString() == "NoError"
                && StatusText(form) != "系统复位已执行，正在重新加载机器数据"
                && !(bool)Field(form, "_startupMcuLoadInProgress"), 30000);

            Click(Btn(form, "btnOperationRunResume"));
            // After the reset the same button that was refused now starts slot 0.
            Assert.Equal("Running", State(states, 0));
            Click(Btn(form, "btnOperationHardStop"));
        }
        finally
        {
            // These run in finally so that a failed assertion still leaves the shared machine
            // without an interlock or an error.
            TypeOnMachineConsole("deny off");
            TypeOnMachineConsole("err 0");
            CloseForm(form);
        }
    }

    [Fact]
    public void GlobalVariablesAreWrittenReadBackAndCleared()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            ShowMonitorTab(form);
            // Variables sit in row 0 with the column index equal to the variable number, so V1 is
            // cell 1 and V3 is cell 3.
            var grid = (DataGridView)Field(form, "dgvGlobalVariables");

            EnterVariable(grid, 1, "42");
            Click(Btn(form, "btnGlobalVariableWrite"));
            Assert.Equal("已写入V1=42", StatusText(form));
            // 4000000000 is above int.MaxValue but below uint.MaxValue, so this write shows that
            // values are taken as unsigned 32-bit numbers.
            EnterVariable(grid, 3, "4000000000");
            Click(Btn(form, "btnGlobalVariableWrite"));
            Assert.Equal("已写入V3=4000000000", StatusText(form));

            // A value typed but not written is replaced by the machine's on read.
            EnterVariable(grid, 1, "7");
            // The read replaces the unwritten 7 in V1 with the machine's 42.
            Click(Btn(form, "btnGlobalVariablesRead"));
            // The read covers 20 variables, as the status text states.
            Assert.Equal("已读取20个全局变量", StatusText(form));
            Assert.Equal("42", grid.Rows[0].Cells[1].Value);
            Assert.Equal("4000000000", grid.Rows[0].Cells[3].Value);

            Click(Btn(form, "btnGlobalVariablesClear"));
            Assert.Equal("20个全局变量已全部清零", StatusText(form));
            EnterVariable(grid, 3, "5");
            Click(Btn(form, "btnGlobalVariablesRead"));
            // The clear zeroes the variables on the machine, so the 5 typed into V3 is overwritten
            // by the read and V1 reads 0 as well.
            Assert.Equal("0", grid.Rows[0].Cells[1].Value);
            Assert.Equal("0", grid.Rows[0].Cells[3].Value);
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void GlobalVariableWriteRefusesTextThatIsNoUnsignedNumber()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            ShowMonitorTab(form);
            var grid = (DataGridView)Field(form, "dgvGlobalVariables");
            // 9 is written first so the later read can show that none of the bad values reached
            // the machine.
            EnterVariable(grid, 2, "9");
            Click(Btn(form, "btnGlobalVariableWrite"));

            // The bad inputs are a negative number, an empty string, uint.MaxValue + 1 and a
            // decimal; each is refused.
            foreach (string bad in new[] { "-5", "", "4294967296", "1.5" })
            {
                EnterVariable(grid, 2, bad);
                Click(Btn(form, "btnGlobalVariableWrite"));
                // The status text is the refusal message with the raw input appended, so the empty
                // case ends right after the colon.
                Assert.Equal("V2数值无效: " + bad, StatusText(form));
            }

            // Nothing was sent: the machine still holds 9.
            Click(Btn(form, "btnGlobalVariablesRead"));
            // V2 still reads 9, which confirms that no refused value was sent.
            Assert.Equal("9", grid.Rows[0].Cells[2].Value);
            // The clear leaves the machine's variables at zero for later tests.
            Click(Btn(form, "btnGlobalVariablesClear"));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void MonitorStatsAreReadAndClearedAndPrecisionReportsShow()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            PutSlotZeroOnMachineAndEditor(form);
            ShowMonitorTab(form);
            var isr = (DataGridView)Field(form, "dgvPulseIsrStats");
            var stacks = (DataGridView)Field(form, "dgvTaskStackStats");

            // The form asks the machine for its monitor statistics and fills both grids from the
            // reply.
            Click(Btn(form, "btnProgramUsageStatFromMcu"));
            Assert.Equal("系统监控统计已从MCU获取", StatusText(form));
            // "150 tick" is the value the machine reports for the first ISR row in column 2.
            Assert.Equal("150 tick", isr.Rows[0].Cells[2].Value);
            // The command task, the heartbeat task, then one task per slot holding a program.
            var taskNames = stacks.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value).ToList();
            // The first two rows are the command and heartbeat tasks, and slot 0's task is present
            // because slot 0 now holds a program.
            Assert.Equal(new[] { "garriro_cmd", "garriro_hb" }, taskNames.Take(2));
            Assert.Contains("garriro_p0", taskNames);

            Click(Btn(form, "btnClearSystemMonitorStats"));
            // The clear is followed by a new count, so the grid shows the machine's figures again
            // and not blanks.
            Assert.Equal("系统监控统计已清除，已重新统计", StatusText(form));
            // The ISR figure is read again after the clear and shows the same value.
            Assert.Equal("150 tick", isr.Rows[0].Cells[2].Value);

            // Test-precision reports the machine sends (command 19) show in the status bar.
            var precision = (ToolStripStatusLabel)Field(form, "tsLblTestPrecisionResult");
            // The fields are the axis, total runs, passes, test pulses, three early hit figures
            // (count, average, maximum), three compensation figures and the on-time count: axis 1
            // shows as Y, 18 of 20, 5000 pulses, then 3/12/30, 2/8/15 and 13.
            TypeOnMachineConsole("precision 1 20 18 5000 3 12 30 2 8 15 13");
            Pump(() => precision.Text.StartsWith("Y轴"), 5000);
            Assert.Equal("Y轴TestPrecision 18/20次, Test=5000脉冲: 提前hit 3次 平均12 最大30; 补偿hit 2次 平均8 最大15; 正点hit 13次", precision.Text);
            // The same report also goes to the main status label.
            Assert.Equal(precision.Text, StatusText(form));
            // An axis number the host has no name for is still shown, by its number.
            TypeOnMachineConsole("precision 9 5 3");
            // Only the prefix is checked for this three-number report: axis 9 has no name, so it
            // appears as Axis9, with 3 of 5.
            Pump(() => precision.Text.StartsWith("Axis9轴TestPrecision 3/5次"), 5000);
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void MonitorRepliesThatAreShortOrOfAnotherVersionAreRefused()
    {
        // The form is neither shown nor connected; the payload parser is called directly.
        using var form = new MainForm();
        // The reply is 64 bytes: byte 0 is the version, then an 18-byte header and a 45-byte
        // home-precision block end before byte 63, which holds the number of stack entries.
        var reply = new byte[64];
        reply[0] = 1;
        reply[63] = 3;                           // three stack entries announced, none sent
        var args = new object[] { reply, null };
        // args[1] receives the parser's out error text.
        Assert.False((bool)Call(form, "TryApplySystemMonitorStatsPayload", args));
        Assert.Equal("Stack统计长度不足", args[1]);

        // At 63 bytes even the stack-count byte is missing, so the general length error comes
        // before any stack check.
        args = new object[] { reply.Take(63).ToArray(), null };
        Assert.False((bool)Call(form, "TryApplySystemMonitorStatsPayload", args));
        Assert.Equal("数据长度不足", args[1]);

        // Version 2 is rejected even though the length is enough.
        reply[0] = 2;
        args = new object[] { reply, null };
        Assert.False((bool)Call(form, "TryApplySystemMonitorStatsPayload", args));
        Assert.Equal("不支持的版本 2", args[1]);

        // Header (18 bytes), the 45-byte home-precision block, a stack count of 0.
        reply[0] = 1;
        // With a count of 0 the 64 bytes are complete (18 + 45 + 1), so the parse succeeds;
        // args[1] is used as the failure message if it does not.
        reply[63] = 0;
        args = new object[] { reply, null };
        Assert.True((bool)Call(form, "TryApplySystemMonitorStatsPayload", args), (string)args[1]);
    }

    /// <summary>Slot 0 holds a one-delay program both on the machine and in the editor.</summary>
    private static void PutSlotZeroOnMachineAndEditor(MainForm form)
    {
        WaitForStartupLoad(form);
        // The UI load below fills the editor for slot 0, which must be the active slot for the run
        // buttons to act on it.
        Assert.Equal(0, (int)Field(form, "_activeProgramIndex"));
        // The slot model holds a single delay_ms step of 100, so a run keeps the slot busy only
        // briefly.
        object model = CreateProgramSlot("DELAY_MS", "delay_ms", "100");
        // The arguments are the model, then the out image bytes and the out error text.
        var args = new object[] { model, null, null };
        Assert.True((bool)Call(form, "TryBuildProgramSlotImage", args), (string)args[2]);
        // The image is sent to slot 0 first, then stored in _programSlots and loaded into the UI,
        // so the editor shows what the machine holds.
        Assert.True((bool)Call(form, "TrySendProgramSlotImage", 0, (byte[])args[1]));
        ((IList)Field(form, "_programSlots"))[0] = model;
        Call(form, "LoadProgramSlotIntoUi", 0);
    }

    private static void ShowMonitorTab(MainForm form)
    {
        ((TabControl)Field(form, "tabMain")).SelectedTab = (TabPage)Field(form, "tabpageMonitor");
        // DoEvents lets the tab change be processed before the test reads the monitor grids.
        Application.DoEvents();
    }

    /// <summary>Selects the variable's cell and types text into it, as the user does.</summary>
    private static void EnterVariable(DataGridView grid, int index, string text)
    {
        DataGridViewCell cell = grid.Rows[0].Cells[index];
        // Making the cell current selects it as a user would by clicking.
        grid.CurrentCell = cell;
        // EndEdit ends any open edit, so the direct Value assignment below is what the grid keeps.
        grid.EndEdit();
        cell.Value = text;
    }

    private static Button Btn(MainForm form, string name)
    {
        // Buttons are looked up as fields first and then as properties; a name matching neither
        // leaves GetProperty returning null, and the GetValue call then throws.
        var field = typeof(MainForm).GetField(name, AnyMember);
        object button = field != null ? field.GetValue(form) : typeof(MainForm).GetProperty(name, AnyMember).GetValue(form);
        return (Button)button;
    }

    private static void Mouse(Button button, string onEvent)
    {
        // OnMouseDown and OnMouseUp are protected members of Control, so they are invoked by
        // reflection with a left-button, single-click event at (5, 5).
        typeof(Control).GetMethod(onEvent, AnyMember)
            .Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
    }

    private static string State(Array states, int slot)
    {
        return states.GetValue(slot).ToString();
    }

    private static string StatusText(MainForm form)
    {
        return ((ToolStripStatusLabel)Field(form, "tsLblStatus")).Text;
    }
}
