/*
 * Tool window holding the run-control buttons and the two counter labels. The constructor builds
 * the controls and then gathers all fifteen buttons into OperationButtons. When the user closes
 * the window it is only hidden, so the same instance and its click handlers stay in use.
 */
namespace VisionPickPlace;

/// <summary>
/// 操作面板：系统运行控制按钮与计数显示。
/// 按钮的点击由 MainForm.BindMyButtons 按名称绑定，文字由 MainForm.ApplyOperationPanelButtonText 设置。
/// </summary>
public class OperationPanelForm : Form
{
    internal Label lblCounterTotalTitle;
    internal Label lblCounterTotalValue;
    internal Label lblCounterFromTitle;
    internal Label lblCounterFromValue;
    internal Button btnOperationResetCount;
    internal Button btnOperationRun;
    internal Button btnOperationSingleRun;
    internal Button btnOperationRunResume;
    internal Button btnOperationHardStop;
    internal Button btnOperationSoftStop;
    internal Button btnOperationHardPause;
    internal Button btnOperationSoftPause;
    internal Button btnOperationResume;
    internal Button btnOperationSystemReset;
    internal Button btnOperationRunSoftPauseResume;
    internal Button btnOperationRunPauseResume;
    internal Button btnOperationHardStopReset;
    internal Button btnOperationHardPauseResume;
    internal Button btnOperationMultiAxisReset;

    public OperationPanelForm()
    {
        InitializeComponent();
        // This runs after InitializeComponent because the button fields are null until then. The
        // order here is unrelated to the on-screen grid order set by SetOperationButton.
        OperationButtons = new[]
        {
            btnOperationRun,
            btnOperationSingleRun,
            btnOperationRunResume,
            btnOperationHardStop,
            btnOperationSoftStop,
            btnOperationHardPause,
            btnOperationSoftPause,
            btnOperationResume,
            btnOperationSystemReset,
            btnOperationRunSoftPauseResume,
            btnOperationRunPauseResume,
            btnOperationHardStopReset,
            btnOperationHardPauseResume,
            btnOperationMultiAxisReset,
            btnOperationResetCount
        };
    }

    internal Button[] OperationButtons { get; }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // 用户关闭时只隐藏：按钮的点击绑定只在 MainForm 构造时做一次，面板须保留以便再次打开。
        if (e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            Hide();
            return;
        }

        // Any other close reason, such as the owner or the application closing, closes the panel
        // normally.
        base.OnFormClosing(e);
    }

    private void InitializeComponent()
    {
        this.lblCounterTotalTitle = new Label();
        this.lblCounterTotalValue = new Label();
        this.lblCounterFromTitle = new Label();
        this.lblCounterFromValue = new Label();
        this.btnOperationResetCount = new Button();
        this.btnOperationRun = new Button();
        this.btnOperationSingleRun = new Button();
        this.btnOperationRunResume = new Button();
        this.btnOperationHardStop = new Button();
        this.btnOperationSoftStop = new Button();
        this.btnOperationHardPause = new Button();
        this.btnOperationSoftPause = new Button();
        this.btnOperationResume = new Button();
        this.btnOperationSystemReset = new Button();
        this.btnOperationRunSoftPauseResume = new Button();
        this.btnOperationRunPauseResume = new Button();
        this.btnOperationHardStopReset = new Button();
        this.btnOperationHardPauseResume = new Button();
        this.btnOperationMultiAxisReset = new Button();
        this.SuspendLayout();
        //
        // lblCounterTotalTitle
        //
        this.lblCounterTotalTitle.Location = new Point(12, 16);
        this.lblCounterTotalTitle.Name = "lblCounterTotalTitle";
        this.lblCounterTotalTitle.Size = new Size(60, 24);
        this.lblCounterTotalTitle.Text = "总数";
        this.lblCounterTotalTitle.TextAlign = ContentAlignment.MiddleLeft;
        //
        // lblCounterTotalValue
        //
        this.lblCounterTotalValue.BorderStyle = BorderStyle.Fixed3D;
        this.lblCounterTotalValue.Font = new Font(Control.DefaultFont.FontFamily, 12F, FontStyle.Bold);
        this.lblCounterTotalValue.Location = new Point(76, 12);
        this.lblCounterTotalValue.Name = "lblCounterTotalValue";
        this.lblCounterTotalValue.Size = new Size(100, 30);
        this.lblCounterTotalValue.Text = "0";
        this.lblCounterTotalValue.TextAlign = ContentAlignment.MiddleRight;
        //
        // lblCounterFromTitle
        //
        this.lblCounterFromTitle.Location = new Point(188, 16);
        this.lblCounterFromTitle.Name = "lblCounterFromTitle";
        this.lblCounterFromTitle.Size = new Size(60, 24);
        this.lblCounterFromTitle.Text = "计数";
        this.lblCounterFromTitle.TextAlign = ContentAlignment.MiddleLeft;
        //
        // lblCounterFromValue
        //
        this.lblCounterFromValue.BorderStyle = BorderStyle.Fixed3D;
        this.lblCounterFromValue.Font = new Font(Control.DefaultFont.FontFamily, 12F, FontStyle.Bold);
        this.lblCounterFromValue.Location = new Point(252, 12);
        this.lblCounterFromValue.Name = "lblCounterFromValue";
        this.lblCounterFromValue.Size = new Size(100, 30);
        this.lblCounterFromValue.Text = "0";
        this.lblCounterFromValue.TextAlign = ContentAlignment.MiddleRight;
        //
        // btnOperationResetCount
        //
        this.btnOperationResetCount.Location = new Point(364, 12);
        this.btnOperationResetCount.Name = "btnOperationResetCount";
        this.btnOperationResetCount.Size = new Size(104, 30);
        this.btnOperationResetCount.Text = "计数清零";
        this.btnOperationResetCount.UseVisualStyleBackColor = true;
        //
        // 运行控制按钮：两列
        //
        SetOperationButton(this.btnOperationRun, "btnOperationRun", "运行", 0, 0);
        SetOperationButton(this.btnOperationSingleRun, "btnOperationSingleRun", "单次运行", 1, 0);
        SetOperationButton(this.btnOperationRunResume, "btnOperationRunResume", "连续运行/继续", 0, 1);
        SetOperationButton(this.btnOperationResume, "btnOperationResume", "继续运行", 1, 1);
        SetOperationButton(this.btnOperationHardStop, "btnOperationHardStop", "立即停止", 0, 2);
        SetOperationButton(this.btnOperationSoftStop, "btnOperationSoftStop", "缓冲停止", 1, 2);
        SetOperationButton(this.btnOperationHardPause, "btnOperationHardPause", "立即暂停", 0, 3);
        SetOperationButton(this.btnOperationSoftPause, "btnOperationSoftPause", "缓冲暂停", 1, 3);
        SetOperationButton(this.btnOperationRunSoftPauseResume, "btnOperationRunSoftPauseResume", "连续运行/缓冲暂停/继续", 0, 4);
        SetOperationButton(this.btnOperationRunPauseResume, "btnOperationRunPauseResume", "连续运行+立即暂停+继续运行", 1, 4);
        SetOperationButton(this.btnOperationHardStopReset, "btnOperationHardStopReset", "立即停止+系统复位", 0, 5);
        SetOperationButton(this.btnOperationHardPauseResume, "btnOperationHardPauseResume", "立即暂停+继续运行", 1, 5);
        SetOperationButton(this.btnOperationSystemReset, "btnOperationSystemReset", "系统复位", 0, 6);
        SetOperationButton(this.btnOperationMultiAxisReset, "btnOperationMultiAxisReset", "多轴复位", 1, 6);
        //
        // OperationPanelForm
        //
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(480, 400);
        this.Controls.Add(this.lblCounterTotalTitle);
        this.Controls.Add(this.lblCounterTotalValue);
        this.Controls.Add(this.lblCounterFromTitle);
        this.Controls.Add(this.lblCounterFromValue);
        this.Controls.Add(this.btnOperationResetCount);
        this.Controls.Add(this.btnOperationRun);
        this.Controls.Add(this.btnOperationSingleRun);
        this.Controls.Add(this.btnOperationRunResume);
        this.Controls.Add(this.btnOperationResume);
        this.Controls.Add(this.btnOperationHardStop);
        this.Controls.Add(this.btnOperationSoftStop);
        this.Controls.Add(this.btnOperationHardPause);
        this.Controls.Add(this.btnOperationSoftPause);
        this.Controls.Add(this.btnOperationRunSoftPauseResume);
        this.Controls.Add(this.btnOperationRunPauseResume);
        this.Controls.Add(this.btnOperationHardStopReset);
        this.Controls.Add(this.btnOperationHardPauseResume);
        this.Controls.Add(this.btnOperationSystemReset);
        this.Controls.Add(this.btnOperationMultiAxisReset);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = "OperationPanelForm";
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "操作面板";
        this.ResumeLayout(false);
    }

    private static void SetOperationButton(Button button, string name, string text, int column, int row)
    {
        // Buttons sit on a two-column grid with a 234-pixel column pitch and a 48-pixel row pitch
        // below the counter row. For example, column 1, row 6 lands at (246, 344) and, being 40
        // high, ends at 384 inside the 400-high client area.
        button.Location = new Point(12 + column * 234, 56 + row * 48);
        button.Name = name;
        button.Size = new Size(222, 40);
        button.Text = text;
        button.UseVisualStyleBackColor = true;
    }
}
