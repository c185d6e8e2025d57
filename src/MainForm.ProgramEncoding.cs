/*
 * Turns program operation rows into binary records for a motion controller, and moves a point
 * table image to and from the device over the serial link. TrySendGlobalPointTableImage cuts the
 * image into chunks that each carry their own position header. TryReadGlobalPointTableImageBytes
 * asks for the image back one offset at a time and rebuilds it. TryVerifyGlobalPointTableImage
 * uses that read-back to compare the device copy with what was sent.
 * TryAppendProgramOperationRecord writes one row per call: it picks the layout from the row's type
 * text and appends a record header and little-endian fields. The static helpers below it turn the
 * row's text parameters into those field values, and each reports failure through an error string.
 */
using System.Globalization;
namespace VisionPickPlace;

public partial class MainForm
{
    /// <summary>
    /// Each chunk is sent and acknowledged through SendCommandSync before the next one is built,
    /// and the first failed send stops the loop with false. An empty image gives zero chunks, so
    /// nothing is sent and the method returns true.
    /// </summary>
    private bool TrySendGlobalPointTableImage(byte[] image)
    {
        // This is ceiling division. For example, with a chunk limit of 100 and a 250-byte image,
        // chunkCount is 3, the offsets are 0, 100 and 200, and the counts are 100, 100 and 50.
        int chunkCount = (image.Length + ProgramOpChunkDataMaxLen - 1) / ProgramOpChunkDataMaxLen;
        for (int chunkIndex = 0; chunkIndex < chunkCount; chunkIndex++)
        {
            int offset = chunkIndex * ProgramOpChunkDataMaxLen;
            int count = Math.Min(ProgramOpChunkDataMaxLen, image.Length - offset);
            // Eight header bytes come before the data: scope, chunk count, chunk index, total
            // length (two bytes, high byte first), offset (two bytes, high byte first) and data
            // count. Chunk count, index and count are cast to one byte and the lengths are masked
            // to 16 bits. The header therefore describes the image exactly only while its length
            // fits in 16 bits and the chunk count and chunk size fit in a byte.
            byte[] chunk = new byte[8 + count];
            int p = 0;
            chunk[p++] = PROGRAM_OP_CONFIG_SCOPE_POINT_TABLE;
            chunk[p++] = (byte)chunkCount;
            chunk[p++] = (byte)chunkIndex;
            chunk[p++] = (byte)((image.Length >> 8) & 0xFF);
            chunk[p++] = (byte)(image.Length & 0xFF);
            chunk[p++] = (byte)((offset >> 8) & 0xFF);
            chunk[p++] = (byte)(offset & 0xFF);
            chunk[p++] = (byte)count;
            Buffer.BlockCopy(image, offset, chunk, p, count);
            if (!serial.SendCommandSync(PROTO_SET_PROGRAM_OP, chunk, CMD_TIMEOUT_MS))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The device sends the total length with every reply, so the loop needs no length up front. It
    /// asks for the data at the running offset, appends what comes back, and moves the offset
    /// forward by the returned count until the whole image is in. Any failed request or malformed
    /// reply returns false with an empty image and a short error text.
    /// </summary>
    private bool TryReadGlobalPointTableImageBytes(out byte[] image, out string error)
    {
        // The list is created at the largest allowed image size, so appends do not have to grow
        // it. A reply larger than that size is rejected further down.
        List<byte> imageBytes = new List<byte>(ProgramPointTableMaxImageSize);
        int totalLen = -1;
        int offset = 0;
        while (true)
        {
            // The request has five bytes: scope, a zero byte, the wanted offset with its high byte
            // first, and the largest data count the device may return in one reply.
            byte[] request =
            {
                PROGRAM_OP_CONFIG_SCOPE_POINT_TABLE,
                0,
                (byte)((offset >> 8) & 0xFF),
                (byte)(offset & 0xFF),
                ProgramOpReadChunkDataMaxLen,
            };
            if (!serial.SendCommandSync(PROTO_GET_PROGRAM_OP, request, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                image = Array.Empty<byte>();
                error = "request failed";
                return false;
            }

            // The reply layout is: byte 0 is the scope, byte 1 is not read, bytes 2-3 are the
            // total length with the high byte first, bytes 4-5 are the offset, byte 6 is the data
            // count, and the data starts at byte 7. That is why seven bytes is the shortest reply
            // accepted.
            byte[] payload = serial.GetLastResultPayloadSnapshot();
            if (payload.Length < 7 || payload[0] != PROGRAM_OP_CONFIG_SCOPE_POINT_TABLE)
            {
                image = Array.Empty<byte>();
                error = "invalid point table response";
                return false;
            }

            // Example: bytes 0x01 and 0x2C give a total length of 300.
            int responseTotalLen = (payload[2] << 8) | payload[3];
            int responseOffset = (payload[4] << 8) | payload[5];
            int responseCount = payload[6];
            if (responseTotalLen <= 0 || responseTotalLen > ProgramPointTableMaxImageSize)
            {
                image = Array.Empty<byte>();
                error = $"invalid point table size: {responseTotalLen}";
                return false;
            }
            // The device must answer for exactly the offset that was asked for. Without this
            // check, data could be appended out of place and the rebuilt image would be shifted.
            if (responseOffset != offset)
            {
                image = Array.Empty<byte>();
                error = $"invalid point table offset: {responseOffset}";
                return false;
            }
            // The payload must contain exactly the data count it declares, and that data must not
            // run past the declared total. This keeps the copy loop below inside the payload and
            // stops the image from growing past its length.
            if (payload.Length != 7 + responseCount || responseOffset + responseCount > responseTotalLen)
            {
                image = Array.Empty<byte>();
                error = "invalid point table chunk";
                return false;
            }
            // The first reply fixes the total length. If a later reply reports a different total,
            // the image could not be rebuilt as one piece, so the read stops.
            if (totalLen < 0)
            {
                totalLen = responseTotalLen;
            }
            else if (totalLen != responseTotalLen)
            {
                image = Array.Empty<byte>();
                error = "point table size changed during read";
                return false;
            }

            for (int i = 0; i < responseCount; i++)
            {
                imageBytes.Add(payload[7 + i]);
            }

            offset += responseCount;
            // This end check comes before the zero-count check. A zero-byte reply that arrives
            // once the offset already equals the total is therefore accepted.
            if (offset >= totalLen)
            {
                break;
            }
            // If a reply carries no data before the image is complete, the offset would never move
            // and the loop would ask for the same offset forever.
            if (responseCount == 0)
            {
                image = Array.Empty<byte>();
                error = "empty point table chunk before image end";
                return false;
            }
        }

        image = imageBytes.ToArray();
        error = string.Empty;
        return true;
    }

    /// <summary>
    /// A read failure passes the read's own error through. Otherwise the length is compared first,
    /// then the bytes in order. Only the first differing byte is reported, with its index and both
    /// values in hex.
    /// </summary>
    private bool TryVerifyGlobalPointTableImage(byte[] expectedImage, out string error)
    {
        if (!TryReadGlobalPointTableImageBytes(out byte[] actualImage, out error))
        {
            return false;
        }
        if (actualImage.Length != expectedImage.Length)
        {
            error = $"point table length mismatch, sent={expectedImage.Length}, read={actualImage.Length}";
            return false;
        }
        for (int i = 0; i < expectedImage.Length; i++)
        {
            if (actualImage[i] != expectedImage[i])
            {
                error = $"point table byte {i} mismatch, sent=0x{expectedImage[i]:X2}, read=0x{actualImage[i]:X2}";
                return false;
            }
        }
        error = string.Empty;
        return true;
    }

    /// <summary>
    /// The row is appended to the shared buffer at its end, and rowIndex is used only to resolve a
    /// JUMP_IF_INPUT that targets the current row. The size passed to AppendRecordHeader is four
    /// more than the number of payload bytes appended after it in every case, for example 12 before
    /// an 8-byte payload. Every payload length is a multiple of four, padded with zero bytes. In
    /// most cases the header is appended before the parameters are checked, so a false return can
    /// leave header bytes in the buffer.
    /// </summary>
    private bool TryAppendProgramOperationRecord(List<byte> buffer, ProgramOperationRowModel model, int rowIndex, out string error)
    {
        error = string.Empty;
        switch (model.Type)
        {
            case "END":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_END, 4);
                return true;
            // The axis is parsed with the same rules as RESET_AXIS, so X, Y, Z, R, their long
            // names or a number up to the R axis value are accepted.
            case "TEST_PRECISION":
                if (!TryGetResetAxisParam(model, out byte testAxis, out error))
                {
                    return false;
                }
                // With no test_pulse_count given, the default is 10000 pulses. Zero is rejected.
                string testPulseCountText = GetProgramParam(
                    model,
                    "test_pulse_count",
                    DefaultTestPrecisionPulseCount.ToString(CultureInfo.InvariantCulture))
                    .Trim();
                if (!uint.TryParse(testPulseCountText, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint testPulseCount) ||
                    testPulseCount == 0)
                {
                    error = "TEST_PRECISION.test_pulse_count invalid";
                    return false;
                }
                // DefaultTestPrecisionCount is used when test_count is absent. An explicit value
                // must lie between 1 and MaxTestPrecisionCount.
                ushort testCount = DefaultTestPrecisionCount;
                string testCountText = GetProgramParam(
                    model,
                    "test_count",
                    testCount.ToString(CultureInfo.InvariantCulture))
                    .Trim();
                if (!ushort.TryParse(testCountText, NumberStyles.Integer, CultureInfo.InvariantCulture, out testCount) ||
                    testCount == 0 ||
                    testCount > MaxTestPrecisionCount)
                {
                    error = "TEST_PRECISION.test_count invalid, use 1-" + MaxTestPrecisionCount;
                    return false;
                }
                // Payload: axis byte, a zero pad byte, the test count as 16 bits and the pulse
                // count as 32 bits.
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_TEST_PRECISION, 12);
                buffer.Add(testAxis);
                buffer.Add(0);
                AppendUInt16LE(buffer, testCount);
                AppendUInt32LE(buffer, testPulseCount);
                return true;
            case "IO_WRITE":
                // The output index parser returns a byte-range value, so casting it back to a byte
                // when it is written loses nothing.
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_IO_WRITE, 8);
                if (!TryEncodeProgramOutputIndexParam(model, "io_index", out uint ioIndex, out error) ||
                    !TryEncodeProgramIoValueParam(model, "io_value", out byte ioValue, out error))
                {
                    return false;
                }
                buffer.Add((byte)ioIndex);
                buffer.Add(ioValue);
                AppendUInt16LE(buffer, 0);
                return true;
            case "DELAY_MS":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_DELAY_MS, 8);
                // Like every numeric helper here, a missing delay_ms reads as "0", so a DELAY_MS
                // row without a delay encodes a zero delay instead of failing.
                if (!TryGetUInt32Param(model, "delay_ms", out uint delayMs, out error))
                {
                    return false;
                }
                AppendUInt32LE(buffer, delayMs);
                return true;
            case "MOVE_POINT_ID":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_MOVE_POINT_ID, 8);
                if (!TryGetUInt32Param(model, "point_index", out uint pointIndex, out error))
                {
                    return false;
                }
                AppendUInt32LE(buffer, pointIndex);
                return true;
            // Both type names share one record. A missing r parameter defaults to 0, so a plain
            // MOVE_XYZ row encodes r as zero.
            case "MOVE_XYZ":
            case "MOVE_XYZR":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_MOVE_XYZ, 20);
                if (!TryGetUInt32Param(model, "x", out uint x, out error) ||
                    !TryGetUInt32Param(model, "y", out uint y, out error) ||
                    !TryGetUInt32Param(model, "z", out uint z, out error) ||
                    !TryGetUInt32Param(model, "r", out uint r, out error))
                {
                    return false;
                }
                AppendUInt32LE(buffer, x);
                AppendUInt32LE(buffer, y);
                AppendUInt32LE(buffer, z);
                AppendUInt32LE(buffer, r);
                return true;
            case "MOVE_XYZ_WITH_OFFSET":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_MOVE_XYZ_WITH_OFFSET, 16);
                // point_index here is a plain unsigned number, so variable references are not
                // accepted as they are for PICK_PLACE and PICK/PLACE. roi_id must be non-zero
                // because a missing roi_id would otherwise quietly read as 0.
                if (!TryGetUInt32Param(model, "point_index", out uint moveXyzPointIndex, out error) ||
                    !TryGetUInt32Param(model, "roi_id", out uint moveXyzRoiId, out error) ||
                    !TryEncodeMoveXyzWithOffsetOption(model, out byte moveXyzOption, out error))
                {
                    return false;
                }
                if (moveXyzRoiId == 0)
                {
                    error = "MOVE_XYZ_WITH_OFFSET.roi_id must be greater than 0";
                    return false;
                }
                AppendUInt32LE(buffer, moveXyzPointIndex);
                AppendUInt32LE(buffer, moveXyzRoiId);
                // The offset option byte is followed by one zero pad byte and a zero 16-bit field,
                // which brings the record to 16 bytes.
                buffer.Add(moveXyzOption);
                buffer.Add(0);
                AppendUInt16LE(buffer, 0);
                return true;
            case "MOVE_RELATIVE":
                // The offsets are signed. The cast to uint keeps their two's-complement bits, so
                // for example -5 is written as 0xFFFFFFFB.
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_MOVE_RELATIVE, 20);
                if (!TryGetInt32Param(model, "x", out int relativeX, out error) ||
                    !TryGetInt32Param(model, "y", out int relativeY, out error) ||
                    !TryGetInt32Param(model, "z", out int relativeZ, out error) ||
                    !TryGetInt32Param(model, "r", out int relativeR, out error))
                {
                    return false;
                }
                AppendUInt32LE(buffer, (uint)relativeX);
                AppendUInt32LE(buffer, (uint)relativeY);
                AppendUInt32LE(buffer, (uint)relativeZ);
                AppendUInt32LE(buffer, (uint)relativeR);
                return true;
            case "PICK_PLACE":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_PICK_PLACE, 28);
                // Pick and place indices can be literal point numbers or variable references,
                // which TryEncodeProgramPointIndexParam marks with a flag bit.
                if (!TryEncodeProgramPointIndexParam(model, "pick_point_index", out uint pickIndex, out error) ||
                    !TryEncodeProgramPointIndexParam(model, "place_point_index", out uint placeIndex, out error) ||
                    !TryGetUInt32Param(model, "safe_z", out uint safeZ, out error) ||
                    !TryEncodeProgramOutputIndexParam(model, "io_index", out uint pickPlaceIoIndex, out error) ||
                    !TryGetUInt32Param(model, "io_open_delay_ms", out uint ioOpenDelayMs, out error) ||
                    !TryGetUInt32Param(model, "io_close_delay_ms", out uint ioCloseDelayMs, out error))
                {
                    return false;
                }
                // TryEncodeProgramOutputIndexParam already parses Y indices. This second bound
                // ties the value to Y_IO_STATUS_COUNT before it is widened to a uint32
                // field.
                if (pickPlaceIoIndex >= Y_IO_STATUS_COUNT)
                {
                    error = $"io_index must be 0-{Y_IO_STATUS_COUNT - 1}";
                    return false;
                }
                AppendUInt32LE(buffer, pickIndex);
                AppendUInt32LE(buffer, placeIndex);
                AppendUInt32LE(buffer, safeZ);
                AppendUInt32LE(buffer, pickPlaceIoIndex);
                // The field order is pick index, place index, safe Z, output index, open delay,
                // then close delay, each as 32 bits.
                AppendUInt32LE(buffer, ioOpenDelayMs);
                AppendUInt32LE(buffer, ioCloseDelayMs);
                return true;
            case "ARC_XY":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_ARC_XY, 28);
                // x, y and z are unsigned. The i and j offsets are signed and are written through
                // the same uint cast as MOVE_RELATIVE. direction defaults to CW.
                if (!TryGetUInt32Param(model, "x", out uint arcX, out error) ||
                    !TryGetUInt32Param(model, "y", out uint arcY, out error) ||
                    !TryGetUInt32Param(model, "z", out uint arcZ, out error) ||
                    !TryGetInt32Param(model, "i", out int arcI, out error) ||
                    !TryGetInt32Param(model, "j", out int arcJ, out error) ||
                    !TryEncodeArcDirection(GetProgramParam(model, "direction", "CW"), out byte arcDirection, out error))
                {
                    return false;
                }
                AppendUInt32LE(buffer, arcX);
                AppendUInt32LE(buffer, arcY);
                AppendUInt32LE(buffer, arcZ);
                AppendUInt32LE(buffer, (uint)arcI);
                AppendUInt32LE(buffer, (uint)arcJ);
                buffer.Add(arcDirection);
                buffer.Add(0);
                AppendUInt16LE(buffer, 0);
                return true;
            case "ELLIPSE_XY":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_ELLIPSE_XY, 32);
                if (!TryGetUInt32Param(model, "z", out uint ellipseZ, out error) ||
                    !TryGetInt32Param(model, "i", out int ellipseI, out error) ||
                    !TryGetInt32Param(model, "j", out int ellipseJ, out error) ||
                    !TryGetUInt32Param(model, "major_radius", out uint majorRadius, out error) ||
                    !TryGetUInt32Param(model, "minor_radius", out uint minorRadius, out error) ||
                    !TryGetInt32Param(model, "rotation_angle_x1000", out int rotationAngleX1000, out error) ||
                    !TryEncodeArcDirection(GetProgramParam(model, "direction", "CW"), out byte ellipseDirection, out error))
                {
                    return false;
                }
                // These checks run in order: both radii must be positive with major at least
                // minor, minor must reach the minimum, major must not pass the maximum, and the
                // major-to-minor ratio is limited.
                if (majorRadius == 0 || minorRadius == 0 || majorRadius < minorRadius)
                {
                    error = "ELLIPSE_XY requires major_radius >= minor_radius > 0";
                    return false;
                }
                if (minorRadius < MinEllipseMinorRadiusSteps)
                {
                    // Both messages are passed to LocalText, so the text the user sees comes from
                    // that helper.
                    error = LocalText($"ELLIPSE_XY 短半轴不能小于 {MinEllipseMinorRadiusSteps} pulse", $"ELLIPSE_XY minor_radius cannot be less than {MinEllipseMinorRadiusSteps} pulses");
                    return false;
                }
                if (majorRadius > MaxEllipseRadiusSteps)
                {
                    error = LocalText($"ELLIPSE_XY 长半轴不能超过 {MaxEllipseRadiusSteps} pulse", $"ELLIPSE_XY major_radius cannot exceed {MaxEllipseRadiusSteps} pulses");
                    return false;
                }
                // The product is worked out in 64 bits. A large minor radius times the ratio could
                // pass the uint range, and in 32 bits it would wrap to a small value and wrongly
                // reject the ellipse.
                if (majorRadius > (ulong)minorRadius * (ulong)MaxEllipseAxisRatio)
                {
                    error = LocalText($"ELLIPSE_XY 长短半轴比例不能超过 {MaxEllipseAxisRatio}:1", $"ELLIPSE_XY major/minor radius ratio cannot exceed {MaxEllipseAxisRatio}:1");
                    return false;
                }
                // The angle is in thousandths of a degree, so this limits it to one full turn in
                // either direction.
                if (rotationAngleX1000 < -360000 || rotationAngleX1000 > 360000)
                {
                    error = "ELLIPSE_XY.rotation_angle_x1000 must be between -360000 and 360000";
                    return false;
                }
                // Thousandths of a degree are turned into degrees, then into radians.
                double rotationRad = rotationAngleX1000 / 1000.0 * Math.PI / 180.0;
                double cosRotation = Math.Cos(rotationRad);
                double sinRotation = Math.Sin(rotationRad);
                // (i, j) is taken as the offset from the current start point to the centre. The
                // start point relative to the centre is therefore (-i, -j), which is then rotated
                // back by the ellipse angle into the ellipse's own axes.
                double ellipseRelativeX = -ellipseI;
                double ellipseRelativeY = -ellipseJ;
                double localX = cosRotation * ellipseRelativeX + sinRotation * ellipseRelativeY;
                double localY = -sinRotation * ellipseRelativeX + cosRotation * ellipseRelativeY;
                // A point on the ellipse gives exactly 1. Example: i = -1000, j = 0, no rotation,
                // major 1000, minor 500 gives localX = 1000, localY = 0 and a value of 1, which
                // passes. The same row rotated by 90000 gives localY = -1000 and a value of 4,
                // which is rejected.
                double ellipseValue =
                    localX * localX / ((double)majorRadius * majorRadius) +
                    localY * localY / ((double)minorRadius * minorRadius);
                // The tolerance is wider for small ellipses, where whole-pulse rounding matters
                // more. A minor radius of 1000 gives 0.003; from 1500 upward the 0.002 floor
                // applies.
                double ellipseTolerance = Math.Max(0.002, 3.0 / minorRadius);
                if (Math.Abs(ellipseValue - 1.0) > ellipseTolerance)
                {
                    error = LocalText(
                        "ELLIPSE_XY 当前起点不在指定椭圆上，请检查圆心偏移、长短半轴和旋转角度",
                        "ELLIPSE_XY start point is not on the specified ellipse; check center offsets, radii, and rotation");
                    return false;
                }
                AppendUInt32LE(buffer, ellipseZ);
                AppendUInt32LE(buffer, (uint)ellipseI);
                AppendUInt32LE(buffer, (uint)ellipseJ);
                AppendUInt32LE(buffer, majorRadius);
                AppendUInt32LE(buffer, minorRadius);
                AppendUInt32LE(buffer, (uint)rotationAngleX1000);
                buffer.Add(ellipseDirection);
                buffer.Add(0);
                AppendUInt16LE(buffer, 0);
                return true;
            case "HOME":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_HOME_AXIS, 8);
                // A missing axis_mask means all four axes.
                if (!TryGetHomeAxisMask(model, out byte axisMask, out error))
                {
                    return false;
                }
                buffer.Add(axisMask);
                buffer.Add(0);
                AppendUInt16LE(buffer, 0);
                return true;
            case "RESET_AXIS":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_RESET_AXIS, 8);
                if (!TryGetResetAxisParam(model, out byte axis, out error))
                {
                    return false;
                }
                buffer.Add(axis);
                buffer.Add(0);
                AppendUInt16LE(buffer, 0);
                return true;
            case "SET_SPEED_HZ":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_SET_SPEED_HZ, 20);
                if (!TryGetUInt32Param(model, "speed_hz", out uint speedHz, out error) ||
                    !TryGetUInt32Param(model, "accel_steps_s2", out uint accelStepsS2, out error) ||
                    !TryGetUInt32Param(model, "arc_speed_hz", out uint arcSpeedHz, out error) ||
                    !TryGetUInt32Param(model, "arc_accel_steps_s2", out uint arcAccelStepsS2, out error))
                {
                    return false;
                }
                AppendUInt32LE(buffer, speedHz);
                AppendUInt32LE(buffer, accelStepsS2);
                AppendUInt32LE(buffer, arcSpeedHz);
                AppendUInt32LE(buffer, arcAccelStepsS2);
                return true;
            case "REQUEST_ROI_OFFSET":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_REQUEST_ROI_OFFSET, 8);
                if (!TryGetUInt32Param(model, "roi_id", out uint roiId, out error))
                {
                    return false;
                }
                AppendUInt32LE(buffer, roiId);
                return true;
            case "OFFSET_COMPENSATION":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_OFFSET_COMPENSATION, 12);
                if (!TryGetUInt32Param(model, "roi_id", out uint offsetRoiId, out error) ||
                    !TryGetResetAxisParam(model, out byte offsetAxis, out error))
                {
                    return false;
                }
                if (offsetRoiId == 0)
                {
                    error = "OFFSET_COMPENSATION.roi_id must be greater than 0";
                    return false;
                }
                AppendUInt32LE(buffer, offsetRoiId);
                buffer.Add(offsetAxis);
                buffer.Add(0);
                AppendUInt16LE(buffer, 0);
                return true;
            case "PICK":
            case "PLACE":
                // PICK and PLACE share one 24-byte layout and differ only in the opcode and in
                // io_value's default, which is "0" for PICK and "1" for PLACE.
                AppendRecordHeader(buffer, model.Type == "PICK" ? PROTO_PROGRAM_OP_PICK : PROTO_PROGRAM_OP_PLACE, 24);
                if (!TryEncodeProgramPointIndexParam(model, "point_index", out uint pickingPointIndex, out error) ||
                    !TryGetUInt32Param(model, "safe_z", out uint pickingSafeZ, out error) ||
                    !TryEncodeProgramOutputIndexParam(model, "io_index", out uint pickingIoIndex, out error) ||
                    !TryEncodeProgramIoValueParam(model, "io_value", out byte pickingIoValue, out error, model.Type == "PICK" ? "0" : "1") ||
                    !TryGetUInt32Param(model, "io_delay_ms", out uint pickingIoDelay, out error))
                {
                    return false;
                }
                // The output index is checked again against Y_IO_STATUS_COUNT before it is written
                // as a 32-bit field, just as in PICK_PLACE.
                if (pickingIoIndex >= Y_IO_STATUS_COUNT)
                {
                    error = $"io_index must be 0-{Y_IO_STATUS_COUNT - 1}";
                    return false;
                }
                AppendUInt32LE(buffer, pickingPointIndex);
                AppendUInt32LE(buffer, pickingSafeZ);
                AppendUInt32LE(buffer, pickingIoIndex);
                // The IO value byte is widened to a full 32-bit field here, unlike IO_WRITE, where
                // it takes one byte.
                AppendUInt32LE(buffer, pickingIoValue);
                AppendUInt32LE(buffer, pickingIoDelay);
                return true;
            case "JUMP":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_JUMP, 8);
                // Plain JUMP takes only a number. The current-row keywords are accepted only by
                // JUMP_IF_INPUT.
                if (!TryGetUInt32Param(model, "target_row", out uint targetRow, out error))
                {
                    return false;
                }
                AppendUInt32LE(buffer, targetRow);
                return true;
            case "JUMP_IF_INPUT":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_JUMP_IF_INPUT, 16);
                // The parameters are parsed in one order but written in another: input, compare
                // source type, condition, compare source index, then compare value and target row.
                if (!TryEncodeProgramInputIndex(GetProgramParam(model, "input_index", "X0"), out byte inputIndex, out error) ||
                    !TryEncodeProgramCompareSource(model, out byte compareSourceType, out byte compareSourceIndex, out uint compareValue, out error) ||
                    !TryEncodeProgramCondition(GetProgramParam(model, "condition", "="), out byte condition, out error) ||
                    !TryGetJumpIfInputTargetRowParam(model, rowIndex, out uint jumpTargetRow, out error))
                {
                    return false;
                }
                buffer.Add(inputIndex);
                buffer.Add(compareSourceType);
                buffer.Add(condition);
                buffer.Add(compareSourceIndex);
                AppendUInt32LE(buffer, compareValue);
                AppendUInt32LE(buffer, jumpTargetRow);
                return true;
            case "SET_VAR":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_SET_VAR, 12);
                if (!TryGetProgramVariableParam(model, "variable_index", out byte setVarIndex, out error) ||
                    !TryEncodeVarAssignMode(GetProgramParam(model, "assign_mode", "="), out byte setVarMode, out error) ||
                    !TryGetUInt32Param(model, "value", out uint setVarValue, out error))
                {
                    return false;
                }
                // The system count variable is always written with PROGRAM_VAR_MODE_SET, whatever
                // assign_mode says.
                if (IsProgramSystemCountVariable(setVarIndex))
                {
                    setVarMode = PROGRAM_VAR_MODE_SET;
                }
                buffer.Add(setVarIndex);
                buffer.Add(setVarMode);
                AppendUInt16LE(buffer, 0);
                AppendUInt32LE(buffer, setVarValue);
                return true;
            case "RUN_MOTOR":
            case "MOTOR_RUN":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_RUN_MOTOR, 12);
                // TryGetByteParam also accepts indexer motor target text for motor_index, so a
                // motor named that way encodes as the same byte.
                if (!TryGetByteParam(model, "motor_index", out byte runMotorIndex, out error))
                {
                    return false;
                }
                if (!TryValidateProgramMotorIndex(runMotorIndex, "RUN_MOTOR", out error))
                {
                    return false;
                }
                // run_mode defaults to continuous. The pulse count stays 0 unless the normalised
                // mode is fixed-pulse.
                string runMotorMode = NormalizeProgramRunMotorMode(GetProgramParam(model, "run_mode", ProgramRunMotorModeContinuous));
                uint runMotorPulseCount = 0;
                if (IsProgramRunMotorFixedPulseMode(runMotorMode))
                {
                    // A parse failure and a zero count both end with the same message. It replaces
                    // the parser's error text.
                    if (!TryGetUInt32Param(model, "pulse_count", out runMotorPulseCount, out error) ||
                        runMotorPulseCount == 0)
                    {
                        error = "RUN_MOTOR 固定脉冲模式 pulse_count 必须大于 0";
                        return false;
                    }
                }
                buffer.Add(runMotorIndex);
                // The fixed-pulse test is repeated here to pick the flag byte. Continuous mode
                // writes 0.
                buffer.Add(IsProgramRunMotorFixedPulseMode(runMotorMode) ? PROGRAM_RUN_MOTOR_FLAG_FIXED_PULSE : (byte)0);
                AppendUInt16LE(buffer, 0);
                AppendUInt32LE(buffer, runMotorPulseCount);
                return true;
            case "SET_MOTOR_SPEED":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_SET_MOTOR_SPEED, 12);
                if (!TryGetByteParam(model, "motor_index", out byte setMotorSpeedIndex, out error) ||
                    !TryGetUInt32Param(model, "speed_hz", out uint setMotorSpeedHz, out error))
                {
                    return false;
                }
                if (!TryValidateProgramMotorIndex(setMotorSpeedIndex, "SET_MOTOR_SPEED", out error))
                {
                    return false;
                }
                // Zero is rejected together with values above ProgramRunMotorMaxSpeedHz, so a
                // missing speed_hz, which reads as 0, fails here.
                if (setMotorSpeedHz == 0 || setMotorSpeedHz > ProgramRunMotorMaxSpeedHz)
                {
                    error = $"SET_MOTOR_SPEED speed_hz 必须在 1-{ProgramRunMotorMaxSpeedHz} 之间";
                    return false;
                }
                buffer.Add(setMotorSpeedIndex);
                buffer.Add(0);
                AppendUInt16LE(buffer, 0);
                AppendUInt32LE(buffer, setMotorSpeedHz);
                return true;
            case "STOP_MOTOR":
            case "MOTOR_STOP":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_STOP_MOTOR, 8);
                if (!TryGetByteParam(model, "motor_index", out byte stopMotorIndex, out error))
                {
                    return false;
                }
                if (!TryValidateProgramMotorIndex(stopMotorIndex, "STOP_MOTOR", out error))
                {
                    return false;
                }
                buffer.Add(stopMotorIndex);
                buffer.Add(0);
                AppendUInt16LE(buffer, 0);
                return true;
            case "SET_MOTOR_DIRECTION":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_SET_MOTOR_DIRECTION, 8);
                if (!TryGetByteParam(model, "motor_index", out byte directionMotorIndex, out error) ||
                    !TryGetByteParam(model, "direction", out byte motorDirection, out error))
                {
                    return false;
                }
                if (!TryValidateProgramMotorIndex(directionMotorIndex, "SET_MOTOR_DIRECTION", out error))
                {
                    return false;
                }
                // TryGetByteParam allows values up to its mask, so this narrows direction to 0 or
                // 1.
                if (motorDirection > 1)
                {
                    error = "SET_MOTOR_DIRECTION direction 必须为 0 或 1";
                    return false;
                }
                buffer.Add(directionMotorIndex);
                buffer.Add(motorDirection);
                AppendUInt16LE(buffer, 0);
                return true;
            case "RUN_INDEXER":
            case "INDEXER_RUN":
                AppendRecordHeader(buffer, PROTO_PROGRAM_OP_RUN_INDEXER, 8);
                // The target parser returns no error text, so the message is set here. The target
                // defaults to M0 and the input to X0.
                if (!TryEncodeProgramIndexerTarget(GetProgramParam(model, "target", "M0"), out byte indexerTargetKind, out byte indexerTargetIndex))
                {
                    error = "RUN_INDEXER target invalid, use M0-M7 or Y0-Y23";
                    return false;
                }
                if (!TryParseProgramXInputIndex(GetProgramParam(model, "input_index", "X0"), out byte indexerInputIndex))
                {
                    error = "RUN_INDEXER input_index invalid, use X0-X39";
                    return false;
                }
                // Payload: target kind, target index, input index and one zero pad byte.
                buffer.Add(indexerTargetKind);
                buffer.Add(indexerTargetIndex);
                buffer.Add(indexerInputIndex);
                buffer.Add(0);
                return true;
            default:
                error = "unsupported op type: " + model.Type;
                return false;
        }
    }

    /// <summary>
    /// The fallback is used only when the key is absent or its value is null. A key that is present
    /// with an empty string returns the empty string, which the numeric parsers then reject. A
    /// missing number becomes zero, but a blank one is an error.
    /// </summary>
    private static string GetProgramParam(ProgramOperationRowModel model, string key, string fallback)
    {
        return model.Parameters.TryGetValue(key, out string? value) ? value ?? fallback : fallback;
    }

    /// <summary>
    /// The text is trimmed and parsed with invariant culture and integer style. On failure the
    /// error names the row type, the key and the trimmed text, for example "DELAY_MS.delay_ms
    /// invalid: abc".
    /// </summary>
    private static bool TryGetUInt32Param(ProgramOperationRowModel model, string key, out uint value, out string error)
    {
        string text = GetProgramParam(model, key, "0").Trim();
        if (uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            error = string.Empty;
            return true;
        }
        error = $"{model.Type}.{key} invalid: {text}";
        return false;
    }

    /// <summary>
    /// A literal number must not have the variable flag bit set, which keeps literal indices and
    /// variable references apart. Text that parses as a variable name instead becomes the flag OR'd
    /// with the variable index.
    /// </summary>
    private static bool TryEncodeProgramPointIndexParam(ProgramOperationRowModel model, string key, out uint value, out string error)
    {
        string text = GetProgramParam(model, key, "0").Trim();
        if (uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            if ((value & ProgramPointIndexVariableFlag) == 0)
            {
                error = string.Empty;
                return true;
            }
            error = $"{model.Type}.{key} out of range: {text}";
            return false;
        }
        if (TryParseProgramVariableIndex(text, out byte variableIndex))
        {
            value = ProgramPointIndexVariableFlag | variableIndex;
            error = string.Empty;
            return true;
        }
        error = $"{model.Type}.{key} invalid: {text}";
        return false;
    }

    /// <summary>
    /// The current-row keywords resolve to the index of the row being encoded, so the jump loops
    /// back to its own row. The checked cast throws OverflowException instead of returning false if
    /// that index is negative. Any other text must be an unsigned number.
    /// </summary>
    private static bool TryGetJumpIfInputTargetRowParam(ProgramOperationRowModel model, int currentRowIndex, out uint value, out string error)
    {
        string text = GetProgramParam(model, "target_row", "0").Trim();
        if (IsProgramCurrentRowTargetText(text))
        {
            value = checked((uint)currentRowIndex);
            error = string.Empty;
            return true;
        }
        if (uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            error = string.Empty;
            return true;
        }
        error = model.Type + ".target_row invalid: " + text;
        return false;
    }

    /// <summary>
    /// The match ignores case and surrounding spaces and accepts four spellings, so "current",
    /// "Self" and " CURRENT_ROW " all count.
    /// </summary>
    private static bool IsProgramCurrentRowTargetText(string text)
    {
        string value = text.Trim();
        return string.Equals(value, ProgramJumpTargetCurrentRowText, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "CURRENT", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "CURRENT_ROW", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, "SELF", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The signed form of the parser, used for offsets and angles. A missing key also falls back to
    /// "0" here.
    /// </summary>
    private static bool TryGetInt32Param(ProgramOperationRowModel model, string key, out int value, out string error)
    {
        string text = GetProgramParam(model, key, "0").Trim();
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            error = string.Empty;
            return true;
        }
        error = $"{model.Type}.{key} invalid: {text}";
        return false;
    }

    /// <summary>
    /// For motor_index, indexer motor target text is tried first, so named motors resolve before
    /// numeric parsing. Numbers are then limited to ProgramPointIndexVariableMask.
    /// </summary>
    private static bool TryGetByteParam(ProgramOperationRowModel model, string key, out byte value, out string error)
    {
        if (string.Equals(key, "motor_index", StringComparison.Ordinal) &&
            TryParseProgramIndexerMotorTarget(GetProgramParam(model, key, "0"), out byte indexerMotorValue))
        {
            value = indexerMotorValue;
            error = string.Empty;
            return true;
        }

        if (TryGetUInt32Param(model, key, out uint rawValue, out error) && rawValue <= ProgramPointIndexVariableMask)
        {
            value = (byte)rawValue;
            return true;
        }

        value = 0;
        // An empty error means the number parsed but was over the mask, so only that case needs an
        // out-of-range message. A parse error from TryGetUInt32Param is kept as it is.
        if (string.IsNullOrEmpty(error))
        {
            error = model.Type + "." + key + " out of range";
        }
        return false;
    }

    /// <summary>
    /// Only Y output text parsed by TryParseProgramYOutputIndex is accepted. On failure the error
    /// gives the valid range from Y_IO_STATUS_COUNT.
    /// </summary>
    private static bool TryEncodeProgramOutputIndexParam(ProgramOperationRowModel model, string key, out uint value, out string error)
    {
        string text = GetProgramParam(model, key, "0").Trim();
        if (TryParseProgramYOutputIndex(text, out byte outputIndex))
        {
            value = outputIndex;
            error = string.Empty;
            return true;
        }
        value = 0;
        error = $"{model.Type}.{key} invalid: {text}, use Y0-Y{Y_IO_STATUS_COUNT - 1}";
        return false;
    }

    /// <summary>
    /// defaultValue lets PICK and PLACE give the IO value different defaults while other callers
    /// keep "0".
    /// </summary>
    private static bool TryEncodeProgramIoValueParam(ProgramOperationRowModel model, string key, out byte value, out string error, string defaultValue = "0")
    {
        string text = GetProgramParam(model, key, defaultValue).Trim();
        if (TryEncodeProgramIoValue(text, out value))
        {
            error = string.Empty;
            return true;
        }
        error = $"{model.Type}.{key} invalid: {text}, use 断开/闭合";
        return false;
    }

    /// <summary>
    /// The system count variable's name is checked first and mapped to its fixed index. Any other
    /// text goes through the normal variable index parser.
    /// </summary>
    private static bool TryGetProgramVariableParam(ProgramOperationRowModel model, string key, out byte value, out string error)
    {
        string text = GetProgramParam(model, key, "0").Trim();
        if (IsProgramSystemCountVariable(text))
        {
            value = ProgramSystemCountVariableIndex;
            error = string.Empty;
            return true;
        }
        if (TryParseProgramVariableIndex(text, out value))
        {
            error = string.Empty;
            return true;
        }
        error = $"{model.Type}.{key} invalid: {text}";
        return false;
    }

    private static bool TryGetHomeAxisMask(ProgramOperationRowModel model, out byte axisMask, out string error)
    {
        // The long names are matched with case kept, unlike the axis and offset-option parsers,
        // which upper-case first. A missing parameter means the all-axes mask.
        string text = GetProgramParam(model, "axis_mask", "GARRIRO_OP_HOME_ALL").Trim();
        axisMask = text switch
        {
            "GARRIRO_OP_HOME_X_ONLY" => PROGRAM_OP_HOME_X_ONLY,
            "GARRIRO_OP_HOME_Y_ONLY" => PROGRAM_OP_HOME_Y_ONLY,
            "GARRIRO_OP_HOME_Z_ONLY" => PROGRAM_OP_HOME_Z_ONLY,
            "GARRIRO_OP_HOME_R_ONLY" => PROGRAM_OP_HOME_R_ONLY,
            "GARRIRO_OP_HOME_XY" => PROGRAM_OP_HOME_XY,
            "GARRIRO_OP_HOME_XZ" => PROGRAM_OP_HOME_XZ,
            "GARRIRO_OP_HOME_YZ" => PROGRAM_OP_HOME_YZ,
            "GARRIRO_OP_HOME_XYZ" => PROGRAM_OP_HOME_XYZ,
            "GARRIRO_OP_HOME_ALL" => PROGRAM_OP_HOME_XYZR,
            _ => (byte)0,
        };
        // A zero from the switch means no name matched, so a literal "0" is let through here as a
        // valid zero mask. Other text then gets one more try as a plain byte number.
        if (axisMask != 0 || text == "0")
        {
            error = string.Empty;
            return true;
        }
        if (byte.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out axisMask))
        {
            error = string.Empty;
            return true;
        }
        error = model.Type + ".axis_mask invalid: " + text;
        return false;
    }

    private static bool TryGetResetAxisParam(ProgramOperationRowModel model, out byte axis, out string error)
    {
        string text = GetProgramParam(model, "axis", "X").Trim();
        // 0xFF marks no match, and the names are compared in upper case, so "x" and
        // "garriro_axis_x" are accepted. A missing axis defaults to X.
        axis = text.Trim().ToUpperInvariant() switch
        {
            "GARRIRO_AXIS_X" or "X" => PROGRAM_AXIS_X,
            "GARRIRO_AXIS_Y" or "Y" => PROGRAM_AXIS_Y,
            "GARRIRO_AXIS_Z" or "Z" => PROGRAM_AXIS_Z,
            "GARRIRO_AXIS_R" or "R" => PROGRAM_AXIS_R,
            _ => 0xFF,
        };
        if (axis != 0xFF)
        {
            error = string.Empty;
            return true;
        }
        // A numeric axis must not be above PROGRAM_AXIS_R. On failure the axis is reset to 0 so
        // the out value is defined.
        if (byte.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out axis) && axis <= PROGRAM_AXIS_R)
        {
            error = string.Empty;
            return true;
        }
        axis = 0;
        error = model.Type + ".axis invalid: " + text + ", use X/Y/Z/R";
        return false;
    }

    private static bool TryEncodeMoveXyzWithOffsetOption(ProgramOperationRowModel model, out byte option, out string error)
    {
        string text = GetProgramParam(model, "offset_option", "XY").Trim();
        // XY is the default, and "X,Y" and "X+Y" are also read as XY. Matching is done in upper
        // case, with 0xFF as the no-match marker.
        option = text.Trim().ToUpperInvariant() switch
        {
            "GARRIRO_OP_MOVE_XYZ_OFFSET_X" or "X" => PROGRAM_OP_MOVE_XYZ_OFFSET_X,
            "GARRIRO_OP_MOVE_XYZ_OFFSET_Y" or "Y" => PROGRAM_OP_MOVE_XYZ_OFFSET_Y,
            "XY" or "X,Y" or "X+Y" or "GARRIRO_OP_MOVE_XYZ_OFFSET_XY" => PROGRAM_OP_MOVE_XYZ_OFFSET_XY,
            _ => 0xFF,
        };
        if (option != 0xFF)
        {
            error = string.Empty;
            return true;
        }
        // A number is accepted only between the X and XY option values inclusive.
        if (byte.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out option) &&
            option >= PROGRAM_OP_MOVE_XYZ_OFFSET_X &&
            option <= PROGRAM_OP_MOVE_XYZ_OFFSET_XY)
        {
            error = string.Empty;
            return true;
        }
        // On failure the option is still set to XY, but false is returned, so callers stop on the
        // error.
        option = PROGRAM_OP_MOVE_XYZ_OFFSET_XY;
        error = model.Type + ".offset_option invalid: " + text + ", use X/Y/XY";
        return false;
    }

    /// <summary>
    /// This turns an option byte back into the short text that the encoder above accepts, so known
    /// values go back and forth unchanged. An unknown byte is shown as its decimal number.
    /// </summary>
    private static string DecodeMoveXyzWithOffsetOption(byte option)
    {
        return option switch
        {
            PROGRAM_OP_MOVE_XYZ_OFFSET_X => "X",
            PROGRAM_OP_MOVE_XYZ_OFFSET_Y => "Y",
            PROGRAM_OP_MOVE_XYZ_OFFSET_XY => "XY",
            _ => option.ToString(CultureInfo.InvariantCulture),
        };
    }
}
