/* Part of the device stand-in: an LD_PRELOAD shim for the program's process, so that Mono's
 * SerialPort works on the emulator's pseudo-terminal as .NET's does on a serial port.
 *
 * 1. Mono sets DTR and RTS through the modem-line ioctls, which a pseudo-terminal refuses; here
 *    they succeed (TIOCMGET reports DSR, CTS and carrier).
 * 2. .NET's ReadExisting returns "" at once when nothing has arrived. Mono's asks how many bytes
 *    wait (FIONREAD), then waits with poll() for the port to become readable before reading that
 *    many, and with nothing there and no read timeout it waits for ever. Here a poll for input on
 *    a terminal that the same thread has just found empty answers "readable" at once, so Mono
 *    reads the zero bytes it asked for and ReadExisting returns "".
 * Every other call is passed on unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <poll.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static __thread int empty_tty = -1;   /* the terminal this thread just found with no input */

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    empty_tty = request == FIONREAD && result == 0 && *(int *)arg == 0 && isatty(fd) ? fd : -1;
    if (result == -1 && (errno == ENOTTY || errno == EINVAL) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CAR;
        errno = 0;
        return 0;
    }
    return result;
}

int poll(struct pollfd *fds, nfds_t nfds, int timeout)
{
    static int (*real_poll)(struct pollfd *, nfds_t, int);
    int empty = empty_tty;

    empty_tty = -1;
    if (nfds == 1 && fds[0].fd == empty && (fds[0].events & POLLIN)) {
        fds[0].revents = POLLIN;
        return 1;
    }
    if (!real_poll)
        real_poll = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");
    return real_poll(fds, nfds, timeout);
}
