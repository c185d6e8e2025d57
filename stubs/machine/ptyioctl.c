/* Stand-in helper for the serial cable to the motion controller (not part of the program).
 * Mono's SerialPort.Open() sets DTR/RTS through ioctl TIOCMGET/TIOCMBIS/TIOCMBIC/TIOCMSET, which a
 * pseudo-terminal refuses with ENOTTY. Loaded with LD_PRELOAD by stubs/run.sh: for exactly these four
 * requests a refused call reports success (TIOCMGET: no modem signals); everything else passes through. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return rc;
}
