using System.Reflection;
using System.Threading;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// The main window as the program starts it: the constructor binds every named button (it throws
/// when one is missing), Load reads the settings and connects to the machine. Needs the machine
/// stand-in on /dev/ttyUSB0 (run through stubs/run.sh).
/// </summary>
[Collection("Machine")]
public class MainWindowTests
{
    [Fact]
    public void MainWindowLoadsWithEveryTabAndConnectsToTheMachine()
    {
        RunOnStaThread(() =>
        {
            var form = new MainForm();
            try
            {
                form.Show();
                Pump(() => IsConnected(Field(form, "serial")), 10000);

                var tabMain = (TabControl)Field(form, "tabMain");
                Assert.Equal(
                    new[] { "tabpageProgram", "tabpageVision", "tabpageCalib", "tabpageMonitor", "tabSysConfig", "MotorAcc" },
                    tabMain.TabPages.Cast<TabPage>().Select(page => page.Name).ToArray());

                // The settings tab shows the common page and the page of the current mode.
                var modeTabs = (TabControl)Field(form, "tabControlSystemModeSettings");
                Assert.Same(Field(form, "tabPageCommonSettings"), modeTabs.TabPages[0]);
                Assert.Equal(2, modeTabs.TabPages.Count);

                // Load hands the connected serial manager to both jog panels.
                object serial = Field(form, "serial");
                Assert.Same(serial, ((Jog)Field(form, "jogProgram")).SerialManager);
                Assert.Same(serial, ((Jog)Field(form, "jogVision")).SerialManager);
            }
            finally
            {
                object serial = Field(form, "serial");
                form.Close();
                form.Dispose();
                (serial as IDisposable)?.Dispose();
            }
        });
    }

    [Fact]
    public void OperationPanelButtonsAreReachedByTheirMainFormNames()
    {
        RunOnStaThread(() =>
        {
            using var form = new MainForm();
            var panel = (OperationPanelForm)Field(form, "_operationPanelForm");
            foreach (string name in new[]
            {
                "btnOperationResetCount", "btnOperationRun", "btnOperationSingleRun", "btnOperationRunResume",
                "btnOperationHardStop", "btnOperationSoftStop", "btnOperationHardPause", "btnOperationSoftPause",
                "btnOperationResume", "btnOperationSystemReset", "btnOperationRunSoftPauseResume",
                "btnOperationRunPauseResume", "btnOperationHardStopReset", "btnOperationHardPauseResume",
                "btnOperationMultiAxisReset"
            })
            {
                var button = (Button)typeof(MainForm).GetProperty(name, AnyMember).GetValue(form);
                Assert.Same(panel.Controls.Find(name, true).Single(), button);
                Assert.Contains(button, panel.OperationButtons);
            }

            // BindMyButtons registered the panel's buttons by name.
            var handlers = (IDictionary<string, Action>)Field(form, "buttonClickHandlers");
            Assert.True(handlers.ContainsKey("btnOperationRunResume"));
            Assert.True(handlers.ContainsKey("btnOperationMultiAxisReset"));
        });
    }
}
