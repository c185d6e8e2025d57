/*
 * Builds a fixed-size, centred loading dialog with no window buttons and no taskbar entry, showing
 * a message line, a 0–100 progress bar and a detail line. The caller creates and shows it, then
 * calls UpdateProgress once per load step; each call replaces all three texts and repaints before
 * returning.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisionPickPlace
{
    /// <summary>
    /// 启动时从机器读取参数与任务的进度窗口
    /// </summary>
    internal class StartupLoadProgressForm : Form
    {
        private readonly Label lblMessage;
        private readonly ProgressBar progressBar;
        private readonly Label lblDetail;

        public StartupLoadProgressForm()
        {
            Text = "正在加载";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // With ControlBox off, the title bar has no close, minimize or maximize buttons, so
            // the user cannot dismiss the dialog while loading runs.
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 110);

            lblMessage = new Label
            {
                AutoSize = false,
                Location = new Point(12, 10),
                Size = new Size(396, 22)
            };
            progressBar = new ProgressBar
            {
                Location = new Point(12, 38),
                Size = new Size(396, 22),
                Minimum = 0,
                Maximum = 100
            };
            lblDetail = new Label
            {
                AutoSize = false,
                Location = new Point(12, 68),
                Size = new Size(396, 22)
            };
            Controls.Add(lblMessage);
            Controls.Add(progressBar);
            Controls.Add(lblDetail);
        }

        /// <summary>
        /// The load runs on the UI thread, so the window is repainted here at once instead of
        /// waiting for the message loop.
        /// </summary>
        public void UpdateProgress(string message, int percent, string detail)
        {
            // A null message or detail is shown as an empty line.
            lblMessage.Text = message ?? string.Empty;
            // The percent is clamped because setting Value outside Minimum..Maximum throws; for
            // example 130 is shown as 100 and -5 as 0.
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, percent));
            lblDetail.Text = detail ?? string.Empty;
            Refresh();
        }
    }
}
