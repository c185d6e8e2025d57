/*
 * Keeps one serial link to a motion controller. It finds the port by probing each candidate for a
 * heartbeat, then a background thread cuts the incoming bytes into checked frames and dispatches
 * them. Heartbeats and controller-sent commands only raise events, while a result is matched by
 * command and sequence number against the single command that SendCommandSync is blocked on.
 * _stateLock guards the port, the connection flag and the pending-command fields, and also serves
 * as the monitor the waiting sender sleeps on. When the link drops or no machine is found and
 * AutoReconnectEnabled is set, one background thread rescans until connected or disposed.
 */
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace VisionPickPlace
{
    /// <summary>
    /// Serial line to the motion controller (115200 8N1). Every frame, both ways:
    /// <c>A5 5A | type | cmd | seq | len u16 LE | payload | sum8(type .. payload)</c>.
    /// Types: 1 host command, 2 result (payload = [RESULT_STATUS] + result payload, seq of the command),
    /// 3 heartbeat (MCU status, sent by the MCU on its own), 4 MCU command (sent by the MCU on its own).
    /// The MCU answers every host command with one result; one command is in flight at a time.
    /// </summary>
    public class SerialPortManager : IDisposable
    {
        /// <summary>
        /// These are the values of the type byte at offset 2 of each frame.
        /// </summary>
        private const byte FrameHostCommand = 1;
        private const byte FrameResult = 2;
        private const byte FrameHeartbeat = 3;
        private const byte FrameMcuCommand = 4;
        private const int BaudRate = 115200;
        /// <summary>
        /// This limit applies both when sending and when parsing; a received length above it is
        /// treated as a false sync.
        /// </summary>
        private const int MaxPayloadLength = 1024;
        /// <summary>
        /// This is the port read timeout, so a blocked read returns at least this often to recheck
        /// state and deadlines.
        /// </summary>
        private const int ReadPollMs = 200;
        private const int ReconnectIntervalMs = 1000;
        /// <summary>
        /// Heartbeat wait per candidate port during background rescans.
        /// </summary>
        private const int ReconnectScanTimeoutMs = 2000;

        private readonly string _machineName;
        private readonly object _stateLock = new object();
        /// <summary>
        /// _connectLock and _commandLock are each taken before _stateLock when both are held, never
        /// the reverse.
        /// </summary>
        private readonly object _connectLock = new object();
        private readonly object _commandLock = new object();

        private SerialPort _port;
        private string _portName = "";
        private bool _connected;
        private bool _disposed;
        private volatile bool _autoReconnect;
        private Thread _reconnectThread;
        /// <summary>
        /// Last sequence number used; it runs 1 to 255 and skips 0.
        /// </summary>
        private byte _nextSeq;

        // The command waiting for its result (guarded by _stateLock).
        private bool _pendingActive;
        /// <summary>
        /// _pendingActive marks a waiting sender and _pendingDone marks that its result arrived.
        /// When a disconnect or Dispose sets _pendingFailure, the wait ends early.
        /// </summary>
        private bool _pendingDone;
        private byte _pendingCmd;
        private byte _pendingSeq;
        private RESULT_STATUS _pendingStatus;
        private byte[] _pendingPayload = Array.Empty<byte>();
        private string _pendingFailure;

        private byte[] _lastResultPayload = Array.Empty<byte>();

        public event Action<byte[]> OnHeartbeat;
        public event Action<byte, RESULT_STATUS, byte[]> OnCommandResult;
        public event Action<byte, byte[]> OnCommandFromMcu;
        public event Action<string> OnError;
        public event Action<string> OnComLog;
        /// <summary>Raised with the port name when the machine has been found on a port.</summary>
        public event Action<string> OnConnected;
        /// <summary>Raised with the port name when the port is lost (read error, device gone).</summary>
        public event Action<string> OnDisconnected;

        public SerialPortManager(int machineIndex, string machineName)
        {
            _machineName = machineName ?? "";
        }

        public bool IsConnected
        {
            get { lock (_stateLock) return _connected; }
        }

        public bool IsPortOpen
        {
            get
            {
                lock (_stateLock)
                {
                    return _port != null && _port.IsOpen;
                }
            }
        }

        /// <summary>When set, a lost or never found machine is searched for again in the background.</summary>
        public bool AutoReconnectEnabled
        {
            get => _autoReconnect;
            set => _autoReconnect = value;
        }

        public RESULT_STATUS LastResultStatus { get; private set; } = RESULT_STATUS.STATUS_OK;

        public string LastSyncError { get; private set; } = "";

        /// <summary>Payload of the last result (also of a failed one); empty when none arrived.</summary>
        public byte[] GetLastResultPayloadSnapshot()
        {
            lock (_stateLock)
            {
                // A copy is returned so callers cannot alter the stored payload, which the next
                // command replaces.
                return (byte[])_lastResultPayload.Clone();
            }
        }

        /// <summary>
        /// Opens each serial port in turn (USB ports first) and keeps the first one on which a
        /// heartbeat of the machine arrives within <paramref name="timeoutMs"/>.
        /// </summary>
        public bool AutoConnect(int timeoutMs)
        {
            // Scans on the calling thread. Only when that fails does it start the background loop,
            // and it still returns false at once.
            bool found = ScanAndConnect(timeoutMs);
            if (!found && _autoReconnect)
            {
                StartReconnectLoop();
            }

            return found;
        }

        /// <summary>
        /// Sends one command and waits for its result. True only when the result arrived with
        /// STATUS_OK; its payload is then in <see cref="GetLastResultPayloadSnapshot"/>.
        /// </summary>
        public bool SendCommandSync(byte cmd, byte[] payload, int timeoutMs)
        {
            // A null payload is sent as an empty one, giving an 8-byte frame.
            payload ??= Array.Empty<byte>();
            // A second caller blocks here until the first finishes, because a result is matched
            // against a single set of pending fields.
            lock (_commandLock)
            {
                SerialPort port;
                byte seq;
                lock (_stateLock)
                {
                    port = _port;
                    if (!_connected || port == null)
                    {
                        // Refusals record the reason in LastSyncError and clear the last payload.
                        FailLocked(RESULT_STATUS.RES_ERROR, "串口未连接");
                        return false;
                    }

                    if (payload.Length > MaxPayloadLength)
                    {
                        FailLocked(RESULT_STATUS.RES_ERROR, $"数据过长: {payload.Length}");
                        return false;
                    }

                    // After 255 the sequence number wraps to 1.
                    _nextSeq = (byte)(_nextSeq == 255 ? 1 : _nextSeq + 1);
                    seq = _nextSeq;
                    // The pending fields are set before the frame is written, so a result arriving
                    // right after the write still finds its match.
                    _pendingActive = true;
                    _pendingDone = false;
                    _pendingCmd = cmd;
                    _pendingSeq = seq;
                    _pendingFailure = null;
                }

                byte[] frame = BuildFrame(FrameHostCommand, cmd, seq, payload);
                try
                {
                    // The write happens outside _stateLock so the read thread can take the lock
                    // and deliver the result meanwhile. A write stalled past WriteTimeout throws
                    // and lands in the catch.
                    port.Write(frame, 0, frame.Length);
                }
                catch (Exception ex)
                {
                    lock (_stateLock)
                    {
                        _pendingActive = false;
                        FailLocked(RESULT_STATUS.RES_ERROR, "发送失败: " + ex.Message);
                    }

                    return false;
                }

                Log("TX", frame);

                lock (_stateLock)
                {
                    // Monitor.Wait releases _stateLock while sleeping and is woken by Dispatch,
                    // ConnectionLost or Dispose. The remaining time is recomputed after each wake,
                    // e.g. timeoutMs 500 woken after 120 ms with nothing done waits about 380 ms
                    // more.
                    DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
                    while (!_pendingDone && _pendingFailure == null)
                    {
                        int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                        if (left <= 0)
                        {
                            break;
                        }

                        Monitor.Wait(_stateLock, left);
                    }

                    // Cleared on every exit, so a late result for this seq is no longer captured
                    // and is only raised as an event.
                    _pendingActive = false;
                    if (!_pendingDone)
                    {
                        // A disconnect or Dispose text takes precedence over the timeout text.
                        FailLocked(RESULT_STATUS.RES_ERROR, _pendingFailure ?? $"等待ACK超时: cmd=0x{cmd:X2}, {timeoutMs}ms");
                        return false;
                    }

                    // A non-OK result still keeps its status and payload, unlike the failure
                    // paths, which clear the payload.
                    LastResultStatus = _pendingStatus;
                    _lastResultPayload = _pendingPayload;
                    if (_pendingStatus != RESULT_STATUS.STATUS_OK)
                    {
                        LastSyncError = "RESULT=" + _pendingStatus;
                        return false;
                    }

                    LastSyncError = "";
                    return true;
                }
            }
        }

        /// <summary>Closes the port and stops reconnecting; raises no events.</summary>
        public void Dispose()
        {
            // Cleared first so a running reconnect loop skips its next scan.
            _autoReconnect = false;
            SerialPort port;
            lock (_stateLock)
            {
                _disposed = true;
                port = _port;
                _port = null;
                _connected = false;
                // Setting _pendingFailure and pulsing releases a waiting SendCommandSync, which
                // then returns false.
                _pendingFailure = "串口已关闭";
                Monitor.PulseAll(_stateLock);
            }

            // The port is closed outside the lock. The read thread then ends without raising
            // OnDisconnected, since ConnectionLost ignores a port that is no longer current.
            ClosePort(port);
        }

        /// <summary>
        /// Callers hold _stateLock; every failure empties the last payload.
        /// </summary>
        private void FailLocked(RESULT_STATUS status, string error)
        {
            LastResultStatus = status;
            LastSyncError = error;
            _lastResultPayload = Array.Empty<byte>();
        }

        private bool ScanAndConnect(int timeoutMs)
        {
            // AutoConnect and the reconnect thread never probe ports at once. A caller that waited
            // here gets true if the other scan connected.
            lock (_connectLock)
            {
                if (IsConnected)
                {
                    return true;
                }

                foreach (string name in GetCandidatePorts())
                {
                    lock (_stateLock)
                    {
                        // A Dispose during a long scan stops it before the next port is opened.
                        if (_disposed)
                        {
                            return false;
                        }
                    }

                    SerialPort port = TryOpenMachine(name, timeoutMs, out FrameReader reader);
                    if (port == null)
                    {
                        continue;
                    }

                    lock (_stateLock)
                    {
                        // This is checked again because probing can take the whole timeout; a port
                        // found after Dispose is closed rather than kept.
                        if (_disposed)
                        {
                            ClosePort(port);
                            return false;
                        }

                        _port = port;
                        _portName = name;
                        _connected = true;
                    }

                    // The probing reader is passed on, so frames already buffered after the
                    // heartbeat are parsed rather than lost.
                    var thread = new Thread(() => ReadLoop(port, name, reader))
                    {
                        IsBackground = true,
                        Name = "SerialRead " + name
                    };
                    thread.Start();
                    RaiseComLog($"{_machineName} 已连接: {name}");
                    // OnConnected is raised on the scanning thread, which is the reconnect thread
                    // when reconnecting.
                    Raise(OnConnected, name);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Example order: ttyUSB0 comes first, then COM3 before COM10, because shorter names sort
        /// before the ordinal compare. Duplicate names are removed.
        /// </summary>
        private static IEnumerable<string> GetCandidatePorts()
        {
            string[] names;
            try
            {
                names = SerialPort.GetPortNames();
            }
            catch (Exception)
            {
                // If enumeration fails, there are no candidates and the scan finds nothing.
                names = Array.Empty<string>();
            }

            // USB adapters first: a silent built-in port would otherwise eat the whole timeout.
            return names.Distinct()
                .OrderBy(n => n.IndexOf("USB", StringComparison.OrdinalIgnoreCase) >= 0 ? 0
                    : n.IndexOf("ACM", StringComparison.OrdinalIgnoreCase) >= 0 ? 1 : 2)
                .ThenBy(n => n.Length)
                .ThenBy(n => n, StringComparer.Ordinal)
                .ToList();
        }

        private SerialPort TryOpenMachine(string name, int timeoutMs, out FrameReader reader)
        {
            reader = new FrameReader();
            // The short ReadTimeout lets the probe loop check its deadline between reads.
            var port = new SerialPort(name, BaudRate, Parity.None, 8, StopBits.One)
            {
                Handshake = Handshake.None,
                ReadTimeout = ReadPollMs,
                WriteTimeout = 1000
            };
            try
            {
                port.Open();
                // Bytes queued before opening are discarded so old traffic cannot count as a
                // heartbeat.
                port.DiscardInBuffer();
            }
            catch (Exception ex)
            {
                RaiseComLog($"{name} 打开失败: {ex.Message}");
                ClosePort(port);
                return null;
            }

            var buffer = new byte[512];
            // The probe listens for at least one read period, so timeoutMs 0 still waits 200 ms.
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(Math.Max(timeoutMs, ReadPollMs));
            try
            {
                while (DateTime.UtcNow < deadline)
                {
                    int n;
                    try
                    {
                        n = port.Read(buffer, 0, buffer.Length);
                    }
                    catch (TimeoutException)
                    {
                        continue;
                    }

                    if (n <= 0)
                    {
                        break;
                    }

                    reader.Append(buffer, n);
                    // Frames other than heartbeats are consumed and dropped here.
                    while (reader.TryTake(out Frame frame))
                    {
                        if (frame.Type == FrameHeartbeat)
                        {
                            // Frames before the first heartbeat are leftovers of an earlier session.
                            RaiseComLog($"{name}: 收到心跳");
                            return port;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RaiseComLog($"{name} 读取失败: {ex.Message}");
            }

            // No heartbeat before the deadline, end of stream or a read error all close the port
            // and move on to the next candidate.
            ClosePort(port);
            return null;
        }

        private void ReadLoop(SerialPort port, string name, FrameReader reader)
        {
            var buffer = new byte[1024];
            string error = null;
            while (true)
            {
                // Checked on every pass, at least once per read timeout, so the thread exits
                // quietly once _port has been replaced or cleared.
                lock (_stateLock)
                {
                    if (_port != port)
                    {
                        return;
                    }
                }

                int n;
                try
                {
                    n = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    // Errors other than timeouts end the loop and are reported; a zero-byte read
                    // ends it without an error text.
                    error = ex.Message;
                    break;
                }

                if (n <= 0)
                {
                    break;
                }

                reader.Append(buffer, n);
                while (reader.TryTake(out Frame frame))
                {
                    // Dispatch and the event handlers run on this thread, so reading pauses while
                    // they run.
                    Dispatch(frame);
                }
            }

            ConnectionLost(port, name, error);
        }

        private void Dispatch(Frame frame)
        {
            Log("RX", frame.Raw);
            switch (frame.Type)
            {
                case FrameHeartbeat:
                    Raise(OnHeartbeat, frame.Payload);
                    break;
                case FrameMcuCommand:
                    Raise(OnCommandFromMcu, frame.Cmd, frame.Payload);
                    break;
                case FrameResult:
                    // A result needs at least its status byte; an empty one neither wakes the
                    // sender nor raises an event.
                    if (frame.Payload.Length == 0)
                    {
                        return;
                    }

                    var status = (RESULT_STATUS)frame.Payload[0];
                    byte[] data = frame.Payload.Skip(1).ToArray();
                    lock (_stateLock)
                    {
                        // Only a result matching both the command byte and the seq of the waiting
                        // command completes it. Anything else, such as a late answer to a
                        // timed-out command, is only raised as an event.
                        if (_pendingActive && !_pendingDone && frame.Cmd == _pendingCmd && frame.Seq == _pendingSeq)
                        {
                            _pendingStatus = status;
                            _pendingPayload = data;
                            _pendingDone = true;
                            Monitor.PulseAll(_stateLock);
                        }
                    }

                    // Handlers get their own copy and are called outside the lock, so they cannot
                    // change the payload given to the sender.
                    Raise(OnCommandResult, frame.Cmd, status, (byte[])data.Clone());
                    break;
            }
        }

        private void ConnectionLost(SerialPort port, string name, string error)
        {
            lock (_stateLock)
            {
                // A port already replaced, or cleared by Dispose, is not reported, so disposing
                // never produces OnDisconnected or a reconnect.
                if (_port != port)
                {
                    return;
                }

                _port = null;
                _connected = false;
                // Wakes a sender waiting on this link so it fails at once with this text instead
                // of timing out.
                _pendingFailure = "串口断开: " + name;
                Monitor.PulseAll(_stateLock);
            }

            ClosePort(port);
            if (error != null)
            {
                Raise(OnError, $"{name}: {error}");
            }

            RaiseComLog($"{_machineName} 已断开: {name}");
            Raise(OnDisconnected, name);
            // Reconnection is started from the read thread, which then ends; scanning runs on the
            // reconnect thread.
            if (_autoReconnect)
            {
                StartReconnectLoop();
            }
        }

        private void StartReconnectLoop()
        {
            lock (_stateLock)
            {
                // At most one reconnect thread exists. The loop clears this field under the same
                // lock when it ends, which allows a later start.
                if (_reconnectThread != null || _disposed)
                {
                    return;
                }

                _reconnectThread = new Thread(ReconnectLoop) { IsBackground = true, Name = "SerialReconnect" };
                _reconnectThread.Start();
            }
        }

        private void ReconnectLoop()
        {
            while (true)
            {
                lock (_stateLock)
                {
                    // The exit test comes before the sleep, so a loop started while already
                    // connected ends at once.
                    if (_connected || _disposed || !_autoReconnect)
                    {
                        _reconnectThread = null;
                        return;
                    }
                }

                Thread.Sleep(ReconnectIntervalMs);
                // Re-read after the pause, so disabling reconnection during the sleep skips the
                // scan.
                if (_autoReconnect)
                {
                    ScanAndConnect(ReconnectScanTimeoutMs);
                }
            }
        }

        private static void ClosePort(SerialPort port)
        {
            if (port == null)
            {
                return;
            }

            try
            {
                port.Close();
            }
            catch (Exception)
            {
                // The device may already be gone; the port is released either way.
            }
        }

        private static byte[] BuildFrame(byte type, byte cmd, byte seq, byte[] payload)
        {
            // The frame is two sync bytes, type, cmd, seq, a 16-bit little-endian length, the
            // payload and the sum byte, hence 8 bytes plus the payload.
            var frame = new byte[8 + payload.Length];
            frame[0] = 0xA5;
            frame[1] = 0x5A;
            frame[2] = type;
            frame[3] = cmd;
            frame[4] = seq;
            // For example, a 300-byte payload (0x012C) writes 0x2C, then 0x01.
            frame[5] = (byte)payload.Length;
            frame[6] = (byte)(payload.Length >> 8);
            Buffer.BlockCopy(payload, 0, frame, 7, payload.Length);
            // The sum covers type through the last payload byte. With a 3-byte payload that is
            // indices 2 to 9, and the sum goes to index 10.
            frame[frame.Length - 1] = Checksum(frame, 2, 5 + payload.Length);
            return frame;
        }

        private static byte Checksum(byte[] data, int offset, int count)
        {
            int sum = 0;
            for (int i = offset; i < offset + count; i++)
            {
                sum += data[i];
            }

            // Only the low 8 bits are kept: a sum of 0x1F3 gives 0xF3.
            return (byte)sum;
        }

        private void Log(string direction, byte[] frame)
        {
            // Formatting is skipped when no handler is attached.
            if (OnComLog == null)
            {
                return;
            }

            // Only the first 24 bytes are printed in hex; longer frames add their total size.
            const int shown = 24;
            var text = new StringBuilder();
            text.Append(direction).Append(' ');
            for (int i = 0; i < frame.Length && i < shown; i++)
            {
                text.Append(frame[i].ToString("X2")).Append(' ');
            }

            if (frame.Length > shown)
            {
                text.Append($"... ({frame.Length} B)");
            }

            RaiseComLog(text.ToString().TrimEnd());
        }

        private void RaiseComLog(string message) => Raise(OnComLog, message);

        private void Raise<T>(Action<T> handler, T arg)
        {
            try
            {
                // With no subscribers, raising an event does nothing.
                handler?.Invoke(arg);
            }
            catch (Exception ex)
            {
                ReportHandlerFailure(ex);
            }
        }

        private void Raise<T1, T2>(Action<T1, T2> handler, T1 arg1, T2 arg2)
        {
            try
            {
                handler?.Invoke(arg1, arg2);
            }
            catch (Exception ex)
            {
                ReportHandlerFailure(ex);
            }
        }

        private void Raise<T1, T2, T3>(Action<T1, T2, T3> handler, T1 arg1, T2 arg2, T3 arg3)
        {
            try
            {
                handler?.Invoke(arg1, arg2, arg3);
            }
            catch (Exception ex)
            {
                ReportHandlerFailure(ex);
            }
        }

        // A failing handler must not end the read thread: it is reported in the com log instead.
        private void ReportHandlerFailure(Exception ex)
        {
            try
            {
                // If the log handler itself throws, that failure is dropped.
                OnComLog?.Invoke("事件处理异常: " + ex.Message);
            }
            catch (Exception)
            {
            }
        }

        private sealed class Frame
        {
            public byte Type;
            public byte Cmd;
            public byte Seq;
            public byte[] Payload;
            public byte[] Raw;
        }

        /// <summary>Collects received bytes and cuts them into checked frames; garbage is skipped.</summary>
        private sealed class FrameReader
        {
            /// <summary>
            /// The buffer starts at 4096 bytes, grows when needed and never shrinks.
            /// </summary>
            private byte[] _buffer = new byte[4096];
            private int _count;

            public void Append(byte[] data, int length)
            {
                if (_count + length > _buffer.Length)
                {
                    // For example, 4000 held plus 512 arriving needs 4512, so the buffer doubles
                    // to 8192.
                    Array.Resize(ref _buffer, Math.Max(_buffer.Length * 2, _count + length));
                }

                Buffer.BlockCopy(data, 0, _buffer, _count, length);
                _count += length;
            }

            public bool TryTake(out Frame frame)
            {
                frame = null;
                while (true)
                {
                    int start = 0;
                    // Finds the first A5 followed by 5A. An A5 that is the last byte held is kept,
                    // since its 5A may still be on the way.
                    while (start < _count && !(_buffer[start] == 0xA5 && (start + 1 == _count || _buffer[start + 1] == 0x5A)))
                    {
                        start++;
                    }

                    // Everything before that point is discarded; with no candidate, the buffer
                    // empties.
                    Drop(start);
                    // Seven bytes reach the end of the length field; fewer means waiting for more
                    // data.
                    if (_count < 7)
                    {
                        return false;
                    }

                    int length = _buffer[5] | (_buffer[6] << 8);
                    if (length > MaxPayloadLength)
                    {
                        // An oversized length marks a false sync. Dropping only the two sync bytes
                        // makes the next pass search further on.
                        Drop(2);
                        continue;
                    }

                    // For example, length 3 gives 11 bytes: 7 header bytes, 3 payload bytes and 1
                    // checksum.
                    int total = 8 + length;
                    if (_count < total)
                    {
                        return false;
                    }

                    // A checksum mismatch also drops only the sync pair, so a real frame starting
                    // inside the bad bytes is still found.
                    if (Checksum(_buffer, 2, 5 + length) != _buffer[total - 1])
                    {
                        Drop(2);
                        continue;
                    }

                    // The frame is copied out before Drop shifts the remaining bytes over it.
                    var raw = new byte[total];
                    Buffer.BlockCopy(_buffer, 0, raw, 0, total);
                    Drop(total);
                    var payload = new byte[length];
                    Buffer.BlockCopy(raw, 7, payload, 0, length);
                    frame = new Frame { Type = raw[2], Cmd = raw[3], Seq = raw[4], Payload = payload, Raw = raw };
                    return true;
                }
            }

            private void Drop(int n)
            {
                if (n <= 0)
                {
                    return;
                }

                // Remaining bytes move to the front; dropping all of them copies nothing and
                // leaves the count at zero.
                Buffer.BlockCopy(_buffer, n, _buffer, 0, _count - n);
                _count -= n;
            }
        }
    }
}
