
/*
 * Encodes program slots and the shared point table into binary images, measures their sizes for a
 * usage grid, and moves slot images to and from the MCU over the serial link. A slot image is a
 * little-endian header followed by 4-byte-aligned operation records. The point table is a u32
 * count followed by 16-byte points, checked against axis maxima read from the form. Reads fetch a
 * slot in chunks by offset and parse it record by record into operation models; writes split an
 * image into chunks, and verification reads it back through the same reader and compares bytes.
 * Usage is computed either locally from the grids and stored slots or from sizes read from the
 * MCU, both drawing on _programSlots, _activeProgramIndex and _programPoints.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.IO.Compression;
using System.IO.Ports;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

using Microsoft.VisualBasic;

using OpenCvSharp;
using OpenCvSharp.Dnn;

using Timer = System.Windows.Forms.Timer;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        // 下传任务传输带进度 + 禁用页面操作
        private void SetProgramTransferBusy(bool busy)
        {
            // Returns early when the state is unchanged, so repeated calls neither toggle the
            // controls again nor overwrite the status text. The status message is set only when
            // entering busy mode and shows the active slot as a 1-based number out of
            // ProgramSlotCount.
            if (_programTransferBusy == busy) return;
            _programTransferBusy = busy;
            // Each control is null-checked before use, so this can run before the controls exist.
            // Every group box and MCU button gets the opposite of busy.
            if (groupBoxSelectProgram != null) groupBoxSelectProgram.Enabled = !busy;
            if (groupBoxProgramTypes != null) groupBoxProgramTypes.Enabled = !busy;
            if (groupBoxProgramSequence != null) groupBoxProgramSequence.Enabled = !busy;
            if (groupBoxProgramParams != null) groupBoxProgramParams.Enabled = !busy;
            if (groupBoxProgramPoints != null) groupBoxProgramPoints.Enabled = !busy;
            if (groupBoxProgramPointMatrix != null) groupBoxProgramPointMatrix.Enabled = !busy;
            if (groupBoxProgramJog != null) groupBoxProgramJog.Enabled = !busy;
            if (groupBoxProgramPointActions != null) groupBoxProgramPointActions.Enabled = !busy;
            if (groupBoxProgramOffsets != null) groupBoxProgramOffsets.Enabled = !busy;
            if (btnProgramReadFromMcu != null) btnProgramReadFromMcu.Enabled = !busy;
            if (btnProgramDownloadToMcu != null) btnProgramDownloadToMcu.Enabled = !busy;
            if (btnProgramReadAllFromMcu != null) btnProgramReadAllFromMcu.Enabled = !busy;
            if (btnProgramUsageStatFromMcu != null) btnProgramUsageStatFromMcu.Enabled = !busy;
            if (busy) SetStatus($"任务传输中... 当前槽位 {_activeProgramIndex + 1}/{ProgramSlotCount}");
        }

        private void UpdateProgramUsageMonitor()
        {
            // Point data comes from the grid, or from the stored list when the grid is empty, so
            // the point row reflects edits not yet saved.
            var points = GetProgramPointSnapshotForUsage();
            for (var slotIndex = 0; slotIndex < ProgramSlotCount; slotIndex++)
            {
                // The active slot is rebuilt from the sequence grid so that unsaved edits are
                // measured. The other slots are measured from a clone of their stored model.
                var slot = slotIndex == _activeProgramIndex
                    ? GetActiveProgramSlotSnapshotFromUi()
                    : CloneProgramSlotModel(_programSlots[slotIndex]);
                if (TryBuildProgramSlotUsage(slot, out var programBytes, out var slotError))
                {
                    // A slot that encodes is shown with its local size (header plus records)
                    // against the per-slot limit, and in red when it exceeds that limit. The size
                    // comes without the limit check that TryBuildProgramSlotImage applies, so an
                    // oversize slot still gets a figure.
                    SetProgramUsageGridRow(
                        slotIndex,
                        GetProgramSlotDisplayName(slotIndex),
                        programBytes,
                        ProgramOpSlotMaxImageSize,
                        "本地",
                        programBytes > ProgramOpSlotMaxImageSize ? Color.Red : SystemColors.ControlText);
                }
                else
                {
                    // An encoding failure shows zero bytes, puts the error text where the source
                    // label would go, and is drawn in red.
                    SetProgramUsageGridRow(slotIndex, GetProgramSlotDisplayName(slotIndex), 0, ProgramOpSlotMaxImageSize, slotError, Color.Red);
                }
            }

            if (TryBuildPointTableUsage(points, out var pointTableBytes, out var pointError))
            {
                // The same local size fills both byte columns, since no MCU figure exists in local
                // mode.
                SetPointUsageGridRow(
                    pointTableBytes,
                    pointTableBytes,
                    ProgramPointTableMaxImageSize,
                    "本地",
                    pointTableBytes > ProgramPointTableMaxImageSize ? Color.Red : SystemColors.ControlText);
            }
            else
            {
                SetPointUsageGridRow(0, 0, ProgramPointTableMaxImageSize, pointError, Color.Red);
            }
            // The total label stays empty in local mode; UpdateProgramUsageMonitorFromMcu is what
            // fills it.
            lblProgramUsageTotal.Text = string.Empty;
        }

        private bool UpdateProgramUsageMonitorFromMcu()
        {
            // Busy mode is entered before the connection check. The finally block leaves busy mode
            // on every return path, including the early not-connected return.
            SetProgramTransferBusy(true);
            try
            {
                // All three conditions must hold: a serial object exists, its port is open and it
                // reports connected.
                if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
                {
                    MessageBox.Show("机器未连接，无法从MCU统计任务空间");
                    SetStatus("MCU任务空间统计失败: 机器未连接");
                    return false;
                }

                // The totals count only slots whose raw image bytes were read. Each size is the
                // raw image length read from the MCU, header included.
                var usedTaskBytes = 0;
                var validSlotCount = 0;
                var emptySlotCount = 0;
                for (var slotIndex = 0; slotIndex < ProgramSlotCount; slotIndex++)
                {
                    SetStatus($"MCU任务空间统计: {GetProgramSlotStatusName(slotIndex)}");
                    // Any read failure is counted and shown as not downloaded, whether it is a
                    // timeout, a protocol error or an empty slot, and the error text is discarded.
                    if (TryReadProgramSlotImageBytes(slotIndex, out var image, out _))
                    {
                        var programBytes = image.Length;
                        usedTaskBytes += programBytes;
                        validSlotCount++;
                        SetProgramUsageGridRow(
                            slotIndex,
                            GetProgramSlotDisplayName(slotIndex),
                            programBytes,
                            ProgramOpSlotMaxImageSize,
                            "MCU",
                            programBytes > ProgramOpSlotMaxImageSize ? Color.Red : SystemColors.ControlText);
                    }
                    else
                    {
                        emptySlotCount++;
                        SetProgramUsageGridRow(slotIndex, GetProgramSlotDisplayName(slotIndex), 0, ProgramOpSlotMaxImageSize, "未下载", SystemColors.ControlText);
                    }
                }

                // The local point table is built only to compare its size with the MCU copy. If it
                // cannot be built, for example because the axis maxima are invalid, no comparison
                // is made.
                var localPoints = GetProgramPointSnapshotForUsage();
                var hasLocalPointTable = TryBuildPointTableUsage(localPoints, out var pointTableBytes, out _);
                var mcuPointTableBytes = 0;
                if (TryReadGlobalPointTableImageBytes(out var pointImage, out _))
                {
                    mcuPointTableBytes = pointImage.Length;
                    // Only byte counts are compared. With 10 local points the local table is 4 +
                    // 10 × 16 = 164 bytes, so an MCU table of 132 bytes (8 points) marks the row
                    // as not synced and draws it in red.
                    var pointTableChanged = hasLocalPointTable && mcuPointTableBytes != pointTableBytes;
                    var pointColor = mcuPointTableBytes > ProgramPointTableMaxImageSize || pointTableChanged
                        ? Color.Red
                        : SystemColors.ControlText;
                    // The first column shows the local size when a local table exists; otherwise
                    // it shows the MCU size.
                    SetPointUsageGridRow(
                        hasLocalPointTable ? pointTableBytes : mcuPointTableBytes,
                        mcuPointTableBytes,
                        ProgramPointTableMaxImageSize,
                        pointTableChanged ? "未同步" : "MCU",
                        pointColor);
                }
                else
                {
                    // When the MCU read fails, the MCU column shows 0 and the row is drawn in red,
                    // whatever the local state.
                    SetPointUsageGridRow(
                        hasLocalPointTable ? pointTableBytes : 0,
                        0,
                        ProgramPointTableMaxImageSize,
                        "MCU读取失败",
                        Color.Red);
                }
                lblProgramUsageTotal.ForeColor = SystemColors.ControlText;
                // Used space is the task bytes plus the MCU point-table bytes, and a failed point
                // read adds 0. The unsynced note appears under the same size condition as the grid
                // row, so after a failed read any non-empty local table is reported as unsynced.
                lblProgramUsageTotal.Text = hasLocalPointTable && mcuPointTableBytes != pointTableBytes
                    ? $"MCU已用：{usedTaskBytes + mcuPointTableBytes} 字节，任务 {usedTaskBytes} 字节，点表 {mcuPointTableBytes} 字节；本地点表 {pointTableBytes} 字节未同步"
                    : $"MCU已用：{usedTaskBytes + mcuPointTableBytes} 字节，任务 {usedTaskBytes} 字节，点表 {mcuPointTableBytes} 字节";
                SetStatus($"MCU任务空间统计完成: 有效任务 {validSlotCount}，未下载 {emptySlotCount}");
                return true;
            }
            finally
            {
                SetProgramTransferBusy(false);
            }
        }

        private ProgramSlotModel GetActiveProgramSlotSnapshotFromUi()
        {
            // The snapshot keeps the stored slot name but takes its operations from the sequence
            // grid rows, skipping the new-row placeholder. It is then normalized so it is measured
            // the same way as a stored slot.
            var slot = new ProgramSlotModel { Name = _programSlots[_activeProgramIndex].Name };
            foreach (DataGridViewRow row in dgvProgramSequence.Rows)
            {
                if (row.IsNewRow) continue;
                slot.Operations.Add(CloneProgramOperationModel(GetProgramOperationModel(row)));
            }
            NormalizeProgramSlotModel(slot);
            return slot;
        }

        private List<ProgramPointFileItem> GetProgramPointSnapshotFromUi()
        {
            // Labels that convert to null become empty strings, and coordinate cells are converted
            // by ParseProgramPointCell.
            var points = new List<ProgramPointFileItem>();
            foreach (DataGridViewRow row in dgvProgramPoints.Rows)
            {
                if (row.IsNewRow) continue;
                points.Add(new ProgramPointFileItem
                {
                    Label = Convert.ToString(row.Cells[colProgramPointLabel.Name].Value, CultureInfo.InvariantCulture) ?? string.Empty,
                    X = ParseProgramPointCell(row.Cells[colProgramPointX.Name].Value),
                    Y = ParseProgramPointCell(row.Cells[colProgramPointY.Name].Value),
                    Z = ParseProgramPointCell(row.Cells[colProgramPointZ.Name].Value),
                    R = ParseProgramPointCell(row.Cells[colProgramPointR.Name].Value)
                });
            }
            return points;
        }

        private List<ProgramPointFileItem> GetProgramPointSnapshotForUsage()
        {
            // Any cell edit in progress is committed first, so a value still being typed is
            // included.
            CommitProgramGridEdit(dgvProgramPoints);
            var gridPoints = GetProgramPointSnapshotFromUi();
            // The grid wins whenever it has rows. The stored _programPoints list is used only when
            // the grid is empty and the stored list is not, and if both are empty the empty grid
            // list is returned.
            if (gridPoints.Count > 0 || _programPoints.Count == 0) return gridPoints;

            // Each stored point is projected into a new item, with a null label replaced by an
            // empty string.
            return _programPoints.Select(p => new ProgramPointFileItem
            {
                Label = p.Label ?? string.Empty,
                X = p.X,
                Y = p.Y,
                Z = p.Z,
                R = p.R
            }).ToList();
        }

        private static ProgramSlotModel CloneProgramSlotModel(ProgramSlotModel source)
        {
            // The clone takes the source name and one CloneProgramOperationModel result per
            // operation; no other member of the source is read.
            var clone = new ProgramSlotModel { Name = source.Name };
            foreach (var operation in source.Operations) clone.Operations.Add(CloneProgramOperationModel(operation));
            return clone;
        }

        private bool TryBuildProgramSlotUsage(ProgramSlotModel slot, out int programBytes, out string error)
        {
            // Encodes the slot the same way TryBuildProgramSlotImage does, into a throwaway list,
            // only to learn its size. The caller's slot is cloned first so that normalization
            // leaves it unchanged.
            var program = new List<byte>();
            var normalized = CloneProgramSlotModel(slot);
            NormalizeProgramSlotModel(normalized);
            for (var i = 0; i < normalized.Operations.Count; i++)
            {
                // Encoding stops at the first operation that fails. Its index is passed along so
                // the error can name the record.
                if (!TryAppendProgramOperationRecord(program, normalized.Operations[i], i, out error))
                {
                    programBytes = 0;
                    return false;
                }
            }

            // The reported size is the header plus the records; three 8-byte records give
            // ProgramOpFlashHeaderSize + 24. No limit is checked here.
            programBytes = ProgramOpFlashHeaderSize + program.Count;
            error = string.Empty;
            return true;
        }

        private bool TryBuildPointTableUsage(
            IReadOnlyList<ProgramPointFileItem> points,
            out int pointTableBytes,
            out string error)
        {
            // The points are copied into a temporary slot because TryAppendProgramPointTable reads
            // them from a ProgramSlotModel. The result is a bare table with no image header.
            var slot = new ProgramSlotModel
            {
                Points = points.Select(p => new ProgramPointFileItem
                {
                    Label = p.Label ?? string.Empty,
                    X = p.X,
                    Y = p.Y,
                    Z = p.Z,
                    R = p.R
                }).ToList()
            };
            var table = new List<byte>();
            if (!TryAppendProgramPointTable(table, slot, out error))
            {
                pointTableBytes = 0;
                return false;
            }

            // The size is 4 bytes of count plus 16 bytes per point, so 5 points give 84 bytes.
            pointTableBytes = table.Count;
            error = string.Empty;
            return true;
        }

        private bool TryReadProgramPointAxisMax(out uint maxX, out uint maxY, out uint maxZ, out uint maxR, out string error)
        {
            maxX = 0;
            maxY = 0;
            maxZ = 0;
            maxR = 0;
            error = string.Empty;

            // Only the X, Y and Z text boxes are read. R has no field, and its maximum stays 0 on
            // every path.
            if (txtAxisMaxX == null || txtAxisMaxY == null || txtAxisMaxZ == null)
            {
                error = "XYZ轴最大脉冲控件未初始化";
                return false;
            }

            var xText = txtAxisMaxX.Text.Trim();
            var yText = txtAxisMaxY.Text.Trim();
            var zText = txtAxisMaxZ.Text.Trim();
            // If all three fields are blank, the default axis maxima are used. If only some are
            // blank, the empty ones fail to parse and the whole read fails.
            if (xText.Length == 0 && yText.Length == 0 && zText.Length == 0)
            {
                maxX = DefaultAxisMaxX;
                maxY = DefaultAxisMaxY;
                maxZ = DefaultAxisMaxZ;
                maxR = 0;
                return true;
            }

            // Each value must parse as an unsigned integer and must not be zero. Negative numbers,
            // decimals and 0 all fail, and the first failure rejects the whole set.
            if (!uint.TryParse(xText, out maxX) || maxX == 0 ||
                !uint.TryParse(yText, out maxY) || maxY == 0 ||
                !uint.TryParse(zText, out maxZ) || maxZ == 0)
            {
                error = "XYZ轴最大脉冲必须是大于 0 的整数";
                return false;
            }

            maxR = 0;

            return true;
        }

        private bool TryValidateProgramPointCoordinates(int x, int y, int z, int r, int pointIndex, out string error)
        {
            // The axis maxima are read from the text boxes on every call, and the checks are then
            // delegated to the static overload.
            if (!TryReadProgramPointAxisMax(out var maxX, out var maxY, out var maxZ, out var maxR, out error))
            {
                return false;
            }

            return TryValidateProgramPointCoordinates(x, y, z, r, pointIndex, maxX, maxY, maxZ, maxR, out error);
        }

        private static bool TryValidateProgramPointCoordinates(
            int x,
            int y,
            int z,
            int r,
            int pointIndex,
            uint maxX,
            uint maxY,
            uint maxZ,
            uint maxR,
            out string error)
        {
            // A non-negative pointIndex names a 1-based table row, and a negative one gives a
            // generic point label.
            var name = pointIndex >= 0 ? $"点表第 {pointIndex + 1} 行" : "点位";
            // Negative values are rejected first, which also makes the unsigned casts below exact.
            if (x < 0 || y < 0 || z < 0 || r < 0)
            {
                error = $"{name}坐标不能为负数: X={x}, Y={y}, Z={z}, R={r}";
                return false;
            }

            // Only X, Y and Z are compared with their maxima, and R only has to be non-negative. A
            // coordinate equal to its maximum passes.
            if ((uint)x > maxX || (uint)y > maxY || (uint)z > maxZ)
            {
                error = $"{name}坐标超过轴最大脉冲: X={x}/{maxX}, Y={y}/{maxY}, Z={z}/{maxZ}";
                return false;
            }

            error = string.Empty;
            return true;
        }

        private bool TryBuildGlobalPointTableImage(out byte[] image, out string error)
        {
            // Grid edits are saved into _programPoints first, so the image is built from the
            // current grid contents.
            SaveProgramPointsFromUi();
            var slot = new ProgramSlotModel
            {
                Points = _programPoints.Select(p => new ProgramPointFileItem
                {
                    Label = p.Label ?? string.Empty,
                    X = p.X,
                    Y = p.Y,
                    Z = p.Z,
                    R = p.R
                }).ToList()
            };
            var table = new List<byte>();
            // The count, the axis maxima and each point's range are checked while appending, and
            // any failure leaves an empty image.
            if (!TryAppendProgramPointTable(table, slot, out error))
            {
                image = Array.Empty<byte>();
                return false;
            }
            // Unlike the usage calculation, this image is also held to the point-table size limit;
            // a table exactly at the limit is accepted.
            if (table.Count > ProgramPointTableMaxImageSize)
            {
                image = Array.Empty<byte>();
                error = $"point table too large ({table.Count}/{ProgramPointTableMaxImageSize})";
                return false;
            }

            image = table.ToArray();
            error = string.Empty;
            return true;
        }

        private bool TryBuildProgramSlotImage(ProgramSlotModel slot, out byte[] image, out string error)
        {
            var program = new List<byte>();
            // Only the operations are copied into the temporary model, because the slot name is
            // not part of the image. The caller's model is left unnormalized.
            var normalized = new ProgramSlotModel
            {
                Operations = slot.Operations.Select(CloneProgramOperationModel).ToList()
            };
            NormalizeProgramSlotModel(normalized);
            for (var i = 0; i < normalized.Operations.Count; i++)
            {
                if (!TryAppendProgramOperationRecord(program, normalized.Operations[i], i, out error))
                {
                    image = Array.Empty<byte>();
                    return false;
                }
            }

            // The limit counts the header as well, the same sum TryBuildProgramSlotUsage reports,
            // so the local usage figure and this limit agree.
            var slotSize = ProgramOpFlashHeaderSize + program.Count;
            // An image exactly at the limit is accepted.
            if (slotSize > ProgramOpSlotMaxImageSize)
            {
                image = Array.Empty<byte>();
                error = $"image too large ({slotSize}/{ProgramOpSlotMaxImageSize})";
                return false;
            }

            // The capacity is set to the final size, header included, so the list does not grow
            // while the fields are appended.
            var buffer = new List<byte>(slotSize);
            // The header is magic (u32), version 1 (u16), header size 20 (u16), program length
            // (u32) and two zero u32 words, all little-endian. TryParseProgramSlotImage rejects
            // any version other than 1.
            AppendUInt32LE(buffer, ProgramOpFlashMagic);
            AppendUInt16LE(buffer, ProgramOpFlashVersion);
            AppendUInt16LE(buffer, ProgramOpFlashHeaderSize);
            AppendUInt32LE(buffer, (uint)program.Count);
            AppendUInt32LE(buffer, 0u);
            AppendUInt32LE(buffer, 0u);
            buffer.AddRange(program);
            image = buffer.ToArray();
            error = string.Empty;
            return true;
        }

        private bool TryReadProgramSlotImage(int slotIndex, out ProgramSlotModel slot, out string error)
        {
            // On failure the out slot is still a default model and is never null.
            if (!TryReadProgramSlotImageBytes(slotIndex, out var image, out error))
            {
                slot = CreateDefaultProgramSlotModel();
                return false;
            }

            // Bytes that were read successfully can still fail header or record parsing.
            return TryParseProgramSlotImage(image, out slot, out error);
        }

        private bool TryReadProgramSlotImageWithRetry(int slotIndex, out ProgramSlotModel slot, out string error)
        {
            // At most two reads are attempted. A failed first attempt pauses 80 ms, blocking the
            // calling thread, before the second. Parse failures are retried as well as read
            // failures.
            const int attempts = 2;
            error = string.Empty;
            for (var attempt = 1; attempt <= attempts; attempt++)
            {
                if (TryReadProgramSlotImage(slotIndex, out slot, out error))
                {
                    return true;
                }

                if (attempt < attempts)
                {
                    // With two attempts, the status shows retry 2/2.
                    SetStatus($"{GetProgramSlotStatusName(slotIndex)}未读到内容，正在重试 {attempt + 1}/{attempts}");
                    Thread.Sleep(80);
                }
            }

            // The error from the last attempt is returned together with a default model.
            slot = CreateDefaultProgramSlotModel();
            return false;
        }

        private bool TryReadProgramSlotImageBytes(int slotIndex, out byte[] image, out string error)
        {
            // Bytes accumulate chunk by chunk. The first response fixes imageSize, and every later
            // response must report the same size.
            var buffer = new List<byte>(ProgramOpSlotMaxImageSize);
            int imageSize = -1;
            var offset = 0;

            while (true)
            {
                // Each request asks for the next offset with the read chunk limit, and the device
                // decides how many bytes it returns.
                if (!TryRequestProgramSlotChunk(slotIndex, offset, ProgramOpReadChunkDataMaxLen, out var payload, out error))
                {
                    image = Array.Empty<byte>();
                    return false;
                }

                // A response starts with a 7-byte header, followed by the data. The header holds a
                // leading byte that must be 8, as in the request, then the slot, then the size and
                // the offset as big-endian 16-bit values, then the data length.
                if (payload.Length < 7 || payload[0] != 8)
                {
                    image = Array.Empty<byte>();
                    error = "invalid slot image response";
                    return false;
                }

                var responseSlot = payload[1];
                var responseSize = (payload[2] << 8) | payload[3];
                var responseOffset = (payload[4] << 8) | payload[5];
                var responseDataLen = payload[6];
                if (responseSlot != slotIndex)
                {
                    image = Array.Empty<byte>();
                    error = $"slot mismatch: {responseSlot}";
                    return false;
                }
                // A size of zero is treated as invalid, so an empty slot reads as a failure.
                if (responseSize <= 0 || responseSize > ProgramOpSlotMaxImageSize)
                {
                    image = Array.Empty<byte>();
                    error = $"invalid image size: {responseSize}";
                    return false;
                }
                // The device must answer at the offset that was requested; chunks that arrive out
                // of order are rejected, not reordered.
                if (responseOffset != offset)
                {
                    image = Array.Empty<byte>();
                    error = $"invalid image offset: {responseOffset}";
                    return false;
                }
                // The payload length must match the declared data length exactly, and the chunk
                // must not run past the image end. With size 300 and offset 256, a length of 44 is
                // accepted and ends the read, while 45 is rejected.
                if (payload.Length != 7 + responseDataLen || responseOffset + responseDataLen > responseSize)
                {
                    image = Array.Empty<byte>();
                    error = "invalid image chunk";
                    return false;
                }

                if (imageSize < 0)
                {
                    imageSize = responseSize;
                }
                else if (imageSize != responseSize)
                {
                    image = Array.Empty<byte>();
                    error = "image size changed during read";
                    return false;
                }

                for (var i = 0; i < responseDataLen; i++)
                {
                    buffer.Add(payload[7 + i]);
                }

                // The loop ends once offset reaches imageSize.
                offset += responseDataLen;
                if (offset >= imageSize) break;
                // A zero-length chunk before the end would request the same offset forever, so it
                // ends the read with an error.
                if (responseDataLen == 0)
                {
                    image = Array.Empty<byte>();
                    error = "empty chunk before image end";
                    return false;
                }
            }

            image = buffer.ToArray();
            error = string.Empty;
            return true;
        }

        private bool TryRequestProgramSlotChunk(int slotIndex, int offset, int requestLen, out byte[] payload, out string error)
        {
            // The request is five bytes: the leading byte 8, the slot index, the offset as a
            // big-endian high and low byte, and the requested length. The casts truncate the slot
            // and the length to 8 bits and the offset to 16 bits.
            var packet = new byte[]
            {
                8,
                (byte)slotIndex,
                (byte)((offset >> 8) & 0xFF),
                (byte)(offset & 0xFF),
                (byte)requestLen
            };
            // Waits with CMD_TIMEOUT_SET_CONFIG_MS rather than the CMD_TIMEOUT_MS used when
            // sending chunks.
            if (!serial.SendCommandSync(PROTO_GET_PROGRAM_OP, packet, CMD_TIMEOUT_SET_CONFIG_MS))
            {
                payload = Array.Empty<byte>();
                error = "request failed";
                return false;
            }

            // On success the payload is the serial layer's last result payload; the caller checks
            // what it contains.
            payload = serial.GetLastResultPayloadSnapshot();
            error = string.Empty;
            return true;
        }

        private bool TryAppendProgramPointTable(List<byte> buffer, ProgramSlotModel slot, out string error)
        {
            error = string.Empty;
            // The count is limited to 255 before any bytes are written, so an oversized table
            // leaves the buffer untouched.
            if (slot.Points.Count > 255)
            {
                error = $"too many points ({slot.Points.Count}/255)";
                return false;
            }

            // The axis maxima are read once and reused for every point.
            if (!TryReadProgramPointAxisMax(out var maxX, out var maxY, out var maxZ, out var maxR, out error))
            {
                return false;
            }

            // The layout is the point count as a little-endian u32, then X, Y, Z and R as
            // little-endian u32 values, 16 bytes per point. A point that fails validation leaves a
            // partial table in the buffer, and every caller here then discards that buffer.
            AppendUInt32LE(buffer, (uint)slot.Points.Count);
            for (var i = 0; i < slot.Points.Count; i++)
            {
                var point = slot.Points[i];
                if (!TryValidateProgramPointCoordinates(point.X, point.Y, point.Z, point.R, i, maxX, maxY, maxZ, maxR, out error))
                {
                    return false;
                }

                AppendUInt32LE(buffer, (uint)point.X);
                AppendUInt32LE(buffer, (uint)point.Y);
                AppendUInt32LE(buffer, (uint)point.Z);
                AppendUInt32LE(buffer, (uint)point.R);
            }
            return true;
        }

        private bool TryParseProgramSlotImage(byte[] image, out ProgramSlotModel slot, out string error)
        {
            slot = CreateDefaultProgramSlotModel();
            error = string.Empty;
            // Header fields are read from fixed offsets: the magic at 0, the version at 4, the
            // header size at 6 and the program length at 8.
            if (image.Length < ProgramOpFlashHeaderSize)
            {
                error = "image too small";
                return false;
            }

            var magic = ParseUInt32Le(image, 0);
            var version = ParseUInt16Le(image, 4);
            var headerSize = ParseUInt16Le(image, 6);
            var programSize = ParseUInt32Le(image, 8);
            if (magic != ProgramOpFlashMagic)
            {
                error = $"invalid magic: 0x{magic:X8}";
                return false;
            }
            if (version != ProgramOpFlashVersion)
            {
                error = $"unsupported version: {version}";
                return false;
            }
            // A header larger than expected is accepted. Records start at the header size stated
            // in the image, so any extra header bytes are skipped.
            if (headerSize < ProgramOpFlashHeaderSize)
            {
                error = $"invalid header size: {headerSize}";
                return false;
            }
            // The sum is computed as a long so a huge program length cannot wrap. Bytes after the
            // header and program are ignored.
            if ((long)headerSize + programSize > image.Length)
            {
                error = "image length mismatch";
                return false;
            }

            // Operations and points are cleared before parsing so that only records from this
            // image end up in the model; the image carries no point data.
            slot.Operations.Clear();
            slot.Points.Clear();

            // A parse failure returns false with a partly filled model.
            if (!TryParseProgramOperations(image, headerSize, programSize, slot.Operations, out error))
            {
                return false;
            }

            NormalizeProgramSlotModel(slot);
            return true;
        }

        private bool TryParseProgramOperations(byte[] image, int startOffset, uint programSize, List<ProgramOperationRowModel> operations, out string error)
        {
            // The caller has already checked that startOffset plus programSize fits inside the
            // image, so end is a valid bound.
            var pos = startOffset;
            var end = startOffset + (int)programSize;
            var opIndex = 0;
            error = string.Empty;
            while (pos < end)
            {
                // Each record starts with an opcode byte and a size byte, and at least 4 bytes
                // must remain before the size is read.
                if (pos + 4 > end)
                {
                    error = $"第{opIndex}条指令头不完整, offset={pos}";
                    return false;
                }

                var opCode = image[pos];
                var recordSize = image[pos + 1];
                // A size must be at least 4, a multiple of 4, and must end within the program. A
                // size of 10 fails because 10 & 3 is 2, and a size of 12 at offset 8 with end 16
                // fails because 20 exceeds 16.
                if (recordSize < 4 || (recordSize & 0x03) != 0 || pos + recordSize > end)
                {
                    error = $"第{opIndex}条指令长度无效: opcode=0x{opCode:X2}, size={recordSize}, offset={pos}";
                    return false;
                }

                // The per-opcode minimum rejects unknown opcodes, whose minimum is 0, and records
                // too short for their fields, all before any field parser runs.
                var minimumRecordSize = GetProgramOperationMinimumRecordSize(opCode, recordSize);
                if (minimumRecordSize <= 0)
                {
                    error = $"第{opIndex}条指令不支持: opcode=0x{opCode:X2}, offset={pos}";
                    return false;
                }
                if (recordSize < minimumRecordSize)
                {
                    error = $"第{opIndex}条指令长度过短: opcode=0x{opCode:X2}, size={recordSize}, need>={minimumRecordSize}, offset={pos}";
                    return false;
                }

                ProgramOperationRowModel? operation;
                try
                {
                    // Each parser reads its fields from the record at pos. Several also take
                    // recordSize because they accept more than one record length.
                    operation = opCode switch
                    {
                        PROTO_PROGRAM_OP_END => CreateDefaultProgramOperationModel("END"),
                        PROTO_PROGRAM_OP_IO_WRITE => ParseIoWriteRecord(image, pos),
                        PROTO_PROGRAM_OP_DELAY_MS => ParseDelayRecord(image, pos),
                        PROTO_PROGRAM_OP_MOVE_POINT_ID => ParseMovePointIdRecord(image, pos),
                        PROTO_PROGRAM_OP_MOVE_XYZ => ParseMoveXyzRecord(image, pos),
                        PROTO_PROGRAM_OP_MOVE_RELATIVE => ParseMoveRelativeRecord(image, pos, recordSize),
                        PROTO_PROGRAM_OP_HOME_AXIS => ParseHomeRecord(image, pos),
                        PROTO_PROGRAM_OP_SET_SPEED_HZ => ParseSetSpeedHzRecord(image, pos, recordSize),
                        PROTO_PROGRAM_OP_REQUEST_ROI_OFFSET => ParseRoiOffsetRequestRecord(image, pos),
                        PROTO_PROGRAM_OP_JUMP => ParseJumpRecord(image, pos),
                        PROTO_PROGRAM_OP_JUMP_IF_INPUT => ParseJumpIfInputRecord(image, pos, opIndex),
                        PROTO_PROGRAM_OP_SET_VAR => ParseSetVarRecord(image, pos),
                        PROTO_PROGRAM_OP_RUN_MOTOR => ParseMotorRunRecord(image, pos, recordSize),
                        PROTO_PROGRAM_OP_STOP_MOTOR => ParseMotorStopRecord(image, pos),
                        PROTO_PROGRAM_OP_SET_MOTOR_DIRECTION => ParseSetMotorDirectionRecord(image, pos),
                        PROTO_PROGRAM_OP_RUN_INDEXER => ParseIndexerRunRecord(image, pos),
                        16 => ParseLegacySetTaskFlagRecord(image, pos),
                        PROTO_PROGRAM_OP_ARC_XY => ParseArcXyRecord(image, pos),
                        PROTO_PROGRAM_OP_ELLIPSE_XY => ParseEllipseXyRecord(image, pos),
                        PROTO_PROGRAM_OP_PICK_PLACE => ParsePickPlaceRecord(image, pos, recordSize),
                        PROTO_PROGRAM_OP_TEST_PRECISION => ParseTestPrecisionRecord(image, pos, recordSize),
                        PROTO_PROGRAM_OP_RESET_AXIS => ParseResetAxisRecord(image, pos),
                        PROTO_PROGRAM_OP_OFFSET_COMPENSATION => ParseOffsetCompensationRecord(image, pos),
                        PROTO_PROGRAM_OP_PICK => ParsePickOrPlaceRecord(image, pos, recordSize, "PICK"),
                        PROTO_PROGRAM_OP_PLACE => ParsePickOrPlaceRecord(image, pos, recordSize, "PLACE"),
                        PROTO_PROGRAM_OP_SET_MOTOR_SPEED => ParseSetMotorSpeedRecord(image, pos),
                        PROTO_PROGRAM_OP_MOVE_XYZ_WITH_OFFSET => ParseMoveXyzWithOffsetRecord(image, pos),
                        _ => null
                    };
                }
                catch (Exception ex) when (ex is IndexOutOfRangeException or ArgumentOutOfRangeException)
                {
                    // An index error thrown by a parser becomes a parse error naming the record
                    // instead of propagating.
                    error = $"第{opIndex}条指令解析越界: opcode=0x{opCode:X2}, size={recordSize}, offset={pos}, {ex.Message}";
                    return false;
                }
                // An opcode that has a minimum size but no parser here still produces the
                // unsupported error.
                if (operation == null)
                {
                    error = $"第{opIndex}条指令不支持: opcode=0x{opCode:X2}, offset={pos}";
                    return false;
                }

                operations.Add(operation);
                // pos advances by the record's own size, so any bytes beyond the fields a parser
                // reads are skipped.
                pos += recordSize;
                opIndex++;
            }

            return true;
        }

        private static int GetProgramOperationMinimumRecordSize(byte opCode, int recordSize)
        {
            // This gives the minimum record size in bytes per opcode, with 0 marking an
            // unsupported opcode. Because sizes are multiples of 4, RUN_MOTOR accepts 8, or 12 and
            // up, but rejects 4. MOVE_RELATIVE accepts 12, or 16 and up. PICK_PLACE below 28 falls
            // back to 8.
            return opCode switch
            {
                PROTO_PROGRAM_OP_END => 4,
                PROTO_PROGRAM_OP_IO_WRITE => 8,
                PROTO_PROGRAM_OP_DELAY_MS => 8,
                PROTO_PROGRAM_OP_MOVE_POINT_ID => 8,
                PROTO_PROGRAM_OP_MOVE_XYZ => 16,
                PROTO_PROGRAM_OP_MOVE_RELATIVE => recordSize >= 16 ? 16 : 12,
                PROTO_PROGRAM_OP_HOME_AXIS => 8,
                PROTO_PROGRAM_OP_SET_SPEED_HZ => 8,
                PROTO_PROGRAM_OP_REQUEST_ROI_OFFSET => 8,
                PROTO_PROGRAM_OP_JUMP => 8,
                PROTO_PROGRAM_OP_JUMP_IF_INPUT => 16,
                PROTO_PROGRAM_OP_SET_VAR => 12,
                PROTO_PROGRAM_OP_RUN_MOTOR => recordSize >= 12 ? 12 : (recordSize == 8 ? 8 : 0),
                PROTO_PROGRAM_OP_STOP_MOTOR => 8,
                PROTO_PROGRAM_OP_SET_MOTOR_DIRECTION => 8,
                PROTO_PROGRAM_OP_RUN_INDEXER => 8,
                16 => 8,
                PROTO_PROGRAM_OP_ARC_XY => 28,
                PROTO_PROGRAM_OP_ELLIPSE_XY => 32,
                PROTO_PROGRAM_OP_PICK_PLACE => recordSize >= 28 ? 28 : 8,
                PROTO_PROGRAM_OP_TEST_PRECISION => recordSize >= 8 ? 8 : 4,
                PROTO_PROGRAM_OP_RESET_AXIS => 8,
                PROTO_PROGRAM_OP_OFFSET_COMPENSATION => 12,
                PROTO_PROGRAM_OP_PICK => 20,
                PROTO_PROGRAM_OP_PLACE => 20,
                PROTO_PROGRAM_OP_SET_MOTOR_SPEED => 12,
                PROTO_PROGRAM_OP_MOVE_XYZ_WITH_OFFSET => 16,
                _ => 0
            };
        }

        private static bool TryParseProgramPointTable(byte[] image, int startOffset, uint pointTableSize, List<ProgramPointFileItem> points, out string error)
        {
            error = string.Empty;
            // A size of zero means there is no table, and the call succeeds without adding points.
            if (pointTableSize == 0) return true;
            // A size of 1 to 3 bytes, or a table that runs past the image, is rejected.
            if (pointTableSize < 4 || startOffset + (long)pointTableSize > image.Length)
            {
                error = "invalid point table size";
                return false;
            }

            var pointCount = ParseUInt32Le(image, startOffset);
            int pointStride;
            // The stride is inferred from the total size: 16 bytes per point with R, or 12
            // without. For 3 points, 52 bytes gives stride 16, while 40 bytes gives stride 12 with
            // R set to 0. With zero points both sizes match, and 16 is chosen.
            if (pointTableSize == 4 + pointCount * 16u)
            {
                pointStride = 16;
            }
            else if (pointTableSize == 4 + pointCount * 12u)
            {
                pointStride = 12;
            }
            else
            {
                error = "point table size mismatch";
                return false;
            }

            var pos = startOffset + 4;
            for (uint i = 0; i < pointCount; i++)
            {
                // Each value is read as a u32 and cast to int. No label is read from the table.
                points.Add(new ProgramPointFileItem
                {
                    X = (int)ParseUInt32Le(image, pos + 0),
                    Y = (int)ParseUInt32Le(image, pos + 4),
                    Z = (int)ParseUInt32Le(image, pos + 8),
                    R = pointStride >= 16 ? (int)ParseUInt32Le(image, pos + 12) : 0
                });
                pos += pointStride;
            }

            return true;
        }

        private bool TrySendProgramSlotImage(int slotIndex, byte[] image)
        {
            // The chunk count is a ceiling division. A 250-byte image with a 100-byte chunk limit
            // gives (250 + 99) / 100 = 3 chunks at offsets 0, 100 and 200, the last holding 50
            // bytes. An empty image yields no chunks and returns true without sending anything.
            var chunkCount = (image.Length + ProgramOpChunkDataMaxLen - 1) / ProgramOpChunkDataMaxLen;

            for (var chunkIndex = 0; chunkIndex < chunkCount; chunkIndex++)
            {
                var offset = chunkIndex * ProgramOpChunkDataMaxLen;
                var remain = Math.Min(ProgramOpChunkDataMaxLen, image.Length - offset);
                // Each packet has a 9-byte header, followed by the data. The header holds the
                // leading byte 8, the chunk count, the chunk index and the slot, then the total
                // length and the offset as big-endian 16-bit values, then the data length. The
                // count, index and data length are single bytes.
                var packet = new byte[9 + remain];
                var pos = 0;
                packet[pos++] = 8;
                packet[pos++] = (byte)chunkCount;
                packet[pos++] = (byte)chunkIndex;
                packet[pos++] = (byte)slotIndex;
                packet[pos++] = (byte)((image.Length >> 8) & 0xFF);
                packet[pos++] = (byte)(image.Length & 0xFF);
                packet[pos++] = (byte)((offset >> 8) & 0xFF);
                packet[pos++] = (byte)(offset & 0xFF);
                packet[pos++] = (byte)remain;
                Buffer.BlockCopy(image, offset, packet, pos, remain);
                // Chunks are sent in order, and the first failed send ends the transfer with
                // false; nothing here retries.
                if (!serial.SendCommandSync(PROTO_SET_PROGRAM_OP, packet, CMD_TIMEOUT_MS))
                {
                    return false;
                }
            }

            return true;
        }

        private bool TryVerifyProgramSlotImage(int slotIndex, byte[] expectedImage, out string error)
        {
            // The slot is read back through the same chunked reader, so a read failure also fails
            // verification.
            if (!TryReadProgramSlotImageBytes(slotIndex, out var actualImage, out error))
            {
                return false;
            }

            // Lengths are compared before content, so the loop below never indexes past either
            // array.
            if (actualImage.Length != expectedImage.Length)
            {
                error = $"image length mismatch, sent={expectedImage.Length}, read={actualImage.Length}";
                return false;
            }

            for (var i = 0; i < expectedImage.Length; i++)
            {
                // The first differing byte is reported with its index and both values.
                if (actualImage[i] != expectedImage[i])
                {
                    error = $"byte {i} mismatch, sent=0x{expectedImage[i]:X2}, read=0x{actualImage[i]:X2}";
                    return false;
                }
            }

            error = string.Empty;
            return true;
        }
    }
}
