#!/usr/bin/env python3
"""Stand-in for the motion controller (the STM32 board on the serial line); a plain device, not the real firmware.

It sits on the device end of the virtual cable that stubs/run.sh lays with socat and speaks the
framing of src/SerialPortManager.cs:
    A5 5A | type | cmd | seq | len u16 LE | payload | sum8(type .. payload)
    type 1 host command, 2 result (payload = [status] + result payload), 3 heartbeat, 4 MCU command.
It sends the 54-byte heartbeat from its state, answers every command from its state, keeps what
config, slot-image and point-table writes send and gives it back byte for byte, moves its axes,
sets its Y outputs, and marks program slots running/paused/stopped.

Console (stdin and the FIFO named by VPP_MACHINE_CONSOLE), one line each:
    x <index> <0|1>     level of input X<index> (idle = 1; the host shows a 0 as "on")
    err <code>          system error code (0 clears)
    roi <id>            ask the host for a ROI offset (cmd 12)
    reset               report "system reset started" (cmd 39)
    precision <axis> [total done pulses earlyHits earlyAvg earlyMax lateHits lateAvg lateMax centerHits]
                        send a test-precision summary (cmd 19)
    deny <reason>|off   set/clear the run interlock (slot runs are denied with that reason)
    mute on|off         stop/resume answering commands (heartbeats go on)
    unplug              drop the cable for a moment (socat is restarted by run.sh)
    state               print the state
Usage: machine.py <device-end path>   (env VPP_MACHINE_SOCAT_PID: file holding socat's pid, for unplug)
"""
import os
import select
import signal
import struct
import sys
import termios
import threading
import time
import tty

SOF = b"\xA5\x5A"
T_HOST_CMD, T_RESULT, T_HEARTBEAT, T_MCU_CMD = 1, 2, 3, 4
STATUS_OK, RES_DENY, RES_ERROR = 0, 1, 2
DENY_SYSTEM_RESET_REQUIRED = 4
SLOT_COUNT = 11
TEST_SLOT = 10  # the instruction-test slot: run-all and run-or-resume leave it alone
SCOPE_SLOT, SCOPE_POINT_TABLE = 8, 14

# ids of src/SerialProtocol.cs
HARD_STOP, SOFT_STOP, HARD_PAUSE, SOFT_PAUSE, SYS_RESUME, RESET_COUNT_FROM, SYS_RESET = range(0x30, 0x37)
(RUN_SLOT, RESUME_SLOT, STOP_SLOT, PAUSE_SLOT_IMMEDIATE, RUN_ALL, STOP_ALL, SYS_RUN_OR_RESUME,
 PAUSE_SLOT, STOP_SLOT_BUFFERED, STEP_SLOT) = range(0x40, 0x4A)

RUNNING, PAUSED, DONE = 0x12, 0x22, 0x03

# Values the machine holds for config groups the host has never written.
DEFAULT_GROUPS = {
    6: [1000, 20000, 50000],
    7: [1000, 20000, 50000, 2000, 500, 200, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
        200000, 200000, 100000, 36000, 1, 50000, 5000, 2000, 1000],
    9: [20000, 30000, 30000, 20000, 20000],
    10: [0, 0, 0, 0],
    11: [0, 1],
    12: [v for _ in range(14) for v in (0, 0xFFFFFFFF, 0)],
    13: [1000] * 8,
}


def log(msg):
    sys.stdout.write("[machine] " + msg + "\n")
    sys.stdout.flush()


class Machine:
    def __init__(self, path):
        self.path = path
        self.lock = threading.RLock()
        self.wlock = threading.Lock()
        self.fd = -1
        self.stop = False
        self.pos = [0, 0, 0, 0]
        self.y_out = 0
        self.x_in = (1 << 64) - 1
        self.lc_id = 0
        self.lc_state = 0
        self.slots = [0] * SLOT_COUNT
        self.sys_error = 0
        self.count_from = 0
        self.total_count = 0
        self.interlock = 0
        self.mute = False
        self.config = {}
        self.images = {}         # slot -> bytes (complete images)
        self.point_table = b""
        self.partial = {}        # key -> [total, bytearray, received]
        self.motors = {}         # motor -> rate Hz
        self.globals = [0] * 20
        self.last_roi_offset = None
        self.mon = {"last": 0, "max": 0, "min_interval": 0, "load": 0, "enabled": 1}
        self.last_tick = time.monotonic()

    # ---- link ---------------------------------------------------------------------------
    def open_link(self):
        while not self.stop:
            try:
                fd = os.open(self.path, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK)
                tty.setraw(fd, termios.TCSANOW)
                self.fd = fd
                log("cable connected (%s)" % os.path.realpath(self.path))
                return
            except OSError:
                time.sleep(0.2)

    def drop_link(self):
        with self.wlock:
            if self.fd >= 0:
                try:
                    os.close(self.fd)
                except OSError:
                    pass
            self.fd = -1

    def send(self, ftype, cmd, seq, payload):
        body = bytes([ftype, cmd, seq]) + struct.pack("<H", len(payload)) + bytes(payload)
        frame = SOF + body + bytes([sum(body) & 0xFF])
        with self.wlock:
            fd = self.fd
            if fd < 0:
                return
            deadline = time.monotonic() + 0.1
            while frame and time.monotonic() < deadline:
                try:
                    n = os.write(fd, frame)
                    frame = frame[n:]
                except BlockingIOError:
                    select.select([], [fd], [], 0.02)   # nobody reads the host end: drop after 100 ms
                except OSError:
                    return

    def reader(self):
        buf = bytearray()
        while not self.stop:
            if self.fd < 0:
                self.open_link()
                buf.clear()
            fd = self.fd
            try:
                r, _, _ = select.select([fd], [], [], 0.2)
                if not r:
                    continue
                data = os.read(fd, 4096)
                if not data:
                    raise OSError("eof")
            except OSError:
                self.drop_link()
                log("cable lost, waiting for it")
                time.sleep(0.3)
                continue
            buf += data
            while True:
                i = buf.find(SOF)
                if i < 0:
                    del buf[:-1]
                    break
                del buf[:i]
                if len(buf) < 7:
                    break
                n = buf[5] | (buf[6] << 8)
                if n > 1024:
                    del buf[:2]
                    continue
                if len(buf) < 8 + n:
                    break
                body = bytes(buf[2:7 + n])
                ok = (sum(body) & 0xFF) == buf[7 + n]
                del buf[:(8 + n) if ok else 2]
                if ok and body[0] == T_HOST_CMD:
                    self.on_command(body[1], body[2], body[5:])

    # ---- heartbeat ----------------------------------------------------------------------
    def heartbeat_bytes(self):
        with self.lock:
            b = struct.pack("<iiii", *self.pos)
            b += struct.pack("<QQ", self.y_out, self.x_in)
            b += bytes([self.lc_id, self.lc_state]) + bytes(self.slots) + bytes([self.sys_error])
            b += struct.pack("<II", self.count_from, self.total_count)
            return b

    def heartbeat_loop(self):
        next_count = time.monotonic() + 3.0
        while not self.stop:
            t0 = time.monotonic()
            with self.lock:
                if any((s >> 4) == 1 and (s & 0x0F) == 2 for s in self.slots):
                    self.lc_state = 4
                    if t0 >= next_count:
                        self.total_count = (self.total_count + 1) & 0xFFFFFFFF
                        next_count = t0 + 3.0
                else:
                    self.lc_state = 0
                    next_count = t0 + 3.0
            self.send(T_HEARTBEAT, 0, 0, self.heartbeat_bytes())
            with self.lock:
                took = int((time.monotonic() - t0) * 1e6)
                self.mon["last"] = took
                self.mon["max"] = max(self.mon["max"], took)
            time.sleep(0.15)

    # ---- commands -----------------------------------------------------------------------
    def on_command(self, cmd, seq, p):
        with self.lock:
            if self.mute:
                log("muted: dropped cmd 0x%02X" % cmd)
                return
            try:
                status, reply = self.execute(cmd, bytes(p))
            except (IndexError, struct.error, KeyError, ValueError) as e:
                status, reply = RES_ERROR, b""
                log("cmd 0x%02X bad payload (%s)" % (cmd, e))
            log("cmd 0x%02X len %d -> status %d, %d bytes" % (cmd, len(p), status, len(reply)))
        self.send(T_RESULT, cmd, seq, bytes([status]) + reply)

    def run_denied(self):
        if self.interlock:
            return self.interlock
        if self.sys_error:
            return DENY_SYSTEM_RESET_REQUIRED
        return 0

    def run_task_slots(self):
        """Run-all: sets every slot 0-9 that holds an image running; False when there is none."""
        slots = [slot for slot in self.images if slot != TEST_SLOT]
        for slot in slots:
            self.slots[slot] = RUNNING
        return bool(slots)

    def put_chunk(self, key, count, index, total, off, data):
        if index == 0 or key not in self.partial or self.partial[key][0] != total:
            self.partial[key] = [total, bytearray(total), set()]
        entry = self.partial[key]
        if off + len(data) > total:
            raise ValueError("chunk past end")
        entry[1][off:off + len(data)] = data
        entry[2].update(range(off, off + len(data)))
        if len(entry[2]) >= total:
            del self.partial[key]
            return bytes(entry[1])
        return None

    @staticmethod
    def read_chunk(image, off, max_len):
        part = image[off:off + max_len]
        return struct.pack(">HH", len(image), off) + bytes([len(part)]) + part

    def execute(self, cmd, p):
        if cmd == 3:
            group = p[0]
            if group == SCOPE_SLOT:
                count, index, slot = p[1], p[2], p[3]
                total, off, n = struct.unpack(">HHB", p[4:9])
                data = p[9:9 + n]
                if slot >= SLOT_COUNT or len(data) != n:
                    return RES_ERROR, b""
                image = self.put_chunk(("slot", slot), count, index, total, off, data)
                if image is not None:
                    self.images[slot] = image
                    log("slot %d image stored (%d bytes)" % (slot, len(image)))
                return STATUS_OK, b""
            if group == SCOPE_POINT_TABLE:
                count, index = p[1], p[2]
                total, off, n = struct.unpack(">HHB", p[3:8])
                data = p[8:8 + n]
                if len(data) != n:
                    return RES_ERROR, b""
                table = self.put_chunk(("points",), count, index, total, off, data)
                if table is not None:
                    self.point_table = table
                    log("point table stored (%d bytes)" % len(table))
                return STATUS_OK, b""
            if len(p) < 3 or (len(p) - 3) % 4:
                return RES_ERROR, b""
            self.config[group] = p[3:]
            return STATUS_OK, b""
        if cmd == 4:
            group = p[0]
            if group == SCOPE_SLOT:
                slot = p[1]
                off, max_len = struct.unpack(">HB", p[2:5])
                image = self.images.get(slot)
                if not image or off > len(image):
                    return RES_ERROR, b""
                return STATUS_OK, bytes([SCOPE_SLOT, slot]) + self.read_chunk(image, off, max_len)
            if group == SCOPE_POINT_TABLE:
                off, max_len = struct.unpack(">HB", p[2:5])
                table = self.point_table or b"\0\0\0\0"
                if off > len(table):
                    return RES_ERROR, b""
                return STATUS_OK, bytes([SCOPE_POINT_TABLE, 0]) + self.read_chunk(table, off, max_len)
            if group in self.config:
                return STATUS_OK, bytes([group]) + self.config[group]
            if group in DEFAULT_GROUPS:
                return STATUS_OK, bytes([group]) + b"".join(struct.pack(">I", v) for v in DEFAULT_GROUPS[group])
            return RES_ERROR, b""
        if cmd == 8:
            fields = struct.unpack(">iiiii", p[2:22])
            self.last_roi_offset = fields
            log("ROI offset: requested %d roi %d dx %d dy %d dA*10 %d" % fields)
            return STATUS_OK, b""
        if cmd == 9:
            if len(p) == 9:
                self.pos[0], self.pos[1] = struct.unpack(">ii", p[1:9])
            elif len(p) == 17:
                self.pos = list(struct.unpack(">iiii", p[1:17]))
            else:
                return RES_ERROR, b""
            return STATUS_OK, b""
        if cmd == 10:
            if not p:
                self.pos = [0, 0, 0, 0]
            else:
                motor = p[0]
                rate, travel, post = struct.unpack(">IIi", p[1:13])
                if motor > 7:
                    return RES_ERROR, b""
                if motor < 4:                # motors 0..3 drive X, Y, Z, R
                    self.pos[motor] = post
                self.motors.pop(motor, None)
            return STATUS_OK, b""
        if cmd == 0x17:
            motor, rate = p[0], struct.unpack(">I", p[2:6])[0]
            if motor > 7 or rate == 0:
                return RES_ERROR, b""
            self.motors[motor] = rate
            return STATUS_OK, b""
        if cmd == 0x18:
            self.motors.pop(p[0], None)
            return STATUS_OK, b""
        if cmd == 0x19:
            index, mode = p[0], p[1]
            if index >= 64 or mode > 2:
                return RES_ERROR, b""
            bit = 1 << index
            if mode == 0:
                self.y_out &= ~bit
            elif mode == 1:
                self.y_out |= bit
            else:
                self.y_out ^= bit
            return STATUS_OK, b""
        if cmd == 0x1B:
            if p[0] == 0:
                return STATUS_OK, struct.pack("<20I", *self.globals)
            if p[0] == 1:
                index, value = p[1], struct.unpack(">I", p[2:6])[0]
                if index >= 20:
                    return RES_ERROR, b""
                self.globals[index] = value
                return STATUS_OK, b""
            if p[0] == 2:
                self.globals = [0] * 20
                return STATUS_OK, b""
            return RES_ERROR, b""
        if cmd == 21:
            return STATUS_OK, self.monitor_bytes()
        if cmd == 22:
            self.mon["max"] = 0
            return STATUS_OK, b""
        if SYS_RESET >= cmd >= HARD_STOP or STEP_SLOT >= cmd >= RUN_SLOT:
            return self.run_control(cmd, p)
        return RES_ERROR, b""

    def run_control(self, cmd, p):
        starts = (RUN_SLOT, RESUME_SLOT, RUN_ALL, SYS_RUN_OR_RESUME, SYS_RESUME, STEP_SLOT)
        if cmd in starts:
            reason = self.run_denied()
            if reason:
                return RES_DENY, bytes([reason])
        if cmd in (RUN_SLOT, RESUME_SLOT, STOP_SLOT, PAUSE_SLOT_IMMEDIATE, PAUSE_SLOT,
                   STOP_SLOT_BUFFERED, STEP_SLOT):
            slot = p[0]
            if slot >= SLOT_COUNT:
                return RES_ERROR, b""
            if cmd in (RUN_SLOT, RESUME_SLOT, STEP_SLOT) and slot not in self.images:
                return RES_ERROR, b""
            if cmd in (RUN_SLOT, RESUME_SLOT):
                self.slots[slot] = RUNNING
            elif cmd in (PAUSE_SLOT, PAUSE_SLOT_IMMEDIATE):
                if self.slots[slot] == RUNNING:
                    self.slots[slot] = PAUSED
            elif cmd == STEP_SLOT:
                self.slots[slot] = DONE
            else:
                self.slots[slot] = 0
            return STATUS_OK, b""
        if cmd == RUN_ALL:
            return (STATUS_OK if self.run_task_slots() else RES_ERROR), b""
        if cmd in (SYS_RUN_OR_RESUME, SYS_RESUME):
            if cmd == SYS_RUN_OR_RESUME and not any(s == PAUSED for s in self.slots):
                if not self.run_task_slots():
                    return RES_ERROR, b""
            self.slots = [RUNNING if s == PAUSED else s for s in self.slots]
            return STATUS_OK, b""
        if cmd in (HARD_PAUSE, SOFT_PAUSE):
            self.slots = [PAUSED if s == RUNNING else s for s in self.slots]
            return STATUS_OK, b""
        if cmd in (HARD_STOP, SOFT_STOP, STOP_ALL):
            self.slots = [0] * SLOT_COUNT
            self.motors.clear()
            return STATUS_OK, b""
        if cmd == RESET_COUNT_FROM:
            self.count_from = self.total_count
            return STATUS_OK, b""
        if cmd == SYS_RESET:
            self.slots = [0] * SLOT_COUNT
            self.motors.clear()
            self.sys_error = 0
            return STATUS_OK, b""
        return RES_ERROR, b""

    def monitor_bytes(self):
        m = self.mon
        b = bytes([1]) + struct.pack("<IIHHHHB", m["last"], m["max"], 150, min(1000, m["last"] // 150),
                                      min(0xFFFF, m["last"] // 10), min(0xFFFF, m["max"] // 10), m["enabled"])
        b += bytes(45)
        # stack use per task: command task, heartbeat task, then the slots that hold a program
        tasks = [(0, 512, 300), (1, 256, 180)] + [(2 + s, 384, 200 if self.slots[s] else 260)
                                                   for s in sorted(self.images)]
        b += bytes([len(tasks)])
        for task_id, words, free in tasks:
            b += bytes([task_id]) + struct.pack("<HH", words, free)
        return b

    # ---- console ------------------------------------------------------------------------
    def console_line(self, line):
        args = line.split()
        if not args:
            return
        word = args[0].lower()
        try:
            if word == "x":
                index, level = int(args[1]), int(args[2])
                if not 0 <= index < 64:
                    raise ValueError("index 0..63")
                with self.lock:
                    if level:
                        self.x_in |= 1 << index
                    else:
                        self.x_in &= ~(1 << index)
                log("X%d = %d" % (index, level))
            elif word == "err":
                with self.lock:
                    self.sys_error = int(args[1], 0) & 0xFF
                log("SysErrorCode = %d" % self.sys_error)
            elif word == "roi":
                self.send(T_MCU_CMD, 12, 0, bytes([0]) + struct.pack(">i", int(args[1])))
                log("sent ROI offset request for ROI %s" % args[1])
            elif word == "reset":
                self.send(T_MCU_CMD, 39, 0, b"")
                log("sent system reset started")
            elif word == "precision":
                v = [int(a) for a in args[1:]] + [0] * 11
                axis = v[0]
                total, done, pulses = (v[1] or 10), (v[2] or v[1] or 10), (v[3] or 1000)
                report = bytes([axis, 0]) + struct.pack(">HHIHIIHIIH", total, done, pulses, v[4], v[5], v[6],
                                                        v[7], v[8], v[9], v[10])
                self.send(T_MCU_CMD, 19, 0, report)
                log("sent test-precision report (%d bytes)" % len(report))
            elif word == "deny":
                with self.lock:
                    self.interlock = 0 if args[1].lower() == "off" else int(args[1], 0) & 0xFF
                log("interlock = %d" % self.interlock)
            elif word == "mute":
                with self.lock:
                    self.mute = args[1].lower() == "on"
                log("mute = %s" % self.mute)
            elif word == "unplug":
                self.unplug()
            elif word == "state":
                self.print_state()
            else:
                log("unknown console line: " + line.strip())
        except (IndexError, ValueError) as e:
            log("bad console line %r (%s)" % (line.strip(), e))

    def unplug(self):
        pid_file = os.environ.get("VPP_MACHINE_SOCAT_PID", "")
        try:
            with open(pid_file) as f:
                os.kill(int(f.read().strip()), signal.SIGTERM)
            log("cable unplugged")
        except (OSError, ValueError) as e:
            log("unplug failed: %s" % e)

    def print_state(self):
        with self.lock:
            log("pos X=%d Y=%d Z=%d R=%d  Y=%016X  X=%016X  LC=%d/%d  err=%d  count %d/%d" % (
                *self.pos, self.y_out, self.x_in, self.lc_id, self.lc_state, self.sys_error,
                self.count_from, self.total_count))
            log("slots " + " ".join("%02X" % s for s in self.slots) + "  images " +
                ",".join("%d:%dB" % (k, len(v)) for k, v in sorted(self.images.items())) +
                "  points %dB" % len(self.point_table))
            log("config groups %s  motors %s  globals %s  interlock %d  mute %s  roi %s" % (
                sorted(self.config), self.motors, self.globals, self.interlock, self.mute, self.last_roi_offset))

    def console_stdin(self):
        for line in sys.stdin:
            self.console_line(line)

    def console_fifo(self, path):
        while not self.stop:
            with open(path) as f:        # blocks until a writer opens the FIFO
                for line in f:
                    self.console_line(line)


def main():
    if len(sys.argv) != 2:
        print(__doc__)
        return 2
    m = Machine(sys.argv[1])
    signal.signal(signal.SIGTERM, lambda *a: os._exit(0))
    threading.Thread(target=m.reader, daemon=True).start()
    threading.Thread(target=m.heartbeat_loop, daemon=True).start()
    fifo = os.environ.get("VPP_MACHINE_CONSOLE", "")
    if fifo:
        threading.Thread(target=m.console_fifo, args=(fifo,), daemon=True).start()
    if sys.stdin is not None:
        threading.Thread(target=m.console_stdin, daemon=True).start()
    while True:
        time.sleep(3600)


if __name__ == "__main__":
    sys.exit(main())
