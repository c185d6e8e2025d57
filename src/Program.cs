/*
 * Turns binary program records into editable operation models and keeps three grids (the program
 * sequence, the instruction-test sequence and the point list) in order as rows are inserted,
 * deleted and moved. Each Parse method reads little-endian fields at fixed offsets from offset + 4
 * onward and stores them as invariant-culture strings in the model's Parameters. The Decode
 * helpers turn byte codes into display text, and unknown codes fall back to a default or to the
 * plain number. Sequence rows keep their ProgramOperationRowModel in Tag, and that Tag is carried
 * by hand whenever a row is moved. After every structural change the rows are renumbered and
 * reselected, and instruction-test edits are then saved with SaveInstructionTestSlotFromGrid. The
 * entry point creates the runtime directories before it runs MainForm.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The layout depends on recordSize: the point index is at +4, safe_z at +8 and io_index at
        /// +12. Records of 24 bytes or more also carry io_value at +16 and the delay at +20.
        /// Shorter records keep the delay at +16 and take io_value from opType instead. For
        /// example, a 20-byte "PLACE" record gets io_value "1" and reads its delay from bytes
        /// 16–19.
        /// </summary>
        private static ProgramOperationRowModel ParsePickOrPlaceRecord(byte[] image, int offset, int recordSize, string opType)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel(opType);
            model.Parameters["point_index"] = FormatProgramPointIndexParam(ParseUInt32Le(image, offset + 4));
            model.Parameters["safe_z"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            model.Parameters["io_index"] = ParseUInt32Le(image, offset + 12).ToString(CultureInfo.InvariantCulture);
            if (recordSize >= 24)
            {
                model.Parameters["io_value"] = ParseUInt32Le(image, offset + 16).ToString(CultureInfo.InvariantCulture);
                model.Parameters["io_delay_ms"] = ParseUInt32Le(image, offset + 20).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Only the exact text "PICK" gives "0". Every other opType, including lowercase
                // "pick", gives "1".
                model.Parameters["io_value"] = opType == "PICK" ? "0" : "1";
                model.Parameters["io_delay_ms"] = ParseUInt32Le(image, offset + 16).ToString(CultureInfo.InvariantCulture);
            }
            return model;
        }
        /// <summary>
        /// Only the target row is read, as a 32-bit value at +4, and it is stored as a plain
        /// number. The current-row substitution done for JUMP_IF_INPUT does not happen here.
        /// </summary>
        private static ProgramOperationRowModel ParseJumpRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("JUMP");
            model.Parameters["target_row"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            return model;
        }
        private static ProgramOperationRowModel ParseJumpIfInputRecord(byte[] image, int offset, int currentRowIndex)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("JUMP_IF_INPUT");
            // The four single-byte fields at +4..+7 come before the two 32-bit fields at +8 and
            // +12.
            byte inputIndex = image[offset + 4];
            byte compareSource = image[offset + 5];
            byte condition = image[offset + 6];
            byte compareIndex = image[offset + 7];
            uint compareValue = ParseUInt32Le(image, offset + 8);
            uint targetRow = ParseUInt32Le(image, offset + 12);
            model.Parameters["input_index"] = DecodeProgramInputIndex(inputIndex);
            model.Parameters["compare_source"] = DecodeProgramCompareSource(compareSource, compareIndex);
            // A compare value is stored only for source code 2 (manual value). For other sources
            // the bytes at +8 are read but dropped, so the model keeps whatever default
            // CreateDefaultProgramOperationModel set.
            if (compareSource == 2)
            {
                model.Parameters["compare_value"] = compareValue.ToString(CultureInfo.InvariantCulture);
            }
            model.Parameters["condition"] = DecodeProgramCondition(condition);
            // The target shows as the current-row text when it equals the sentinel constant or the
            // row's own index. For example, a record on row 5 with target 5 is shown that way. The
            // uint-to-int cast turns values above int.MaxValue negative, so those never match a
            // row index.
            model.Parameters["target_row"] = targetRow == ProgramJumpIfInputCurrentRowTarget || (int)targetRow == currentRowIndex
                ? ProgramJumpTargetCurrentRowText
                : targetRow.ToString(CultureInfo.InvariantCulture);
            return model;
        }
        private static ProgramOperationRowModel ParseSetVarRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("SET_VAR");
            byte variableIndex = image[offset + 4];
            // Only the system-count variable gets named text. Every other index is shown as its
            // decimal value.
            model.Parameters["variable_index"] = variableIndex == ProgramSystemCountVariableIndex
                ? ProgramSystemCountVariableText
                : variableIndex.ToString(CultureInfo.InvariantCulture);
            // For the system-count variable the mode is forced to "+" and the byte at +5 is
            // ignored. The value is read from +8, so bytes +6 and +7 are skipped.
            model.Parameters["assign_mode"] = variableIndex == ProgramSystemCountVariableIndex ? "+" : DecodeVarAssignMode(image[offset + 5]);
            model.Parameters["value"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            return model;
        }
        private static ProgramOperationRowModel ParseMotorRunRecord(byte[] image, int offset, int recordSize)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("RUN_MOTOR");
            model.Parameters["motor_index"] = image[offset + 4].ToString(CultureInfo.InvariantCulture);
            // Records of 12 bytes or more carry a mode byte at +5 and a pulse count at +8.
            // Shorter records read as continuous with 0 pulses.
            if (recordSize >= 12)
            {
                // Any mode byte other than the fixed-pulse flag reads as continuous. The pulse
                // count at +8 is still stored in that case.
                model.Parameters["run_mode"] = image[offset + 5] == PROGRAM_RUN_MOTOR_FLAG_FIXED_PULSE ? ProgramRunMotorModeFixedPulses : ProgramRunMotorModeContinuous;
                model.Parameters["pulse_count"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                model.Parameters["run_mode"] = ProgramRunMotorModeContinuous;
                model.Parameters["pulse_count"] = "0";
            }
            return model;
        }
        private static ProgramOperationRowModel ParseMotorStopRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("STOP_MOTOR");
            model.Parameters["motor_index"] = image[offset + 4].ToString(CultureInfo.InvariantCulture);
            return model;
        }
        private static ProgramOperationRowModel ParseSetMotorSpeedRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("SET_MOTOR_SPEED");
            // The speed is read from +8, so bytes +5 through +7 are skipped.
            model.Parameters["motor_index"] = image[offset + 4].ToString(CultureInfo.InvariantCulture);
            model.Parameters["speed_hz"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            return model;
        }
        private static ProgramOperationRowModel ParseSetMotorDirectionRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("SET_MOTOR_DIRECTION");
            model.Parameters["motor_index"] = image[offset + 4].ToString(CultureInfo.InvariantCulture);
            // The direction byte is stored as its raw number, not as text such as CW or CCW.
            model.Parameters["direction"] = image[offset + 5].ToString(CultureInfo.InvariantCulture);
            return model;
        }
        private static ProgramOperationRowModel ParseIndexerRunRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("RUN_INDEXER");
            byte portType = image[offset + 4];
            byte portIndex = image[offset + 5];
            byte inputIndex = image[offset + 6];
            // A port type of 1 gives a "Y" output name. Every other port type, including 0 and
            // unknown values, gives an "M" name. For example, type 1 with index 3 shows "Y3".
            model.Parameters["target"] = portType == 1
                ? "Y" + portIndex.ToString(CultureInfo.InvariantCulture)
                : "M" + portIndex.ToString(CultureInfo.InvariantCulture);
            model.Parameters["input_index"] = "X" + inputIndex.ToString(CultureInfo.InvariantCulture);
            return model;
        }
        /// <summary>
        /// This older record type is turned into a SET_VAR with "=" mode, so it edits and saves
        /// like any other variable assignment.
        /// </summary>
        private static ProgramOperationRowModel ParseLegacySetTaskFlagRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("SET_VAR");
            // The flag number is moved up by 10 into the variable range, so flag 3 becomes
            // variable "13". Compare source 4 in DecodeProgramCompareSource uses the same +10
            // shift.
            int storageIndex = image[offset + 4] + 10;
            model.Parameters["variable_index"] = storageIndex.ToString(CultureInfo.InvariantCulture);
            model.Parameters["assign_mode"] = "=";
            // Any nonzero byte counts as set and is shown as "1".
            model.Parameters["value"] = image[offset + 5] == 0 ? "0" : "1";
            return model;
        }
        private static ProgramOperationRowModel ParseTestPrecisionRecord(byte[] image, int offset, int recordSize)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("TEST_PRECISION");
            // Records of 12 bytes or more carry the axis at +4, a 16-bit test count at +6 and the
            // pulse count at +8. Records of 8–11 bytes hold only a pulse count, at +4. Anything
            // shorter sets no parameters beyond the defaults.
            if (recordSize >= 12)
            {
                model.Parameters["axis"] = DecodeResetAxis(image[offset + 4]);
                model.Parameters["test_count"] = ParseUInt16Le(image, offset + 6).ToString(CultureInfo.InvariantCulture);
                model.Parameters["test_pulse_count"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            }
            else if (recordSize >= 8)
            {
                model.Parameters["test_pulse_count"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            }
            return model;
        }
        /// <summary>
        /// The mask must match one of the listed constants exactly. Any other combination, such as
        /// an unlisted pair, falls back to its decimal value.
        /// </summary>
        private static string DecodeHomeAxisMask(byte axisMask)
        {
            return axisMask switch
            {
                PROGRAM_OP_HOME_X_ONLY => "GARRIRO_OP_HOME_X_ONLY",
                PROGRAM_OP_HOME_Y_ONLY => "GARRIRO_OP_HOME_Y_ONLY",
                PROGRAM_OP_HOME_Z_ONLY => "GARRIRO_OP_HOME_Z_ONLY",
                PROGRAM_OP_HOME_R_ONLY => "GARRIRO_OP_HOME_R_ONLY",
                PROGRAM_OP_HOME_XY => "GARRIRO_OP_HOME_XY",
                PROGRAM_OP_HOME_XZ => "GARRIRO_OP_HOME_XZ",
                PROGRAM_OP_HOME_YZ => "GARRIRO_OP_HOME_YZ",
                PROGRAM_OP_HOME_XYZ => "GARRIRO_OP_HOME_XYZ",
                PROGRAM_OP_HOME_XYZR => "GARRIRO_OP_HOME_ALL",
                _ => axisMask.ToString(CultureInfo.InvariantCulture),
            };
        }
        /// <summary>
        /// Returns the axis letter for the four known axis codes and the decimal value for any
        /// other code.
        /// </summary>
        private static string DecodeResetAxis(byte axis)
        {
            return axis switch
            {
                PROGRAM_AXIS_X => "X",
                PROGRAM_AXIS_Y => "Y",
                PROGRAM_AXIS_Z => "Z",
                PROGRAM_AXIS_R => "R",
                _ => axis.ToString(CultureInfo.InvariantCulture),
            };
        }
        /// <summary>
        /// The order of checks matters. The false and true sentinels are tested before the ranges,
        /// so they win even if they lie in 0–39. Indexes 0–39 become X inputs, and indexes from
        /// X_IO_STATUS_COUNT through 59 become variables numbered from zero at X_IO_STATUS_COUNT.
        /// Anything else, including gaps between the ranges, falls back to the X form.
        /// </summary>
        private static string DecodeProgramInputIndex(byte inputIndex)
        {
            if (inputIndex == ProgramValueFalseIndex)
            {
                return "0";
            }
            if (inputIndex == ProgramValueTrueIndex)
            {
                return "1";
            }
            if (inputIndex <= 39)
            {
                return $"X{inputIndex}";
            }
            if (inputIndex >= X_IO_STATUS_COUNT && inputIndex <= 59)
            {
                return $"VAR {inputIndex - X_IO_STATUS_COUNT}";
            }
            return $"X{inputIndex}";
        }
        /// <summary>
        /// Codes 3 and 4 both name a variable, but code 4 adds 10 to the index, so index 2 gives
        /// "VAR 12". The addition is done as int, so it cannot wrap. Code 5 reuses the input-index
        /// decoding. Unknown codes read as manual value, the same as code 2.
        /// </summary>
        private static string DecodeProgramCompareSource(byte compareSource, byte compareIndex)
        {
            return compareSource switch
            {
                0 => "STATE_CLOSE",
                1 => "STATE_OPEN",
                2 => "MANUAL_VALUE",
                3 => $"VAR {compareIndex}",
                4 => $"VAR {compareIndex + 10}",
                5 => DecodeProgramInputIndex(compareIndex),
                _ => "MANUAL_VALUE",
            };
        }

        /// <summary>
        /// True only when the source text is the X close or X open state text, as judged by the two
        /// helpers.
        /// </summary>
        private static bool IsJumpIfInputBooleanCompareSource(string source)
        {
            return IsProgramXStateCloseText(source) || IsProgramXStateOpenText(source);
        }

        /// <summary>
        /// The text is trimmed first. The X state helpers are checked before the keyword switch, so
        /// their close and open texts map to true and false whatever the switch contains. The
        /// keywords are compared in upper case, so "on", "On" and "ON" all parse as true.
        /// </summary>
        private static bool TryParseProgramBooleanValue(string text, out bool value)
        {
            string normalized = text.Trim();
            if (IsProgramXStateCloseText(normalized))
            {
                value = true;
                return true;
            }

            if (IsProgramXStateOpenText(normalized))
            {
                value = false;
                return true;
            }

            switch (normalized.ToUpperInvariant())
            {
                case "TRUE":
                case "CLOSE":
                case "STATE_CLOSE":
                case "ON":
                case "YES":
                case "1":
                    value = true;
                    return true;
                case "OPEN":
                case "FALSE":
                case "NO":
                case "OFF":
                case "STATE_OPEN":
                case "0":
                    value = false;
                    return true;
                default:
                    // Unrecognized text leaves value false but returns false, so callers can tell
                    // a parsed "false" from a failure.
                    value = false;
                    return false;
            }
        }

        /// <summary>
        /// Text that cannot be parsed shows as "True", the same as a parsed true value. The
        /// compareSource argument does not affect the result.
        /// </summary>
        private static string GetJumpIfInputBooleanCompareValueDisplay(string compareSource, string compareValue)
        {
            if (!TryParseProgramBooleanValue(compareValue, out bool boolValue))
            {
                return "True";
            }

            return boolValue ? "True" : "False";
        }

        /// <summary>
        /// Codes 0–5 map to the six comparison operators. Any other code reads as "=".
        /// </summary>
        private static string DecodeProgramCondition(byte condition)
        {
            return condition switch
            {
                0 => "=",
                1 => "<",
                2 => ">",
                3 => "<=",
                4 => ">=",
                5 => "<>",
                _ => "=",
            };
        }
        /// <summary>
        /// Only 1 means counter-clockwise. Every other byte, including 0 and unknown values, reads
        /// as "CW".
        /// </summary>
        private static string DecodeArcDirection(byte direction)
        {
            return direction == 1 ? "CCW" : "CW";
        }
        /// <summary>
        /// 1 means add and 2 means subtract. The set constant and every unknown code give "=".
        /// </summary>
        private static string DecodeVarAssignMode(byte mode)
        {
            return mode switch
            {
                PROGRAM_VAR_MODE_SET => "=",
                1 => "+",
                2 => "-",
                _ => "=",
            };
        }
        /// <summary>
        /// Appends at the end of the sequence. Nothing happens when no operation type is selected
        /// in the type list.
        /// </summary>
        private void AddSelectedProgramOperation()
        {
            string opType = GetSelectedProgramOperationType();
            if (string.IsNullOrWhiteSpace(opType))
            {
                return;
            }
            InsertProgramOperationRow(dgvProgramSequence.Rows.Count, opType);
        }
        /// <summary>
        /// Inserts at the current row, which pushes that row down so the new one lands above it.
        /// With no current cell it falls back to appending.
        /// </summary>
        private void InsertSelectedProgramOperationAbove()
        {
            string opType = GetSelectedProgramOperationType();
            if (string.IsNullOrWhiteSpace(opType))
            {
                return;
            }
            int insertRow = dgvProgramSequence.CurrentCell?.RowIndex ?? dgvProgramSequence.Rows.Count;
            InsertProgramOperationRow(insertRow, CreateNewProgramOperationModel(opType));
        }
        /// <summary>
        /// The Tag option on the type row is preferred. If the row has no such Tag, the command
        /// cell's text is used. With no current row the result is null.
        /// </summary>
        private string? GetSelectedProgramOperationType()
        {
            DataGridViewRow? row = dgvProgramTypes.CurrentRow;
            if (row?.Tag is ProgramOperationTypeOption option)
            {
                return option.Type;
            }
            return row?.Cells[colProgramTypeCommand.Name].Value?.ToString();
        }
        private void InsertProgramOperationRow(int rowIndex, string opType)
        {
            InsertProgramOperationRow(rowIndex, CreateNewProgramOperationModel(opType));
        }
        private void InsertProgramOperationRow(int rowIndex, ProgramOperationRowModel model, bool selectAfterInsert = true)
        {
            // The index is clamped to the range 0 through Count, so 99 on a four-row grid appends
            // at 4 and -3 inserts at 0.
            int index = Math.Max(0, Math.Min(rowIndex, dgvProgramSequence.Rows.Count));
            // Cells are filled by position: label, blank, display type, blank and default size.
            // The blank cells are filled in by the model update and the renumbering that follow.
            dgvProgramSequence.Rows.Insert(index, model.Label, "", GetProgramOperationDisplayType(model.Type), "", GetProgramOperationDefaultSize(model.Type).ToString());
            DataGridViewRow row = dgvProgramSequence.Rows[index];
            // The model lives in Tag, and the summary and parameter code read it back from there.
            row.Tag = model;
            UpdateProgramOperationRowFromModel(row, model);
            // Every row at or after the insert point moves down by one, so all index cells are
            // rewritten.
            RenumberProgramOperationRows();
            // Callers that pass false skip both selecting the row and rebuilding the parameter
            // grid.
            if (selectAfterInsert)
            {
                SelectProgramOperationRow(index);
                RefreshProgramParamGrid();
            }
        }
        private void DeleteSelectedProgramOperation()
        {
            if (dgvProgramSequence.CurrentCell == null)
            {
                return;
            }
            int rowIndex = dgvProgramSequence.CurrentCell.RowIndex;
            if (rowIndex < 0 || rowIndex >= dgvProgramSequence.Rows.Count)
            {
                return;
            }
            // Removing the row shifts the rows below it up. They are then renumbered, and the
            // parameter grid is rebuilt for whichever row is now current.
            dgvProgramSequence.Rows.RemoveAt(rowIndex);
            RenumberProgramOperationRows();
            RefreshProgramParamGrid();
        }
        private void MoveSelectedProgramOperation(int delta)
        {
            if (dgvProgramSequence.CurrentCell == null)
            {
                return;
            }
            int oldIndex = dgvProgramSequence.CurrentCell.RowIndex;
            // A negative delta moves the row up and a positive one moves it down. A move past
            // either end, such as moving row 0 up, is ignored before any change is made.
            int newIndex = oldIndex + delta;
            if (oldIndex < 0 || oldIndex >= dgvProgramSequence.Rows.Count) return;
            if (newIndex < 0 || newIndex >= dgvProgramSequence.Rows.Count) return;
            // This sync runs before any row is removed, while the row indices are still the ones
            // the parameter grid was built from.
            SyncProgramParamsFromGrid();
            // Rows.Insert with a value array builds a new row without a Tag, so the cell values
            // and the Tag are copied separately and the Tag is restored on the new row.
            object[] values = GetRowValues(dgvProgramSequence.Rows[oldIndex]);
            object? tag = dgvProgramSequence.Rows[oldIndex].Tag;
            dgvProgramSequence.Rows.RemoveAt(oldIndex);
            dgvProgramSequence.Rows.Insert(newIndex, values);
            dgvProgramSequence.Rows[newIndex].Tag = tag;
            RenumberProgramOperationRows();
            SelectProgramOperationRow(newIndex);
            RefreshProgramParamGrid();
        }

        /// <summary>
        /// Returns -1 when the grid is null, there is no current cell, or the index is out of
        /// range. Callers test for a negative result.
        /// </summary>
        private int GetInstructionTestSelectedRowIndex()
        {
            if (dgvInstructionTestSequence?.CurrentCell == null)
            {
                return -1;
            }

            int rowIndex = dgvInstructionTestSequence.CurrentCell.RowIndex;
            if (rowIndex < 0 || rowIndex >= dgvInstructionTestSequence.Rows.Count)
            {
                return -1;
            }

            return rowIndex;
        }

        private void InsertSelectedInstructionTestOperationAbove()
        {
            string? opType = GetSelectedProgramOperationType();
            if (string.IsNullOrWhiteSpace(opType))
            {
                return;
            }

            // Falls back to the current row, then to the row count (append), then to 0 when the
            // grid itself is null.
            int insertRow = dgvInstructionTestSequence?.CurrentCell?.RowIndex ?? dgvInstructionTestSequence?.Rows.Count ?? 0;
            InsertInstructionTestOperationRow(insertRow, CreateNewProgramOperationModel(opType));
            // Each insert is saved straight into the instruction-test slot from the grid's current
            // contents.
            SaveInstructionTestSlotFromGrid();
        }

        private void InsertInstructionTestOperationRow(int rowIndex, ProgramOperationRowModel model, bool selectAfterInsert = true)
        {
            if (dgvInstructionTestSequence == null)
            {
                return;
            }

            int index = Math.Max(0, Math.Min(rowIndex, dgvInstructionTestSequence.Rows.Count));
            // This grid has no label column. The cells are index, display type, a blank cell and
            // the default size, formatted with the invariant culture.
            dgvInstructionTestSequence.Rows.Insert(index, "", GetProgramOperationDisplayType(model.Type), "", GetProgramOperationDefaultSize(model.Type).ToString(CultureInfo.InvariantCulture));
            DataGridViewRow row = dgvInstructionTestSequence.Rows[index];
            row.Tag = model;
            UpdateInstructionTestOperationRowFromModel(row, model);
            RenumberInstructionTestOperationRows();
            // Unlike the main sequence, no parameter grid is rebuilt here. Only the selection
            // changes.
            if (selectAfterInsert)
            {
                SelectInstructionTestOperationRow(index);
            }
        }

        private void DeleteSelectedInstructionTestOperation()
        {
            int rowIndex = GetInstructionTestSelectedRowIndex();
            if (rowIndex < 0)
            {
                return;
            }

            dgvInstructionTestSequence!.Rows.RemoveAt(rowIndex);
            RenumberInstructionTestOperationRows();
            // After a delete the same position is reselected, or the new last row if the deleted
            // row was last. Deleting index 2 of three rows selects index 1. An empty grid gets no
            // selection.
            if (dgvInstructionTestSequence.Rows.Count > 0)
            {
                SelectInstructionTestOperationRow(Math.Min(rowIndex, dgvInstructionTestSequence.Rows.Count - 1));
            }
            SaveInstructionTestSlotFromGrid();
        }

        private void MoveSelectedInstructionTestOperation(int delta)
        {
            int oldIndex = GetInstructionTestSelectedRowIndex();
            int newIndex = oldIndex + delta;
            // oldIndex is -1 whenever GetInstructionTestSelectedRowIndex found no usable row, so
            // this check also covers a null grid before the grid is used.
            if (oldIndex < 0 || oldIndex >= dgvInstructionTestSequence!.Rows.Count)
            {
                return;
            }
            if (newIndex < 0 || newIndex >= dgvInstructionTestSequence.Rows.Count)
            {
                return;
            }

            // Tag is copied by hand for the same reason as in MoveSelectedProgramOperation. No
            // parameter sync is done here before the row is removed.
            object[] values = GetRowValues(dgvInstructionTestSequence.Rows[oldIndex]);
            object? tag = dgvInstructionTestSequence.Rows[oldIndex].Tag;
            dgvInstructionTestSequence.Rows.RemoveAt(oldIndex);
            dgvInstructionTestSequence.Rows.Insert(newIndex, values);
            dgvInstructionTestSequence.Rows[newIndex].Tag = tag;
            RenumberInstructionTestOperationRows();
            SelectInstructionTestOperationRow(newIndex);
            SaveInstructionTestSlotFromGrid();
        }
        private void AddProgramPointRow()
        {
            InsertProgramPointRow(dgvProgramPoints.Rows.Count);
        }
        private void InsertProgramPointAbove()
        {
            // Inserts above the current point, or appends when no cell is current.
            int insertRow = dgvProgramPoints.CurrentCell?.RowIndex ?? dgvProgramPoints.Rows.Count;
            InsertProgramPointRow(insertRow);
        }
        private void InsertProgramPointRow(int rowIndex)
        {
            int index = Math.Max(0, Math.Min(rowIndex, dgvProgramPoints.Rows.Count));
            // A new point has its first two cells blank and its four coordinate cells set to "0".
            // The index cell is filled by the renumbering that follows.
            dgvProgramPoints.Rows.Insert(index, "", "", "0", "0", "0", "0");
            RenumberProgramPointRows();
            SelectProgramPointRow(index);
        }
        private void DeleteSelectedProgramPoint()
        {
            if (dgvProgramPoints.CurrentCell == null)
            {
                return;
            }
            int rowIndex = dgvProgramPoints.CurrentCell.RowIndex;
            if (rowIndex < 0 || rowIndex >= dgvProgramPoints.Rows.Count)
            {
                return;
            }
            // After the delete only renumbering happens. No row is reselected.
            dgvProgramPoints.Rows.RemoveAt(rowIndex);
            RenumberProgramPointRows();
        }
        /// <summary>
        /// Index cells are zero-based and written with the invariant culture, so they match the
        /// row's position after every change.
        /// </summary>
        private void RenumberProgramOperationRows()
        {
            for (int i = 0; i < dgvProgramSequence.Rows.Count; i++)
            {
                dgvProgramSequence.Rows[i].Cells[colProgramSeqIndex.Name].Value = i.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void RenumberInstructionTestOperationRows()
        {
            if (dgvInstructionTestSequence == null)
            {
                return;
            }

            for (int i = 0; i < dgvInstructionTestSequence.Rows.Count; i++)
            {
                dgvInstructionTestSequence.Rows[i].Cells[colInstructionTestSeqIndex.Name].Value = i.ToString(CultureInfo.InvariantCulture);
            }
        }
        private void RenumberProgramPointRows()
        {
            for (int i = 0; i < dgvProgramPoints.Rows.Count; i++)
            {
                dgvProgramPoints.Rows[i].Cells[colProgramPointIndex.Name].Value = i.ToString();
            }
        }
        /// <summary>
        /// Only rows whose Tag holds a model get a new summary. Any other row keeps its old summary
        /// text.
        /// </summary>
        private void RefreshProgramOperationSummaries()
        {
            if (dgvProgramSequence == null)
            {
                return;
            }
            foreach (DataGridViewRow row in dgvProgramSequence.Rows)
            {
                if (row.Tag is ProgramOperationRowModel model)
                {
                    row.Cells[colProgramSeqSummary.Name].Value = BuildProgramOperationSummary(model);
                }
            }
        }

        /// <summary>
        /// Uses the same summary builder as the main sequence, so both grids describe an operation
        /// the same way.
        /// </summary>
        private void RefreshInstructionTestOperationSummaries()
        {
            if (dgvInstructionTestSequence == null)
            {
                return;
            }
            foreach (DataGridViewRow row in dgvInstructionTestSequence.Rows)
            {
                if (row.Tag is ProgramOperationRowModel model)
                {
                    row.Cells[colInstructionTestSeqSummary.Name].Value = BuildProgramOperationSummary(model);
                }
            }
        }
        /// <summary>
        /// Out-of-range indexes are ignored. The current cell is placed in the type column of the
        /// chosen row.
        /// </summary>
        private void SelectProgramOperationRow(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= dgvProgramSequence.Rows.Count)
            {
                return;
            }
            dgvProgramSequence.ClearSelection();
            dgvProgramSequence.Rows[rowIndex].Selected = true;
            dgvProgramSequence.CurrentCell = dgvProgramSequence.Rows[rowIndex].Cells[colProgramSeqType.Name];
        }

        private void SelectInstructionTestOperationRow(int rowIndex)
        {
            if (dgvInstructionTestSequence == null || rowIndex < 0 || rowIndex >= dgvInstructionTestSequence.Rows.Count)
            {
                return;
            }

            dgvInstructionTestSequence.ClearSelection();
            dgvInstructionTestSequence.Rows[rowIndex].Selected = true;
            dgvInstructionTestSequence.CurrentCell = dgvInstructionTestSequence.Rows[rowIndex].Cells[colInstructionTestSeqType.Name];
        }
        /// <summary>
        /// The current cell is placed in the X coordinate column, so a new point starts editing at
        /// its first coordinate.
        /// </summary>
        private void SelectProgramPointRow(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= dgvProgramPoints.Rows.Count)
            {
                return;
            }
            dgvProgramPoints.ClearSelection();
            dgvProgramPoints.Rows[rowIndex].Selected = true;
            dgvProgramPoints.CurrentCell = dgvProgramPoints.Rows[rowIndex].Cells[colProgramPointX.Name];
        }
        /// <summary>
        /// Does nothing while _programUiLoading is set.
        /// </summary>
        private void RefreshProgramParamGrid()
        {
            if (_programUiLoading)
            {
                return;
            }
            // Pending parameter edits are synced before the grid is cleared, so they are kept for
            // the row the grid was last built from.
            SyncProgramParamsFromGrid();
            // The flag stays true for the whole rebuild, including both early returns, and the
            // finally block clears it even if building the rows throws.
            _programParamGridRefreshing = true;
            try
            {
                dgvProgramParams.Rows.Clear();
                if (dgvProgramSequence.CurrentCell == null)
                {
                    // -1 records that the parameter grid is not tied to any sequence row.
                    _programParamSourceRowIndex = -1;
                    return;
                }
                int rowIndex = dgvProgramSequence.CurrentCell.RowIndex;
                if (rowIndex < 0 || rowIndex >= dgvProgramSequence.Rows.Count)
                {
                    _programParamSourceRowIndex = -1;
                    return;
                }
                // The source row is recorded before the rows are added, so a later sync knows
                // which row these parameters belong to.
                _programParamSourceRowIndex = rowIndex;
                ProgramOperationRowModel model = GetProgramOperationModel(dgvProgramSequence.Rows[rowIndex]);
                AddProgramParamRowsForModel(model);
            }
            finally
            {
                _programParamGridRefreshing = false;
            }
        }
    }
}

namespace VisionPickPlace
{
    /// <summary>
    /// Application entry point.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs the UI thread in a single-threaded COM apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // The runtime directories are created before the form is constructed, so they exist
            // before any form code runs.
            AppPaths.EnsureRuntimeDirectories();
            Application.Run(new MainForm());
        }
    }
}
