/*
 * Builds and edits the parameter grid for the program step at `_programParamSourceRowIndex` in the
 * sequence grid, and writes edits back to that step. `AddProgramParamRowsForModel` turns the
 * step's type string into a fixed set of text, combo and editable-combo rows, each seeded from
 * `GetProgramParamValue` with a per-type default. `GetProgramParameterDescription` gives each row
 * its help text. The grid handlers commit edits at once and call `SyncProgramParamsFromGrid`; they
 * do nothing while `_programUiLoading` or `_programParamGridRefreshing` is set. On the
 * JUMP_IF_INPUT `compare_source` row, the editing controls also get handlers that keep only
 * digits, with `_programParamTextSanitizing` stopping re-entry, while editable combos add any
 * typed value to their list on Validating.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace VisionPickPlace;

public partial class MainForm
{
    /// <summary>
    /// Adds the parameter rows for one step; a type that matches no case adds nothing. Where a
    /// row's label differs from its parameter key, such as a localized label or Δcx, the key is
    /// passed separately; otherwise the label itself is the key, as with "delay_ms". So a fresh
    /// DELAY_MS step with no stored value shows delay_ms = 100.
    /// </summary>
    private void AddProgramParamRowsForModel(ProgramOperationRowModel model)
    {
        switch (model.Type)
        {
            case "END":
                // The description row has a null key and carries no parameter;
                // `GetProgramParameterDescription` returns empty text for it by matching the "说明"
                // or "Description" label.
                AddProgramParamTextRow(model, LocalText("说明", "Description"), LocalText("结束", "End"), null);
                return;
            case "TEST_PRECISION":
                AddProgramParamTextRow(model, LocalText("说明", "Description"), LocalText("单轴Home后按Test脉冲数量往返指定次数并统计误差", "Home one axis, move by the test pulse count repeatedly, and measure error"), null);
                // A key combo takes only the key, which also serves as the label; the stored axis
                // must be one of X, Y, Z or R to match a list entry.
                AddProgramParamKeyComboRow(model, "axis", GetProgramParamValue(model, "axis", DefaultTestPrecisionAxis), new[] { "X", "Y", "Z", "R" });
                AddProgramParamTextRow(model, LocalText("Test脉冲数量", "Test Pulse Count"), GetProgramParamValue(model, "test_pulse_count", DefaultTestPrecisionPulseCount.ToString(CultureInfo.InvariantCulture)), "test_pulse_count");
                AddProgramParamTextRow(model, LocalText("测试次数", "Test Count"), GetProgramParamValue(model, "test_count", DefaultTestPrecisionCount.ToString(CultureInfo.InvariantCulture)), "test_count");
                return;
            case "IO_WRITE":
                // The raw stored index, "0" by default, is turned into its display form so that it
                // equals one of the option strings built by `GetProgramOutputIndexOptions`.
                AddProgramParamComboRow(model, LocalText("Y输出", "Y Output"), "io_index", GetProgramOutputIndexDisplayValue(GetProgramParamValue(model, "io_index", "0")), GetProgramOutputIndexOptions().ToArray());
                // The raw `io_value`, "0" by default, is mapped to the localized Close or Open
                // text that this list offers.
                AddProgramParamComboRow(model, LocalText("操作", "Action"), "io_value", GetProgramIoValueDisplayValue(GetProgramParamValue(model, "io_value", "0")), new[] { LocalText("闭合", "Close"), LocalText("断开", "Open") });
                return;
            case "DELAY_MS":
                AddProgramParamTextRow(model, "delay_ms", GetProgramParamValue(model, "delay_ms", "100"), null);
                return;
            case "MOVE_POINT_ID":
                AddProgramParamTextRow(model, "point_index", GetProgramParamValue(model, "point_index", "0"), null);
                return;
            // Pick and place each get their own freshly built option array from
            // `GetProgramPointIndexOptions`, and stored indexes are mapped to display text so that
            // they match it.
            case "PICK_PLACE":
                AddProgramParamPointComboRow(model, "pick_point_index", GetProgramPointIndexDisplayValue(GetProgramParamValue(model, "pick_point_index", "0")), GetProgramPointIndexOptions().ToArray());
                AddProgramParamPointComboRow(model, "place_point_index", GetProgramPointIndexDisplayValue(GetProgramParamValue(model, "place_point_index", "0")), GetProgramPointIndexOptions().ToArray());
                AddProgramParamTextRow(model, "safe_z", GetProgramParamValue(model, "safe_z", DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture)), null);
                AddProgramParamComboRow(model, LocalText("Y输出", "Y Output"), "io_index", GetProgramOutputIndexDisplayValue(GetProgramParamValue(model, "io_index", DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture))), GetProgramOutputIndexOptions().ToArray());
                AddProgramParamTextRow(model, LocalText("IO开延时ms", "IO Open Delay ms"), GetProgramParamValue(model, "io_open_delay_ms", DefaultPickIoOpenDelayMs.ToString(CultureInfo.InvariantCulture)), "io_open_delay_ms");
                AddProgramParamTextRow(model, LocalText("IO关延时ms", "IO Close Delay ms"), GetProgramParamValue(model, "io_close_delay_ms", DefaultPickIoCloseDelayMs.ToString(CultureInfo.InvariantCulture)), "io_close_delay_ms");
                return;
            // Both type names share the same four rows, so MOVE_XYZ also shows and keeps an r
            // value.
            case "MOVE_XYZ":
            case "MOVE_XYZR":
                AddProgramParamTextRow(model, "x", GetProgramParamValue(model, "x", "0"), null);
                AddProgramParamTextRow(model, "y", GetProgramParamValue(model, "y", "0"), null);
                AddProgramParamTextRow(model, "z", GetProgramParamValue(model, "z", "0"), null);
                AddProgramParamTextRow(model, "r", GetProgramParamValue(model, "r", "0"), null);
                return;
            case "MOVE_XYZ_WITH_OFFSET":
                // Labels here come from resource keys through `T`; `roi_id` defaults to "1" for
                // this type but to "0" for REQUEST_ROI_OFFSET.
                AddProgramParamTextRow(model, T("ProgramParam.MoveXYZWithOffset.PointIndex"), GetProgramParamValue(model, "point_index", "0"), "point_index");
                AddProgramParamTextRow(model, T("ProgramParam.MoveXYZWithOffset.RoiIndex"), GetProgramParamValue(model, "roi_id", "1"), "roi_id");
                // The raw default "XY" is used as is, so it must equal one of the three listed
                // options.
                AddProgramParamComboRow(model, T("ProgramParam.MoveXYZWithOffset.OffsetOption"), "offset_option", GetProgramParamValue(model, "offset_option", "XY"), new[] { "X", "Y", "XY" });
                return;
            case "MOVE_RELATIVE":
                AddProgramParamTextRow(model, "x", GetProgramParamValue(model, "x", "0"), null);
                AddProgramParamTextRow(model, "y", GetProgramParamValue(model, "y", "0"), null);
                AddProgramParamTextRow(model, "z", GetProgramParamValue(model, "z", "0"), null);
                AddProgramParamTextRow(model, "r", GetProgramParamValue(model, "r", "0"), null);
                return;
            case "ARC_XY":
                AddProgramParamTextRow(model, "x", GetProgramParamValue(model, "x", "0"), null);
                AddProgramParamTextRow(model, "y", GetProgramParamValue(model, "y", "0"), null);
                AddProgramParamTextRow(model, "z", GetProgramParamValue(model, "z", "0"), null);
                // The centre offsets are shown as Δcx and Δcy but stored under keys i and j, which
                // is why the key argument is needed.
                AddProgramParamTextRow(model, "Δcx", GetProgramParamValue(model, "i", "0"), "i");
                AddProgramParamTextRow(model, "Δcy", GetProgramParamValue(model, "j", "0"), "j");
                AddProgramParamKeyComboRow(model, "direction", GetProgramParamValue(model, "direction", "CW"), new[] { "CW", "CCW" });
                return;
            // The ellipse has no x or y end-point rows, only z, the centre offset, both radii and
            // the direction.
            case "ELLIPSE_XY":
                AddProgramParamTextRow(model, "z", GetProgramParamValue(model, "z", "0"), null);
                AddProgramParamTextRow(model, "Δcx", GetProgramParamValue(model, "i", "0"), "i");
                AddProgramParamTextRow(model, "Δcy", GetProgramParamValue(model, "j", "0"), "j");
                AddProgramParamTextRow(model, LocalText("长半轴", "Major Radius"), GetProgramParamValue(model, "major_radius", "1000"), "major_radius");
                AddProgramParamTextRow(model, LocalText("短半轴", "Minor Radius"), GetProgramParamValue(model, "minor_radius", "500"), "minor_radius");
                // The angle is stored as an integer scaled by 1000, so an angle of 1.5 is entered
                // as 1500.
                AddProgramParamTextRow(model, LocalText("旋转角度×1000", "Rotation Angle ×1000"), GetProgramParamValue(model, "rotation_angle_x1000", "0"), "rotation_angle_x1000");
                AddProgramParamKeyComboRow(model, "direction", GetProgramParamValue(model, "direction", "CW"), new[] { "CW", "CCW" });
                return;
            case "HOME":
                // The default is the symbolic text GARRIRO_OP_HOME_ALL rather than a number, and
                // it is edited as free text.
                AddProgramParamTextRow(model, "axis_mask", GetProgramParamValue(model, "axis_mask", "GARRIRO_OP_HOME_ALL"), null);
                return;
            case "RESET_AXIS":
                AddProgramParamKeyComboRow(model, "axis", GetProgramParamValue(model, "axis", "X"), new[] { "X", "Y", "Z", "R" });
                return;
            case "SET_SPEED_HZ":
                AddProgramParamTextRow(model, "speed_hz", GetProgramParamValue(model, "speed_hz", "0"), null);
                AddProgramParamTextRow(model, "accel_steps_s2", GetProgramParamValue(model, "accel_steps_s2", "0"), null);
                AddProgramParamTextRow(model, "arc_speed_hz", GetProgramParamValue(model, "arc_speed_hz", "0"), null);
                AddProgramParamTextRow(model, "arc_accel_steps_s2", GetProgramParamValue(model, "arc_accel_steps_s2", "0"), null);
                return;
            case "SET_VAR":
                AddProgramParamKeyComboRow(model, "variable_index", GetProgramVariableDisplayValue(GetProgramParamValue(model, "variable_index", "0")), GetProgramSetVariableTargetOptions().ToArray());
                AddProgramParamKeyComboRow(model, "assign_mode", GetProgramParamValue(model, "assign_mode", "="), new[] { "=", "+", "-" });
                AddProgramParamTextRow(model, "value", GetProgramParamValue(model, "value", "0"), null);
                return;
            case "RUN_MOTOR":
                // The motor index defaults to "4" and goes through
                // `GetProgramMotorIndexEditorValue` so that it matches an entry from
                // `GetProgramMotorIndexOptions`.
                AddProgramParamKeyComboRow(model, "motor_index", GetProgramMotorIndexEditorValue(GetProgramParamValue(model, "motor_index", "4")), GetProgramMotorIndexOptions().ToArray());
                // The stored run mode, continuous by default, is mapped to the localized
                // Continuous or Fixed Pulses text; the `pulse_count` row is added in both modes.
                AddProgramParamComboRow(model, LocalText("运行模式", "Run Mode"), "run_mode", GetProgramRunMotorModeDisplayValue(GetProgramParamValue(model, "run_mode", ProgramRunMotorModeContinuous)), new[] { LocalText(ProgramRunMotorModeContinuousText, "Continuous"), LocalText(ProgramRunMotorModeFixedPulsesText, "Fixed Pulses") });
                AddProgramParamTextRow(model, "pulse_count", GetProgramParamValue(model, "pulse_count", "0"), null);
                return;
            case "SET_MOTOR_SPEED":
                AddProgramParamKeyComboRow(model, "motor_index", GetProgramMotorIndexEditorValue(GetProgramParamValue(model, "motor_index", "4")), GetProgramMotorIndexOptions().ToArray());
                AddProgramParamTextRow(model, "speed_hz", GetProgramParamValue(model, "speed_hz", 4000u.ToString(CultureInfo.InvariantCulture)), null);
                return;
            // Both spellings of the stop operation show the same single motor row, as do both
            // indexer spellings below.
            case "STOP_MOTOR":
            case "MOTOR_STOP":
                AddProgramParamKeyComboRow(model, "motor_index", GetProgramMotorIndexEditorValue(GetProgramParamValue(model, "motor_index", "4")), GetProgramMotorIndexOptions().ToArray());
                return;
            case "SET_MOTOR_DIRECTION":
                AddProgramParamKeyComboRow(model, "motor_index", GetProgramMotorIndexEditorValue(GetProgramParamValue(model, "motor_index", "4")), GetProgramMotorIndexOptions().ToArray());
                AddProgramParamKeyComboRow(model, "direction", GetProgramParamValue(model, "direction", "0"), new[] { "0", "1" });
                return;
            case "RUN_INDEXER":
            case "INDEXER_RUN":
                // Editable combos let the user type a target or sensor that is not in the list;
                // `ProgramParamComboBox_Validating` then adds the typed text to that cell's items.
                AddProgramParamEditableComboRow(model, LocalText("对象", "Target"), "target", GetProgramIndexerTargetDisplayValue(GetProgramParamValue(model, "target", "M0")), GetProgramIndexerTargetOptions().ToArray());
                AddProgramParamEditableComboRow(model, LocalText("感应器", "Sensor"), "input_index", GetProgramInputIndexDisplayValue(GetProgramParamValue(model, "input_index", "X0")), GetProgramXInputIndexOptions().ToArray());
                return;
            case "REQUEST_ROI_OFFSET":
                AddProgramParamTextRow(model, "roi_id", GetProgramParamValue(model, "roi_id", "0"), null);
                return;
            case "OFFSET_COMPENSATION":
                AddProgramParamTextRow(model, "roi_id", GetProgramParamValue(model, "roi_id", "1"), null);
                AddProgramParamKeyComboRow(model, "axis", GetProgramParamValue(model, "axis", "X"), new[] { "X", "Y", "Z", "R" });
                return;
            case "PICK":
                AddProgramParamPointComboRow(model, "point_index", GetProgramPointIndexDisplayValue(GetProgramParamValue(model, "point_index", "0")), GetProgramPointIndexOptions().ToArray());
                AddProgramParamTextRow(model, "safe_z", GetProgramParamValue(model, "safe_z", DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture)), null);
                AddProgramParamComboRow(model, LocalText("Y输出", "Y Output"), "io_index", GetProgramOutputIndexDisplayValue(GetProgramParamValue(model, "io_index", DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture))), GetProgramOutputIndexOptions().ToArray());
                AddProgramParamComboRow(model, LocalText("IO状态", "IO State"), "io_value", GetProgramIoValueDisplayValue(GetProgramParamValue(model, "io_value", "0")), new[] { LocalText("闭合", "Close"), LocalText("断开", "Open") });
                AddProgramParamTextRow(model, LocalText("IO延时ms", "IO Delay ms"), GetProgramParamValue(model, "io_delay_ms", 100u.ToString(CultureInfo.InvariantCulture)), "io_delay_ms");
                return;
            // PLACE has the same rows as PICK, but `io_value` defaults to "1" instead of "0".
            case "PLACE":
                AddProgramParamPointComboRow(model, "point_index", GetProgramPointIndexDisplayValue(GetProgramParamValue(model, "point_index", "0")), GetProgramPointIndexOptions().ToArray());
                AddProgramParamTextRow(model, "safe_z", GetProgramParamValue(model, "safe_z", DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture)), null);
                AddProgramParamComboRow(model, LocalText("Y输出", "Y Output"), "io_index", GetProgramOutputIndexDisplayValue(GetProgramParamValue(model, "io_index", DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture))), GetProgramOutputIndexOptions().ToArray());
                AddProgramParamComboRow(model, LocalText("IO状态", "IO State"), "io_value", GetProgramIoValueDisplayValue(GetProgramParamValue(model, "io_value", "1")), new[] { LocalText("闭合", "Close"), LocalText("断开", "Open") });
                AddProgramParamTextRow(model, LocalText("IO延时ms", "IO Delay ms"), GetProgramParamValue(model, "io_delay_ms", 100u.ToString(CultureInfo.InvariantCulture)), "io_delay_ms");
                return;
            case "JUMP":
                AddProgramParamTextRow(model, "target_row", GetProgramParamValue(model, "target_row", "0"), null);
                return;
            case "JUMP_IF_INPUT":
                AddProgramParamEditableComboRow(model, T("ProgramParam.JumpIf.Value1"), "input_index", GetProgramInputIndexDisplayValue(GetProgramParamValue(model, "input_index", "X0")), GetProgramInputIndexOptions().ToArray());
                // The Value 2 list is the input list plus a manual-input entry, and its starting
                // text is worked out from the whole model by `GetJumpIfInputValue2EditorValue`;
                // typing in this row is limited to digits by the handlers below.
                AddProgramParamEditableComboRow(model, T("ProgramParam.JumpIf.Value2"), "compare_source", GetJumpIfInputValue2EditorValue(model), GetProgramInputIndexOptions().Concat(new[] { LocalText(ProgramJumpIfManualValueText, "Manual Input") }).ToArray());
                AddProgramParamComboRow(model, T("ProgramParam.JumpIf.Condition"), "condition", GetProgramParamValue(model, "condition", "="), new[] { "=", "<>", "<", ">", "<=", ">=" });
                // `target_row` defaults to `ProgramJumpTargetCurrentRowText`, and its options are
                // built for this model by `GetProgramJumpTargetOptions`.
                AddProgramParamComboRow(model, T("ProgramParam.JumpIf.Target"), "target_row", GetProgramParamValue(model, "target_row", ProgramJumpTargetCurrentRowText), GetProgramJumpTargetOptions(model));
                break;
        }
    }

    /// <summary>
    /// Returns the help text for a parameter row, or empty text for the description row and for
    /// keys with no entry. Arc and ellipse steps use their own table, and any key not in that table
    /// gets empty text rather than the general entry. The general table depends on the step type
    /// only for `speed_hz`: SET_MOTOR_SPEED gives Motor Speed Hz, and any other type, such as
    /// SET_SPEED_HZ, gives Line Max Speed Hz.
    /// </summary>
    private string GetProgramParameterDescription(string? opType, string key, string displayName)
    {
        // The description row has no key, so it is recognised by its label, checked in both
        // languages because `LocalText` may have produced either one.
        if (string.Equals(displayName, "说明", StringComparison.Ordinal)
            || string.Equals(displayName, "Description", StringComparison.Ordinal))
        {
            return string.Empty;
        }

        if (string.Equals(opType, "ARC_XY", StringComparison.Ordinal)
            || string.Equals(opType, "ELLIPSE_XY", StringComparison.Ordinal))
        {
            // Here x, y and z mean the end point, and direction means the interpolation direction,
            // unlike in the general table below.
            return key switch
            {
                "x" => LocalText("终点X", "End X"),
                "y" => LocalText("终点Y", "End Y"),
                "z" => LocalText("终点Z", "End Z"),
                "i" => LocalText("圆心X偏移", "Center X Offset"),
                "j" => LocalText("圆心Y偏移", "Center Y Offset"),
                "major_radius" => LocalText("长半轴脉冲数", "Major Radius Pulses"),
                "minor_radius" => LocalText("短半轴脉冲数", "Minor Radius Pulses"),
                "rotation_angle_x1000" => LocalText("长轴相对X轴角度×1000", "Major-Axis Angle to X ×1000"),
                "direction" => LocalText("插补方向", "Interpolation Direction"),
                _ => string.Empty,
            };
        }

        return key switch
        {
            "x" => LocalText("X坐标", "X Coordinate"),
            "y" => LocalText("Y坐标", "Y Coordinate"),
            "z" => LocalText("Z坐标", "Z Coordinate"),
            "r" => LocalText("R角度", "R Angle"),
            "pick_point_index" => LocalText("取料点编号", "Pick Point ID"),
            "place_point_index" => LocalText("放料点编号", "Place Point ID"),
            "safe_z" => LocalText("Z安全高度", "Safe Z Height"),
            "io_index" => LocalText("Y输出编号", "Y Output ID"),
            "io_value" => LocalText("输出状态", "Output State"),
            "io_open_delay_ms" => LocalText("IO打开后延时毫秒", "Delay After IO Open ms"),
            "io_close_delay_ms" => LocalText("IO关闭后延时毫秒", "Delay After IO Close ms"),
            "delay_ms" => LocalText("延时毫秒", "Delay ms"),
            "point_index" => LocalText("点位编号", "Point ID"),
            "axis_mask" => LocalText("轴选择", "Axis Selection"),
            "axis" => LocalText("轴", "Axis"),
            "speed_hz" => string.Equals(opType, "SET_MOTOR_SPEED", StringComparison.Ordinal)
                ? LocalText("电机速度Hz", "Motor Speed Hz")
                : LocalText("直线最高速度Hz", "Line Max Speed Hz"),
            "accel_steps_s2" => LocalText("直线加速度(pulse/s2)", "Line Acceleration pulse/s2"),
            "arc_speed_hz" => LocalText("圆弧最高速度Hz", "Arc Max Speed Hz"),
            "arc_accel_steps_s2" => LocalText("圆弧加速度(pulse/s2)", "Arc Acceleration pulse/s2"),
            "variable_index" => LocalText("变量编号", "Variable ID"),
            "assign_mode" => LocalText("赋值方式", "Assign Mode"),
            "value" => LocalText("数值", "Value"),
            "motor_index" => LocalText("电机编号", "Motor ID"),
            "direction" => LocalText("方向", "Direction"),
            "test_pulse_count" => LocalText("Test脉冲数量", "Test Pulse Count"),
            "test_count" => LocalText("测试次数(1-100)", "Test Count (1-100)"),
            "station_count" => LocalText("工位数", "Station Count"),
            "roi_id" => LocalText("ROI请求编号(1=Pick Offset, 2=Place Offset)", "ROI Request ID (1=Pick Offset, 2=Place Offset)"),
            "offset_option" => LocalText("Offset轴选择(X/Y/XY)", "Offset Axis Selection (X/Y/XY)"),
            "io_delay_ms" => LocalText("IO动作后延时毫秒", "Delay After IO Action ms"),
            "run_mode" => LocalText("RUN_MOTOR运行模式", "RUN_MOTOR Run Mode"),
            "pulse_count" => LocalText("固定脉冲数量", "Fixed Pulse Count"),
            "target_row" => LocalText("目标行", "Target Row"),
            "input_index" => LocalText("输入值1", "Value 1"),
            "compare_source" => LocalText("输入值2", "Value 2"),
            "condition" => LocalText("条件", "Condition"),
            "compare_value" => LocalText("比较值", "Compare Value"),
            _ => string.Empty,
        };
    }

    private void dgvProgramParams_CurrentCellDirtyStateChanged(object? sender, EventArgs e)
    {
        // While the grid is being filled in code, changes must not be committed or synced back
        // into the model.
        if (_programUiLoading || _programParamGridRefreshing)
        {
            return;
        }

        // Committing as soon as the cell becomes dirty makes a combo selection raise
        // CellValueChanged at once instead of only when the cell loses focus.
        if (dgvProgramParams.IsCurrentCellDirty)
        {
            dgvProgramParams.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }
    }

    private void dgvProgramParams_CellValueChanged(object? sender, DataGridViewCellEventArgs e)
    {
        if (_programUiLoading || _programParamGridRefreshing)
        {
            return;
        }

        // Header events have a row index of -1 and are skipped.
        if (e.RowIndex >= 0)
        {
            // The refresh decision is taken before `SyncProgramParamsFromGrid` runs and uses the
            // edited parameter row index.
            bool refreshGrid = ShouldRefreshProgramParamGridAfterParamEdit(e.RowIndex);
            SyncProgramParamsFromGrid();
            if (refreshGrid)
            {
                RefreshProgramParamGrid();
            }
        }
    }

    private void dgvProgramParams_CellEndEdit(object? sender, DataGridViewCellEventArgs e)
    {
        if (_programUiLoading || _programParamGridRefreshing)
        {
            return;
        }

        // End of edit also syncs, so a text edit is written to the model even when no earlier
        // dirty commit happened.
        if (e.RowIndex >= 0)
        {
            bool refreshGrid = ShouldRefreshProgramParamGridAfterParamEdit(e.RowIndex);
            SyncProgramParamsFromGrid();
            if (refreshGrid)
            {
                RefreshProgramParamGrid();
            }
        }
    }

    private bool ShouldRefreshProgramParamGridAfterParamEdit(int rowIndex)
    {
        // A missing sequence row or parameter row gives false, so no refresh happens.
        if (_programParamSourceRowIndex < 0
            || _programParamSourceRowIndex >= dgvProgramSequence.Rows.Count
            || rowIndex < 0
            || rowIndex >= dgvProgramParams.Rows.Count)
        {
            return false;
        }

        return false;
    }

    private void dgvProgramParams_EditingControlShowing(object? sender, DataGridViewEditingControlShowingEventArgs e)
    {
        // The grid reuses its editing controls across cells, so each handler is first removed and
        // added again only where it applies; without the removals, handlers would pile up on every
        // edit.
        if (e.Control is TextBox textBox)
        {
            textBox.KeyDown -= ProgramParamTextBox_KeyDown;
            textBox.KeyPress -= ProgramParamTextBox_KeyPress;
            textBox.TextChanged -= ProgramParamTextBox_TextChanged;
            if (IsEditingJumpIfInputValue2Row())
            {
                textBox.KeyDown += ProgramParamTextBox_KeyDown;
                textBox.KeyPress += ProgramParamTextBox_KeyPress;
                textBox.TextChanged += ProgramParamTextBox_TextChanged;
                // Any non-digit text already in the cell is stripped as soon as editing starts on
                // the Value 2 row.
                SanitizeProgramParamManualValueText(textBox);
            }
        }

        if (e.Control is DataGridViewComboBoxEditingControl combo)
        {
            combo.Validating -= ProgramParamComboBox_Validating;
            combo.DropDown -= ProgramParamComboBox_DropDown;
            combo.KeyDown -= ProgramParamComboBox_KeyDown;
            combo.KeyPress -= ProgramParamComboBox_KeyPress;
            combo.TextChanged -= ProgramParamComboBox_TextChanged;
            combo.DropDown += ProgramParamComboBox_DropDown;
            // The width is set when the control is shown and again on each drop-down, because
            // Validating can add items later.
            AdjustComboBoxDropDownWidth(combo);
            // Only cells marked with `EditableProgramComboCellTag` get the typeable DropDown
            // style; all other combo cells use DropDownList, which only allows picking a listed
            // item.
            if (dgvProgramParams.CurrentCell?.Tag == EditableProgramComboCellTag)
            {
                combo.DropDownStyle = ComboBoxStyle.DropDown;
                combo.Validating += ProgramParamComboBox_Validating;
                // Only the JUMP_IF_INPUT Value 2 row gets digit filtering, so it can take a typed
                // number while still offering the input list.
                if (IsEditingJumpIfInputValue2Row())
                {
                    combo.KeyDown += ProgramParamComboBox_KeyDown;
                    combo.KeyPress += ProgramParamComboBox_KeyPress;
                    combo.TextChanged += ProgramParamComboBox_TextChanged;
                }
            }
            else
            {
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
            }
        }
    }

    /// <summary>
    /// Returns true only when the current parameter cell is the `compare_source` row of a
    /// JUMP_IF_INPUT step. The step comes from `_programParamSourceRowIndex` and the key from the
    /// parameter row's Tag; any index out of range or a missing current cell gives false.
    /// </summary>
    private bool IsEditingJumpIfInputValue2Row()
    {
        if (_programParamSourceRowIndex < 0
            || _programParamSourceRowIndex >= dgvProgramSequence.Rows.Count
            || dgvProgramParams.CurrentCell == null)
        {
            return false;
        }

        int paramRowIndex = dgvProgramParams.CurrentCell.RowIndex;
        if (paramRowIndex < 0 || paramRowIndex >= dgvProgramParams.Rows.Count)
        {
            return false;
        }

        ProgramOperationRowModel model = GetProgramOperationModel(dgvProgramSequence.Rows[_programParamSourceRowIndex]);
        // A row without a string Tag gets an empty key, which never matches.
        string key = dgvProgramParams.Rows[paramRowIndex].Tag as string ?? string.Empty;
        return string.Equals(model.Type, "JUMP_IF_INPUT", StringComparison.Ordinal)
            && string.Equals(key, "compare_source", StringComparison.Ordinal);
    }

    private void ProgramParamTextBox_KeyDown(object? sender, KeyEventArgs e)
    {
        // The row is checked again on each key because the answer depends on whichever cell is
        // current.
        if (!IsEditingJumpIfInputValue2Row())
        {
            return;
        }

        if (e.KeyCode == Keys.Return)
        {
            // SuppressKeyPress stops Enter from reaching KeyPress or the grid, and the value is
            // committed and synced at once.
            e.SuppressKeyPress = true;
            e.Handled = true;
            CommitProgramGridEdit(dgvProgramParams);
            SyncProgramParamsFromGrid();
        }
    }

    private void ProgramParamTextBox_KeyPress(object? sender, KeyPressEventArgs e)
    {
        // Control characters pass, so Backspace works and Ctrl+V pastes; pasted non-digits are
        // then removed by the TextChanged sanitizer.
        if (!IsEditingJumpIfInputValue2Row() || char.IsControl(e.KeyChar))
        {
            return;
        }

        if (e.KeyChar < '0' || e.KeyChar > '9')
        {
            e.Handled = true;
        }
    }

    private void ProgramParamTextBox_TextChanged(object? sender, EventArgs e)
    {
        // The flag is set while the sanitizer itself assigns Text, which raises TextChanged again;
        // without this check the handler would re-enter.
        if (_programParamTextSanitizing
            || !IsEditingJumpIfInputValue2Row()
            || sender is not TextBox textBox)
        {
            return;
        }

        SanitizeProgramParamManualValueText(textBox);
    }

    private void ProgramParamComboBox_KeyDown(object? sender, KeyEventArgs e)
    {
        // While the list is open, Enter belongs to picking an item, so it is left alone.
        if (!IsEditingJumpIfInputValue2Row() || sender is not ComboBox comboBox || comboBox.DroppedDown)
        {
            return;
        }

        if (e.KeyCode == Keys.Return)
        {
            e.SuppressKeyPress = true;
            e.Handled = true;
            CommitProgramGridEdit(dgvProgramParams);
            SyncProgramParamsFromGrid();
        }
    }

    private void ProgramParamComboBox_KeyPress(object? sender, KeyPressEventArgs e)
    {
        if (!IsEditingJumpIfInputValue2Row()
            || sender is not ComboBox comboBox
            || comboBox.DroppedDown
            || char.IsControl(e.KeyChar))
        {
            return;
        }

        if (e.KeyChar < '0' || e.KeyChar > '9')
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Picking a list item puts text such as "X0" into the box, which has a letter in it. Text
    /// equal to an item or to the manual-input entry is therefore kept, and only other typed text
    /// is reduced to digits.
    /// </summary>
    private void ProgramParamComboBox_TextChanged(object? sender, EventArgs e)
    {
        if (_programParamTextSanitizing
            || !IsEditingJumpIfInputValue2Row()
            || sender is not ComboBox comboBox
            || comboBox.DroppedDown
            || ComboBoxContainsText(comboBox, comboBox.Text)
            || IsJumpIfInputManualValueText(comboBox.Text))
        {
            return;
        }

        SanitizeProgramParamManualValueText(comboBox);
    }

    /// <summary>
    /// Compares each item's ToString exactly and case-sensitively; a null item counts as empty
    /// text.
    /// </summary>
    private static bool ComboBoxContainsText(ComboBox comboBox, string text)
    {
        foreach (object? item in comboBox.Items)
        {
            if (string.Equals(item?.ToString() ?? string.Empty, text, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps only the ASCII digits and moves the caret back by the number of characters removed
    /// before it. For example, "1a2b3" with the caret at 4 drops index 1 and index 3, both before
    /// the caret, giving "123" with the caret at 2. Unchanged text returns early, so Text is not
    /// reassigned and no extra TextChanged is raised.
    /// </summary>
    private void SanitizeProgramParamManualValueText(TextBox textBox)
    {
        string text = textBox.Text;
        int selectionStart = textBox.SelectionStart;
        int removedBeforeSelection = 0;
        var builder = new StringBuilder(text.Length);
        bool changed = false;

        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (ch >= '0' && ch <= '9')
            {
                builder.Append(ch);
                continue;
            }

            changed = true;
            if (i < selectionStart)
            {
                removedBeforeSelection++;
            }
        }

        if (!changed)
        {
            return;
        }

        // The flag is cleared in finally, so an exception cannot leave all later TextChanged
        // sanitizing switched off.
        _programParamTextSanitizing = true;
        try
        {
            string sanitized = builder.ToString();
            textBox.Text = sanitized;
            textBox.SelectionStart = Math.Min(Math.Max(0, selectionStart - removedBeforeSelection), sanitized.Length);
        }
        finally
        {
            _programParamTextSanitizing = false;
        }
    }

    /// <summary>
    /// Same digit filter and caret correction as the TextBox overload, needed because ComboBox and
    /// TextBox do not share a SelectionStart member.
    /// </summary>
    private void SanitizeProgramParamManualValueText(ComboBox comboBox)
    {
        string text = comboBox.Text;
        int selectionStart = comboBox.SelectionStart;
        int removedBeforeSelection = 0;
        var builder = new StringBuilder(text.Length);
        bool changed = false;

        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (ch >= '0' && ch <= '9')
            {
                builder.Append(ch);
                continue;
            }

            changed = true;
            if (i < selectionStart)
            {
                removedBeforeSelection++;
            }
        }

        if (!changed)
        {
            return;
        }

        _programParamTextSanitizing = true;
        try
        {
            string sanitized = builder.ToString();
            comboBox.Text = sanitized;
            comboBox.SelectionStart = Math.Min(Math.Max(0, selectionStart - removedBeforeSelection), sanitized.Length);
        }
        finally
        {
            _programParamTextSanitizing = false;
        }
    }

    /// <summary>
    /// Static because it uses only the sender, and re-measures the items each time the list opens.
    /// </summary>
    private static void ProgramParamComboBox_DropDown(object? sender, EventArgs e)
    {
        if (sender is ComboBox comboBox)
        {
            AdjustComboBoxDropDownWidth(comboBox);
        }
    }

    private void dgvProgramSequence_CellEndEdit(object? sender, DataGridViewCellEventArgs e)
    {
        // Only edits in the label column are copied to the step model; the other columns are
        // ignored here.
        if (_programUiLoading || e.RowIndex < 0 || e.ColumnIndex != colProgramSeqLabel.Index)
        {
            return;
        }

        DataGridViewRow row = dgvProgramSequence.Rows[e.RowIndex];
        ProgramOperationRowModel model = GetProgramOperationModel(row);
        // A null cell value becomes an empty label.
        model.Label = row.Cells[colProgramSeqLabel.Name].Value?.ToString() ?? string.Empty;
    }

    // 让下拉项完整显示：DropDownWidth 自动按最长文本放宽，但不超过工作区给出的 80px 安全边距
    private static void AdjustComboBoxDropDownWidth(ComboBox comboBox)
    {
        // Starts at the combo's own width so the list is never narrower than the box; each item's
        // measured width gets the scroll bar width plus 20 pixels of padding.
        int maxWidth = comboBox.Width;
        using (Graphics graphics = comboBox.CreateGraphics())
        {
            foreach (object? item in comboBox.Items)
            {
                string text = item?.ToString() ?? string.Empty;
                int itemWidth = TextRenderer.MeasureText(graphics, text, comboBox.Font).Width
                    + SystemInformation.VerticalScrollBarWidth + 20;
                if (itemWidth > maxWidth)
                {
                    maxWidth = itemWidth;
                }
            }
        }

        Rectangle screenBounds = Screen.FromControl(comboBox).WorkingArea;
        // For example, a 150 px combo whose widest item needs 900 px keeps 900 on a 1920 px
        // working area, but is cut to 720 on an 800 px one; the limit never goes below the combo's
        // own width.
        comboBox.DropDownWidth = Math.Min(maxWidth, Math.Max(comboBox.Width, screenBounds.Width - 80));
    }

    private void ProgramParamComboBox_Validating(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        if (sender is not DataGridViewComboBoxEditingControl combo)
        {
            return;
        }

        // Typed text is trimmed, and blank text is ignored so that clearing the box does not add
        // an empty item.
        string text = combo.Text.Trim();
        if (string.IsNullOrEmpty(text) || dgvProgramParams.CurrentCell is not DataGridViewComboBoxCell cell)
        {
            return;
        }

        // A combo cell's value must be in its Items, or the grid raises DataError, so unknown text
        // is added first; typing " X12 " stores "X12" and adds it to this cell's list only.
        if (!cell.Items.Contains(text))
        {
            cell.Items.Add(text);
        }
        cell.Value = text;
    }
}
