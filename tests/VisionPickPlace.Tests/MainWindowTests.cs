using System.Reflection;
using System.Threading;
using VisionPickPlace;

namespace VisionPickPlace.Tests;

/// <summary>
/// The main window as the program starts it: the constructor binds every named button (it throws
/// when one is missing), Load reads the settings and connects to the machine. Needs the machine
/// stand-in on /dev/ttyUSB0 (run through stubs/run.sh).
/// </summary>
[Collection("Machine")]
public class MainWindowTests
{
    private const BindingFlags AnyMember = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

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

    private static bool IsConnected(object serial)
    {
        return serial != null && (bool)serial.GetType().GetProperty("IsConnected").GetValue(serial);
    }

    private static void RunOnStaThread(Action body)
    {
        Exception failure = null;
        var thread = new Thread(() =>
        {
            try
            {
                body();
            }
            catch (Exception ex)
            {
                failure = ex;
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (failure != null)
        {
            throw new Exception("UI thread failed", failure);
        }
    }

    private static void Pump(Func<bool> done, int timeoutMs)
    {
        DateTime until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < until, "timed out waiting for the machine");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    private static object Field(object target, string name)
    {
        FieldInfo field = typeof(MainForm).GetField(name, AnyMember) ?? throw new MissingFieldException(nameof(MainForm), name);
        return field.GetValue(target);
    }
}
