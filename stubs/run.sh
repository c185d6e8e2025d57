#!/bin/bash
# Runs a command next to the stand-ins for the machine's devices (nothing here is part of the program):
#   - the motion controller: stubs/machine/machine.py on the device end of a socat virtual serial cable
#     whose host end is /dev/ttyUSB0, with the LD_PRELOAD library stubs/machine/ptyioctl.c that lets
#     Mono's SerialPort open a pseudo-terminal;
#   - the camera: VPP_CAMERA_IMAGE points at stubs/camera/parts.png.
# Usage: stubs/run.sh <command...>     e.g. stubs/run.sh xvfb-run -a mono src/bin/.../VisionPickPlaceSTM32F103.exe
# The machine's console: echo "<line>" > "$VPP_MACHINE_CONSOLE" (see stubs/machine/machine.py), e.g.
#   echo "roi 1" > "$VPP_MACHINE_CONSOLE"     echo unplug > "$VPP_MACHINE_CONSOLE"   (drops the cable ~1.5 s)
# The machine's own messages go to stderr, or to the file named by VPP_MACHINE_LOG.
# Returns the command's exit code.
set -u
if [ $# -eq 0 ]; then
    sed -n '2,11p' "$0"
    exit 2
fi
here="$(cd "$(dirname "$0")" && pwd)"
tmp="${TMPDIR:-/tmp}"
link=/dev/ttyUSB0

# One cable at a time: /dev/ttyUSB0 is shared by every run on this computer.
exec 9>>"$tmp/vpp-machine.lock"
flock 9

work="$(mktemp -d "$tmp/vpp-machine.XXXXXX")" || exit 1
cable_pid=
machine_pid=
cleanup() {
    touch "$work/stop"
    [ -s "$work/socat.pid" ] && kill "$(cat "$work/socat.pid")" 2>/dev/null
    [ -n "$cable_pid" ] && wait "$cable_pid" 2>/dev/null
    [ -n "$machine_pid" ] && kill "$machine_pid" 2>/dev/null && wait "$machine_pid" 2>/dev/null
    rm -rf "$work"
}
trap cleanup EXIT
trap 'exit 130' INT TERM

gcc -shared -fPIC -O2 -o "$work/libptyioctl.so" "$here/machine/ptyioctl.c" -ldl || exit 1
mkfifo "$work/console" || exit 1
[ -L "$link" ] && rm -f "$link"

# The cable. socat is started again whenever it ends, so the cable survives the host closing and
# reopening the port, and "unplug" on the machine's console (which ends socat) drops it for a moment.
(
    while [ ! -e "$work/stop" ]; do
        socat pty,raw,echo=0,link="$link" pty,raw,echo=0,link="$work/device" 2>>"$work/socat.log" &
        echo $! > "$work/socat.pid"
        wait $!
        [ -e "$work/stop" ] || sleep 1.5
    done
) 9>&- &
cable_pid=$!

export VPP_MACHINE_CONSOLE="$work/console"
export VPP_MACHINE_SOCAT_PID="$work/socat.pid"
export VPP_CAMERA_IMAGE="$here/camera/parts.png"
# OpenCvSharp's native library loads GTK 3; this keeps Mono's Windows Forms from loading GTK 2 for
# the desktop colours, which would abort the process.
export DESKTOP_SESSION=KDE
python3 -u "$here/machine/machine.py" "$work/device" >>"${VPP_MACHINE_LOG:-/dev/stderr}" 2>&1 9>&- &
machine_pid=$!

for _ in $(seq 50); do
    [ -e "$link" ] && [ -e "$work/device" ] && break
    sleep 0.1
done
if [ ! -e "$link" ]; then
    echo "run.sh: the virtual cable did not come up:" >&2
    cat "$work/socat.log" >&2
    exit 1
fi

echo "run.sh: machine on $link, its console: $work/console" >&2
# The lock is not handed on: a server the command leaves behind must not hold up the next run.
LD_PRELOAD="$work/libptyioctl.so${LD_PRELOAD:+:$LD_PRELOAD}" "$@" 9>&-
rc=$?
exit $rc
