/*
 * Shows a cached X/Y/Z/R position and moves one axis from it by a chosen step. Each button calls
 * JogAxis, which computes an absolute target from the cached values and sends it as one move
 * command through SerialManager; outcomes are reported only through StatusChanged. The cached
 * position changes only in SetPosition, so repeated presses with no position update in between
 * send the same target.
 */
using System.Globalization;

namespace VisionPickPlace;

/// <summary>
/// 点动面板：显示机器当前 X/Y/Z/R 位置，按步长点动各轴。
/// 点动发送与"移动到选中点"相同的移动命令 9：[0x0F][X][Y][Z][R]，各轴为大端 int32，
/// 目标 = 当前位置 ± 步长。
/// </summary>
public class Jog : UserControl
{
    private const byte JogMoveCommandId = 9;
    private const byte JogMoveLeadByte = 0x0F;
    private const int JogMoveTimeoutMs = 2000;

    /// <summary>
    /// These hold the last position passed to SetPosition. All four start at 0, which the
    /// constructor displays before any report arrives.
    /// </summary>
    private int _x;
    private int _y;
    private int _z;
    private int _r;

    private TextBox txtPosition;
    private Label lblStep;
    private NumericUpDown nudStep;
    private Button btnXPlus;
    private Button btnXMinus;
    private Button btnYPlus;
    private Button btnYMinus;
    private Button btnZPlus;
    private Button btnZMinus;
    private Button btnRPlus;
    private Button btnRMinus;

    public Jog()
    {
        InitializeComponent();
        btnXPlus.Click += (_, _) => JogAxis('X', 1);
        btnXMinus.Click += (_, _) => JogAxis('X', -1);
        btnYPlus.Click += (_, _) => JogAxis('Y', 1);
        btnYMinus.Click += (_, _) => JogAxis('Y', -1);
        btnZPlus.Click += (_, _) => JogAxis('Z', 1);
        btnZMinus.Click += (_, _) => JogAxis('Z', -1);
        btnRPlus.Click += (_, _) => JogAxis('R', 1);
        btnRMinus.Click += (_, _) => JogAxis('R', -1);
        ShowPosition();
    }

    /// <summary>
    /// While this is null, every jog reports "not connected" and nothing is sent.
    /// </summary>
    public SerialPortManager SerialManager { get; set; }

    public event Action<string> StatusChanged;

    /// <summary>显示机器上报的当前位置，点动以此为起点。</summary>
    public void SetPosition(int x, int y, int z, int r)
    {
        _x = x;
        _y = y;
        _z = z;
        _r = r;
        ShowPosition();
    }

    private void ShowPosition()
    {
        txtPosition.Text = string.Format(CultureInfo.InvariantCulture, "X: {0}   Y: {1}\r\nZ: {2}   R: {3}", _x, _y, _z, _r);
    }

    private void JogAxis(char axis, int direction)
    {
        // nudStep limits the step to 1..1000000 pulses, so a target always differs from the cached
        // value.
        int step = (int)nudStep.Value;
        if (SerialManager == null || !SerialManager.IsPortOpen || !SerialManager.IsConnected)
        {
            StatusChanged?.Invoke("点动失败: 机器未连接");
            return;
        }

        int x = _x;
        int y = _y;
        int z = _z;
        int r = _r;
        // Any axis other than X, Y or Z falls through to R. Example: with a cached X of 5000 and a
        // step of 1000, X- gives x = 4000, and Y, Z and R are sent unchanged.
        switch (axis)
        {
            case 'X': x += direction * step; break;
            case 'Y': y += direction * step; break;
            case 'Z': z += direction * step; break;
            default: r += direction * step; break;
        }

        // The 17 bytes are the lead byte plus four 4-byte big-endian axis values.
        byte[] payload = new byte[17];
        int offset = 0;
        payload[offset++] = JogMoveLeadByte;
        MainForm.WriteInt32BE(payload, ref offset, x);
        MainForm.WriteInt32BE(payload, ref offset, y);
        MainForm.WriteInt32BE(payload, ref offset, z);
        MainForm.WriteInt32BE(payload, ref offset, r);

        string move = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", axis, direction > 0 ? "+" : "-", step);
        StatusChanged?.Invoke("点动 " + move + "...");
        if (SerialManager.SendCommandSync(JogMoveCommandId, payload, JogMoveTimeoutMs))
        {
            StatusChanged?.Invoke(string.Format(CultureInfo.InvariantCulture, "点动 {0} 已发送: X={1} Y={2} Z={3} R={4}", move, x, y, z, r));
        }
        else
        {
            StatusChanged?.Invoke("点动 " + move + " 失败: " + SerialManager.LastSyncError);
        }
    }

    private void InitializeComponent()
    {
        this.txtPosition = new TextBox();
        this.lblStep = new Label();
        this.nudStep = new NumericUpDown();
        this.btnXPlus = new Button();
        this.btnXMinus = new Button();
        this.btnYPlus = new Button();
        this.btnYMinus = new Button();
        this.btnZPlus = new Button();
        this.btnZMinus = new Button();
        this.btnRPlus = new Button();
        this.btnRMinus = new Button();
        ((System.ComponentModel.ISupportInitialize)this.nudStep).BeginInit();
        this.SuspendLayout();
        //
        // txtPosition
        //
        this.txtPosition.Location = new Point(4, 4);
        this.txtPosition.Multiline = true;
        this.txtPosition.Name = "txtPosition";
        this.txtPosition.ReadOnly = true;
        this.txtPosition.Size = new Size(228, 38);
        this.txtPosition.TabStop = false;
        //
        // lblStep
        //
        this.lblStep.Location = new Point(4, 48);
        this.lblStep.Name = "lblStep";
        this.lblStep.Size = new Size(70, 22);
        this.lblStep.Text = "步长(脉冲)";
        this.lblStep.TextAlign = ContentAlignment.MiddleLeft;
        //
        // nudStep
        //
        this.nudStep.Location = new Point(78, 48);
        this.nudStep.Maximum = new decimal(1000000);
        this.nudStep.Minimum = new decimal(1);
        this.nudStep.Name = "nudStep";
        this.nudStep.Size = new Size(100, 22);
        this.nudStep.Value = new decimal(1000);
        //
        // 点动按钮：每轴一行，- 在左，+ 在右
        //
        SetJogButton(this.btnXMinus, "btnXMinus", "X-", 0, 0);
        SetJogButton(this.btnXPlus, "btnXPlus", "X+", 1, 0);
        SetJogButton(this.btnYMinus, "btnYMinus", "Y-", 0, 1);
        SetJogButton(this.btnYPlus, "btnYPlus", "Y+", 1, 1);
        SetJogButton(this.btnZMinus, "btnZMinus", "Z-", 0, 2);
        SetJogButton(this.btnZPlus, "btnZPlus", "Z+", 1, 2);
        SetJogButton(this.btnRMinus, "btnRMinus", "R-", 0, 3);
        SetJogButton(this.btnRPlus, "btnRPlus", "R+", 1, 3);
        //
        // Jog
        //
        this.Controls.Add(this.txtPosition);
        this.Controls.Add(this.lblStep);
        this.Controls.Add(this.nudStep);
        this.Controls.Add(this.btnXMinus);
        this.Controls.Add(this.btnXPlus);
        this.Controls.Add(this.btnYMinus);
        this.Controls.Add(this.btnYPlus);
        this.Controls.Add(this.btnZMinus);
        this.Controls.Add(this.btnZPlus);
        this.Controls.Add(this.btnRMinus);
        this.Controls.Add(this.btnRPlus);
        this.Name = "Jog";
        this.Size = new Size(236, 200);
        ((System.ComponentModel.ISupportInitialize)this.nudStep).EndInit();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Places a button in a two-column grid. Example: column 1, row 2 (Z+) lands at (120, 136).
    /// </summary>
    private static void SetJogButton(Button button, string name, string text, int column, int row)
    {
        button.Location = new Point(4 + column * 116, 76 + row * 30);
        button.Name = name;
        button.Size = new Size(112, 26);
        button.Text = text;
        button.UseVisualStyleBackColor = true;
    }
}
