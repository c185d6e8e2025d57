/*
 * Round-trips a program slot through the form's private encoder and decoder, called by reflection
 * on a MainForm whose constructor never runs. The image starts with a 20-byte slot header whose
 * bytes 8 to 11 hold the program area length; records follow, each opening with an opcode byte and
 * a length byte that counts the whole record, which is how RecordOpCodes steps through them. The
 * tests check that every opcode is written, that decoding gives back the same types and
 * parameters, that the ellipse record is 32 bytes, and that truncated records and images are
 * refused.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;

using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests;

/// <summary>
/// A program slot goes to the controller as the image TryBuildProgramSlotImage builds, and is read
/// back through TryParseProgramSlotImage. These tests run both on one slot holding every record
/// type the encoder writes.
/// </summary>
public class ProgramImageTests
{
    /// <summary>
    /// Records start at image[20], right after the slot header.
    /// </summary>
    private const int SlotHeaderSize = 20;

    // Each row: op type, then key/value pairs in the form the decoder gives them back.
    private static readonly string[][] AllOperations =
    {
        new[] { "TEST_PRECISION", "axis", "Y", "test_pulse_count", "12345", "test_count", "7" },
        new[] { "IO_WRITE", "io_index", "5", "io_value", "1" },
        new[] { "DELAY_MS", "delay_ms", "250" },
        new[] { "MOVE_POINT_ID", "point_index", "4" },
        new[] { "MOVE_XYZR", "x", "100", "y", "200", "z", "300", "r", "400" },
        new[] { "MOVE_XYZ_WITH_OFFSET", "point_index", "2", "roi_id", "3", "offset_option", "Y" },
        new[] { "MOVE_RELATIVE", "x", "-10", "y", "20", "z", "-30", "r", "40" },
        new[] { "PICK_PLACE", "pick_point_index", "1", "place_point_index", "变量2", "safe_z", "500", "io_index", "18", "io_open_delay_ms", "150", "io_close_delay_ms", "160" },
        new[] { "ARC_XY", "x", "1000", "y", "2000", "z", "0", "i", "-500", "j", "700", "direction", "CCW" },
        // Start point (0, 2000) from the centre, rotated by 90 degrees, lies on the major axis.
        new[] { "ELLIPSE_XY", "z", "1234", "i", "0", "j", "-2000", "major_radius", "2000", "minor_radius", "800", "rotation_angle_x1000", "90000", "direction", "CCW" },
        new[] { "HOME", "axis_mask", "GARRIRO_OP_HOME_XZ" },
        new[] { "RESET_AXIS", "axis", "R" },
        new[] { "SET_SPEED_HZ", "speed_hz", "1000", "accel_steps_s2", "2000", "arc_speed_hz", "3000", "arc_accel_steps_s2", "4000" },
        new[] { "REQUEST_ROI_OFFSET", "roi_id", "6" },
        new[] { "OFFSET_COMPENSATION", "roi_id", "3", "axis", "Z" },
        new[] { "PICK", "point_index", "3", "safe_z", "50", "io_index", "17", "io_value", "0", "io_delay_ms", "120" },
        new[] { "PLACE", "point_index", "变量4", "safe_z", "60", "io_index", "16", "io_value", "1", "io_delay_ms", "130" },
        new[] { "JUMP", "target_row", "2" },
        new[] { "JUMP_IF_INPUT", "input_index", "X7", "compare_source", "X12", "condition", ">=", "target_row", "本行" },
        new[] { "SET_VAR", "variable_index", "3", "assign_mode", "-", "value", "42" },
        new[] { "RUN_MOTOR", "motor_index", "5", "run_mode", "fixed_pulses", "pulse_count", "800" },
        new[] { "SET_MOTOR_SPEED", "motor_index", "6", "speed_hz", "5000" },
        new[] { "STOP_MOTOR", "motor_index", "7" },
        new[] { "SET_MOTOR_DIRECTION", "motor_index", "4", "direction", "1" },
        new[] { "RUN_INDEXER", "target", "Y9", "input_index", "X11" },
        new[] { "END" },
    };

    [Fact]
    public void SlotWithEveryOperationEncodesAndDecodesToTheSameRows()
    {
        // The form is created without its constructor; see CreateForm.
        MainForm form = CreateForm();
        object slot = CreateSlot(AllOperations);

        byte[] image = BuildImage(form, slot);

        // Opcode 16 (legacy SET_TASK_FLAG) is only decoded; every other code up to 26 is written.
        var expectedOpCodes = Enumerable.Range(0, 27).Where(code => code != 16).ToList();
        // The 26 rows give codes 0 to 26 without 16, one each, so every row writes exactly one
        // record with its own code; codes are sorted because records follow row order, not code
        // order.
        Assert.Equal(expectedOpCodes, RecordOpCodes(image).Select(code => (int)code).OrderBy(code => code).ToList());

        object[] parseArgs = { image, null, null };
        // Arguments are the image, then the out slot and the out error text.
        bool parsed = (bool)Method("TryParseProgramSlotImage").Invoke(form, parseArgs);
        Assert.True(parsed, (string)parseArgs[2]);

        List<object> decoded = Operations(parseArgs[1]);
        Assert.Equal(AllOperations.Length, decoded.Count);
        for (int i = 0; i < AllOperations.Length; i++)
        {
            Assert.Equal(AllOperations[i][0], OpType(decoded[i]));
            // The expected values come from the slot models, so defaults added by
            // CreateDefaultProgramOperationModel must survive too; both sides are sorted by key
            // with ordinal comparison so dictionary order does not matter.
            Dictionary<string, string> expected = Parameters(Operations(slot)[i]);
            Dictionary<string, string> actual = Parameters(decoded[i]);
            Assert.Equal(
                expected.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value),
                actual.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
        }
    }

    [Fact]
    public void EveryShownOperationNameMapsBackToAnOperationType()
    {
        foreach (string table in new[] { "UiTextZh", "UiTextEn", "UiTextPt" })
        {
            // Static fields, so GetValue takes null; every ProgramOp text in a language table must
            // normalize to a type that has its own ProgramOp entry in that same table.
            var texts = (Dictionary<string, string>)typeof(MainForm).GetField(table, AnyMember).GetValue(null);
            foreach (KeyValuePair<string, string> op in texts.Where(t => t.Key.StartsWith("ProgramOp.", StringComparison.Ordinal)))
            {
                string type = (string)Method("NormalizeProgramOperationType").Invoke(null, new object[] { op.Value });
                Assert.True(texts.ContainsKey("ProgramOp." + type), $"{table} {op.Key} \"{op.Value}\" maps to {type}");
            }
        }
    }

    [Fact]
    public void EllipseRecordIsWrittenAndAcceptedAtThirtyTwoBytes()
    {
        MainForm form = CreateForm();
        byte[] image = BuildImage(form, CreateSlot(AllOperations.Where(op => op[0] == "ELLIPSE_XY" || op[0] == "END").ToArray()));

        // Byte 20 is the ellipse opcode 26 and byte 21 its length 32; a size of 36 covers that
        // record and the END after it.
        Assert.Equal(26, image[SlotHeaderSize]);
        Assert.Equal(32, image[SlotHeaderSize + 1]);
        Assert.True(ParseOperations(form, image, SlotHeaderSize, 36, out List<object> operations, out string error), error);
        Assert.Equal(new[] { "ELLIPSE_XY", "END" }, operations.Select(OpType));
    }

    [Fact]
    public void DecoderRejectsTruncatedRecords()
    {
        MainForm form = CreateForm();
        byte[] image = BuildImage(form, CreateSlot(AllOperations.Where(op => op[0] == "ELLIPSE_XY" || op[0] == "END").ToArray()));

        // The program area ends inside the 32-byte ellipse record.
        Assert.False(ParseOperations(form, image, SlotHeaderSize, 20, out List<object> cut, out string cutError));
        Assert.Contains("长度无效", cutError);
        Assert.Empty(cut);

        // A record that declares fewer bytes than its fields need.
        byte[] shortRecord = (byte[])image.Clone();
        // Length byte and area size both set to 28, fewer than the ellipse fields need: refused
        // with the too-short text.
        shortRecord[SlotHeaderSize + 1] = 28;
        Assert.False(ParseOperations(form, shortRecord, SlotHeaderSize, 28, out List<object> shortened, out string shortError));
        Assert.Contains("长度过短", shortError);
        Assert.Empty(shortened);

        // A whole image cut short no longer holds the program length its header announces.
        object[] parseArgs = { image.Take(image.Length - 4).ToArray(), null, null };
        Assert.False((bool)Method("TryParseProgramSlotImage").Invoke(form, parseArgs));
        Assert.False(string.IsNullOrEmpty((string)parseArgs[2]));
    }

    private static MainForm CreateForm()
    {
        // Encoding and decoding use no control, so the form is not constructed (no window, no
        // serial port, no files).
        var form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
        GC.SuppressFinalize(form);
        return form;
    }

    private static MethodInfo Method(string name)
    {
        // Fails with the method name instead of a NullReferenceException at Invoke.
        return typeof(MainForm).GetMethod(name, AnyMember) ?? throw new MissingMethodException(nameof(MainForm), name);
    }

    private static object CreateSlot(string[][] rows)
    {
        object slot = Method("CreateDefaultProgramSlotModel").Invoke(null, null);
        IList operations = (IList)slot.GetType().GetProperty("Operations").GetValue(slot);
        // The default slot's operations are cleared so the slot holds only the given rows.
        operations.Clear();
        foreach (string[] row in rows)
        {
            object operation = Method("CreateDefaultProgramOperationModel").Invoke(null, new object[] { row[0] });
            Dictionary<string, string> parameters = Parameters(operation);
            // Pairs start at index 1; {"DELAY_MS","delay_ms","250"} sets delay_ms to 250, keys not
            // listed keep their defaults, and an odd trailing key is ignored.
            for (int i = 1; i + 1 < row.Length; i += 2)
            {
                parameters[row[i]] = row[i + 1];
            }
            operations.Add(operation);
        }
        return slot;
    }

    private static byte[] BuildImage(MainForm form, object slot)
    {
        object[] args = { slot, null, null };
        bool built = (bool)Method("TryBuildProgramSlotImage").Invoke(form, args);
        Assert.True(built, (string)args[2]);
        return (byte[])args[1];
    }

    private static bool ParseOperations(MainForm form, byte[] image, int start, uint size, out List<object> operations, out string error)
    {
        // The list must be a List of the nested row model type to fit the method's parameter;
        // arguments are image, start offset, area size, the list to fill and the out error.
        Type rowType = typeof(MainForm).GetNestedType("ProgramOperationRowModel", BindingFlags.NonPublic);
        IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(rowType));
        object[] args = { image, start, size, list, null };
        bool ok = (bool)Method("TryParseProgramOperations").Invoke(form, args);
        operations = list.Cast<object>().ToList();
        error = (string)args[4];
        return ok;
    }

    private static IEnumerable<byte> RecordOpCodes(byte[] image)
    {
        // End is 20 plus the header's program length; each step adds the record's length byte,
        // e.g. an ellipse and END go 20, then 52, then stop at the end.
        int end = SlotHeaderSize + (int)BitConverter.ToUInt32(image, 8);
        for (int pos = SlotHeaderSize; pos < end; pos += image[pos + 1])
        {
            yield return image[pos];
        }
    }

    private static List<object> Operations(object slot)
    {
        return ((IList)slot.GetType().GetProperty("Operations").GetValue(slot)).Cast<object>().ToList();
    }

    private static Dictionary<string, string> Parameters(object operation)
    {
        return (Dictionary<string, string>)operation.GetType().GetProperty("Parameters").GetValue(operation);
    }
}
