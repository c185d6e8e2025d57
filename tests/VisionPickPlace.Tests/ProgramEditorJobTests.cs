/*
 * Drives the program editor, the point table and the monitor page's instruction test through their
 * buttons on an STA thread, reading the form's private fields and calling its private methods by
 * reflection. Each test opens the window with ShowLoadedForm, which waits for the connection and
 * the startup load from the machine and then snapshots config_default.json, creating it as "{}"
 * when absent. CloseLoadedForm closes the window and puts that file back, so the two calls must be
 * paired inside one test because they share the static snapshot. After each download or read, the
 * tests compare the grids, the slot models and the slot states with what the form should hold. The
 * "Machine" collection keeps these tests from running in parallel with the other tests in that
 * collection.
 */
using System.Collections;
using System.Threading;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// The program editor, the point table and the monitor page's instruction test, driven through
/// their buttons against the machine stand-in (run through stubs/run.sh).
/// </summary>
[Collection("Machine")]
public class ProgramEditorJobTests
{
    /// <summary>
    /// The slot the instruction test page edits, downloads and runs; tests compare it against
    /// _programSlots[10] and _programSlotUiStates[10].
    /// </summary>
    private const int TestSlot = 10;

    // config_default.json as it was before the test (null: there was none); put back on close so
    // points written by a test do not meet an empty machine at the next start.
    private static string _savedProjectDefault;

    /// <summary>Shows the window and waits for the startup load from the machine.</summary>
    private static MainForm ShowLoadedForm()
    {
        MainForm form = ShowConnectedForm();
        WaitForStartupLoad(form);
        // The load itself is queued behind the connect; let it run.
        Pump(() => !(bool)Field(form, "_startupMcuLoadInProgress"), 30000);

        // The slot and point downloads update config_default.json and refuse to create it.
        string path = (string)Call(form, "GetProjectDefaultFilePath");
        // The file is read as text so CloseLoadedForm can write back exactly these contents; null
        // records that the file has to be deleted instead.
        _savedProjectDefault = File.Exists(path) ? File.ReadAllText(path) : null;
        if (_savedProjectDefault == null)
        {
            // The folder may be missing as well, so it is created before the empty JSON object is
            // written; an existing folder is left as it is.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "{}");
        }
        return form;
    }

    /// <summary>
    /// Takes the path while the form is still open, closes it, then restores the file from the
    /// snapshot: it is deleted when there was none, so the "{}" placeholder does not outlive the
    /// test, and overwritten otherwise.
    /// </summary>
    private static void CloseLoadedForm(MainForm form)
    {
        string path = (string)Call(form, "GetProjectDefaultFilePath");
        CloseForm(form);
        if (_savedProjectDefault == null)
        {
            File.Delete(path);
        }
        else
        {
            File.WriteAllText(path, _savedProjectDefault);
        }
    }

    /// <summary>
    /// Casts a private field of the form; asking for the wrong T throws InvalidCastException.
    /// </summary>
    private static T Get<T>(MainForm form, string name) => (T)Field(form, name);

    /// <summary>
    /// Reads a property named Type from a row tag or an operation model; a null tag, or a tag
    /// without that property, gives null, so such rows never match a type name.
    /// </summary>
    private static string TypeOf(object tag) => (string)tag?.GetType().GetProperty("Type")?.GetValue(tag);

    /// <summary>
    /// Returns the dictionary object the Parameters property hands out, so writing to it reaches
    /// the operation model directly without going through the parameter grid.
    /// </summary>
    private static IDictionary<string, string> ParamsOf(object op) =>
        (IDictionary<string, string>)op.GetType().GetProperty("Parameters").GetValue(op);

    /// <summary>
    /// Slot numbers index _programSlots directly, so slot 3 is _programSlots[3]; the list returned
    /// is the form's own, so it reflects the latest edit or read from the machine.
    /// </summary>
    private static IList SlotOperations(MainForm form, int slot)
    {
        object model = ((IList)Field(form, "_programSlots"))[slot];
        return (IList)model.GetType().GetProperty("Operations").GetValue(model);
    }

    private static void SelectType(MainForm form, string type)
    {
        // First throws when the type list has no row of that type, so a misspelled type fails the
        // test here.
        var types = Get<DataGridView>(form, "dgvProgramTypes");
        types.CurrentCell = types.Rows.Cast<DataGridViewRow>().First(r => TypeOf(r.Tag) == type).Cells[0];
    }

    private static void SelectRow(DataGridView grid, int row)
    {
        // The selection is cleared first so that only the chosen row ends up selected before the
        // current cell moves to it.
        grid.ClearSelection();
        grid.CurrentCell = grid.Rows[row].Cells[1];
        grid.Rows[row].Selected = true;
    }

    /// <summary>
    /// Operation types in displayed order, taken from the row tags rather than from the cell text.
    /// </summary>
    private static string[] SequenceTypes(MainForm form) =>
        Get<DataGridView>(form, "dgvProgramSequence").Rows.Cast<DataGridViewRow>().Select(r => TypeOf(r.Tag)).ToArray();

    /// <summary>
    /// Finds the parameter row whose tag is the key and returns its value cell; First throws if the
    /// selected operation has no such parameter.
    /// </summary>
    private static DataGridViewCell ParamValueCell(MainForm form, string key) =>
        Get<DataGridView>(form, "dgvProgramParams").Rows.Cast<DataGridViewRow>()
            .First(r => (r.Tag as string) == key).Cells["colProgramParamValue"];

    /// <summary>
    /// Each point row becomes "X,Y,Z,R"; a point at X 500, Y 250 with Z and R zero reads
    /// "500,250,0,0", and an empty cell joins as an empty field.
    /// </summary>
    private static string[] PointRows(MainForm form) =>
        Get<DataGridView>(form, "dgvProgramPoints").Rows.Cast<DataGridViewRow>()
            .Select(r => string.Join(",", new[] { "X", "Y", "Z", "R" }.Select(a => r.Cells["colProgramPoint" + a].Value))).ToArray();

    private static string Status(MainForm form) => Get<ToolStripStatusLabel>(form, "tsLblStatus").Text;

    /// <summary>Waits for the heartbeat to bring a slot into a state; fails with the status text.</summary>
    private static void WaitForSlotState(MainForm form, int slot, string state)
    {
        // Polls for up to five seconds, pumping window messages every 20 ms so the heartbeat
        // handling on this thread can update the state; states compare by their ToString name, and
        // the final assert reports the actual state and the status text.
        var states = (Array)Field(form, "_programSlotUiStates");
        DateTime until = DateTime.UtcNow.AddSeconds(5);
        while (states.GetValue(slot).ToString() != state && DateTime.UtcNow < until)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        Assert.True(states.GetValue(slot).ToString() == state, $"slot {slot} is {states.GetValue(slot)}, not {state}; status: {Status(form)}");
    }

    /// <summary>
    /// Slot 3 is emptied, filled with one operation of every listed type, reordered and edited,
    /// downloaded, changed locally and then read back, so the machine's copy is seen to replace the
    /// local edit; finally the usage grid's size must match a freshly built image.
    /// </summary>
    [Fact]
    public void ProgramEditorBuildsASlotOfEveryTypeDownloadsItAndReadsItBack()
    {
        RunOnStaThread(() =>
        {
            MainForm form = ShowLoadedForm();
            try
            {
                var sequence = Get<DataGridView>(form, "dgvProgramSequence");
                Get<RadioButton>(form, "rbProgram3").Checked = true;
                Assert.Equal(3, (int)Field(form, "_activeProgramIndex"));
                // Row 0 is deleted until the grid is empty, so the slot starts empty whatever the
                // machine held.
                while (sequence.Rows.Count > 0)
                {
                    SelectRow(sequence, 0);
                    Click(Get<Button>(form, "btnProgramSeqDelete"));
                }

                // Append one operation of every listed type, END last.
                string[] types = Get<DataGridView>(form, "dgvProgramTypes").Rows.Cast<DataGridViewRow>()
                    .Select(r => TypeOf(r.Tag)).Where(t => t != "END").Concat(new[] { "END" }).ToArray();
                // Each type is appended, so the sequence has to match the types array in the same
                // order, with END last.
                foreach (string type in types)
                {
                    SelectType(form, type);
                    Click(Get<Button>(form, "btnProgramAddSelectedOp"));
                }
                Assert.Equal(types, SequenceTypes(form));

                // Up and down move the selected row; insert puts a DELAY_MS above the first row.
                SelectRow(sequence, 1);
                // Up on row 1 swaps the first two rows; Down without reselecting restores the
                // original order, which means the selection follows the moved row.
                Click(Get<Button>(form, "btnProgramSeqUp"));
                Assert.Equal(types[1], SequenceTypes(form)[0]);
                Click(Get<Button>(form, "btnProgramSeqDown"));
                Assert.Equal(types, SequenceTypes(form));
                SelectRow(sequence, 0);
                SelectType(form, "DELAY_MS");
                // Insert places the chosen type above the selected row 0.
                Click(Get<Button>(form, "btnProgramSeqInsert"));
                Assert.Equal("DELAY_MS", SequenceTypes(form)[0]);

                // Edit a text cell and a combo cell in the parameter grid.
                SelectRow(sequence, 0);
                // The value is set on the grid cell itself; reading the slot back later expects
                // "250" in delay_ms, so the edit has to reach the model.
                ParamValueCell(form, "delay_ms").Value = "250";
                int ioRow = Array.IndexOf(SequenceTypes(form), "IO_WRITE");
                SelectRow(sequence, ioRow);
                var ioCombo = (DataGridViewComboBoxCell)ParamValueCell(form, "io_index");
                // The fourth combo item is chosen; the read back expects io_index "3" from it.
                ioCombo.Value = ioCombo.Items[3];

                // A bare number typed as the indexer's target shows as the motor it is sent as.
                int indexerRow = Array.IndexOf(SequenceTypes(form), "RUN_INDEXER");
                // The target is set in the model as the bare number "3", then the row is selected
                // so the parameter grid is rebuilt from the model; the shown value must equal
                // GetMotorDisplayText(3).
                ParamsOf(sequence.Rows[indexerRow].Tag)["target"] = "3";
                SelectRow(sequence, indexerRow);
                Assert.Equal(Call(form, "GetMotorDisplayText", 3), ParamValueCell(form, "target").Value);

                // No dialog text may be collected during the download, and the status has to carry
                // the success text.
                List<string> dialogs = AnswerDialogs(() => Click(Get<Button>(form, "btnProgramDownloadToMcu")));
                Assert.Empty(dialogs);
                Assert.Contains("已保存并下载到MCU", Status(form));

                // Delete the DELAY_MS locally; reading the slot back brings the machine's copy.
                SelectRow(sequence, 0);
                // Deleting only changes the editor; the read from the machine brings the DELAY_MS
                // back, so the slot holds every type plus that one row.
                Click(Get<Button>(form, "btnProgramSeqDelete"));
                Assert.NotEqual("DELAY_MS", SequenceTypes(form)[0]);
                Click(Get<Button>(form, "btnProgramReadFromMcu"));
                IList ops = SlotOperations(form, 3);
                Assert.Equal(types.Length + 1, ops.Count);
                Assert.Equal("250", ParamsOf(ops[0])["delay_ms"]);
                Assert.Equal("3", ParamsOf(ops.Cast<object>().First(op => TypeOf(op) == "IO_WRITE"))["io_index"]);
                Assert.Equal("DELAY_MS", SequenceTypes(form)[0]);

                // The usage statistics read the slot's image size from the machine.
                Click(Get<Button>(form, "btnProgramUsageStatFromMcu"));
                // Row 3 of the usage grid belongs to slot 3.
                DataGridViewRow usage = Get<DataGridView>(form, "dgvProgramUsage").Rows[3];
                Assert.Equal("MCU", usage.Cells["colUsageStatus"].Value);
                // The array holds the slot and receives the image bytes at index 1 and the error
                // text at index 2; the used size must equal the image length.
                var image = new object[] { ((IList)Field(form, "_programSlots"))[3], null, null };
                Assert.True((bool)Call(form, "TryBuildProgramSlotImage", image), (string)image[2]);
                Assert.Equal(((byte[])image[1]).Length.ToString(), usage.Cells["colUsageUsed"].Value);
            }
            finally
            {
                CloseLoadedForm(form);
            }
        });
    }

    /// <summary>
    /// Slot 4 first gets a downloaded DELAY_MS of 321; a non-numeric delay and an empty slot
    /// answered No are each followed by a read back that must still show 321.
    /// </summary>
    [Fact]
    public void ProgramDownloadRefusesABadParameterAndKeepsTheMachinesCopy()
    {
        RunOnStaThread(() =>
        {
            MainForm form = ShowLoadedForm();
            try
            {
                var sequence = Get<DataGridView>(form, "dgvProgramSequence");
                Get<RadioButton>(form, "rbProgram4").Checked = true;
                SelectRow(sequence, 0);
                SelectType(form, "DELAY_MS");
                Click(Get<Button>(form, "btnProgramSeqInsert"));
                SelectRow(sequence, 0);
                ParamValueCell(form, "delay_ms").Value = "321";
                Assert.Empty(AnswerDialogs(() => Click(Get<Button>(form, "btnProgramDownloadToMcu"))));

                // A delay that is not a number is refused before anything is sent.
                SelectRow(sequence, 0);
                ParamValueCell(form, "delay_ms").Value = "abc";
                List<string> dialogs = AnswerDialogs(() => Click(Get<Button>(form, "btnProgramDownloadToMcu")));
                // The failed compile must show its error dialog; the read back still showing 321
                // proves nothing was sent.
                Assert.Contains(dialogs, text => text.Contains("下载编译失败"));

                Click(Get<Button>(form, "btnProgramReadFromMcu"));
                Assert.Equal("321", ParamsOf(SlotOperations(form, 4)[0])["delay_ms"]);

                // An empty slot is only downloaded after the user agrees; answering No sends nothing.
                while (sequence.Rows.Count > 0)
                {
                    SelectRow(sequence, 0);
                    Click(Get<Button>(form, "btnProgramSeqDelete"));
                }
                // The empty-slot question is answered No; a dialog mentioning the empty slot is
                // expected.
                dialogs = AnswerDialogs(() => Click(Get<Button>(form, "btnProgramDownloadToMcu")), DialogResult.No);
                Assert.Contains(dialogs, text => text.Contains("为空"));
                Click(Get<Button>(form, "btnProgramReadFromMcu"));
                Assert.Equal("321", ParamsOf(SlotOperations(form, 4)[0])["delay_ms"]);
            }
            finally
            {
                CloseLoadedForm(form);
            }
        });
    }

    /// <summary>
    /// Generates, teaches, shifts, inserts and deletes points, then checks that the same rows come
    /// back from the machine and from config_default.json.
    /// </summary>
    [Fact]
    public void PointTableGeneratesTeachesOffsetsDownloadsAndReadsBack()
    {
        RunOnStaThread(() =>
        {
            MainForm form = ShowLoadedForm();
            try
            {
                var points = Get<DataGridView>(form, "dgvProgramPoints");
                points.Rows.Clear();
                Get<TextBox>(form, "txtProgramPointStartX").Text = "0";
                Get<TextBox>(form, "txtProgramPointStartY").Text = "0";
                Get<TextBox>(form, "txtProgramPointEndX").Text = "1000";
                Get<TextBox>(form, "txtProgramPointEndY").Text = "500";
                Get<NumericUpDown>(form, "nudProgramPointCount").Value = 3;
                // Start (0,0), end (1000,500) and a count of 3 give steps of 500 in X and 250 in
                // Y: (0,0), (500,250), (1000,500); Add then appends a zero row.
                Click(Get<Button>(form, "btnProgramGeneratePointMatrix"));
                Click(Get<Button>(form, "btnProgramPointAdd"));
                Assert.Equal(new[] { "0,0,0,0", "500,250,0,0", "1000,500,0,0", "0,0,0,0" }, PointRows(form));

                // Move the machine to point 1, then teach the new point from the live position.
                SelectRow(points, 1);
                // The move runs asynchronously, so Pump waits up to five seconds for machinePos.X
                // to reach 500 before the live position is taught into row 3.
                Click(Get<Button>(form, "btnProgramMoveToSelectedPoint"));
                object pos = Field(form, "machinePos");
                Pump(() => (int)pos.GetType().GetProperty("X").GetValue(pos) == 500, 5000);
                SelectRow(points, 3);
                Click(Get<Button>(form, "btnProgramSetCurrentPoint"));
                Assert.Equal("500,250,0,0", PointRows(form)[3]);

                // Select all, then shift every point; minus on one row undoes it there.
                Click(Get<Button>(form, "btnProgramPointSelectAll"));
                // Select all must select the four rows.
                Assert.Equal(4, points.SelectedRows.Count);
                Get<TextBox>(form, "txtProgramOffsetX").Text = "10";
                Get<TextBox>(form, "txtProgramOffsetY").Text = "5";
                Get<TextBox>(form, "txtProgramOffsetZ").Text = "0";
                Get<TextBox>(form, "txtProgramOffsetR").Text = "0";
                // Plus adds (10,5) to all four rows, giving (1000,500) → (1010,505) in row 2;
                // Minus on row 2 alone takes it back to (1000,500).
                Click(Get<Button>(form, "btnProgramApplyOffsetPlus"));
                SelectRow(points, 2);
                Click(Get<Button>(form, "btnProgramApplyOffsetMinus"));
                string[] expected = { "10,5,0,0", "510,255,0,0", "1000,500,0,0", "510,255,0,0" };
                Assert.Equal(expected, PointRows(form));

                // Insert above row 0 and delete it again.
                SelectRow(points, 0);
                // Insert above row 0 makes five rows; deleting the new row 0 leaves the expected
                // table.
                Click(Get<Button>(form, "btnProgramPointInsert"));
                Assert.Equal(5, points.Rows.Count);
                SelectRow(points, 0);
                Click(Get<Button>(form, "btnProgramPointDelete"));
                Assert.Equal(expected, PointRows(form));

                // The grid is cleared before the read so the rows shown can only come from the
                // machine.
                Assert.Empty(AnswerDialogs(() => Click(Get<Button>(form, "btnProgramPointDownloadToMcu"))));
                points.Rows.Clear();
                Click(Get<Button>(form, "btnProgramPointReadFromMcu"));
                Assert.Equal(expected, PointRows(form));

                // The download also wrote the points into config_default.json.
                points.Rows.Clear();
                // This load reads config_default.json, which the download updated; ShowLoadedForm
                // made sure the file existed for that.
                Click(Get<Button>(form, "btnProgramPointLoadFromLocal"));
                Assert.Equal(expected, PointRows(form));
            }
            finally
            {
                CloseLoadedForm(form);
            }
        });
    }

    [Fact]
    public void PointMatrixAndOffsetsRejectValuesThatAreNotNumbers()
    {
        RunOnStaThread(() =>
        {
            MainForm form = ShowLoadedForm();
            try
            {
                var points = Get<DataGridView>(form, "dgvProgramPoints");
                points.Rows.Clear();
                Click(Get<Button>(form, "btnProgramPointAdd"));

                // An empty start X must raise only the matrix input error dialog and leave the
                // single row untouched.
                Get<TextBox>(form, "txtProgramPointStartX").Text = "";
                List<string> dialogs = AnswerDialogs(() => Click(Get<Button>(form, "btnProgramGeneratePointMatrix")));
                Assert.Equal(new[] { "点阵参数输入错误" }, dialogs);
                Assert.Equal(1, points.Rows.Count);

                Get<TextBox>(form, "txtProgramOffsetX").Text = "5";
                Get<TextBox>(form, "txtProgramOffsetY").Text = "abc";
                Get<TextBox>(form, "txtProgramOffsetZ").Text = "0";
                Get<TextBox>(form, "txtProgramOffsetR").Text = "0";
                SelectRow(points, 0);
                // Only Y is invalid, yet the valid X shift of 5 is not applied either: one dialog
                // naming Y and the row stays at zero.
                dialogs = AnswerDialogs(() => Click(Get<Button>(form, "btnProgramApplyOffsetPlus")));
                Assert.Single(dialogs);
                Assert.Contains("Y", dialogs[0]);
                Assert.Equal("0,0,0,0", PointRows(form)[0]);

                // A shift that would take a point below zero is refused as a whole.
                Get<TextBox>(form, "txtProgramOffsetY").Text = "5";
                // Subtracting (5,5) from (0,0) would make negative coordinates, so one dialog is
                // shown and the row is not changed.
                dialogs = AnswerDialogs(() => Click(Get<Button>(form, "btnProgramApplyOffsetMinus")));
                Assert.Single(dialogs);
                Assert.Contains("负数", dialogs[0]);
                Assert.Equal("0,0,0,0", PointRows(form)[0]);
            }
            finally
            {
                CloseLoadedForm(form);
            }
        });
    }

    [Fact]
    public void InstructionTestPageEditsDownloadsAndRunsTheTestSlot()
    {
        RunOnStaThread(() =>
        {
            MainForm form = ShowLoadedForm();
            try
            {
                // After the startup load the page shows the test slot read from the machine.
                var grid = Get<DataGridView>(form, "dgvInstructionTestSequence");
                // After the startup load the page must show the test slot's operations row for
                // row.
                Assert.Equal(SlotOperations(form, TestSlot).Count, grid.Rows.Count);

                SelectRow(grid, 0);
                SelectType(form, "DELAY_MS");
                // Both inserts land at the top: IO_WRITE ends above DELAY_MS; Down swaps them, Up
                // swaps back, and Delete removes IO_WRITE, leaving DELAY_MS first.
                Click(Get<Button>(form, "btnInstructionTestInsert"));
                SelectType(form, "IO_WRITE");
                Click(Get<Button>(form, "btnInstructionTestInsert"));
                string[] Types() => grid.Rows.Cast<DataGridViewRow>().Select(r => TypeOf(r.Tag)).ToArray();
                Assert.Equal(new[] { "IO_WRITE", "DELAY_MS" }, Types().Take(2));
                Click(Get<Button>(form, "btnInstructionTestDown"));
                Assert.Equal(new[] { "DELAY_MS", "IO_WRITE" }, Types().Take(2));
                Click(Get<Button>(form, "btnInstructionTestUp"));
                Click(Get<Button>(form, "btnInstructionTestDelete"));
                Assert.Equal("DELAY_MS", Types()[0]);
                // The page's rows must equal the slot 10 model, so edits here write straight into
                // that slot.
                Assert.Equal(Types(), SlotOperations(form, TestSlot).Cast<object>().Select(TypeOf).ToArray());

                Assert.Empty(AnswerDialogs(() => Click(Get<Button>(form, "btnInstructionTestDownload"))));
                // After the download the active program index has become the test slot.
                Assert.Equal(TestSlot, (int)Field(form, "_activeProgramIndex"));

                var states = (Array)Field(form, "_programSlotUiStates");
                string State() => states.GetValue(TestSlot).ToString();
                // Run, pause and resume are waited for through the heartbeat; Stop is checked
                // straight after the click, so the state must already read Stopped.
                Click(Get<Button>(form, "btnInstructionTestRun"));
                WaitForSlotState(form, TestSlot, "Running");
                Click(Get<Button>(form, "btnInstructionTestPause"));
                WaitForSlotState(form, TestSlot, "Paused");
                Click(Get<Button>(form, "btnInstructionTestResume"));
                WaitForSlotState(form, TestSlot, "Running");
                Click(Get<Button>(form, "btnInstructionTestStop"));
                Assert.Equal("Stopped", State());
                Click(Get<Button>(form, "btnInstructionTestStep"));
                // The single step must leave its marker in the status text.
                Assert.Contains("单步", Status(form));
            }
            finally
            {
                CloseLoadedForm(form);
            }
        });
    }

    [Fact]
    public void InstructionTestDoesNotRunWhileATaskSlotRuns()
    {
        RunOnStaThread(() =>
        {
            MainForm form = ShowLoadedForm();
            try
            {
                var states = (Array)Field(form, "_programSlotUiStates");
                // Slot 5 gets a DELAY_MS, is downloaded and run once, and must reach Running
                // before the instruction test is tried.
                Get<RadioButton>(form, "rbProgram5").Checked = true;
                var sequence = Get<DataGridView>(form, "dgvProgramSequence");
                SelectRow(sequence, 0);
                SelectType(form, "DELAY_MS");
                Click(Get<Button>(form, "btnProgramSeqInsert"));
                Assert.Empty(AnswerDialogs(() => Click(Get<Button>(form, "btnProgramDownloadToMcu"))));
                Assert.Empty(AnswerDialogs(() => Click(Get<Button>(form, "btnProgramRunSingle"))));
                WaitForSlotState(form, 5, "Running");

                Click(Get<Button>(form, "btnInstructionTestRun"));
                // With slot 5 running, the run click must set exactly this status text and leave
                // the test slot not Running.
                Assert.Equal("0-9任务正在运行或暂停，指令测试不能运行", Status(form));
                Assert.NotEqual("Running", states.GetValue(TestSlot).ToString());

                // Slot 5 is selected again before Stop, and its state must read Stopped right
                // after the click.
                Get<RadioButton>(form, "rbProgram5").Checked = true;
                Click(Get<Button>(form, "btnProgramRunStop"));
                Assert.Equal("Stopped", states.GetValue(5).ToString());
            }
            finally
            {
                CloseLoadedForm(form);
            }
        });
    }
}
