using System.Reflection;
using System.Threading;
using VisionPickPlace;

namespace VisionPickPlace.Tests;

/// <summary>
/// Reaches MainForm's private members and drives the window the way a user would. The tests that
/// talk to the machine need the machine stand-in on /dev/ttyUSB0 (run them through stubs/run.sh).
/// </summary>
internal static class TestSupport
{
    internal const BindingFlags AnyMember = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

    internal static object Field(object target, string name)
    {
        FieldInfo field = target.GetType().GetField(name, AnyMember) ?? throw new MissingFieldException(target.GetType().Name, name);
        return field.GetValue(target);
    }

    internal static object Call(object target, string name, params object[] args)
    {
        MethodInfo method = target.GetType().GetMethod(name, AnyMember) ?? throw new MissingMethodException(target.GetType().Name, name);
        return method.Invoke(target, args);
    }

    internal static bool IsConnected(object serial)
    {
        return serial != null && (bool)serial.GetType().GetProperty("IsConnected").GetValue(serial);
    }

    /// <summary>Shows the main window; its Load connects to the machine.</summary>
    internal static MainForm ShowConnectedForm()
    {
        var form = new MainForm();
        form.Show();
        Pump(() => IsConnected(Field(form, "serial")), 10000);
        return form;
    }

    internal static void CloseForm(MainForm form)
    {
        object serial = Field(form, "serial");
        form.Close();
        form.Dispose();
        (serial as IDisposable)?.Dispose();
    }

    /// <summary>
    /// OnClick raises Click even when the button sits on a tab page that is not shown
    /// (PerformClick does nothing there).
    /// </summary>
    internal static void Click(Control control)
    {
        typeof(Control).GetMethod("OnClick", AnyMember).Invoke(control, new object[] { EventArgs.Empty });
    }

    internal static void Pump(Func<bool> done, int timeoutMs)
    {
        DateTime until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < until, "timed out waiting for the machine");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    internal static void TypeOnMachineConsole(string line)
    {
        // The console is a FIFO, which cannot be appended to (no seeking).
        string path = Environment.GetEnvironmentVariable("VPP_MACHINE_CONSOLE");
        Assert.False(string.IsNullOrEmpty(path), "VPP_MACHINE_CONSOLE is not set (run through stubs/run.sh)");
        using var writer = new StreamWriter(new FileStream(path, FileMode.Open, FileAccess.Write));
        writer.Write(line + "\n");
    }

    /// <summary>Puts back a file read before a test, or deletes it if there was none.</summary>
    internal static void RestoreFile(string path, string content)
    {
        if (content != null)
        {
            File.WriteAllText(path, content);
        }
        else if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Runs body while a timer answers every modal dialog it opens (message boxes, input boxes)
    /// with the given result, and returns the message of each dialog answered.
    /// </summary>
    internal static List<string> AnswerDialogs(Action body, DialogResult answer = DialogResult.OK)
    {
        var texts = new List<string>();
        var answered = new HashSet<Form>();
        using var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && answered.Add(f)).ToList())
            {
                // Mono's message box keeps its message in this field; other dialogs give their caption.
                FieldInfo message = dialog.GetType().GetField("msgbox_text", AnyMember);
                texts.Add(message != null ? (string)message.GetValue(dialog) : dialog.Text);
                dialog.DialogResult = answer;
            }
        };
        timer.Start();
        try
        {
            body();
        }
        finally
        {
            timer.Stop();
        }
        return texts;
    }

    /// <summary>A program slot model holding one operation with one parameter.</summary>
    internal static object CreateProgramSlot(string type, string key, string value)
    {
        Type opType = typeof(MainForm).GetNestedType("ProgramOperationRowModel", AnyMember);
        Type slotType = typeof(MainForm).GetNestedType("ProgramSlotModel", AnyMember);
        object op = Activator.CreateInstance(opType, true);
        opType.GetProperty("Type").SetValue(op, type);
        ((IDictionary<string, string>)opType.GetProperty("Parameters").GetValue(op))[key] = value;
        object slot = Activator.CreateInstance(slotType, true);
        ((System.Collections.IList)slotType.GetProperty("Operations").GetValue(slot)).Add(op);
        return slot;
    }

    internal static void RunOnStaThread(Action body)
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

    internal static void WaitForStartupLoad(MainForm form)
    {
        Pump(() => (bool)Field(form, "_startupMcuLoadStarted") && !(bool)Field(form, "_startupMcuLoadInProgress"), 30000);
        // The config replies of the load are applied through queued calls (they set the mode).
        PumpFor(500);
    }

    internal static void PumpFor(int ms)
    {
        DateTime until = DateTime.UtcNow.AddMilliseconds(ms);
        Pump(() => DateTime.UtcNow >= until, ms + 1000);
    }

    /// <summary>The mode switch button on the settings tab flips between the two modes.</summary>
    internal static void SwitchMode(MainForm form, bool multiAxis)
    {
        if ((bool)Call(form, "IsMultiAxisInterpolationMode") != multiAxis)
        {
            Click((Button)Field(form, "btnSwitchSystemMode"));
        }
        Assert.Equal(multiAxis, (bool)Call(form, "IsMultiAxisInterpolationMode"));
    }

    internal static int Axis(object pos, string axis)
    {
        return (int)pos.GetType().GetProperty(axis).GetValue(pos);
    }

    internal static string OpType(object operation)
    {
        return (string)operation.GetType().GetProperty("Type").GetValue(operation);
    }

    internal static object ReadConfigInputs(MainForm form)
    {
        var args = new object[] { null, null };
        Assert.True((bool)Call(form, "TryReadMotionSystemConfigInputs", args), (string)args[1]);
        return args[0];
    }

    /// <summary>Puts the machine's configuration back as the test found it.</summary>
    internal static void SendConfig(MainForm form, object config)
    {
        MethodInfo send = typeof(MainForm).GetMethod("SendMotionSystemConfig", AnyMember, null,
            new[] { config.GetType(), typeof(string).MakeByRefType() }, null);
        var args = new object[] { config, null };
        Assert.True((bool)send.Invoke(form, args), (string)args[1]);
    }
}
