/*
 * Drives the settings tab of a connected MainForm: the machine configuration is saved, downloaded
 * and read back, bad inputs and bad replies are refused, display names are saved to and reloaded
 * from config_default.json, and the interface language is switched with and without custom texts.
 * Tests that touch a file first keep its text, or null when it is absent, and hand it back to
 * RestoreFile in finally. The configuration round trip also sends the captured original settings
 * back to the machine. Controls and private methods are reached by reflection, and dialogs are
 * captured and answered through AnswerDialogs.
 */
using System.Reflection;
using System.Text.Json;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// The settings tab as a user drives it: the machine configuration (read, edit, download, mode
/// switch, physical buttons, motor default speeds), the display-name dictionary and the interface
/// language. Needs the machine stand-in on /dev/ttyUSB0 (run through stubs/run.sh).
/// </summary>
[Collection("Machine")]
public class SettingsJobTests
{
    [Fact]
    public void MachineConfigurationIsDownloadedInEveryGroupAndReadBack()
    {
        MainForm form = ShowConnectedForm();
        // It stays null if the test fails before the inputs are captured, and then nothing is sent
        // back in finally.
        object original = null;
        string path = (string)Call(form, "GetProjectDefaultFilePath");
        // null records that the file did not exist, for RestoreFile.
        string saved = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            WaitForStartupLoad(form);
            // The current inputs are captured so finally can return the machine to them.
            original = ReadConfigInputs(form);
            // The save updates config_default.json and refuses to create it.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // A minimal file is written so the save has an existing file to update.
            File.WriteAllText(path, "{\"Programs\":[],\"Points\":[]}");
            var multiAxis = (RadioButton)Field(form, "radioButtonMultiAxisInterpolationMode");
            var startRate = (TextBox)Field(form, "txtMotorStartRate");
            var hardStop = (ComboBox)Field(form, "comboPhysicalHardStopInput");
            var hardStopType = (ComboBox)Field(form, "comboPhysicalHardStopBtnType");
            var generalGrid = (DataGridView)Field(form, "_generalMotorSettingsGrid");
            var auxGrid = (DataGridView)Field(form, "_multiAxisAuxMotorSettingsGrid");
            var status = (ToolStripStatusLabel)Field(form, "tsLblStatus");
            var switchMode = (Button)Field(form, "btnSwitchSystemMode");

            // Edit: the other mode, a start rate, hard stop on X7 as a held button, M4 at 5000 Hz.
            bool wasMultiAxis = multiAxis.Checked;
            Click(switchMode);
            Assert.Equal(!wasMultiAxis, multiAxis.Checked);
            ((CheckBox)Field(form, "checkBoxVisionEnabled")).Checked = true;
            var axisMaxR = (TextBox)Field(form, "txtAxisMaxR");
            axisMaxR.Text = "36000";
            startRate.Text = "1500";
            // 7u selects X7 in the hard-stop input combo.
            Call(form, "SelectXInputCombo", hardStop, 7u);
            hardStopType.SelectedIndex = 1;
            // Row 4 of the general grid is motor M4; column 1 holds its default speed.
            generalGrid.Rows[4].Cells[1].Value = "5000";
            auxGrid.Rows[0].Cells[1].Value = "5000";

            // Yes answers the single question the save raises, which lets the download go ahead.
            List<string> prompts = AnswerDialogs(() => Click((Button)Field(form, "btnSaveMotorSpeedConfig")), DialogResult.Yes);
            Assert.Single(prompts);
            Assert.Equal("系统参数已保存到 config_default.json 并下载到 MCU", status.Text);
            using (JsonDocument file = JsonDocument.Parse(File.ReadAllText(path)))
            {
                // The saved file carries the new start rate under SystemSettings.
                Assert.Equal(1500, file.RootElement.GetProperty("SystemSettings").GetProperty("StartRateHz").GetInt32());
            }

            // Spoil the screen, then read the machine's copy back.
            Click(switchMode);
            // Every edited value is changed on screen, so the read must restore each of them from
            // the machine.
            startRate.Text = "999";
            axisMaxR.Text = "1";
            // uint.MaxValue moves the hard-stop combo off X7, just as it is used to clear the X5
            // choice in the refusal test.
            Call(form, "SelectXInputCombo", hardStop, uint.MaxValue);
            generalGrid.Rows[4].Cells[1].Value = "4321";
            Click((Button)Field(form, "btnReadMotorSpeedConfig"));
            // The read reply arrives later, so all five values are polled together for up to 10 s.
            Pump(() => startRate.Text == "1500"
                && multiAxis.Checked == !wasMultiAxis
                && (uint)Call(form, "GetSelectedXInput", hardStop) == 7u
                && hardStopType.SelectedIndex == 1
                && Convert.ToString(generalGrid.Rows[4].Cells[1].Value) == "5000", 10000);
            // The R-axis limit is checked only after the wait, because it arrives with the same
            // reply.
            Assert.Equal("36000", axisMaxR.Text);
            // Vision runs after the read when the machine has it on in interpolation mode.
            Assert.Equal(multiAxis.Checked, (bool)Field(form, "_visionEnabled"));
        }
        finally
        {
            if (original != null)
            {
                // The original settings are sent back so later tests see the machine as it was.
                SendConfig(form, original);
            }
            CloseForm(form);
            // The file is restored after the form is closed.
            RestoreFile(path, saved);
        }
    }

    [Fact]
    public void MachineConfigurationRefusesBadInputsAndBadReplies()
    {
        MainForm form = ShowConnectedForm();
        try
        {
            WaitForStartupLoad(form);
            var startRate = (TextBox)Field(form, "txtMotorStartRate");
            var generalGrid = (DataGridView)Field(form, "_generalMotorSettingsGrid");
            var save = (Button)Field(form, "btnSaveMotorSpeedConfig");
            // The start rate is kept so it can be put back after the empty-value case.
            string rateBefore = startRate.Text;

            // Each mistake is reported alone: no overwrite question follows, so nothing is sent.
            startRate.Text = string.Empty;
            // Exactly one dialog, the error, shows that the save stopped before its overwrite
            // question.
            Assert.Equal(new[] { "系统参数保存失败: 起步速度必须是大于 0 的整数" }, AnswerDialogs(() => Click(save)));
            startRate.Text = rateBefore;

            Call(form, "SelectXInputCombo", (ComboBox)Field(form, "comboPhysicalRunInput"), 5u);
            // The run input and the hard-stop input both on X5 form the duplicate that the save
            // must refuse.
            Call(form, "SelectXInputCombo", (ComboBox)Field(form, "comboPhysicalHardStopInput"), 5u);
            List<string> duplicate = AnswerDialogs(() => Click(save));
            Assert.Single(duplicate);
            Assert.StartsWith("系统参数保存失败: X5", duplicate[0]);
            Assert.Contains(" 已被 ", duplicate[0]);
            // The hard-stop combo is moved off X5 again, so the later checks see only the speed
            // error.
            Call(form, "SelectXInputCombo", (ComboBox)Field(form, "comboPhysicalHardStopInput"), uint.MaxValue);

            object speedBefore = generalGrid.Rows[0].Cells[1].Value;
            // 0 lies outside the allowed 1–12000 Hz range.
            generalGrid.Rows[0].Cells[1].Value = "0";
            Assert.Equal(new[] { "系统参数保存失败: M0 默认速度必须在 1-12000 Hz 之间" }, AnswerDialogs(() => Click(save)));
            generalGrid.Rows[0].Cells[1].Value = speedBefore;

            // Replies with a button on a missing input or a zero motor speed change nothing.
            var buttons = new List<byte> { 12 };
            // A 169-byte payload: type byte 12, then 14 entries of three four-byte values; only
            // the first entry carries 1 and 45, the rest carry 0 and uint.MaxValue.
            for (int i = 0; i < 14; i++)
            {
                buttons.AddRange(BigEndian(i == 0 ? 1u : 0u));
                buttons.AddRange(BigEndian(i == 0 ? 45u : uint.MaxValue));
                buttons.AddRange(BigEndian(0u));
            }
            Assert.False((bool)Call(form, "TryApplyMotorSpeedConfigPayload", buttons.ToArray()));
            // A 33-byte payload: type byte 13, then eight speeds of 2000 except the fourth, M3,
            // which is 0.
            var speeds = new List<byte> { 13 };
            for (int i = 0; i < 8; i++)
            {
                speeds.AddRange(BigEndian(i == 3 ? 0u : 2000u));
            }
            Assert.False((bool)Call(form, "TryApplyMotorSpeedConfigPayload", speeds.ToArray()));
            // X5 is still the run input and M0 still has its old speed, so neither refused payload
            // changed the screen.
            Assert.Equal(5u, (uint)Call(form, "GetSelectedXInput", (ComboBox)Field(form, "comboPhysicalRunInput")));
            Assert.Equal(Convert.ToString(speedBefore), Convert.ToString(generalGrid.Rows[0].Cells[1].Value));
        }
        finally
        {
            CloseForm(form);
        }
    }

    [Fact]
    public void DisplayNamesAreSavedToAndReloadedFromConfigDefault()
    {
        MainForm form = ShowConnectedForm();
        string path = (string)Call(form, "GetProjectDefaultFilePath");
        string saved = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            WaitForStartupLoad(form);
            var tree = (TreeView)Field(form, "treeDisplayNames");
            var name = (TextBox)Field(form, "txtSelectedDisplayName");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The file carries a SystemSettings section so the save can be shown to keep sections
            // it does not write.
            File.WriteAllText(path, "{\"SystemSettings\":{\"StartRateHz\":1234},\"Programs\":[],\"Points\":[]}");

            // Selecting a node loads its name into the text box, and the edit is kept when another
            // node is selected, so both names reach the save.
            tree.SelectedNode = Node(tree, "X3");
            name.Text = "  Gripper ready ";
            tree.SelectedNode = Node(tree, "Y2");
            name.Text = "Vacuum";
            Click((Button)Field(form, "btnSaveDisplayNames"));
            using (JsonDocument file = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement names = file.RootElement.GetProperty("DisplayNames");
                // Leading and trailing spaces are trimmed before the name is saved.
                Assert.Equal("Gripper ready", names.GetProperty("X").GetProperty("X3").GetString());
                Assert.Equal("Vacuum", names.GetProperty("Y").GetProperty("Y2").GetString());
                // The other sections of the file are kept.
                Assert.Equal(1234, file.RootElement.GetProperty("SystemSettings").GetProperty("StartRateHz").GetInt32());
            }

            // An unsaved edit is dropped by the reload, which fills the editor anew, and the next
            // save keeps the loaded name.
            tree.SelectedNode = Node(tree, "X3");
            // The edit is left unsaved before the reload.
            name.Text = "Temp edit";
            Click((Button)Field(form, "btnReloadDisplayNames"));
            // The reload puts the saved name back into both the text box and the node's label.
            Assert.Equal("Gripper ready", name.Text);
            Assert.Contains("Gripper ready", Node(tree, "X3").Text);
            Click((Button)Field(form, "btnSaveDisplayNames"));
            using (JsonDocument file = JsonDocument.Parse(File.ReadAllText(path)))
            {
                Assert.Equal("Gripper ready", file.RootElement.GetProperty("DisplayNames").GetProperty("X").GetProperty("X3").GetString());
            }
        }
        finally
        {
            RestoreFile(path, saved);
            CloseForm(form);
        }
    }

    [Fact]
    public void DisplayNamesAreNotSavedWithoutConfigDefaultNorReloadedFromABrokenOne()
    {
        MainForm form = ShowConnectedForm();
        string path = (string)Call(form, "GetProjectDefaultFilePath");
        string saved = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            WaitForStartupLoad(form);
            var tree = (TreeView)Field(form, "treeDisplayNames");
            var status = (ToolStripStatusLabel)Field(form, "tsLblStatus");
            // Without the file the save has nothing to update and must refuse.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            tree.SelectedNode = Node(tree, "X6");
            ((TextBox)Field(form, "txtSelectedDisplayName")).Text = "Door";
            // The save raises one dialog, and the missing file is not created.
            List<string> missing = AnswerDialogs(() => Click((Button)Field(form, "btnSaveDisplayNames")));
            Assert.Single(missing);
            Assert.Contains("未找到 config_default.json", missing[0]);
            Assert.False(File.Exists(path));

            // Text that is not valid JSON makes the reload fail.
            File.WriteAllText(path, "{ broken");
            List<string> broken = AnswerDialogs(() => Click((Button)Field(form, "btnReloadDisplayNames")));
            Assert.Single(broken);
            Assert.StartsWith("显示名称字典从 config_default.json 加载失败", broken[0]);
            // The failed reload keeps the unsaved edit in the form's displayNames dictionary.
            Assert.Equal("Door", XName(form, "X6"));
            // The status bar carries the same failure message as the dialog.
            Assert.Equal("显示名称字典从 config_default.json 加载失败", status.Text);
        }
        finally
        {
            RestoreFile(path, saved);
            CloseForm(form);
        }
    }

    [Fact]
    public void LanguageSwitchRelabelsTheWindowAndCustomTextsWin()
    {
        MainForm form = ShowConnectedForm();
        // The three UI files are read from the form's data directory, and each is restored in
        // finally.
        string dataDir = (string)Field(form, "dataDir");
        string settingsPath = Path.Combine(dataDir, "ui_settings.json");
        string textPath = Path.Combine(dataDir, "ui_text.json");
        string customPath = Path.Combine(dataDir, "ui_text_custom.json");
        string settings = File.Exists(settingsPath) ? File.ReadAllText(settingsPath) : null;
        string texts = File.Exists(textPath) ? File.ReadAllText(textPath) : null;
        string custom = File.Exists(customPath) ? File.ReadAllText(customPath) : null;
        try
        {
            WaitForStartupLoad(form);
            var language = (ComboBox)Field(form, "comboUiLanguage");
            var switchMode = (Button)Field(form, "btnSwitchSystemMode");
            var readConfig = (Button)Field(form, "btnReadMotorSpeedConfig");

            // Index 1 switches the captions to English at once and stores en-US in
            // ui_settings.json.
            language.SelectedIndex = 1;
            Assert.Equal("Switch Mode", switchMode.Text);
            Assert.Equal("Load From MCU", readConfig.Text);
            Assert.Contains("en-US", File.ReadAllText(settingsPath));

            // Index 2 gives Portuguese captions.
            language.SelectedIndex = 2;
            Assert.Equal("Trocar modo", switchMode.Text);
            // A caption with no Portuguese of its own shows its English.
            Assert.Equal("Load From MCU", ((Button)Field(form, "btnProgramReadFromMcu")).Text);
            // The combo items are relabelled as well, to the names shown.
            Assert.Equal(new[] { "Chines", "English", "Portugues" }, language.Items.Cast<object>().Select(item => item.ToString()));

            // Custom texts are read with the others when the window loads; a broken custom file is
            // ignored.
            File.WriteAllText(customPath, "{\"Control.btnSwitchSystemMode.Text\":{\"Zh\":\"模式切换\",\"En\":\"Toggle Mode\",\"Pt\":\"Alternar\"}}");
            // The custom file is read only when the texts are loaded, so the reload is needed for
            // it to count.
            ReloadUiTexts(form);
            // The custom Pt text replaces the built-in Portuguese caption.
            Assert.Equal("Alternar", switchMode.Text);
            language.SelectedIndex = 0;
            Assert.Equal("模式切换", switchMode.Text);
            // The first combo item is relabelled once Chinese is active.
            Assert.Equal(new[] { "中文", "English", "Portugues" }, language.Items.Cast<object>().Select(item => item.ToString()));

            // ui_text.json is put back first, so the last check compares against the built-in
            // captions.
            RestoreFile(textPath, texts);
            // The custom file is cut off partway through, so it is not valid JSON.
            File.WriteAllText(customPath, "{ \"Control.btnSwitchSystemMode.Text\": ");
            ReloadUiTexts(form);
            // The broken custom file is ignored, and the button shows its built-in Chinese caption
            // again.
            Assert.Equal("切换模式", switchMode.Text);
        }
        finally
        {
            RestoreFile(settingsPath, settings);
            RestoreFile(textPath, texts);
            RestoreFile(customPath, custom);
            CloseForm(form);
        }
    }

    /// <summary>What the window's Load does with the text files.</summary>
    private static void ReloadUiTexts(MainForm form)
    {
        Call(form, "LoadUiTextResources");
        // Passing Type.EmptyTypes selects the parameterless overload; GetMethod by name alone
        // throws when several overloads share the name.
        typeof(MainForm).GetMethod("ApplyUiLanguage", AnyMember, null, Type.EmptyTypes, null).Invoke(form, null);
    }

    private static TreeNode Node(TreeView tree, string key)
    {
        // Only the second level is searched: each top node is a group and its children carry the
        // keys; Single throws when the key is missing or appears twice.
        return tree.Nodes.Cast<TreeNode>().SelectMany(group => group.Nodes.Cast<TreeNode>()).Single(node => node.Name == key);
    }

    private static string XName(MainForm form, string key)
    {
        object names = Field(form, "displayNames");
        // displayNames exposes the X names as a string dictionary through a property named X; a
        // missing key returns null.
        var x = (IDictionary<string, string>)names.GetType().GetProperty("X").GetValue(names);
        return x.TryGetValue(key, out string name) ? name : null;
    }

    private static byte[] BigEndian(uint value)
    {
        // The high byte comes first: 2000 becomes 00 00 07 D0.
        return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }
}
