using System.Collections;
using System.Reflection;
using System.Threading;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// The heartbeat drives positions, IO lamps and slot states; the startup load reads every slot
/// from the machine. The tests that talk to the machine need the machine stand-in on /dev/ttyUSB0
/// (run them through stubs/run.sh).
/// </summary>
[Collection("Machine")]
public class StartupAndHeartbeatTests
{
    [Fact]
    public void HeartbeatUpdatesPositionsLampsAndSlotStates()
    {
        // The form is never shown: no window, no serial port.
        var form = new MainForm();
        Call(form, "InitIoStatusCheckBoxes");

        // Layout: X/Y/Z/R u32 LE at 0/4/8/12, Y outputs 16..23, X inputs 24..31 (a 0 bit shows
        // as on), LCM id 32, LC state 33, slot states 34..44, SysError 45, counters 46/50.
        var data = new byte[54];
        BitConverter.GetBytes(1234).CopyTo(data, 0);
        BitConverter.GetBytes(5678).CopyTo(data, 4);
        BitConverter.GetBytes(90).CopyTo(data, 8);
        BitConverter.GetBytes(12).CopyTo(data, 12);
        data[16] = 0x20;                       // Y5 on
        for (int i = 24; i < 32; i++)
        {
            data[i] = 0xFF;
        }
        data[24] = 0xF7;                       // X3 low -> shown on
        data[34 + 2] = 0x12;                   // slot 2: run mode 1, status 2 -> Running
        data[34 + 4] = 0x04;                   // slot 4: status 4 -> Error

        Call(form, "OnHeartbeatGetSystemStatus", data);

        object pos = Field(form, "machinePos");
        Assert.Equal(1234, (int)pos.GetType().GetProperty("X").GetValue(pos));
        Assert.Equal(5678, (int)pos.GetType().GetProperty("Y").GetValue(pos));
        Assert.Equal(90, (int)pos.GetType().GetProperty("Z").GetValue(pos));
        Assert.Equal(12, (int)pos.GetType().GetProperty("R").GetValue(pos));

        var xBoxes = (CheckBox[])Field(form, "xStateCheckBoxes");
        Assert.True(xBoxes[3].Checked);
        Assert.False(xBoxes[0].Checked);
        Assert.False(xBoxes[39].Checked);

        var yActive = (bool[])Field(form, "yStateButtonActive");
        var yButtons = (Button[])Field(form, "yStateButtons");
        Assert.True(yActive[5]);
        Assert.False(yActive[4]);
        Assert.NotEqual(SystemColors.Control, yButtons[5].BackColor);
        Assert.Equal(SystemColors.Control, yButtons[4].BackColor);

        var states = (Array)Field(form, "_programSlotUiStates");
        Assert.Equal("Running", states.GetValue(2).ToString());
        Assert.Equal("Error", states.GetValue(4).ToString());

        Assert.Equal(54, (int)Field(form, "lastHeartbeatPayloadLength"));
        var heartbeatLabel = (ToolStripStatusLabel)Field(form, "tsLblHeartbeat");
        Assert.Contains("XYZR=1234/5678/90/12", heartbeatLabel.Text);
    }

    [Fact]
    public void StartupLoadReadsEverySlotFromTheMachine()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            // The connect starts the one-time startup load; wait until it has finished.
            WaitForStartupLoad(form);

            // Every slot on the machine gets its own program (one DELAY_MS of 100 + slot ms).
            for (int slot = 0; slot < 11; slot++)
            {
                object model = CreateProgramSlot("DELAY_MS", "delay_ms", (100 + slot).ToString());
                var args = new object[] { model, null, null };
                Assert.True((bool)Call(form, "TryBuildProgramSlotImage", args), (string)args[2]);
                Assert.True((bool)Call(form, "TrySendProgramSlotImage", slot, (byte[])args[1]));
            }

            // The local slots are cleared, so whatever they hold afterwards came from the machine.
            var slots = (IList)Field(form, "_programSlots");
            for (int slot = 0; slot < 11; slot++)
            {
                slots[slot] = Call(form, "CreateDefaultProgramSlotModel");
            }

            Call(form, "RunStartupMcuLoadWithProgress");

            Assert.False((bool)Field(form, "_startupMcuLoadInProgress"));
            Assert.Null(Field(form, "_startupLoadProgressForm"));
            for (int slot = 0; slot < 11; slot++)
            {
                var operations = (IList)slots[slot].GetType().GetProperty("Operations").GetValue(slots[slot]);
                object delay = operations.Cast<object>().FirstOrDefault(op => OpType(op) == "DELAY_MS");
                Assert.True(delay != null, $"slot {slot} has no DELAY_MS");
                var parameters = (IDictionary<string, string>)delay.GetType().GetProperty("Parameters").GetValue(delay);
                Assert.Equal((100 + slot).ToString(), parameters["delay_ms"]);
            }
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void YButtonTogglesTheMachineOutput()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            var yActive = (bool[])Field(form, "yStateButtonActive");
            var yButtons = (Button[])Field(form, "yStateButtons");
            bool before = yActive[10];

            // The click goes to the machine; the lamp follows the machine's next heartbeat.
            Click(yButtons[10]);
            Pump(() => yActive[10] != before, 5000);

            Click(yButtons[10]);
            Pump(() => yActive[10] == before, 5000);
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void ResetStartedByTheMachineReloadsTheSlots()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            var args = new object[] { CreateProgramSlot("DELAY_MS", "delay_ms", "321"), null, null };
            Assert.True((bool)Call(form, "TryBuildProgramSlotImage", args), (string)args[2]);
            Assert.True((bool)Call(form, "TrySendProgramSlotImage", 0, (byte[])args[1]));
            var slots = (IList)Field(form, "_programSlots");
            slots[0] = Call(form, "CreateDefaultProgramSlotModel");

            // The machine reports "system reset started" (command 39); the host reloads its data.
            TypeOnMachineConsole("reset");
            Pump(() =>
            {
                var operations = (IList)slots[0].GetType().GetProperty("Operations").GetValue(slots[0]);
                return operations.Cast<object>().Any(op => OpType(op) == "DELAY_MS");
            }, 30000);
            Pump(() => !(bool)Field(form, "_startupMcuLoadInProgress"), 30000);
            Assert.False((bool)Field(form, "_programRequiresSystemReset"));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void PostResetHomingMovesEveryEnabledMotorToItsPosition()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            object config = Call(form, "CreateDefaultMotionSystemConfig");
            Type configType = config.GetType();
            var homeEnabled = (bool[])configType.GetField("MotorHomeEnabled").GetValue(config);
            var homeRate = (uint[])configType.GetField("MotorHomeRateHz").GetValue(config);
            var maxTravel = (uint[])configType.GetField("MotorHomeMaxTravel").GetValue(config);
            var postReset = (uint[])configType.GetField("MotorPostResetPosition").GetValue(config);
            // Motors 1 and 2 drive the machine's Y and Z axes.
            homeEnabled[1] = homeEnabled[2] = true;
            homeRate[1] = homeRate[2] = 1000;
            maxTravel[1] = maxTravel[2] = 5000;
            postReset[1] = 345;
            postReset[2] = 678;

            var task = (Task)Call(form, "RunPostResetHomeSequenceAsync", config, true);
            Pump(() => task.IsCompleted, 30000);
            object pos = Field(form, "machinePos");
            Pump(() => (int)pos.GetType().GetProperty("Y").GetValue(pos) == 345
                && (int)pos.GetType().GetProperty("Z").GetValue(pos) == 678, 5000);
            // Each command 10 result also reports "Home completed" through the result event, so
            // the last text may be either; it is never a failure.
            var status = (ToolStripStatusLabel)Field(form, "tsLblStatus");
            Assert.DoesNotContain("失败", status.Text);
            Assert.DoesNotContain("failed", status.Text);
        }
        finally
        {
            CloseForm(form);
        }
    }
}
