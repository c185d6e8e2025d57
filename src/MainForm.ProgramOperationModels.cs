/*
 * Keeps the program-sequence grid and its parameter editor grid in step with per-row operation
 * models held in each row's Tag. A row without a model gets one lazily, built from its type cell
 * and seeded with type-specific default parameters. Edits in the parameter grid are written back
 * into that model's dictionary, with some values normalized before storage: output indices, IO
 * values, input states, manual compare values and motor run modes. After each write-back the row's
 * type, label, summary and size cells are regenerated from the model, so the Tag model is the
 * source and the visible cells are derived from it. The instruction-test grid reuses the same
 * models and summary builder, but it has no label column.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using OpenCvSharp;
using OpenCvSharp.Dnn;
using System.Windows.Forms;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Suppresses data errors only for combo-box cells, for example when a stored value is not
        /// among the cell's items. Errors on other cell types, or events with a negative row or
        /// column index, keep the grid's default handling.
        /// </summary>
        private void dgvProgramParams_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
            {
                var comboCell = dgvProgramParams.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewComboBoxCell;
                if (comboCell != null)
                {
                    // Turning off ThrowException stops the grid's default error reporting, and
                    // leaving Cancel false means the pending operation is not cancelled.
                    e.ThrowException = false;
                    e.Cancel = false;
                }
            }
        }

        /// <summary>
        /// Copies every editor row of the parameter grid into the model of the sequence row being
        /// edited (_programParamSourceRowIndex), then redraws that row and refreshes the usage
        /// monitor. Nothing happens while either loading or refreshing flag is set, so programmatic
        /// fills of the grids don't feed half-built values back into the model. Nothing happens
        /// either when the source index is outside the sequence grid.
        /// </summary>
        private void SyncProgramParamsFromGrid()
        {
            if (_programUiLoading || _programParamGridRefreshing)
            {
                return;
            }
            if (_programParamSourceRowIndex < 0 || _programParamSourceRowIndex >= dgvProgramSequence.Rows.Count)
            {
                return;
            }

            DataGridViewRow row = dgvProgramSequence.Rows[_programParamSourceRowIndex];
            // Creates and attaches a default model if the row has none, so the loop below always
            // writes into the instance stored in row.Tag.
            ProgramOperationRowModel model = GetProgramOperationModel(row);
            foreach (DataGridViewRow editorRow in dgvProgramParams.Rows)
            {
                if (editorRow.IsNewRow)
                {
                    continue;
                }
                // The key comes from the editor row's Tag first and falls back to the name cell's
                // text, so the displayed caption can differ from the stored key. A row with
                // neither is skipped by the check below.
                string key = editorRow.Tag as string ?? editorRow.Cells[colProgramParamName.Name].Value?.ToString() ?? string.Empty;
                // Description rows, keyed by either the Chinese or the English word, are
                // informational only and never become parameters.
                if (string.IsNullOrWhiteSpace(key) ||
                    string.Equals(key, "说明", StringComparison.Ordinal) ||
                    string.Equals(key, "Description", StringComparison.Ordinal))
                {
                    continue;
                }
                string value = editorRow.Cells[colProgramParamValue.Name].Value?.ToString() ?? string.Empty;
                // For JUMP_IF_INPUT, picking the manual-value entry in compare_source switches the
                // source to MANUAL_VALUE. An existing compare_value is kept and "0" is written
                // only when none exists, so re-selecting the entry doesn't wipe a number already
                // set.
                if (string.Equals(model.Type, "JUMP_IF_INPUT", StringComparison.Ordinal) &&
                    string.Equals(key, "compare_source", StringComparison.Ordinal) &&
                    IsJumpIfInputManualValueText(value))
                {
                    model.Parameters["compare_source"] = "MANUAL_VALUE";
                    if (!model.Parameters.ContainsKey("compare_value"))
                    {
                        model.Parameters["compare_value"] = "0";
                    }
                    continue;
                }
                uint manualValue;
                // If compare_source itself holds text that parses as a manual value, that number
                // becomes compare_value. For example, if the parse yields 5, the model stores
                // compare_source=MANUAL_VALUE and compare_value=5.
                if (string.Equals(model.Type, "JUMP_IF_INPUT", StringComparison.Ordinal) &&
                    string.Equals(key, "compare_source", StringComparison.Ordinal) &&
                    TryParseJumpIfInputManualValue(value, out manualValue))
                {
                    model.Parameters["compare_source"] = "MANUAL_VALUE";
                    model.Parameters["compare_value"] = manualValue.ToString(CultureInfo.InvariantCulture);
                    continue;
                }
                // Every other value is normalized for its operation type and key, then stored,
                // overwriting any earlier value under the same key.
                value = NormalizeProgramParamValueForModel(model.Type, key, value);
                model.Parameters[key] = value;
                // Any other compare_source, such as an input state, makes compare_value
                // meaningless, so it is removed right after the store.
                if (string.Equals(model.Type, "JUMP_IF_INPUT", StringComparison.Ordinal) &&
                    string.Equals(key, "compare_source", StringComparison.Ordinal))
                {
                    model.Parameters.Remove("compare_value");
                }
            }
            // Regenerates the row's visible cells from the updated model and reattaches it to the
            // row.
            UpdateProgramOperationRowFromModel(row, model);
            UpdateProgramUsageMonitor();
        }

        /// <summary>
        /// Maps editor text to the form stored in a model by checking cases in order and returning
        /// the first that applies; text that matches no case is returned unchanged. io_index is
        /// normalized for every operation type, io_value only for IO_WRITE, PICK and PLACE, input
        /// states and compare_value only for JUMP_IF_INPUT, and run_mode only for RUN_MOTOR.
        /// </summary>
        private static string NormalizeProgramParamValueForModel(string opType, string key, string value)
        {
            byte yValue;
            // An io_index that parses as a Y output is stored as its plain byte number in
            // invariant culture. For example, if the parse yields 3, the stored text is "3".
            if (string.Equals(key, "io_index", StringComparison.Ordinal) &&
                TryParseProgramYOutputIndex(value, out yValue))
            {
                return yValue.ToString(CultureInfo.InvariantCulture);
            }
            if (string.Equals(opType, "IO_WRITE", StringComparison.Ordinal) ||
                string.Equals(opType, "PICK", StringComparison.Ordinal) ||
                string.Equals(opType, "PLACE", StringComparison.Ordinal))
            {
                byte raw;
                // io_value is stored as its encoded byte. If encoding fails, the text falls
                // through the later checks, none of which match these types, so it is returned as
                // typed.
                if (string.Equals(key, "io_value", StringComparison.Ordinal) &&
                    TryEncodeProgramIoValue(value, out raw))
                {
                    return raw.ToString(CultureInfo.InvariantCulture);
                }
            }
            // For JUMP_IF_INPUT, text recognized as the closed or open input state is replaced by
            // the canonical constant, so differently spelled entries store identically. The closed
            // check runs first, so text matching both is stored as closed.
            if (string.Equals(opType, "JUMP_IF_INPUT", StringComparison.Ordinal) &&
                (string.Equals(key, "input_index", StringComparison.Ordinal) ||
                 string.Equals(key, "compare_source", StringComparison.Ordinal)) &&
                IsProgramXStateCloseText(value))
            {
                return ProgramXStateCloseText;
            }
            if (string.Equals(opType, "JUMP_IF_INPUT", StringComparison.Ordinal) &&
                (string.Equals(key, "input_index", StringComparison.Ordinal) ||
                 string.Equals(key, "compare_source", StringComparison.Ordinal)) &&
                IsProgramXStateOpenText(value))
            {
                return ProgramXStateOpenText;
            }
            if (string.Equals(opType, "JUMP_IF_INPUT", StringComparison.Ordinal) &&
                string.Equals(key, "compare_value", StringComparison.Ordinal))
            {
                uint rawManualValue;
                // compare_value tries the numeric manual parse first. Only if that fails is it
                // read as a boolean and stored as "True" or "False"; text that is neither is kept
                // as typed.
                if (TryParseJumpIfInputManualValue(value, out rawManualValue))
                {
                    return rawManualValue.ToString(CultureInfo.InvariantCulture);
                }
                bool rawBool;
                if (TryParseProgramBooleanValue(value, out rawBool))
                {
                    return rawBool ? "True" : "False";
                }
            }
            if (string.Equals(opType, "RUN_MOTOR", StringComparison.Ordinal) &&
                string.Equals(key, "run_mode", StringComparison.Ordinal))
            {
                // run_mode spellings are reduced to one stored form by
                // NormalizeProgramRunMotorMode.
                return NormalizeProgramRunMotorMode(value);
            }
            return value;
        }

        /// <summary>
        /// Returns the model attached to a sequence row, creating a default one from the type cell
        /// on first access. The new model is stored in row.Tag, so later calls and grid edits share
        /// one instance. The label cell is copied in on every call. For an existing model a null
        /// label cell keeps the previous label, while a new model gets an empty one.
        /// </summary>
        private ProgramOperationRowModel GetProgramOperationModel(DataGridViewRow row)
        {
            ProgramOperationRowModel model = row.Tag as ProgramOperationRowModel;
            if (model == null)
            {
                model = CreateDefaultProgramOperationModel(row.Cells[colProgramSeqType.Name].Value?.ToString() ?? string.Empty);
                model.Label = row.Cells[colProgramSeqLabel.Name].Value?.ToString() ?? string.Empty;
                row.Tag = model;
            }
            else
            {
                model.Label = row.Cells[colProgramSeqLabel.Name].Value?.ToString() ?? model.Label;
            }
            return model;
        }

        /// <summary>
        /// Same lazy creation for the instruction-test grid. That grid has no label column, so the
        /// label is never read here.
        /// </summary>
        private ProgramOperationRowModel GetInstructionTestOperationModel(DataGridViewRow row)
        {
            ProgramOperationRowModel model = row.Tag as ProgramOperationRowModel;
            if (model == null)
            {
                model = CreateDefaultProgramOperationModel(row.Cells[colInstructionTestSeqType.Name].Value?.ToString() ?? string.Empty);
                row.Tag = model;
            }
            return model;
        }

        /// <summary>
        /// Builds a model for a newly inserted operation. It starts from the type defaults, then
        /// sets motor_index for RUN_MOTOR, SET_MOTOR_SPEED, STOP_MOTOR and SET_MOTOR_DIRECTION: 4
        /// in multi-axis interpolation mode and 0 otherwise, replacing the default value. For
        /// example, SET_MOTOR_DIRECTION defaults to motor 0 but becomes 4 in that mode, while
        /// RUN_MOTOR defaults to 4 but becomes 0 outside it.
        /// </summary>
        private ProgramOperationRowModel CreateNewProgramOperationModel(string opType)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel(opType);
            int defaultMotorIndex = IsMultiAxisInterpolationMode() ? 4 : 0;
            if (string.Equals(model.Type, "RUN_MOTOR", StringComparison.Ordinal) ||
                string.Equals(model.Type, "SET_MOTOR_SPEED", StringComparison.Ordinal) ||
                string.Equals(model.Type, "STOP_MOTOR", StringComparison.Ordinal) ||
                string.Equals(model.Type, "SET_MOTOR_DIRECTION", StringComparison.Ordinal))
            {
                model.Parameters["motor_index"] = defaultMotorIndex.ToString(CultureInfo.InvariantCulture);
            }
            if (string.Equals(model.Type, "SET_MOTOR_SPEED", StringComparison.Ordinal))
            {
                // SET_MOTOR_SPEED also takes speed_hz from the chosen motor's rate via
                // GetMotorDefaultRateFromUiOrDefault, replacing the MotorDefaultRateHz default.
                var defaultRate = GetMotorDefaultRateFromUiOrDefault(defaultMotorIndex);
                model.Parameters["speed_hz"] = defaultRate.ToString(CultureInfo.InvariantCulture);
            }
            return model;
        }

        /// <summary>
        /// The type name is normalized first, so the stored Type and the defaults lookup use the
        /// same spelling. Each call gets a fresh defaults dictionary, so no two models share one.
        /// </summary>
        private static ProgramOperationRowModel CreateDefaultProgramOperationModel(string opType)
        {
            opType = NormalizeProgramOperationType(opType);
            return new ProgramOperationRowModel
            {
                Type = opType,
                Parameters = GetProgramOperationDefaultParameters(opType)
            };
        }

        /// <summary>
        /// Returns a new ordinal, case-sensitive dictionary of default parameter text for an
        /// operation type. Types without a case, END among them, get an empty dictionary, and
        /// aliased names such as MOTOR_STOP or INDEXER_RUN share a case with their counterparts.
        /// Numeric defaults are formatted with invariant culture, so the text reads the same under
        /// any UI culture.
        /// </summary>
        private static Dictionary<string, string> GetProgramOperationDefaultParameters(string opType)
        {
            switch (opType)
            {
                case "IO_WRITE":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["io_index"] = "0",
                        ["io_value"] = "0"
                    };
                case "DELAY_MS":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["delay_ms"] = "100"
                    };
                case "MOVE_POINT_ID":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["point_index"] = "0"
                    };
                case "PICK_PLACE":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["pick_point_index"] = "0",
                        ["place_point_index"] = "0",
                        ["safe_z"] = DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture),
                        ["io_index"] = DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture),
                        ["io_open_delay_ms"] = DefaultPickIoOpenDelayMs.ToString(CultureInfo.InvariantCulture),
                        ["io_close_delay_ms"] = DefaultPickIoCloseDelayMs.ToString(CultureInfo.InvariantCulture)
                    };
                case "MOVE_XYZ":
                case "MOVE_XYZR":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["x"] = "0",
                        ["y"] = "0",
                        ["z"] = "0",
                        ["r"] = "0"
                    };
                case "MOVE_XYZ_WITH_OFFSET":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["point_index"] = "0",
                        ["roi_id"] = "1",
                        ["offset_option"] = "XY"
                    };
                case "MOVE_RELATIVE":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["x"] = "0",
                        ["y"] = "0",
                        ["z"] = "0",
                        ["r"] = "0"
                    };
                // i and j are shown as Δcx and Δcy in the summary. j starts at 1000, so the two
                // offsets don't both start at zero.
                case "ARC_XY":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["x"] = "0",
                        ["y"] = "0",
                        ["z"] = "0",
                        ["i"] = "0",
                        ["j"] = "1000",
                        ["direction"] = "CW"
                    };
                // rotation_angle_x1000 is read in thousandths of a degree, matching the summary's
                // ×0.001° label, so 45000 stands for 45°.
                case "ELLIPSE_XY":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["z"] = "0",
                        ["i"] = "-1000",
                        ["j"] = "0",
                        ["major_radius"] = "1000",
                        ["minor_radius"] = "500",
                        ["rotation_angle_x1000"] = "0",
                        ["direction"] = "CW"
                    };
                case "HOME":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["axis_mask"] = "GARRIRO_OP_HOME_ALL"
                    };
                case "RESET_AXIS":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["axis"] = "X"
                    };
                case "SET_SPEED_HZ":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["speed_hz"] = "0",
                        ["accel_steps_s2"] = "0",
                        ["arc_speed_hz"] = "0",
                        ["arc_accel_steps_s2"] = "0"
                    };
                case "SET_VAR":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["variable_index"] = "0",
                        ["assign_mode"] = "=",
                        ["value"] = "0"
                    };
                // The motor types default to motor 4 here; CreateNewProgramOperationModel may
                // replace that with 0 depending on the interpolation mode.
                case "RUN_MOTOR":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["motor_index"] = "4",
                        ["run_mode"] = ProgramRunMotorModeContinuous,
                        ["pulse_count"] = "0"
                    };
                case "SET_MOTOR_SPEED":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["motor_index"] = "4",
                        ["speed_hz"] = MotorDefaultRateHz.ToString(CultureInfo.InvariantCulture)
                    };
                case "STOP_MOTOR":
                case "MOTOR_STOP":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["motor_index"] = "4"
                    };
                case "SET_MOTOR_DIRECTION":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["motor_index"] = "0",
                        ["direction"] = "0"
                    };
                case "RUN_INDEXER":
                case "INDEXER_RUN":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["target"] = "M0",
                        ["input_index"] = "X0"
                    };
                case "REQUEST_ROI_OFFSET":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["roi_id"] = "1"
                    };
                case "OFFSET_COMPENSATION":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["roi_id"] = "1",
                        ["axis"] = "X"
                    };
                // PICK and PLACE differ only in io_value, "0" for PICK and "1" for PLACE. io_value
                // is later normalized through TryEncodeProgramIoValue when edited.
                case "PICK":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["point_index"] = "0",
                        ["safe_z"] = DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture),
                        ["io_index"] = DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture),
                        ["io_value"] = "0",
                        ["io_delay_ms"] = 100u.ToString(CultureInfo.InvariantCulture)
                    };
                case "PLACE":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["point_index"] = "0",
                        ["safe_z"] = DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture),
                        ["io_index"] = DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture),
                        ["io_value"] = "1",
                        ["io_delay_ms"] = 100u.ToString(CultureInfo.InvariantCulture)
                    };
                case "JUMP":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["target_row"] = "0"
                    };
                // compare_value is absent by default. It is added only when grid sync switches
                // compare_source to MANUAL_VALUE, and removed again for any other source.
                case "JUMP_IF_INPUT":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["input_index"] = "X0",
                        ["compare_source"] = ProgramXStateCloseText,
                        ["condition"] = "=",
                        ["target_row"] = ProgramJumpTargetCurrentRowText
                    };
                case "TEST_PRECISION":
                    return new Dictionary<string, string>(StringComparer.Ordinal)
                    {
                        ["axis"] = DefaultTestPrecisionAxis,
                        ["test_pulse_count"] = DefaultTestPrecisionPulseCount.ToString(CultureInfo.InvariantCulture),
                        ["test_count"] = DefaultTestPrecisionCount.ToString(CultureInfo.InvariantCulture)
                    };
                default:
                    return new Dictionary<string, string>(StringComparer.Ordinal);
            }
        }

        /// <summary>
        /// Rewrites a sequence row's visible cells from its model: display type, label, summary and
        /// default size, then reattaches the model. The size depends only on the type, not on the
        /// parameter values.
        /// </summary>
        private void UpdateProgramOperationRowFromModel(DataGridViewRow row, ProgramOperationRowModel model)
        {
            row.Cells[colProgramSeqType.Name].Value = GetProgramOperationDisplayType(model.Type);
            row.Cells[colProgramSeqLabel.Name].Value = model.Label;
            row.Cells[colProgramSeqSummary.Name].Value = BuildProgramOperationSummary(model);
            row.Cells[colProgramSeqSize.Name].Value = GetProgramOperationDefaultSize(model.Type).ToString(CultureInfo.InvariantCulture);
            row.Tag = model;
        }

        /// <summary>
        /// Instruction-test counterpart of UpdateProgramOperationRowFromModel, without a label
        /// cell.
        /// </summary>
        private void UpdateInstructionTestOperationRowFromModel(DataGridViewRow row, ProgramOperationRowModel model)
        {
            row.Cells[colInstructionTestSeqType.Name].Value = GetProgramOperationDisplayType(model.Type);
            row.Cells[colInstructionTestSeqSummary.Name].Value = BuildProgramOperationSummary(model);
            row.Cells[colInstructionTestSeqSize.Name].Value = GetProgramOperationDefaultSize(model.Type).ToString(CultureInfo.InvariantCulture);
            row.Tag = model;
        }

        /// <summary>
        /// Builds a one-line summary for the Summary column from the model's parameters, one case
        /// per operation type. Some values are shown raw, while output, input, point, variable and
        /// indexer values pass through display helpers first. Types without a case, including
        /// unknown ones, get an empty summary.
        /// </summary>
        private string BuildProgramOperationSummary(ProgramOperationRowModel model)
        {
            // A missing key yields the given fallback. A key that is present but holds empty text
            // is shown as empty.
            string GetParamText(string key, string defaultValue) =>
                model.Parameters.TryGetValue(key, out string value) ? value : defaultValue;
            switch (model.Type)
            {
                case "END":
                    return LocalText("结束执行", "End execution");
                case "TEST_PRECISION":
                    return LocalText(
                        $"{GetParamText("axis", DefaultTestPrecisionAxis)}轴回零后测试{GetParamText("test_pulse_count", DefaultTestPrecisionPulseCount.ToString(CultureInfo.InvariantCulture))}脉冲 x {GetParamText("test_count", DefaultTestPrecisionCount.ToString(CultureInfo.InvariantCulture))}次",
                        $"axis={GetParamText("axis", DefaultTestPrecisionAxis)}, test_pulse_count={GetParamText("test_pulse_count", DefaultTestPrecisionPulseCount.ToString(CultureInfo.InvariantCulture))}, test_count={GetParamText("test_count", DefaultTestPrecisionCount.ToString(CultureInfo.InvariantCulture))}");
                case "IO_WRITE":
                    return $"{LocalText("Y输出", "Y Output")}={GetProgramOutputIndexDisplayValue(GetParamText("io_index", "0"))}, {LocalText("操作", "Action")}={GetProgramIoValueDisplayValue(GetParamText("io_value", "0"))}";
                case "DELAY_MS":
                    return "delay_ms=" + GetParamText("delay_ms", "100");
                case "MOVE_POINT_ID":
                    return "point_index=" + GetParamText("point_index", "0");
                case "PICK_PLACE":
                    return $"pick={GetProgramPointIndexDisplayValue(GetParamText("pick_point_index", "0"))}, place={GetProgramPointIndexDisplayValue(GetParamText("place_point_index", "0"))}, safe_z={GetParamText("safe_z", DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture))}, io={GetProgramOutputIndexDisplayValue(GetParamText("io_index", DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture)))}, open_delay={GetParamText("io_open_delay_ms", DefaultPickIoOpenDelayMs.ToString(CultureInfo.InvariantCulture))}ms, close_delay={GetParamText("io_close_delay_ms", DefaultPickIoCloseDelayMs.ToString(CultureInfo.InvariantCulture))}ms";
                case "MOVE_XYZ":
                case "MOVE_XYZR":
                    return $"x={GetParamText("x", "0")}, y={GetParamText("y", "0")}, z={GetParamText("z", "0")}, r={GetParamText("r", "0")}";
                case "MOVE_XYZ_WITH_OFFSET":
                    return $"point_index={GetParamText("point_index", "0")}, roi_id={GetParamText("roi_id", "1")} ({DescribeRoiOffsetRequest(GetParamText("roi_id", "1"))}), offset={GetParamText("offset_option", "XY")}";
                case "MOVE_RELATIVE":
                    return $"x={GetParamText("x", "0")}, y={GetParamText("y", "0")}, z={GetParamText("z", "0")}, r={GetParamText("r", "0")}";
                case "ARC_XY":
                    return $"x={GetParamText("x", "0")}, y={GetParamText("y", "0")}, z={GetParamText("z", "0")}, Δcx={GetParamText("i", "0")}, Δcy={GetParamText("j", "0")}, direction={GetParamText("direction", "CW")}";
                case "ELLIPSE_XY":
                    return $"z={GetParamText("z", "0")}, Δcx={GetParamText("i", "0")}, Δcy={GetParamText("j", "0")}, major={GetParamText("major_radius", "0")}, minor={GetParamText("minor_radius", "0")}, angle={GetParamText("rotation_angle_x1000", "0")}×0.001°, direction={GetParamText("direction", "CW")}";
                case "HOME":
                    return "axis_mask=" + GetParamText("axis_mask", "GARRIRO_OP_HOME_ALL");
                case "RESET_AXIS":
                    return "reset_axis(" + GetParamText("axis", "X") + ")";
                case "SET_SPEED_HZ":
                    return $"line_speed={GetParamText("speed_hz", "0")}, line_accel={GetParamText("accel_steps_s2", "0")}, arc_speed={GetParamText("arc_speed_hz", "0")}, arc_accel={GetParamText("arc_accel_steps_s2", "0")}";
                case "SET_VAR":
                    return $"{LocalText("变量", "Variable")}={GetProgramVariableDisplayValue(GetParamText("variable_index", "0"))}, mode={GetParamText("assign_mode", "=")}, value={GetParamText("value", "0")}";
                case "RUN_MOTOR":
                    // Only fixed-pulse mode shows pulse_count; any other run_mode value is
                    // summarized as continuous.
                    return IsProgramRunMotorFixedPulseMode(GetParamText("run_mode", ProgramRunMotorModeContinuous))
                        ? $"motor={GetParamText("motor_index", "4")}, mode={LocalText(ProgramRunMotorModeFixedPulsesText, "Fixed Pulses")}, pulse_count={GetParamText("pulse_count", "0")}"
                        : "motor=" + GetParamText("motor_index", "4") + ", mode=" + LocalText(ProgramRunMotorModeContinuousText, "Continuous");
                case "SET_MOTOR_SPEED":
                    return "motor=" + GetParamText("motor_index", "4") + ", speed_hz=" + GetParamText("speed_hz", MotorDefaultRateHz.ToString(CultureInfo.InvariantCulture));
                case "STOP_MOTOR":
                case "MOTOR_STOP":
                    return "motor=" + GetParamText("motor_index", "4");
                case "SET_MOTOR_DIRECTION":
                    return "motor=" + GetParamText("motor_index", "0") + ", direction=" + GetParamText("direction", "0");
                case "RUN_INDEXER":
                case "INDEXER_RUN":
                    return "target=" + GetProgramIndexerTargetDisplayValue(GetParamText("target", "M0")) + ", input=" + GetProgramInputIndexDisplayValue(GetParamText("input_index", "X0"));
                case "REQUEST_ROI_OFFSET":
                    return $"roi_id={GetParamText("roi_id", "0")} ({DescribeRoiOffsetRequest(GetParamText("roi_id", "0"))})";
                case "OFFSET_COMPENSATION":
                    return $"roi_id={GetParamText("roi_id", "0")} ({DescribeRoiOffsetRequest(GetParamText("roi_id", "0"))}), axis={GetParamText("axis", "X")}";
                case "PICK":
                    return $"point={GetProgramPointIndexDisplayValue(GetParamText("point_index", "0"))}, safe_z={GetParamText("safe_z", DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture))}, io={GetProgramOutputIndexDisplayValue(GetParamText("io_index", DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture)))}, state={GetProgramIoValueDisplayValue(GetParamText("io_value", "0"))}, delay={GetParamText("io_delay_ms", 100u.ToString(CultureInfo.InvariantCulture))}ms";
                case "PLACE":
                    return $"point={GetProgramPointIndexDisplayValue(GetParamText("point_index", "0"))}, safe_z={GetParamText("safe_z", DefaultPickSafeZ.ToString(CultureInfo.InvariantCulture))}, io={GetProgramOutputIndexDisplayValue(GetParamText("io_index", DefaultPickIoIndex.ToString(CultureInfo.InvariantCulture)))}, state={GetProgramIoValueDisplayValue(GetParamText("io_value", "1"))}, delay={GetParamText("io_delay_ms", 100u.ToString(CultureInfo.InvariantCulture))}ms";
                case "JUMP":
                    return "target_row=" + GetParamText("target_row", "0");
                case "JUMP_IF_INPUT":
                    // value2 depends on both compare_source and compare_value, so its display is
                    // built from the whole model rather than one key.
                    return $"value1={GetProgramInputIndexDisplayValue(GetParamText("input_index", "X0"))}, value2={GetJumpIfInputValue2DisplayValue(model)}, condition={GetParamText("condition", "=")}, target={GetParamText("target_row", ProgramJumpTargetCurrentRowText)}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Copies each cell's Value into a new array in column order. The array holds the same
        /// object references as the cells.
        /// </summary>
        private static object[] GetRowValues(DataGridViewRow row)
        {
            object[] values = new object[row.Cells.Count];
            for (int i = 0; i < row.Cells.Count; i++)
            {
                values[i] = row.Cells[i].Value;
            }
            return values;
        }

        /// <summary>
        /// Maps ROI id text to a fixed English label: "1" gives Pick Offset, "2" gives Place
        /// Offset, and any other text gives Offset. Matching is exact, so text with surrounding
        /// spaces falls to Offset.
        /// </summary>
        private static string DescribeRoiOffsetRequest(string roiId) =>
            roiId switch
            {
                "1" => "Pick Offset",
                "2" => "Place Offset",
                _ => "Offset"
            };
    }
}
