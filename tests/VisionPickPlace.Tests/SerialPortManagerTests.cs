/*
 * Runs SerialPortManager against the machine on a serial port, without a form: auto-connect with
 * heartbeats, a program-slot image written in chunks and read back, a denied command and an
 * unanswered one. Connect requires AutoConnect to find the machine within 2000 ms, and Close turns
 * auto-reconnect off before disposing. MachineConsole sends a console line and then sleeps 300 ms
 * so the machine has applied it before the next command is sent. Each test undoes its console
 * changes in finally.
 */
using System.Text;
using VisionPickPlace;
using static VisionPickPlace.Tests.TestSupport;

namespace VisionPickPlace.Tests
{
    /// <summary>
    /// Talks to the stand-in motion controller over the virtual cable; run under stubs/run.sh,
    /// which also names the machine's console FIFO in VPP_MACHINE_CONSOLE.
    /// </summary>
    public class SerialPortManagerTests
    {
        /// <summary>
        /// At most 71 data bytes go in one write chunk, after a 9-byte header.
        /// </summary>
        private const int ProgramOpChunkDataMaxLen = 71;
        /// <summary>
        /// At most 64 data bytes are asked for in each read request.
        /// </summary>
        private const int ProgramOpReadChunkDataMaxLen = 64;

        private static SerialPortManager Connect()
        {
            var serial = new SerialPortManager(0, "TestMachine");
            // The message names the script because the port is only found when the tests run under
            // it.
            Assert.True(serial.AutoConnect(2000), "the machine was not found on any serial port (run under stubs/run.sh)");
            return serial;
        }

        private static void Close(SerialPortManager serial)
        {
            // Auto-reconnect is turned off before Dispose, so disposing is the last thing done
            // with the port.
            serial.AutoReconnectEnabled = false;
            serial.Dispose();
        }

        private static void MachineConsole(string line)
        {
            TypeOnMachineConsole(line);
            Thread.Sleep(300);
        }

        [Fact]
        public void AutoConnectFindsMachineAndHeartbeatArrives()
        {
            var serial = new SerialPortManager(0, "TestMachine");
            string connectedPort = null;
            byte[] heartbeat = null;
            using var heartbeatSeen = new ManualResetEventSlim(false);
            // Both handlers are attached before AutoConnect, so the first connect and the first
            // heartbeat are not missed.
            serial.OnConnected += port => connectedPort = port;
            serial.OnHeartbeat += data =>
            {
                heartbeat = data;
                heartbeatSeen.Set();
            };
            try
            {
                Assert.True(serial.AutoConnect(2000));
                Assert.True(serial.IsConnected);
                Assert.True(serial.IsPortOpen);
                Assert.False(string.IsNullOrEmpty(connectedPort));
                Assert.True(heartbeatSeen.Wait(2000), "no heartbeat within 2 s");
                // A heartbeat payload is 54 bytes long.
                Assert.Equal(54, heartbeat.Length);
            }
            finally
            {
                Close(serial);
            }

            // After Close the manager no longer reports a connection.
            Assert.False(serial.IsConnected);
        }

        [Fact]
        public void SlotImageWriteThenReadRoundTripsByteForByte()
        {
            const byte slot = 2;
            var image = new byte[300];
            // The fixed seed makes the image the same on every run.
            new Random(42).NextBytes(image);
            var serial = Connect();
            try
            {
                // Ceiling division: 300 bytes at 71 per chunk gives (300 + 70) / 71 = 5 chunks,
                // the last holding 300 − 4 × 71 = 16 bytes.
                int chunkCount = (image.Length + ProgramOpChunkDataMaxLen - 1) / ProgramOpChunkDataMaxLen;
                for (int index = 0; index < chunkCount; index++)
                {
                    int offset = index * ProgramOpChunkDataMaxLen;
                    int n = Math.Min(ProgramOpChunkDataMaxLen, image.Length - offset);
                    var payload = new byte[9 + n];
                    // Layout: byte 0 is 8, then the chunk count, the chunk index, the slot, the
                    // total length as two bytes high first, the offset as two bytes high first,
                    // the data length, then the data.
                    payload[0] = 8;
                    payload[1] = (byte)chunkCount;
                    payload[2] = (byte)index;
                    payload[3] = slot;
                    payload[4] = (byte)(image.Length >> 8);
                    payload[5] = (byte)image.Length;
                    payload[6] = (byte)(offset >> 8);
                    payload[7] = (byte)offset;
                    payload[8] = (byte)n;
                    Buffer.BlockCopy(image, offset, payload, 9, n);
                    // Command 3 carries each chunk, and every chunk must be acknowledged within
                    // 2000 ms.
                    Assert.True(serial.SendCommandSync(3, payload, 2000), serial.LastSyncError);
                }

                var readBack = new List<byte>();
                // The offset advances by the length each reply actually carries, so replies
                // shorter than 64 bytes still fill the image; requiring a length above zero keeps
                // the loop from spinning.
                while (readBack.Count < image.Length)
                {
                    int offset = readBack.Count;
                    // Command 4's request repeats 8 and the slot, gives the offset high byte first
                    // and asks for up to 64 bytes.
                    byte[] request = { 8, slot, (byte)(offset >> 8), (byte)offset, ProgramOpReadChunkDataMaxLen };
                    Assert.True(serial.SendCommandSync(4, request, 10000), serial.LastSyncError);
                    byte[] reply = serial.GetLastResultPayloadSnapshot();
                    // A reply echoes 8, the slot, the total length and the offset, then gives the
                    // data length at byte 6, with the data starting at byte 7.
                    Assert.True(reply.Length >= 7);
                    Assert.Equal(8, reply[0]);
                    Assert.Equal(slot, reply[1]);
                    Assert.Equal(image.Length, (reply[2] << 8) | reply[3]);
                    Assert.Equal(offset, (reply[4] << 8) | reply[5]);
                    int n = reply[6];
                    Assert.Equal(7 + n, reply.Length);
                    Assert.True(n > 0);
                    readBack.AddRange(reply.Skip(7));
                }

                // The bytes read back must equal the random image exactly.
                Assert.Equal(image, readBack.ToArray());
            }
            finally
            {
                Close(serial);
            }
        }

        [Fact]
        public void DeniedCommandReportsDenyAndReason()
        {
            var serial = Connect();
            try
            {
                // The console command takes the reason as a number, so the enum value is cast to
                // its byte.
                MachineConsole("deny " + (byte)DENY_REASON.RUN_INTERLOCK);
                bool ok = serial.SendCommandSync((byte)CMD_ID_LONG.HOST_CMD_PROGRAM_RUN_SLOT, new byte[] { 0 }, 2000);

                // A denied command makes SendCommandSync return false, with RES_DENY as the result
                // status.
                Assert.False(ok);
                Assert.Equal(RESULT_STATUS.RES_DENY, serial.LastResultStatus);
                Assert.Equal("RESULT=RES_DENY", serial.LastSyncError);
                byte[] reason = serial.GetLastResultPayloadSnapshot();
                Assert.NotEmpty(reason);
                // The first payload byte of the reply is the deny reason.
                Assert.Equal(DENY_REASON.RUN_INTERLOCK, (DENY_REASON)reason[0]);
            }
            finally
            {
                MachineConsole("deny off");
                Close(serial);
            }
        }

        [Fact]
        public void UnansweredCommandTimesOutWithAckTimeoutText()
        {
            var serial = Connect();
            try
            {
                // While muted the machine answers nothing, so the command can only time out.
                MachineConsole("mute on");
                var watch = System.Diagnostics.Stopwatch.StartNew();
                bool ok = serial.SendCommandSync(21, Array.Empty<byte>(), 1000);
                watch.Stop();

                Assert.False(ok);
                Assert.Contains("等待ACK超时", serial.LastSyncError);
                // The 900 ms floor checks that the call waited for about the full 1000 ms timeout
                // rather than failing early.
                Assert.True(watch.ElapsedMilliseconds >= 900, $"returned after {watch.ElapsedMilliseconds} ms");
            }
            finally
            {
                // The unmute sits in the first finally while the manager stays open, so the same
                // connection is tried again below.
                MachineConsole("mute off");
            }

            try
            {
                // The same manager succeeds once the machine answers again, so a timeout does not
                // leave it unusable.
                Assert.True(serial.SendCommandSync(21, Array.Empty<byte>(), 2000), serial.LastSyncError);
            }
            finally
            {
                Close(serial);
            }
        }
    }
}
