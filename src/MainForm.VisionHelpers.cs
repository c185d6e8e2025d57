/*
 * Helpers for the vision side of the main form. They convert an OpenCvSharp Mat for display by
 * handing it to CvHelper, return the sixteen calibration preview boxes as one array, and rebuild
 * every ROI drop-down column in any grid on the form from roiList. They also store the last
 * measured vision centre as rounded pixels. The drop-downs show roiList as it was at the last
 * refresh.
 */
using OpenCvSharp;

namespace VisionPickPlace;

public partial class MainForm : Form
{
    /// <summary>
    /// Mat → Bitmap（8UC1 / 8UC3 / 8UC4）；无法转换时返回 null。
    /// </summary>
    private Bitmap MatToBitmapSafe(Mat mat)
    {
        return CvHelper.MatToBitmap(mat);
    }

    /// <summary>
    /// 标定拍照的 16 个预览框，顺序与 calibImgs 一致。
    /// </summary>
    private PictureBox[] GetCalibPictureBoxes()
    {
        // Index i holds the box numbered i+1, so index 0 is pbCalib01 and index 15 is pbCalib16.
        return new[]
        {
            pbCalib01, pbCalib02, pbCalib03, pbCalib04,
            pbCalib05, pbCalib06, pbCalib07, pbCalib08,
            pbCalib09, pbCalib10, pbCalib11, pbCalib12,
            pbCalib13, pbCalib14, pbCalib15, pbCalib16
        };
    }

    /// <summary>
    /// 用 roiList 的名称（按 Id 排序）重建界面上所有 ROI 下拉列（列名或绑定属性含 "Roi" 的组合框列）。
    /// 单元格里已有但不在列表中的值会被保留，避免表格格式化时报 DataError。
    /// </summary>
    private void RefreshRoiComboColumns()
    {
        string[] roiNames = roiList.OrderBy(x => x.Id).Select(x => x.Name).ToArray();
        // An explicit stack walks the whole control tree without recursion, so grids nested in
        // panels, tabs or split containers are found too.
        var pending = new Stack<Control>();
        pending.Push(this);
        while (pending.Count > 0)
        {
            Control control = pending.Pop();
            foreach (Control child in control.Controls)
            {
                pending.Push(child);
            }
            if (control is not DataGridView grid)
            {
                continue;
            }
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (column is not DataGridViewComboBoxColumn combo)
                {
                    continue;
                }
                // A column counts as an ROI column when "roi" appears anywhere in its name or
                // bound property, ignoring case. For example, "colPickRoi" and "RoiName" match,
                // but "Region" does not.
                bool isRoiColumn = (combo.Name ?? string.Empty).IndexOf("roi", StringComparison.OrdinalIgnoreCase) >= 0
                    || (combo.DataPropertyName ?? string.Empty).IndexOf("roi", StringComparison.OrdinalIgnoreCase) >= 0;
                if (!isRoiColumn)
                {
                    continue;
                }
                combo.Items.Clear();
                combo.Items.AddRange(roiNames);
                // Values still held by cells are appended after the sorted names. Contains
                // prevents duplicates, so two rows holding the same stale name add it once.
                foreach (DataGridViewRow row in grid.Rows)
                {
                    object value = row.Cells[combo.Index].Value;
                    if (value != null && !combo.Items.Contains(value))
                    {
                        combo.Items.Add(value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 记录最近一次测得的视觉中心（图像像素，取整），供 Vx/Vy 取点和矩阵测试使用。
    /// </summary>
    private void UserVisionControl_OnGetLastestCvCenter(double x, double y)
    {
        // Math.Round rounds halves to even by default: 2.5 becomes 2 and 3.5 becomes 4.
        latestSelectedCvCenterX = (int)Math.Round(x);
        latestSelectedCvCenterY = (int)Math.Round(y);
    }
}
