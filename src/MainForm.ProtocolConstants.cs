using System.Globalization;
using System.Windows.Forms;

namespace VisionPickPlace;

public partial class MainForm
{
    /// <summary>
    /// Commands that write and read a chunked image (program slot or global point table). They
    /// share the SET_CONFIG (3) and GET_CONFIG (4) command ids; byte 0 of the payload is the scope.
    /// </summary>
    private const byte PROTO_SET_PROGRAM_OP = 3;
    private const byte PROTO_GET_PROGRAM_OP = 4;
    /// <summary>
    /// Scope byte of the global point table. 8 is the program slot scope, and 6, 7 and 9 to 13 are
    /// the motion configuration groups, so the point table takes the next free value.
    /// </summary>
    private const byte PROGRAM_OP_CONFIG_SCOPE_POINT_TABLE = 14;

    // Record op codes of a program slot image. TryParseProgramOperations decodes the same values.
    private const byte PROTO_PROGRAM_OP_END = 0;
    private const byte PROTO_PROGRAM_OP_IO_WRITE = 1;
    private const byte PROTO_PROGRAM_OP_DELAY_MS = 2;
    private const byte PROTO_PROGRAM_OP_MOVE_POINT_ID = 3;
    private const byte PROTO_PROGRAM_OP_MOVE_XYZ = 4;
    private const byte PROTO_PROGRAM_OP_MOVE_RELATIVE = 5;
    private const byte PROTO_PROGRAM_OP_HOME_AXIS = 6;
    private const byte PROTO_PROGRAM_OP_SET_SPEED_HZ = 7;
    private const byte PROTO_PROGRAM_OP_REQUEST_ROI_OFFSET = 8;
    private const byte PROTO_PROGRAM_OP_JUMP = 9;
    private const byte PROTO_PROGRAM_OP_JUMP_IF_INPUT = 10;
    private const byte PROTO_PROGRAM_OP_SET_VAR = 11;
    private const byte PROTO_PROGRAM_OP_RUN_MOTOR = 12;
    private const byte PROTO_PROGRAM_OP_STOP_MOTOR = 13;
    private const byte PROTO_PROGRAM_OP_SET_MOTOR_DIRECTION = 14;
    private const byte PROTO_PROGRAM_OP_RUN_INDEXER = 15;
    // 16 is the legacy SET_TASK_FLAG record, which is only decoded (as SET_VAR).
    private const byte PROTO_PROGRAM_OP_ARC_XY = 17;
    private const byte PROTO_PROGRAM_OP_PICK_PLACE = 18;
    private const byte PROTO_PROGRAM_OP_TEST_PRECISION = 19;
    private const byte PROTO_PROGRAM_OP_RESET_AXIS = 20;
    private const byte PROTO_PROGRAM_OP_OFFSET_COMPENSATION = 21;
    private const byte PROTO_PROGRAM_OP_PICK = 22;
    private const byte PROTO_PROGRAM_OP_PLACE = 23;
    private const byte PROTO_PROGRAM_OP_SET_MOTOR_SPEED = 24;
    private const byte PROTO_PROGRAM_OP_MOVE_XYZ_WITH_OFFSET = 25;
    private const byte PROTO_PROGRAM_OP_ELLIPSE_XY = 26;

    // HOME axis mask: bit 0 is X, bit 1 Y, bit 2 Z and bit 3 R.
    private const byte PROGRAM_OP_HOME_X_ONLY = 0x01;
    private const byte PROGRAM_OP_HOME_Y_ONLY = 0x02;
    private const byte PROGRAM_OP_HOME_Z_ONLY = 0x04;
    private const byte PROGRAM_OP_HOME_R_ONLY = 0x08;
    private const byte PROGRAM_OP_HOME_XY = 0x03;
    private const byte PROGRAM_OP_HOME_XZ = 0x05;
    private const byte PROGRAM_OP_HOME_YZ = 0x06;
    private const byte PROGRAM_OP_HOME_XYZ = 0x07;
    private const byte PROGRAM_OP_HOME_XYZR = 0x0F;

    // Axis byte of RESET_AXIS, OFFSET_COMPENSATION and TEST_PRECISION.
    private const byte PROGRAM_AXIS_X = 0;
    private const byte PROGRAM_AXIS_Y = 1;
    private const byte PROGRAM_AXIS_Z = 2;
    private const byte PROGRAM_AXIS_R = 3;

    // Offset option byte of MOVE_XYZ_WITH_OFFSET; X..XY is one contiguous code range.
    private const byte PROGRAM_OP_MOVE_XYZ_OFFSET_X = 0;
    private const byte PROGRAM_OP_MOVE_XYZ_OFFSET_Y = 1;
    private const byte PROGRAM_OP_MOVE_XYZ_OFFSET_XY = 2;

    /// <summary>
    /// Assign mode "=" of SET_VAR ("+" is 1 and "-" is 2, see TryEncodeVarAssignMode).
    /// </summary>
    private const byte PROGRAM_VAR_MODE_SET = 0;
    /// <summary>
    /// Mode byte of RUN_MOTOR for a fixed pulse count; 0 runs continuously.
    /// </summary>
    private const byte PROGRAM_RUN_MOTOR_FLAG_FIXED_PULSE = 1;

    private string StartupText(string zh, string en) => LocalText(zh, en);

    private void AddProgramParamTextRow(ProgramOperationRowModel model, string displayName, string value, string parameterKey)
        => AddProgramParamRow(displayName, value, model, parameterKey);

    private void AddProgramParamKeyComboRow(ProgramOperationRowModel model, string key, string value, string[] options)
        => AddProgramComboParamRow(key, value, options, model);

    private void AddProgramParamComboRow(ProgramOperationRowModel model, string displayName, string key, string value, string[] options)
        => AddProgramComboParamRow(displayName, key, value, options, model);

    private void AddProgramParamEditableComboRow(ProgramOperationRowModel model, string displayName, string key, string value, string[] options)
        => AddProgramEditableComboParamRow(displayName, key, value, options, model);

    /// <summary>
    /// A point index is picked from the points and variables, or typed as a number, so a point
    /// taught later can already be referenced.
    /// </summary>
    private void AddProgramParamPointComboRow(ProgramOperationRowModel model, string key, string value, string[] options)
        => AddProgramEditableComboParamRow(key, value, options, model);

    private static bool NormalizeMotorParamRowForCurrentMode(ProgramOperationRowModel op, bool multiAxis, string fallbackMotor)
        => NormalizeProgramMotorIndexIfNeeded(op, fallbackMotor, multiAxis);

    private static uint ParseUInt32Be(byte b0, byte b1, byte b2, byte b3)
    {
        return ((uint)b0 << 24) | ((uint)b1 << 16) | ((uint)b2 << 8) | b3;
    }

    /// <summary>
    /// Writes the value most significant byte first and advances offset by 4.
    /// </summary>
    private static void WriteUInt32BE(byte[] buffer, ref int offset, uint value)
    {
        buffer[offset++] = (byte)(value >> 24);
        buffer[offset++] = (byte)(value >> 16);
        buffer[offset++] = (byte)(value >> 8);
        buffer[offset++] = (byte)value;
    }

    internal static void WriteInt32BE(byte[] buffer, ref int offset, int value)
    {
        WriteUInt32BE(buffer, ref offset, unchecked((uint)value));
    }

    /// <summary>
    /// A point coordinate cell that does not hold an integer reads as 0; the range is checked
    /// afterwards by TryValidateProgramPointCoordinates.
    /// </summary>
    private static int ParseProgramPointCell(object cellValue)
    {
        string text = Convert.ToString(cellValue, CultureInfo.InvariantCulture)?.Trim();
        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
    }

    private static bool TryReadMotorGridUInt(DataGridViewCell cell, out uint value)
    {
        string valueText = Convert.ToString(cell.Value, CultureInfo.InvariantCulture);
        return uint.TryParse(valueText, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }
}
