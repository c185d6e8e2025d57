/*
 * Keeps the form's table of localized UI text, uiTextResources, where each key maps to an entry
 * holding Chinese (Zh), English (En) and Portuguese (Pt) values. There are three write paths, each
 * with different strength. MigrateUiTextEntry rewrites only values that still hold a listed old
 * wording. AddUiTextDefault fills only blank values and takes its text from the live control tree.
 * SetUiTextEntry replaces an entry outright. Reads go through TryGetUiText and T: they pick the
 * value for _uiLanguage, then fall back to the static UiTextEn and UiTextZh tables, and finally to
 * the key itself.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace VisionPickPlace
{
    public partial class MainForm
    {
        /// <summary>
        /// Each call names one key, the wording it may still hold from older builds, and the
        /// current wording. Several calls for the same key list every older wording that should end
        /// up at the same text. If a key is missing from the table, the first call for it creates
        /// the entry with the new values. Later calls for that key then find no old wording to
        /// match and leave it alone.
        /// </summary>
        private void MigrateUiTextResources()
        {
            // Trace: a stored entry whose Zh is "程序" becomes Zh "任务" and En "Task". This happens
            // even if its En had been edited to something else, because a Chinese match also
            // forces the English.
            MigrateUiTextEntry("Control.tabpageProgram.Text", "程序", "任务", "Program", "Task");
            MigrateUiTextEntry("Control.groupBoxSelectProgram.Text", "程序", "任务", "Program", "Task");
            MigrateUiTextEntry("Control.groupBoxProgramSequence.Text", "当前程序", "当前任务", "Current Program", "Current Task");
            MigrateUiTextEntry("Control.groupBoxProgramUsage.Text", "程序空间占用", "任务空间占用", "Program Space Usage", "Task Space Usage");
            MigrateUiTextEntry("Control.dgvProgramUsage.Column.colUsageName.HeaderText", "程序名", "任务名", "Program Name", "Task Name");
            MigrateUiTextEntry("DisplayNames.Programs", "程序", "任务", "Programs", "Tasks");
            MigrateUiTextEntry("DisplayNames.ProgramFormat", "程序{0}", "任务{0}", "Program {0}", "Task {0}");
            MigrateUiTextEntry("Program.SelectTitle", "程序", "任务", "Program", "Task");
            MigrateUiTextEntry("ProgramSlot.State.Special", "特殊程序", "特殊任务", "Special Program", "Special Task");
            // The six-argument calls also carry Portuguese. Pt changes only if it is blank or is
            // exactly "Comando". A Chinese or English match alone does not touch it.
            MigrateUiTextEntry("Control.dgvProgramSequence.Column.colProgramSeqType.HeaderText", "指令", "操作", "Command", "Operation", "Comando", "Operacao");
            MigrateUiTextEntry("Control.dgvProgramTypes.Column.colProgramTypeCommand.HeaderText", "指令", "操作", "Command", "Operation", "Comando", "Operacao");
            MigrateUiTextEntry("Control.groupBoxProgramTypes.Text", "指令", "操作", "Commands", "Operations", "Comandos", "Operacoes");
            MigrateUiTextEntry("Program.Group.SequenceFormat", "{0} 指令", "{0} 操作", "{0} Commands", "{0} Operations", "{0} comandos", "{0} operacoes");
            MigrateUiTextEntry("Program.Group.ParamsFormat", "{0} 指令参数区", "{0} 操作参数区", "{0} Command Parameters", "{0} Operation Parameters", "{0} parametros", "{0} parametros de operacao");
            MigrateUiTextEntry("Program.InstructionTest", "指令测试", "操作测试", "Instruction Test", "Operation Test", "Teste de comando", "Teste de operacao");
            // All four calls in this group share the same new values. Whichever old wording the
            // entry holds is converted by its matching call, and the others then find nothing to
            // replace.
            MigrateUiTextEntry("Control.lblMotorEndRate.Text", "直线插补最大速度(Hz)", "直线插补主轴最大速度(Hz)", "Linear Interp Max Speed (Hz)", "Linear Interp Master-Axis Max Speed (Hz)");
            MigrateUiTextEntry("Control.lblMotorEndRate.Text", "直线最大速度(Hz)", "直线插补主轴最大速度(Hz)", "Linear Max Speed (Hz)", "Linear Interp Master-Axis Max Speed (Hz)");
            MigrateUiTextEntry("Control.lblMotorEndRate.Text", "多轴直线插补主轴最大速度(Hz)", "直线插补主轴最大速度(Hz)", "Multi-Axis Linear Master-Axis Max Speed (Hz)", "Linear Interp Master-Axis Max Speed (Hz)");
            MigrateUiTextEntry("Control.lblMotorEndRate.Text", "插补主轴最大速度(Hz)", "直线插补主轴最大速度(Hz)", "Interp Master-Axis Max Speed (Hz)", "Linear Interp Master-Axis Max Speed (Hz)");
            MigrateUiTextEntry("Control.lblMotorAcceleration.Text", "直线插补加速度(pulse/s2)", "直线插补主轴加速度(pulse/s2)", "Linear Interp Accel (pulse/s2)", "Linear Interp Master-Axis Accel (pulse/s2)");
            MigrateUiTextEntry("Control.lblMotorAcceleration.Text", "XYZ轴直线加速度", "直线插补主轴加速度(pulse/s2)", "XYZ Linear Accel", "Linear Interp Master-Axis Accel (pulse/s2)");
            MigrateUiTextEntry("Control.lblMotorAcceleration.Text", "多轴插补运动主轴加速度(pulse/s2)", "直线插补主轴加速度(pulse/s2)", "Multi-Axis Interp Master-Axis Accel (pulse/s2)", "Linear Interp Master-Axis Accel (pulse/s2)");
            MigrateUiTextEntry("Control.lblArcAcceleration.Text", "圆弧向心加速度", "圆弧插补主轴加速度(pulse/s2)", "XY Arc Interp Accel", "Arc Interp Master-Axis Accel (pulse/s2)");
            MigrateUiTextEntry("Control.lblArcAcceleration.Text", "XY圆弧插补加速度", "圆弧插补主轴加速度(pulse/s2)", "XY Arc Interp Accel", "Arc Interp Master-Axis Accel (pulse/s2)");
            MigrateUiTextEntry("Control.lblArcAcceleration.Text", "单轴运动加速度(pulse/s2)", "圆弧插补主轴加速度(pulse/s2)", "Single-Axis Motion Accel (pulse/s2)", "Arc Interp Master-Axis Accel (pulse/s2)");
            MigrateUiTextEntry("Control.lblArcAcceleration.Text", "非插补电机运动加减速(pulse/s2)", "圆弧插补主轴加速度(pulse/s2)", "Non-Interp Motor Accel/Decel (pulse/s2)", "Arc Interp Master-Axis Accel (pulse/s2)");
            MigrateUiTextEntry("Control.lblArcMaxSpeed.Text", "圆弧切向最大速度(Hz)", "圆弧插补主轴最大速度(Hz)", "XY Arc Tangential Max Speed (Hz)", "Arc Interp Master-Axis Max Speed (Hz)");
            MigrateUiTextEntry("Control.lblArcMaxSpeed.Text", "XY圆弧插补主轴最大速度(Hz)", "圆弧插补主轴最大速度(Hz)", "XY Arc Master-Axis Max Speed (Hz)", "Arc Interp Master-Axis Max Speed (Hz)");
            MigrateUiTextEntry("Control.lblArcMaxSpeed.Text", "插补主轴最大速度(Hz)", "圆弧插补主轴最大速度(Hz)", "Interp Master-Axis Max Speed (Hz)", "Arc Interp Master-Axis Max Speed (Hz)");
            MigrateUiTextEntry("Control.lblAxisMax.Text", "三轴最大脉冲 X/Y/Z", "四轴最大脉冲 X/Y/Z/R", "Axis Max Pulses X/Y/Z", "Axis Max Pulses X/Y/Z/R");
            MigrateUiTextEntry("Control.checkBoxRAxisLimitEnabled.Text", "启用R轴限位(X3)", "启用R轴原点(X3)", "Enable R Limit (X3)", "Enable R home (X3)");
            // Here the old English argument is the Chinese caption itself, so an En slot that
            // still holds the Chinese text is matched. The next call covers the English wording.
            MigrateUiTextEntry("Control.lblPulseEquivalent.Text", "脉冲当量(nm/pulse)", "脉冲长度(纳米)当量", "脉冲当量(nm/pulse)", "Pulse Length Equivalent (nm/pulse)");
            MigrateUiTextEntry("Control.lblPulseEquivalent.Text", "脉冲当量(nm/pulse)", "脉冲长度(纳米)当量", "Pulse Equivalent (nm/pulse)", "Pulse Length Equivalent (nm/pulse)");
            MigrateUiTextEntry("Control.btnProgramPointDownloadToMcu.Text", "下载MCU", "保存并下载", "Download MCU", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramPointReadFromMcu.Text", "读取MCU", "从MCU读取", "Read MCU", "Load From MCU");
            MigrateUiTextEntry("Control.btnProgramReadFromMcu.Text", "读取", "从MCU读取", "Read", "Load From MCU");
            MigrateUiTextEntry("Control.btnProgramDownloadToMcu.Text", "下载", "保存并下载", "Download", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramDownloadToMcu.Text", "下载到MCU", "保存并下载", "Save To MCU", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramAddSelectedOp.Text", "添加到序列 ->", "追加", "Add to Sequence ->", "Append");
            MigrateUiTextEntry("Control.btnProgramAddSelectedOp.Text", "添加到序列", "追加", "Add to Sequence", "Append");
            // Old and new Chinese are identical here, so a stored Zh of "点数" always counts as a
            // match, and En is reset to "Quantity" whatever it held.
            MigrateUiTextEntry("Control.lblProgramPointCount.Text", "点数", "点数", "Point Count", "Quantity");
            MigrateUiTextEntry("Control.btnInstructionTestDownload.Text", "下载", "下载", "Download", "Save to MCU");
            MigrateUiTextEntry("Control.btnProgramReadAllFromMcu.Text", "读取全部", "从MCU读取", "Read All", "Load From MCU");
            MigrateUiTextEntry("Control.btnProgramReadAllFromMcu.Text", "从MCU读取任务", "从MCU读取", "Load From MCU", "Load From MCU");
            // The old Chinese argument here is English text, so a Zh slot holding "Load From MCU"
            // is put back to the Chinese wording.
            MigrateUiTextEntry("Control.btnProgramReadAllFromMcu.Text", "Load From MCU", "从MCU读取", "Load From MCU", "Load From MCU");
            MigrateUiTextEntry("Control.btnProgramLoadFromFile.Text", "本地加载", "从文件加载", "Load Local", "Load From File");
            MigrateUiTextEntry("Control.btnProgramLoadFromFile.Text", "Load From File", "从文件加载", "Load From File", "Load From File");
            MigrateUiTextEntry("Control.btnProgramSaveToFile.Text", "本地保存", "保存并下载", "Save Local", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramSaveToFile.Text", "保存到文件", "保存并下载", "Save to File", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramSaveToFile.Text", "Save", "保存并下载", "Save", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramSaveToFile.Text", "下载到MCU并保存", "保存并下载", "Download to MCU and Save", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramLoadSlotFromLocal.Text", "本地加载", "从文件加载", "Load Local", "Load From File");
            MigrateUiTextEntry("Control.btnProgramSaveSlotToLocal.Text", "本地保存", "保存到文件", "Save Local", "Save to File");
            MigrateUiTextEntry("Control.btnProgramPointDownloadToMcu.Text", "下载MCU", "保存并下载", "Download MCU", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramPointDownloadToMcu.Text", "下载到MCU", "保存并下载", "Save to MCU", "Save and Download");
            MigrateUiTextEntry("Control.btnProgramPointReadFromMcu.Text", "读取MCU", "从MCU读取", "Read MCU", "Load From MCU");
            MigrateUiTextEntry("Control.btnProgramPointLoadFromLocal.Text", "本地加载", "从文件加载", "Load Local", "Load From File");
            MigrateUiTextEntry("Control.btnSaveMotorSpeedConfig.Text", "下载保存", "保存并下载", "Download & Save", "Save and Download");
            MigrateUiTextEntry("Control.btnSaveMotorSpeedConfig.Text", "下载到MCU", "保存并下载", "Save To MCU", "Save and Download");
            MigrateUiTextEntry("Control.btnSaveMotorSpeedConfig.Text", "下载到MCU并保存", "保存并下载", "Download to MCU and Save", "Save and Download");
            MigrateUiTextEntry("Control.btnReadMotorSpeedConfig.Text", "读取", "从MCU读取", "Read", "Load From MCU");
            MigrateUiTextEntry("Control.btnReadMotorSpeedConfig.Text", "从MCU加载", "从MCU读取", "Load From MCU", "Load From MCU");
            MigrateUiTextEntry("Control.btnSwitchSystemMode.Text", "切换模式", "切换模式", "Switch Mode", "Switch Mode");
            MigrateUiTextEntry("Control.btnLoadMotorSpeedConfigFromFile.Text", "从文件加载", "从文件加载", "Load From File", "Load From File");
            MigrateUiTextEntry("Control.tabPageCommonSettings.Text", "通用模式", "通用参数", "General Mode", "Common Parameters");
            MigrateUiTextEntry("Control.radioButtonGeneralMode.Text", "普通模式", "非插补模式", "General Mode", "Non-Interpolation Mode");
            MigrateUiTextEntry("Control.radioButtonGeneralMode.Text", "通用模式", "非插补模式", "General Mode", "Non-Interpolation Mode");
            MigrateUiTextEntry("Control.radioButtonMultiAxisInterpolationMode.Text", "多轴插补模式", "插补模式", "Multi-Axis Interpolation", "Interpolation Mode");
            MigrateUiTextEntry("Control.tabPageGeneralModeSettings.Text", "普通参数", "非插补参数", "General Parameters", "Non-Interpolation Parameters");
            MigrateUiTextEntry("Control.tabPageGeneralModeSettings.Text", "通用模式", "非插补参数", "General Mode", "Non-Interpolation Parameters");
            MigrateUiTextEntry("Control.tabPageMultiAxisModeSettings.Text", "多轴插补模式", "插补参数", "Multi-Axis Interpolation", "Interpolation Parameters");
            MigrateUiTextEntry("Control.groupBoxInterpolationParameters.Text", "多轴插补参数", "插补参数", "Multi-Axis Interpolation Parameters", "Interpolation Parameters");
            MigrateUiTextEntry("Control.groupBoxInterpolationParameters.Text", "多轴插补模式", "插补参数", "Multi-Axis Interpolation", "Interpolation Parameters");
            MigrateUiTextEntry("Control.groupBoxSystemButtons.Text", "系统按钮设置", "系统按钮设置", "System Button Settings", "System Button Settings");
            MigrateUiTextEntry("Control.lblPhysicalRunButton.Text", "开始运行", "运行", "Start Run", "Run");
            MigrateUiTextEntry("Control.lblPhysicalRunResumeButton.Text", "运行/继续", "连续运行/继续", "Run/Resume", "Continuous Run/Resume");
            MigrateUiTextEntry("Control.lblPhysicalRunResumeButton.Text", "运行", "连续运行/继续", "Run", "Continuous Run/Resume");
            MigrateUiTextEntry("Control.lblPhysicalRunSoftPauseResumeButton.Text", "运行/缓冲暂停/继续", "连续运行/缓冲暂停/继续", "Run/Soft Pause/Resume", "Continuous Run/Soft Pause/Resume");
            MigrateUiTextEntry("Control.lblPhysicalRunPauseResumeButton.Text", "运行+立即暂停+继续运行", "连续运行+立即暂停+继续运行", "Run + Hard Pause + Resume", "Continuous Run + Hard Pause + Resume");
            MigrateUiTextEntry("Control.lblPhysicalSoftStopButton.Text", "停机", "缓冲停机", "Soft Stop", "Soft Stop");
            MigrateUiTextEntry("Control.lblPhysicalSoftStopButton.Text", "缓冲停止", "缓冲停机", "Soft Stop", "Soft Stop");
            MigrateUiTextEntry("Control.lblPhysicalHardPauseButton.Text", "暂停", "立刻暂停", "Pause", "Hard Pause");
            MigrateUiTextEntry("Control.lblPhysicalHardPauseButton.Text", "立即暂停", "立刻暂停", "Hard Pause", "Hard Pause");
            MigrateUiTextEntry("Control.lblPhysicalHardPauseButton.Text", "缓冲暂停", "立刻暂停", "Soft Pause", "Hard Pause");
            MigrateUiTextEntry("Control.btnProgramRunHardStop.Text", "立即停止", "立刻停机", "Hard Stop", "Hard Stop");
            MigrateUiTextEntry("Control.btnProgramRunHardStop.Text", "缓冲停止", "立刻停机", "Soft Stop", "Hard Stop");
            MigrateUiTextEntry("Control.btnProgramRunSingle.Text", "运行", "运行/继续", "Run", "Run/Resume");
            MigrateUiTextEntry("Control.btnProgramRunStop.Text", "缓冲停止", "缓冲停机", "Soft Stop", "Soft Stop");
            MigrateUiTextEntry("Control.btnProgramRunStop.Text", "停止", "缓冲停机", "Stop", "Soft Stop");
            MigrateUiTextEntry("Control.btnProgramRunPause.Text", "立即暂停", "立刻暂停", "Hard Pause", "Hard Pause");
            MigrateUiTextEntry("Control.btnProgramRunPause.Text", "缓冲暂停", "立刻暂停", "Soft Pause", "Hard Pause");
            MigrateUiTextEntry("Control.btnProgramRunPause.Text", "暂停", "立刻暂停", "Pause", "Hard Pause");
            MigrateUiTextEntry("Control.btnProgramRunSingleStep.Text", "单步", "单步运行", "Step", "Step Run");
            MigrateUiTextEntry("Control.btnProgramRunSingleStep.Text", "单步当前", "单步运行", "Step Current", "Step Run");
            MigrateUiTextEntry("Control.btnSystemHardStop.Text", "立即停止", "立刻停机", "Hard Stop", "Hard Stop");
            MigrateUiTextEntry("Control.btnSystemHardStop.Text", "缓冲停止", "立刻停机", "Soft Stop", "Hard Stop");
            MigrateUiTextEntry("Control.btnSystemSoftStop.Text", "缓冲停止", "缓冲停机", "Soft Stop", "Soft Stop");
            MigrateUiTextEntry("Control.btnSystemHardPause.Text", "立即暂停", "立刻暂停", "Hard Pause", "Hard Pause");
            MigrateUiTextEntry("Control.btnSystemHardPause.Text", "缓冲暂停", "立刻暂停", "Soft Pause", "Hard Pause");
            MigrateUiTextEntry("Control.lblPhysicalEmergencyResetButton.Text", "急停/复位", "急停/复位", "E-Stop/Reset", "E-Stop/Reset");
            MigrateUiTextEntry("Control.btnReloadDisplayNames.Text", "重新加载", "从文件加载", "Reload", "Load From File");
            MigrateUiTextEntry("Control.btnSaveDisplayNames.Text", "保存", "保存到文件", "Save", "Save To File");
            MigrateUiTextEntry("Control.btnProgramSetCurrentPoint.Text", "设置为当前点", "设置为当前点", "Set as Current Point", "Set Current");
            MigrateUiTextEntry("Control.btnProgramMoveToSelectedPoint.Text", "移动到选中点", "移动到选中点", "Move to Selected Point", "Move to Point");
            MigrateUiTextEntry("Control.button7.Text", "设置为当前ROI", "设置为当前ROI", "Set as Current ROI", "Set ROI");
            MigrateUiTextEntry("Control.btnRunToSelectedRoi.Text", "定位到当前ROI", "定位到当前ROI", "Move to Current ROI", "Move ROI");
            MigrateUiTextEntry("ProgramParam.JumpIf.Value1", "值1", "输入值1", "Value1", "Input Value 1");
            MigrateUiTextEntry("ProgramParam.JumpIf.Value2", "值2", "输入值2", "Value2", "Input Value 2");
            // Keys need not name a control; program operation and parameter labels migrate in the
            // same way.
            MigrateUiTextEntry("ProgramOp.DELAY_MS", "延时", "延时（毫秒）", "Delay", "Delay (ms)");
            MigrateUiTextEntry("ProgramOp.HOME", "回零", "三段回零", "Home", "Three-Stage Home");
            MigrateUiTextEntry("ProgramOp.RESET_AXIS", "reset_axis(axis)", "单段回零", "reset_axis(axis)", "Single-Stage Home");
            MigrateUiTextEntry("ProgramOp.SET_MOTOR_SPEED", "设置电机速度", "设置电机速度", "Set Motor Speed", "Set Motor Speed");
            MigrateUiTextEntry("ProgramOp.RUN_MOTOR", "辅助电机运行", "电机运行", "Aux Motor Run", "Motor Run");
            MigrateUiTextEntry("ProgramOp.RUN_INDEXER", "run_indexer", "运行转盘", "run_indexer", "Run Indexer");
            MigrateUiTextEntry("ProgramOp.STOP_MOTOR", "停止辅助电机", "电机停止", "Aux Motor Stop", "Motor Stop");
            MigrateUiTextEntry("ProgramOp.STOP_MOTOR", "辅助电机停止", "电机停止", "Aux Motor Stop", "Motor Stop");
        }

        /// <summary>
        /// Rewrites a value only when it is blank or, after trimming, equals the given old wording
        /// exactly (ordinal, case-sensitive). Any other non-blank value is kept, since it is
        /// treated as deliberate.
        /// </summary>
        private void MigrateUiTextEntry(string key, string oldZh, string newZh, string oldEn, string newEn, string oldPt = null, string newPt = null)
        {
            if (!uiTextResources.TryGetValue(key, out UiTextEntry entry))
            {
                // A newly created entry gets no Name. Its Pt is an empty string when no Portuguese
                // is given, which TryGetUiText later treats as "use English".
                uiTextResources[key] = new UiTextEntry { Zh = newZh, En = newEn, Pt = newPt ?? string.Empty };
                return;
            }

            bool zhReplaced = false;
            // The IsNullOrWhiteSpace test comes first, so Trim is never called on a null Zh. Only
            // the stored value is trimmed, not oldZh.
            if (string.IsNullOrWhiteSpace(entry.Zh) ||
                string.Equals(entry.Zh.Trim(), oldZh, StringComparison.Ordinal))
            {
                entry.Zh = newZh;
                zhReplaced = true;
            }

            // A replaced Chinese value always pulls the English along, so the two languages stay
            // in step after a Chinese match.
            if (zhReplaced ||
                string.IsNullOrWhiteSpace(entry.En) ||
                string.Equals(entry.En.Trim(), oldEn, StringComparison.Ordinal))
            {
                entry.En = newEn;
            }

            // Without a new Portuguese value the stored Pt is never touched. With a null oldPt,
            // only a blank Pt is filled.
            if (!string.IsNullOrWhiteSpace(newPt))
            {
                if (string.IsNullOrWhiteSpace(entry.Pt) ||
                    (!string.IsNullOrWhiteSpace(oldPt) &&
                     string.Equals(entry.Pt.Trim(), oldPt, StringComparison.Ordinal)))
                {
                    entry.Pt = newPt;
                }
            }
        }

        /// <summary>
        /// Walks the control tree depth-first from the given control. For every named
        /// caption-bearing control, grid column and tool strip item, it records the current text as
        /// the Chinese default, with an English default derived from it. Whatever Text a control
        /// holds at the time of the call is what gets stored as Chinese.
        /// </summary>
        private void EnsureUiTextDefaultsFromControl(Control control)
        {
            if (control == null)
            {
                return;
            }

            // The grid's own Text is excluded by ShouldLocalizeControlText, but its columns are
            // still collected below.
            if (ShouldLocalizeControlText(control))
            {
                AddUiTextDefault(GetControlTextKey(control), control.Text, DefaultEnglishForText(control.Text));
            }

            // Columns without a name or header are skipped. The key includes the grid name, so
            // same-named columns in different grids stay separate.
            if (control is DataGridView grid)
            {
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    if (!string.IsNullOrWhiteSpace(column.Name) &&
                        !string.IsNullOrWhiteSpace(column.HeaderText))
                    {
                        AddUiTextDefault(
                            GetColumnHeaderTextKey(grid, column),
                            column.HeaderText,
                            DefaultEnglishForText(column.HeaderText));
                    }
                }
            }

            // Only the strip's direct Items are visited; items inside drop-down menus are not
            // reached by this loop. MenuStrip and StatusStrip also derive from ToolStrip and take
            // this branch.
            if (control is ToolStrip strip)
            {
                foreach (ToolStripItem item in strip.Items)
                {
                    if (!string.IsNullOrWhiteSpace(item.Name) &&
                        !string.IsNullOrWhiteSpace(item.Text))
                    {
                        AddUiTextDefault(
                            GetToolStripTextKey(item),
                            item.Text,
                            DefaultEnglishForText(item.Text));
                    }
                }
            }

            // Recursion covers nested containers such as tab pages and group boxes, whatever the
            // parent's own type.
            foreach (Control child in control.Controls)
            {
                EnsureUiTextDefaultsFromControl(child);
            }
        }

        /// <summary>
        /// Decides whether a control's Text is a caption to translate rather than user data.
        /// </summary>
        private static bool ShouldLocalizeControlText(Control control)
        {
            // Unnamed controls would all share the key "Control..Text", so they are skipped like
            // unnamed columns and items.
            if (string.IsNullOrWhiteSpace(control.Name))
            {
                return false;
            }

            // These controls show values the user edits or images, so their Text is never stored
            // as a caption.
            if (control is TextBoxBase ||
                control is ComboBox ||
                control is NumericUpDown ||
                control is PictureBox ||
                control is DataGridView)
            {
                return false;
            }

            // ButtonBase covers Button, CheckBox and RadioButton, and Label covers LinkLabel. Any
            // other type, such as Panel or the form itself, returns false.
            return control is TabPage ||
                   control is GroupBox ||
                   control is Label ||
                   control is ButtonBase;
        }

        private static string GetControlTextKey(Control control)
        {
            return "Control." + control.Name + ".Text";
        }

        private static string GetColumnHeaderTextKey(DataGridView grid, DataGridViewColumn column)
        {
            // Example: column colUsageName in grid dgvProgramUsage gives
            // "Control.dgvProgramUsage.Column.colUsageName.HeaderText".
            return $"Control.{grid.Name}.Column.{column.Name}.HeaderText";
        }

        private static string GetToolStripTextKey(ToolStripItem item)
        {
            // The key has the same shape as GetControlTextKey's and omits the strip name. A
            // control and a tool strip item with the same name therefore share one entry, and
            // whichever is added first supplies the text.
            return "Control." + item.Name + ".Text";
        }

        /// <summary>
        /// Fills only blank fields and never overwrites a non-blank stored value. Defaults
        /// therefore cannot undo migrated or edited text.
        /// </summary>
        private void AddUiTextDefault(string key, string zh, string en, string pt = null)
        {
            // Without a key or Chinese text there is nothing to fall back to, so the call does
            // nothing.
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(zh))
            {
                return;
            }

            // Fallback chain: English falls back to Chinese and Portuguese to English. Trace: zh
            // "运行" with empty en and null pt gives En "运行" and Pt "运行".
            en = string.IsNullOrWhiteSpace(en) ? zh : en;
            bool ptGiven = !string.IsNullOrWhiteSpace(pt);
            pt = ptGiven ? pt : en;
            if (!uiTextResources.TryGetValue(key, out UiTextEntry entry))
            {
                // Name is set here and in SetUiTextEntry, but entries created by
                // MigrateUiTextEntry leave it unset.
                uiTextResources[key] = new UiTextEntry { Name = zh, Zh = zh, En = en, Pt = pt };
                return;
            }

            // Each language is filled on its own, so a stored entry with only Zh set gains En and
            // Pt but keeps its Zh.
            if (string.IsNullOrWhiteSpace(entry.Zh))
            {
                entry.Zh = zh;
            }

            if (string.IsNullOrWhiteSpace(entry.En))
            {
                entry.En = en;
            }

            if (string.IsNullOrWhiteSpace(entry.Pt))
            {
                // A stored entry without Portuguese takes its own English, which may already differ
                // from the default English given here.
                entry.Pt = ptGiven ? pt : entry.En;
            }
        }

        /// <summary>
        /// These keys are replaced outright on every call, so any stored or edited values for them
        /// are discarded. That includes entries MigrateUiTextEntry may already have converted.
        /// </summary>
        private void EnforceCurrentTaskButtonUiText()
        {
            SetUiTextEntry("Control.btnProgramUsageStatFromMcu.Text", "读取MCU统计", "Read MCU Stats", "Ler estat. MCU");
            SetUiTextEntry("Control.btnClearSystemMonitorStats.Text", "清除统计", "Clear Stats", "Limpar estat.");
            SetUiTextEntry("Control.btnProgramRunSingle.Text", "运行/继续", "Run/Resume", "Executar/retomar");
            SetUiTextEntry("Control.btnProgramRunHardStop.Text", "立刻停机", "Hard Stop", "Parada imediata");
            SetUiTextEntry("Control.btnProgramRunStop.Text", "缓冲停机", "Soft Stop", "Parada suave");
            SetUiTextEntry("Control.btnProgramRunPause.Text", "立刻暂停", "Hard Pause", "Pausa imediata");
            SetUiTextEntry("Control.btnProgramRunSoftPause.Text", "缓冲暂停", "Soft Pause", "Pausa suave");
            SetUiTextEntry("Control.btnProgramRunSingleStep.Text", "单步运行", "Step Run", "Passo");
            SetUiTextEntry("Control.lblPhysicalMultiAxisResetButton.Text", "多轴复位", "Axis Reset", "Resetar eixos");
            SetUiTextEntry("Control.lblPhysicalRunSoftPauseResumeButton.Text", "连续运行/缓冲暂停/继续", "Continuous Run/Soft Pause/Resume", "Continuo/Pausa suave/Retomar");
            SetUiTextEntry("Control.lblTracePort.Text", "跟踪调试端口", "Trace Port", "Porta de rastreio");
        }

        /// <summary>
        /// Builds a new entry rather than editing the old one, so every field is replaced.
        /// Portuguese falls back to the English text when not given.
        /// </summary>
        private void SetUiTextEntry(string key, string zh, string en, string pt = null)
        {
            uiTextResources[key] = new UiTextEntry
            {
                Name = zh,
                Zh = zh,
                En = en,
                Pt = string.IsNullOrWhiteSpace(pt) ? en : pt
            };
        }

        /// <summary>
        /// Derives an English default from a Chinese caption. It tries the DefaultUiTextEnByZh
        /// lookup first, then three text patterns. Text matching none of them is returned trimmed
        /// but otherwise unchanged.
        /// </summary>
        private static string DefaultEnglishForText(string text)
        {
            text = (text ?? string.Empty).Trim();
            // Empty or null input yields an empty string, which AddUiTextDefault then replaces
            // with the Chinese text.
            if (text.Length == 0)
            {
                return string.Empty;
            }

            // The lookup uses the trimmed text, so surrounding spaces on a caption do not prevent
            // a match.
            if (DefaultUiTextEnByZh.TryGetValue(text, out string known))
            {
                return known;
            }

            // Matches a task number followed by a full-width colon and a dash. For example,
            // "任务12：-" gives "Task 12: -".
            Match taskWithName = Regex.Match(text, @"^任务(\d+)：-$");
            if (taskWithName.Success)
            {
                return "Task " + taskWithName.Groups[1].Value + ": -";
            }

            // For example, "任务3" gives "Task 3"; any text after the digits makes this pattern
            // fail.
            Match taskName = Regex.Match(text, @"^任务(\d+)$");
            if (taskName.Success)
            {
                return "Task " + taskName.Groups[1].Value;
            }

            // An X or Y axis label with a number, whitespace, then the rest. The prefix is kept
            // and the rest is translated recursively, so "X2 abc" gives "X2 " plus the result for
            // "abc". Each recursion works on a strictly shorter string, so it ends.
            Match axisSpeed = Regex.Match(text, @"^([XY]\d+)\s+(.+)$");
            if (axisSpeed.Success)
            {
                return axisSpeed.Groups[1].Value + " " + DefaultEnglishForText(axisSpeed.Groups[2].Value);
            }

            if (!ContainsCjk(text))
            {
                return text;
            }

            return text;
        }

        /// <summary>
        /// Tests UTF-16 code units against U+3400–U+9FFF and the compatibility ideographs
        /// U+F900–U+FAFF. Ideographs stored as surrogate pairs, and full-width punctuation such as
        /// "：", are not counted.
        /// </summary>
        private static bool ContainsCjk(string text)
        {
            foreach (char ch in text)
            {
                if ((ch >= '\u3400' && ch <= '\u9FFF') ||
                    (ch >= '\uF900' && ch <= '\uFAFF'))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chinese and any other value map to "zh-CN".
        /// </summary>
        private static string UiLanguageToCode(UiLanguage language)
        {
            switch (language)
            {
                case UiLanguage.English:
                    return "en-US";
                case UiLanguage.Portuguese:
                    return "pt-PT";
                default:
                    return "zh-CN";
            }
        }

        /// <summary>
        /// Matching ignores case and surrounding whitespace. The out value is Chinese whenever the
        /// result is false, so callers always receive a usable language.
        /// </summary>
        private static bool TryParseUiLanguage(string value, out UiLanguage language)
        {
            string text = (value ?? string.Empty).Trim();
            if (text.Equals("en", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("en-US", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("English", StringComparison.OrdinalIgnoreCase))
            {
                language = UiLanguage.English;
                return true;
            }

            // Both "pt-PT" and "pt-BR" parse as Portuguese, but UiLanguageToCode writes Portuguese
            // back as "pt-PT". A stored "pt-BR" therefore comes back as "pt-PT".
            if (text.Equals("pt", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("pt-PT", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("pt-BR", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("Portuguese", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("Portugues", StringComparison.OrdinalIgnoreCase))
            {
                language = UiLanguage.Portuguese;
                return true;
            }

            // Null or blank input counts as a valid choice of Chinese and returns true.
            if (text.Length == 0 ||
                text.Equals("zh", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("zh-CN", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("Chinese", StringComparison.OrdinalIgnoreCase))
            {
                language = UiLanguage.Chinese;
                return true;
            }

            // Unrecognized text such as "fr" still sets Chinese but returns false, so the caller
            // can tell it was not understood.
            language = UiLanguage.Chinese;
            return false;
        }

        /// <summary>
        /// Lookup order: the table entry's value for _uiLanguage, then UiTextEn for English or
        /// Portuguese, then UiTextZh for every language. A value from the table counts only if it
        /// is non-blank. Values from the two static tables are returned without that check.
        /// </summary>
        private bool TryGetUiText(string key, out string text)
        {
            if (uiTextResources.TryGetValue(key, out UiTextEntry entry))
            {
                // Portuguese falls back to the entry's English when Pt is blank, and any language
                // other than English or Portuguese reads Zh.
                text = _uiLanguage switch
                {
                    UiLanguage.English => entry.En,
                    UiLanguage.Portuguese => string.IsNullOrWhiteSpace(entry.Pt) ? entry.En : entry.Pt,
                    _ => entry.Zh
                };
                // A blank value does not end the search. With English selected and a blank En, the
                // search moves to UiTextEn and does not use the entry's Zh.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    return true;
                }
            }

            if ((_uiLanguage == UiLanguage.English || _uiLanguage == UiLanguage.Portuguese) &&
                UiTextEn.TryGetValue(key, out string en))
            {
                text = en;
                return true;
            }

            if (UiTextZh.TryGetValue(key, out string zh))
            {
                text = zh;
                return true;
            }

            // The out value is an empty string rather than null on failure.
            text = string.Empty;
            return false;
        }

        /// <summary>
        /// A missing key shows up as the key string itself. For example, T("Program.SelectTitle")
        /// with no entry anywhere returns "Program.SelectTitle".
        /// </summary>
        private string T(string key)
        {
            return TryGetUiText(key, out string text) ? text : key;
        }

        /// <summary>
        /// English and Portuguese return fixed text that ignores the table. Chinese, and any other
        /// language, reads the same key that EnforceCurrentTaskButtonUiText sets.
        /// </summary>
        private string GetAxisResetButtonText()
        {
            switch (_uiLanguage)
            {
                case UiLanguage.English:
                    return "Axis Reset";
                case UiLanguage.Portuguese:
                    return "Resetar eixos";
                default:
                    return T("Control.lblPhysicalMultiAxisResetButton.Text");
            }
        }

        /// <summary>
        /// Returns the trimmed configured value. A missing key and a null or blank value all return
        /// an empty string, so callers cannot tell them apart.
        /// </summary>
        private static string GetConfiguredDisplayName(Dictionary<string, string> names, string key)
        {
            return names.TryGetValue(key, out string value)
                ? (value ?? string.Empty).Trim()
                : string.Empty;
        }
    }
}
