/* Stands in for the parts of a real serial port that a pseudo-terminal lacks (LD_PRELOAD shim, so that
 * Mono's SerialPort can drive the receiver box stand-in on a pty):
 * - modem lines: TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC fail on a pty with ENOTTY, and SerialPort.Open
 *   throws on it (Mono only tolerates EINVAL). Here they succeed; the lines read as CTS, DSR and CD.
 * - output purge: on a pty, tcflush(TCOFLUSH) drops bytes the program already wrote but the other
 *   end has not read yet (DiscardOutBuffer right after a Write loses the command). A cable has
 *   nothing left to purge once written, so on a pty only the input side is flushed.
 * Everything else goes to the real calls. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

static int is_pty(int fd)
{
    struct stat st;
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        return 0;
    }
    return result;
}

int tcflush(int fd, int queue)
{
    static int (*real_tcflush)(int, int);
    if (!real_tcflush)
        real_tcflush = (int (*)(int, int))dlsym(RTLD_NEXT, "tcflush");
    if (queue != TCIFLUSH && is_pty(fd)) {
        if (queue == TCOFLUSH)
            return 0;
        queue = TCIFLUSH;
    }
    return real_tcflush(fd, queue);
}
