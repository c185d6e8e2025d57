/*
 * Binds the main form's buttons and serial-port events to their handlers, and runs the camera
 * calibration capture and compute steps. BindMyButtons registers each named button through
 * AddButton into buttonClickHandlers and points its Click at Button_Click. Button_Click looks up
 * the handler by button name, checks the serial link for buttons that need it, and reports any
 * exception the handler throws. Serial events arrive on other threads and are re-posted to the UI
 * thread before their command codes are dispatched. CalibGrab fills calibImgs in order and tracks
 * the position with calibIdx; CalibRun reads those images and CalibClear resets them.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using VisionPickPlace;
using System.Windows.Forms;
using Cursors = System.Windows.Forms.Cursors;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace VisionPickPlace
{
    /// <summary>
    /// 主窗体类（VisionPickPlace 应用程序的主界面）
    /// 负责整体程序调度、硬件通信、视觉检测、规则评估与自动化流程
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Every button bound through AddButton shares this Click handler. The action is chosen by
        /// the control's Name, so the name in AddButton must match the designer name exactly.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            // A sender that is not a Button makes btn null. Both that case and a name with no
            // registered action fall through to the error dialog.
            if (btn != null && buttonClickHandlers.TryGetValue(btn.Name, out Action handler))
            {
                // The connection check runs before the action, so buttons listed in
                // SerialConnectionRequiredButtons never run while the link is down.
                // EnsureSerialConnected only sets status text and shows no dialog.
                if (RequiresSerialConnection(btn.Name) && !EnsureSerialConnected())
                    return;

                // Any exception from the action is caught here. The user sees a status line and a
                // dialog, and the exception does not propagate out of the Click event.
                try
                {
                    handler();
                }
                catch (Exception ex)
                {
                    SetStatus($"Button action failed: {btn.Name}");
                    MessageBox.Show($"按钮 {btn.Name} 执行失败：\n{ex.Message}", "Button Handler Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                // btn?.Name keeps this message from throwing when the sender is not a Button; in
                // that case the name prints as empty.
                MessageBox.Show($"Error: The button '{btn?.Name}' either doesn't exist or has no corresponding handler function.",
                                "Button Handler Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        // 2. 封装：按钮统一添加方法（外部不用管按钮名称 + 点击函数）

        private void AddButton(string buttonName, Action buttonAction, string buttonText)
        {
            // 检查参数合法性
            if (string.IsNullOrWhiteSpace(buttonName))
                throw new ArgumentException("buttonName is empty.");
            if (buttonAction == null)
                throw new ArgumentNullException(nameof(buttonAction));

            // 按钮名字 → 查找窗体控件是否存在
            Control[] controls = this.Controls.Find(buttonName, true);
            // Lookup order is the main form's controls first (searched recursively), then the
            // operation panel form if it exists. A name present on both resolves to the main
            // form's control.
            if (controls == null || controls.Length == 0 ) 
            {
                if (_operationPanelForm != null)
                {
                    controls = _operationPanelForm.Controls.Find(buttonName, true);
                }
            }
            // A missing control throws instead of being skipped, so one absent or renamed button
            // stops BindMyButtons at that call.
            if (controls == null || controls.Length == 0)
                    throw new InvalidOperationException($"Error: Button '{buttonName}' does not exist.");

            // 强转为 Button 类型，确保是按钮
            var btn = controls[0] as Button ;
            // Only the first match from Find is used, and a non-Button match throws. Registering
            // the same name again later replaces its earlier action in the dictionary.
            if (btn == null)
                throw new InvalidOperationException($"Error: Control '{buttonName}' is not a Button.");

            // 注册按钮点击处理字典（只注册一次）
            if (buttonClickHandlers.ContainsKey(buttonName))
                buttonClickHandlers[buttonName] = buttonAction;
            else
                buttonClickHandlers.Add(buttonName, buttonAction);

            // 绑定点击事件（先解绑再绑定，防止重复添加）
            btn.Click -= Button_Click;
            // Removing the handler before adding it keeps exactly one Button_Click subscription.
            // Binding the same button several times therefore still runs its action once per
            // click.
            btn.Click += Button_Click;
        }

        /// <summary>
        /// 修改程序文件按键，没有的时候添加
        /// </summary>
        private void EnsureProgramFileButtons()
        {
            // Without the program-types group nothing is laid out or created, including the
            // sequence-group buttons further down.
            if (groupBoxProgramTypes == null) return;

            if (dgvProgramTypes != null)
            {
                dgvProgramTypes.Size = new Size(230, 257);
            }

            if (btnProgramAddSelectedOp != null)
            {
                // The button is detached from its current container and added to the sequence
                // group, so the Location set below is relative to that group.
                if (groupBoxProgramSequence != null && btnProgramAddSelectedOp.Parent != groupBoxProgramSequence)
                {
                    btnProgramAddSelectedOp.Parent?.Controls.Remove(btnProgramAddSelectedOp);
                    groupBoxProgramSequence.Controls.Add(btnProgramAddSelectedOp);
                }

                btnProgramAddSelectedOp.Location = new Point(10, 58);
                btnProgramAddSelectedOp.Size = new Size(84, 28);
            }

            // These assignments act only on buttons that already exist in fields. Buttons absent
            // from the form are created just below by AddProgramFileButtonIfMissing, with the same
            // text, position and size.
            if (btnProgramReadAllFromMcu != null) { btnProgramReadAllFromMcu.Location = new Point(124, 287); btnProgramReadAllFromMcu.Size = new Size(112, 28); btnProgramReadAllFromMcu.Text = "从MCU读取"; }
            if (btnProgramLoadFromFile != null) { btnProgramLoadFromFile.Location = new Point(6, 287); btnProgramLoadFromFile.Size = new Size(112, 28); btnProgramLoadFromFile.Text = "从文件加载"; }
            if (btnProgramSaveToFile != null) { btnProgramSaveToFile.Location = new Point(6, 321); btnProgramSaveToFile.Size = new Size(230, 28); btnProgramSaveToFile.Text = "保存并下载"; }
            // Creation here must happen before BindMyButtons calls AddButton for these names,
            // because AddButton throws when Find cannot locate the control.
            AddProgramFileButtonIfMissing(groupBoxProgramTypes, "btnProgramLoadFromFile", "从文件加载", new Point(6, 287), new Size(112, 28));
            AddProgramFileButtonIfMissing(groupBoxProgramTypes, "btnProgramSaveToFile", "保存并下载", new Point(6, 321), new Size(230, 28));

            if (groupBoxProgramSequence != null)
            {
                if (btnProgramReadFromMcu != null) { btnProgramReadFromMcu.Location = new Point(10, 22); btnProgramReadFromMcu.Size = new Size(110, 28); }
                if (btnProgramDownloadToMcu != null) { btnProgramDownloadToMcu.Location = new Point(126, 22); btnProgramDownloadToMcu.Size = new Size(110, 28); }
                // The slot file buttons continue the row at a 116-pixel pitch: 10+110+6=126,
                // 126+110+6=242, 242+110+6=358.
                AddProgramFileButtonIfMissing(groupBoxProgramSequence, "btnProgramLoadSlotFromLocal", "从文件加载", new Point(242, 22), new Size(110, 28));
                AddProgramFileButtonIfMissing(groupBoxProgramSequence, "btnProgramSaveSlotToLocal", "保存到文件", new Point(358, 22), new Size(110, 28));
                if (btnProgramLoadSlotFromLocal != null) { btnProgramLoadSlotFromLocal.Location = new Point(242, 22); btnProgramLoadSlotFromLocal.Size = new Size(110, 28); }
                if (btnProgramSaveSlotToLocal != null) { btnProgramSaveSlotToLocal.Location = new Point(358, 22); btnProgramSaveSlotToLocal.Size = new Size(110, 28); }
                // The sequence-edit row at y 58 sits beside the add button moved in at x 10, with
                // roughly 94 pixels between left edges.
                if (btnProgramSeqDelete != null) { btnProgramSeqDelete.Location = new Point(104, 58); btnProgramSeqDelete.Size = new Size(84, 28); }
                if (btnProgramSeqInsert != null) { btnProgramSeqInsert.Location = new Point(198, 58); btnProgramSeqInsert.Size = new Size(84, 28); }
                if (btnProgramSeqUp != null) { btnProgramSeqUp.Location = new Point(292, 58); btnProgramSeqUp.Size = new Size(84, 28); }
                if (btnProgramSeqDown != null) { btnProgramSeqDown.Location = new Point(384, 58); btnProgramSeqDown.Size = new Size(84, 28); }
                // The run-control row at y 94 uses 68-wide buttons on a 76-pixel pitch: 10, 86,
                // 162, 238, 314, 390.
                if (btnProgramRunSingle != null) { btnProgramRunSingle.Location = new Point(10, 94); btnProgramRunSingle.Size = new Size(68, 28); }
                if (btnProgramRunHardStop != null) { btnProgramRunHardStop.Location = new Point(86, 94); btnProgramRunHardStop.Size = new Size(68, 28); }
                if (btnProgramRunStop != null) { btnProgramRunStop.Location = new Point(162, 94); btnProgramRunStop.Size = new Size(68, 28); }
                if (btnProgramRunPause != null) { btnProgramRunPause.Location = new Point(238, 94); btnProgramRunPause.Size = new Size(68, 28); }
                if (btnProgramRunSoftPause != null) { btnProgramRunSoftPause.Location = new Point(314, 94); btnProgramRunSoftPause.Size = new Size(68, 28); }
                if (btnProgramRunSingleStep != null) { btnProgramRunSingleStep.Location = new Point(390, 94); btnProgramRunSingleStep.Size = new Size(68, 28); }
            }
        }
        /// <summary>
        /// Size defaults to 74 by 28 when null. Because the existence check below searches the
        /// whole form recursively, a button with this name in any container prevents a duplicate
        /// from being created.
        /// </summary>
        private void AddProgramFileButtonIfMissing(Control parent, string name, string text, Point location, Size? size = null)
        {
            if (this.Controls.Find(name, true).Length > 0) return;

            var button = new Button
            {
                Name = name,
                Text = text,
                Size = size ?? new Size(74, 28),
                Location = location,
                UseVisualStyleBackColor = true
            };
            // Adding the button to the parent must come first, since BringToFront reorders it
            // within the parent's collection. This draws it above any overlapping sibling.
            parent.Controls.Add(button);
            button.BringToFront();
        }

        // 3. 程序启动时【一次性统一绑定所有按钮】🔥🔥🔥
        // 【非常重要】新加一个按钮，只需要在这里 ADD 一行就行！
        // 绑定：按钮name ，  点击执行的代码action

        public void BindMyButtons() //在  程序启动、初始化界面的时候 
        {

            // 格式：AddButton("按钮名称", () => 点击要执行的代码);
            AddButton("btnAddVxy", btnAddVxyClick, "添加视觉坐标");
            // Each call here throws if its control is missing, which aborts every binding after
            // it. The order of calls therefore matters when a button is absent.
            AddButton("btnAddMxy", btnAddMxyClick, "添加机器坐标");
            AddButton("btnCalAffineMatrix", btnCalAffineMatrixClick,"计算矩阵");
            AddButton("btnTestMatrix", btnTestMatrixClick,"测试矩阵");
            AddButton("btnClearMatrixToZero", btnClearMatrixToZeroClick, "清空矩阵参数");

            AddButton("btnSaveAffineToFile", btnSaveAffineToFileClick,"保存矩阵数据");
            AddButton("btnLoadAffineFromFile", btnLoadAffineFromFileClick, "加载矩阵数据");
            AddButton("btnSaveAffineToFile", btnSaveAffineToFileClick, "保存矩阵数据");
            AddButton("btnLoadAffineFromFile", btnLoadAffineFromFileClick, "加载矩阵数据");

            // The calibration buttons work as a set. Grab fills the next image slot, Run needs at
            // least three grabbed images, and Clear empties all slots and resets the counter.
            AddButton("btnCalibRun", CalibRun,"Calib Run");
            AddButton("btnCalibGrab", CalibGrab,"采集图像"); 
            AddButton("btnCalibClear", CalibClear,"Clear");

            AddButton("btnAddRoi", btnAddRoiClick, "添加ROI");
            AddButton("btnDeleteRoi", btnDeleteRoiClick, "删除ROI");
            AddButton("btnSaveRoiToFile", btnSaveRoiToFileClick, "保存ROI");
            AddButton("btnLoadRoiFromFile", btnLoadRoiFromFileClick, "加载ROI");
            AddButton("btnEvaluateRoi", btnEvaluateRoiClick, "评估ROI");
            // This control is bound under its designer name button7; renaming it in the designer
            // requires changing this string.
            AddButton("button7", btnSetCurrentSelectionToSelectedRoiClick, "设置为当前ROI");
            AddButton("btnRunToSelectedRoi", btnRunToSelectedRoiClick, "定位到当前ROI");


            AddButton("btnProgramAddSelectedOp", btnProgramAddSelectedOpClick, "追加");
            AddButton("btnProgramSeqInsert", btnProgramSeqInsertClick, "插入");
            AddButton("btnProgramSeqDelete", btnProgramSeqDeleteClick, "删除");
            AddButton("btnProgramSeqUp", btnProgramSeqUpClick, "上移");
            AddButton("btnProgramSeqDown", btnProgramSeqDownClick, "下移");

            AddButton("btnProgramPointAdd", btnProgramPointAddClick, "新增");
            AddButton("btnProgramPointInsert", btnProgramPointInsertClick, "插入");
            AddButton("btnProgramPointDelete", btnProgramPointDeleteClick, "删除");
            AddButton("btnProgramPointSelectAll", btnProgramPointSelectAllClick, "全选");
            AddButton("btnProgramPointReadFromMcu", btnProgramPointReadFromMcuClick, "从MCU读取");
            AddButton("btnProgramPointDownloadToMcu", btnProgramPointDownloadToMcuClick, "保存并下载");
            AddButton("btnProgramPointLoadFromLocal", btnProgramPointLoadFromLocalClick, "从文件加载");

            AddButton("btnProgramReadFromMcu", btnProgramReadFromMcuClick, "从MCU读取");
            AddButton("btnProgramDownloadToMcu", btnProgramDownloadToMcuClick, "保存并下载");
            AddButton("btnProgramReadAllFromMcu", btnProgramReadAllFromMcuClick, "从MCU读取");
            AddButton("btnProgramUsageStatFromMcu", btnProgramUsageStatFromMcuClick, T("Control.btnProgramUsageStatFromMcu.Text"));
            AddButton("btnClearSystemMonitorStats", btnClearSystemMonitorStatsClick, T("Control.btnClearSystemMonitorStats.Text"));
            AddButton("btnGlobalVariablesRead", btnGlobalVariablesReadClick, "读取");
            AddButton("btnGlobalVariableWrite", btnGlobalVariableWriteClick, "写入选中");
            AddButton("btnGlobalVariablesClear", btnGlobalVariablesClearClick, "全部清零");
            // This must run before the file-button bindings below. It creates the program and slot
            // file buttons when the form lacks them; otherwise the following AddButton calls would
            // throw.
            EnsureProgramFileButtons();
            AddButton("btnProgramSaveToFile", btnProgramSaveToFileClick, "保存并下载");
            AddButton("btnProgramLoadFromFile", btnProgramLoadFromFileClick, "从文件加载");
            AddButton("btnProgramSaveSlotToLocal", btnProgramSaveSlotToLocalClick, "本地保存");
            AddButton("btnProgramLoadSlotFromLocal", btnProgramLoadSlotFromLocalClick, "本地加载");
            AddButton("btnProgramGeneratePointMatrix", btnProgramGeneratePointMatrixClick, "生成点阵");
            AddButton("btnProgramApplyOffsetPlus", btnProgramApplyOffsetPlusClick, "应用+");
            AddButton("btnProgramApplyOffsetMinus", btnProgramApplyOffsetMinusClick, "应用-");
            AddButton("btnProgramSetCurrentPoint", btnProgramSetCurrentPointClick, "设为当前点");
            AddButton("btnProgramMoveToSelectedPoint", btnProgramMoveToSelectedPointClick, "移动到选中点");
      
            AddButton("btnProgramRunSingle", btnProgramRunSingleClick, "运行/继续");
            AddButton("btnProgramRunHardStop", btnProgramRunHardStopClick, "立刻停机");

            // Several names share one action, such as both multi-axis reset buttons and both
            // system reset buttons. Dispatch is by name, so each button still needs its own entry.
            AddButton("btnTaskPageMultiAxisReset", btnPhysicalMultiAxisResetClick, "多轴复位");
            AddButton("btnTaskPageSystemReset", btnSystemSoftResetClick, "系统复位");

            // Any button that exists only on the operation panel can be found only if
            // _operationPanelForm already exists at this point; otherwise AddButton throws.
            AddButton("btnOpenOperationPanel", btnOpenOperationPanelClick, "打开操作面板");
            AddButton("btnOperationResetCount", btnTaskPageResetCountClick, "计数清零");
            AddButton("btnOperationRun", btnPhysicalRunClick, "运行");
            AddButton("btnOperationSingleRun", btnPhysicalSingleRunClick, "单次运行");
            AddButton("btnOperationRunResume", btnSystemRunOrResumeClick, "连续运行/继续");
            AddButton("btnOperationHardStop", btnSystemHardStopClick, "立即停止");
            AddButton("btnOperationSoftStop", btnSystemSoftStopClick, "缓冲停止");
            AddButton("btnOperationHardPause", btnSystemHardPauseClick, "立即暂停");
            AddButton("btnOperationSoftPause", btnSystemSoftPauseClick, "缓冲暂停");
            AddButton("btnOperationResume", btnPhysicalResumeClick, "继续运行");
            AddButton("btnOperationSystemReset", btnSystemSoftResetClick, "系统复位");
            AddButton("btnOperationRunSoftPauseResume", btnPhysicalRunSoftPauseResumeClick, "连续运行/缓冲暂停/继续");
            AddButton("btnOperationRunPauseResume", btnPhysicalRunPauseResumeClick, "连续运行+立即暂停+继续运行");
            AddButton("btnOperationMultiAxisReset", btnPhysicalMultiAxisResetClick, "多轴复位");
            BindPhysicalTwoStateButtonEvents();

            AddButton("btnProgramRunPause", btnProgramRunPauseClick, "立刻暂停");
            AddButton("btnProgramRunSoftPause", btnProgramRunSoftPauseClick, "缓冲暂停");
            AddButton("btnProgramRunStop", btnProgramRunStopClick, "缓冲停机");
            AddButton("btnProgramRunSingleStep", btnProgramRunSingleStepClick, "单步运行");


        }

        private void RegisterSerialRuntimeEvents()
        {
            // With no serial manager there is nothing to subscribe to. AutoSelectSerialPort calls
            // this again right after creating one.
            if (serial == null) return;

            // Each handler is removed before it is added. Repeated calls, including the two made
            // by AutoSelectSerialPort, leave one subscription per event, so no event is handled
            // twice.
            serial.OnHeartbeat -= OnHeartbeatGetSystemStatus;
            serial.OnHeartbeat += OnHeartbeatGetSystemStatus;
            serial.OnCommandResult -= OnSerialCommandResult;
            serial.OnCommandResult += OnSerialCommandResult;
            serial.OnCommandFromMcu -= OnSerialCommandFromMcu;
            serial.OnCommandFromMcu += OnSerialCommandFromMcu;
            serial.OnConnected -= OnSerialConnected;
            serial.OnConnected += OnSerialConnected;
            serial.OnDisconnected -= OnSerialDisconnected;
            serial.OnDisconnected += OnSerialDisconnected;
            serial.OnError -= OnSerialError;
            serial.OnError += OnSerialError;
            serial.OnComLog -= Serial_OnComLog;
            serial.OnComLog += Serial_OnComLog;
        }

        private void ResetHomeCommandState()
        {
            // The in-flight flag and a MinValue start time together mean no home command is
            // pending.
            _homeCommandInFlight = false;
            _homeCommandStartedUtc = DateTime.MinValue;
        }

        private bool IsHomeCommandStateStale()
        {
            // A pending home command counts as stale if the link is down, the start time was never
            // set, or more than 35000 ms have passed. Example: a command started 36 s ago gives
            // 36000 > 35000, so it is stale.
            if (!_homeCommandInFlight) return false;
            if (serial == null || !serial.IsConnected || !serial.IsPortOpen) return true;
            if (_homeCommandStartedUtc == DateTime.MinValue) return true;
            return DateTime.UtcNow - _homeCommandStartedUtc > TimeSpan.FromMilliseconds(35000);
        }

        private void OnSerialCommandResult(byte cmd, RESULT_STATUS result, byte[] payload)
        {
            // Events can arrive after the form closes. Returning here avoids calling BeginInvoke
            // on a disposed form, which would throw.
            if (IsDisposed || Disposing) return;
            if (InvokeRequired)
            {
                // Serial callbacks come from a non-UI thread. BeginInvoke queues the same call on
                // the UI thread without blocking the caller; there InvokeRequired is false and
                // dispatch proceeds.
                BeginInvoke((Action)(() => OnSerialCommandResult(cmd, result, payload)));
                return;
            }

            // Command code 10 carries the home result. The pending state is cleared on both
            // success and failure, so a failed home does not leave the command marked in flight.
            // Codes not matched below are ignored.
            if (cmd == 10)
            {
                ResetHomeCommandState();
                SetStatus(result == RESULT_STATUS.STATUS_OK ? "Home completed" : $"Home failed: {result}");
                return;
            }

            // Code 19 results go to the precision-test handler, which tries to format the payload
            // whatever the status is.
            if (cmd == 19)
            {
                HandleTestPrecisionResult(result, payload);
                return;
            }

            // Code 4 is handled only for an OK status with a non-empty payload whose first byte is
            // one of the listed kinds. Anything else is dropped silently, with no status text.
            if (cmd == 4)
            {
                if (result != RESULT_STATUS.STATUS_OK)
                {
                    return;
                }

                if (payload == null || payload.Length == 0)
                {
                    return;
                }

                byte kind = payload[0];
                if (kind != 6 && kind != 7 &&
                    kind != 9 && kind != 10 &&
                    kind != 11 && kind != 12 &&
                    kind != 13)
                {
                    return;
                }

                // The payload passed the kind check but failed to apply. The status line reports
                // invalid data, then ShowAllSystemModeSettingsTabsAfterMcuReadFailure runs.
                if (!TryApplyMotorSpeedConfigPayload(payload))
                {
                    SetStatus("运动系统参数读取失败: 返回数据无效");
                    ShowAllSystemModeSettingsTabsAfterMcuReadFailure();
                }

                return;
            }
        }

        private void OnSerialCommandFromMcu(byte cmd, byte[] payload)
        {
            // Commands pushed by the controller use the same disposal guard and UI-thread
            // re-posting as command results.
            if (IsDisposed || Disposing) return;
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => OnSerialCommandFromMcu(cmd, payload)));
                return;
            }

            // Only codes 39, 12 and 19 are dispatched; any other code pushed by the controller is
            // ignored.
            if (cmd == 39)
            {
                HandleMcuSystemResetStartedAsync();
                return;
            }

            if (cmd == 12)
            {
                HandleRoiOffsetRequestFromMcu(payload);
                return;
            }

            // This shares the formatter with the code 19 command result. With no status to report,
            // a formatting failure is shown simply as an invalid result.
            if (cmd == 19)
            {
                HandleTestPrecisionResultFromMcu(payload);
            }
        }

        private void HandleTestPrecisionResult(RESULT_STATUS result, byte[] payload)
        {
            // If the payload formats, a non-OK status keeps the summary and prefixes it with
            // failure text. If it does not format, the message reports invalid data under OK, or
            // the raw status under failure. The precision display and the status bar always get
            // the same text.
            if (TryFormatTestPrecisionResult(payload, out string summary))
            {
                string status = result == RESULT_STATUS.STATUS_OK
                    ? summary
                    : $"回零重复定位测试失败: {summary}";
                SetTestPrecisionResultStatus(status);
                SetStatus(status);
                return;
            }

            string message = result == RESULT_STATUS.STATUS_OK
                ? "回零重复定位测试完成，但返回数据无效"
                : $"回零重复定位测试失败: {result}";
            SetTestPrecisionResultStatus(message);
            SetStatus(message);
        }

        private void HandleTestPrecisionResultFromMcu(byte[] payload)
        {
            string status = TryFormatTestPrecisionResult(payload, out string summary)
                ? summary
                : "回零重复定位测试结果无效";
            SetTestPrecisionResultStatus(status);
            SetStatus(status);
        }

        private static int ParseInt32Be(byte b0, byte b1, byte b2, byte b3)
        {
            // Bytes are read big-endian, with b0 the most significant. Example:
            // 0x00,0x00,0x01,0x02 gives 256+2=258. A b0 of 0x80 or more sets the sign bit, so
            // 0xFF,0xFF,0xFF,0xFF gives -1.
            return (b0 << 24) | (b1 << 16) | (b2 << 8) | b3;
        }

        private bool RequiresSerialConnection(string buttonName)
        {
            // A null or blank name never requires a connection; otherwise membership in
            // SerialConnectionRequiredButtons decides.
            return !string.IsNullOrWhiteSpace(buttonName)
                   && SerialConnectionRequiredButtons.Contains(buttonName);
        }

        private bool EnsureSerialConnected()
        {
            // All three conditions must hold: a manager exists, its port is open, and it reports
            // connected. An open port that is not in the connected state still fails.
            if (serial != null && serial.IsPortOpen && serial.IsConnected)
            {
                return true;
            }

            SetStatus("Device not connected, please connect the machine first");
            return false;
        }
        // 生成完美符合你需求的标定图
        private void JpgGen(object sender, EventArgs e)
        {
            // The image is an 11 by 8 grid of 240-pixel squares centered on a 3000 by 2000 white
            // canvas. The board is 2640 by 1920, so the margins are (3000-2640)/2=180 horizontally
            // and (2000-1920)/2=40 vertically. Its inner corners number 10 by 7, the counts
            // FindChessboardCorners would need to detect it.
            try
            {
                // === 你已经定死的条件 ===
                int W = 3000;
                int H = 2000;
                const int cols = 11;       // 列数
                const int rows = 8;       // 行数
                const int chessSize = 240;

                // 纯白画布
                var img = new Mat(H, W, MatType.CV_8UC3, Scalar.White);


                // 计算棋盘整体大小
                int chessboardW = cols * chessSize;
                int chessboardH = rows * chessSize;

                // 左右边距
                int marginX = (W - chessboardW) / 2;

                // 上下完美居中，不贴边
                int marginY = (H - chessboardH) / 2;


                // 生成棋盘


                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < cols; col++)
                    {
                        // Only squares whose col+row is even are filled, so square (0,0) is black
                        // and the colors alternate. Unfilled squares stay white from the canvas.
                        if ((col + row) % 2 == 0)
                        {
                            var rect = new Rect(marginX + col * chessSize, marginY + row * chessSize, chessSize, chessSize);
                            Cv2.Rectangle(img, rect, Scalar.Black, -1);
                        }
                    }
                }

                // 保存标定图
                string path = "calibration_3000x2000.jpg";
                // The path is relative, so the file is written to the process's current working
                // directory and replaces any earlier file of that name.
                Cv2.ImWrite(path, img);

                MessageBox.Show($"生成成功,按线切割,不覆不盖边512:\n{path}");
            }
            catch (Exception ex)
            {
                MessageBox.Show("生成失败: " + ex.Message);
            }
        }


        // 采集图片
        void CalibGrab()
        {
            if (UserVisionControl == null)
            {
                MessageBox.Show("VisionControl 未初始化");
                return;
            }
            // calibIdx is the next free slot. Once it reaches the array length, no further images
            // are taken until CalibClear resets it.
            if (calibIdx>=calibImgs.Length)
            {
                MessageBox.Show("Already captured 16 images");
                return;
            }
            var img = UserVisionControl.GrabOneFrame();   //抓取相机图片

            if (img == null || img.Empty())
            {
                MessageBox.Show("抓图失败");
                return;
            }
            // Any Mat left in the slot is disposed first. The slot then owns a clone rather than
            // the grabbed frame itself.
            calibImgs[calibIdx]?.Dispose();  //之前的图片rgb清空
            calibImgs[calibIdx] = img.Clone();  //把现拍图片存数组
           
            //显示现拍图片
            var pics = GetCalibPictureBoxes();
            // There may be fewer picture boxes than slots. The image is still stored and the index
            // still advances even when no box is shown for it.
            if (pics != null && calibIdx < pics.Length)
            {
                // The old Bitmap is detached before it is disposed, so the PictureBox never paints
                // a disposed image.
                if (pics[calibIdx].Image != null)
                {
                    var old = pics[calibIdx].Image;
                    pics[calibIdx].Image = null;
                    old.Dispose();
                }
                pics[calibIdx].Image = MatToBitmapSafe(img);
                pics[calibIdx].SizeMode = PictureBoxSizeMode.Zoom;
            }
            calibIdx++;
            tsLblStatus.Text = $"标定拍照 {calibIdx}/16";
        }

        // ==================== 标定计算  ====================
        void CalibRun()
        {
            // Fewer than three grabbed images are refused before any board parameter is parsed.
            if (calibIdx < 3)
            {
                MessageBox.Show("Need at least 3 images");
                return;
            }

           // 读取参数
            if (!int.TryParse(txtCalibRows.Text, out int boardRows) ||     //读，转换并检查
                !int.TryParse(txtCalibCols.Text, out int boardCols) ||
                !float.TryParse(txtCalibSize.Text, out float boardSize))
            {
                MessageBox.Show("标定参数错误");
                return;
            }

            //  ******* 根据你的标定板修改 *******

            OpenCvSharp.Size patternSize = new OpenCvSharp.Size(boardCols, boardRows); 


            // The point lists are rebuilt on every run, so repeated runs do not accumulate points
            // from earlier ones. The pattern size is columns by rows of inner corners, the counts
            // FindChessboardCorners expects.
            objPtsList.Clear();      // 容器（List）
            imgPtsList.Clear();      // 容器（List）

            // 逐张检测棋盘角点，任一张检测不到即中止
            for (int i = 0; i < calibIdx; i++)
            {
                Mat rgb = calibImgs[i];
                // A single failed detection aborts the run before calibration, leaving
                // cameraMatrix and distCoeffs untouched.
                if (rgb == null || rgb.Empty() || !Cv2.FindChessboardCorners(rgb, patternSize, out Point2f[] corners))
                {
                    MessageBox.Show("存在未标定通过的检测的图像，请检查后重试");
                    return;
                }
                imgPtsList.Add(Mat.FromArray(corners));
                // Object points lie on the z=0 plane in board units, laid out row by row. Example:
                // with 11 columns and size 20, k=12 maps to (12%11*20, 12/11*20, 0) = (20, 20, 0).
                objPtsList.Add(Mat.FromArray(Enumerable.Range(0, boardRows * boardCols)
                    .Select(k => new Point3f(k % boardCols * boardSize, k / boardCols * boardSize, 0)).ToArray()));
            }

            // 计算
            try
            {
                // Fresh Mats replace the stored matrix and coefficients before calibrating, so
                // after an exception they no longer hold the earlier result.
                cameraMatrix = new Mat();
                distCoeffs = new Mat();

                Mat[] rvecs; // 用Mat[]
                Mat[] tvecs;// 用Mat[]
                // The image size is taken from the first image, which OpenCV applies to every
                // view. The return value is the RMS reprojection error; the per-image rotation and
                // translation vectors are not kept.
                double err = Cv2.CalibrateCamera(objPtsList, imgPtsList, calibImgs[0].Size(), cameraMatrix, distCoeffs, out rvecs, out tvecs);// 用Mat[]

                tsLblStatus.Text = $"标定完成 误差={err:F6}";
            }
            catch (Exception ex)
            {
                MessageBox.Show("标定失败: " + ex.Message);
            }
        }


        void CalibClear()
        {
            // Every slot is disposed and nulled, not only those below calibIdx.
            for(int i = 0; i < calibImgs.Length; i++)
            {
                if (calibImgs[i] != null)
                {
                    calibImgs[i].Dispose();
                    calibImgs[i] = null;
                }
            }

            var pics = GetCalibPictureBoxes();
            if (pics != null)
            {
                for (int i = 0; i < pics.Length; i++)
                {
                    if (pics[i].Image != null)
                    {
                        var old = pics[i].Image;
                        pics[i].Image = null;
                        old.Dispose();
                    }
                }
            }

            // Resetting the index makes the next grab fill slot 0 again.
            calibIdx = 0;
            tsLblStatus.Text = "标定拍照 0/16";
        }

        private void AutoSelectSerialPort()
        {
            // An existing, connected manager returns early; only the status text and the
            // connection indicator are refreshed.
            if (serial != null && serial.IsConnected)
            {
                SetStatus("Machine already connected");
                UpdateMachineConnectionStatus(true);
                return;
            }

            // The manager is created once and reused. Jog controls and event handlers are attached
            // right after it is created.
            if (serial == null)
            {
                serial = new SerialPortManager(0, "TestMachine");
                BindJogControlsToSerial();
                RegisterSerialRuntimeEvents();
            }

            UpdateMachineConnectionStatus(false);
            SetStatus("正在自动连接机器串口...");
            // Auto reconnect is switched on before the attempt, so it stays on even when
            // AutoConnect finds no device.
            serial.AutoReconnectEnabled = true;
            // AutoConnect is given CMD_TIMEOUT_MS. On success the event handlers are registered
            // again, and the remove-then-add pattern keeps that from doubling any subscription.
            if (serial.AutoConnect(CMD_TIMEOUT_MS))
            {
                SetStatus("Machine connected");
                RegisterSerialRuntimeEvents();
                BindJogControlsToSerial();
                return;
            }

            SetStatus("Device not found");
            UpdateMachineConnectionStatus(false);
        }


    }
}
