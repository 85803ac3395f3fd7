/*
 * Stand-in for the modem-control lines of a serial port, on a pseudo-terminal (where the ELM327
 * stand-in sits behind socat). Mono's SerialPort.Open sets RTS (and DTR) through MonoPosixHelper's
 * set_signal, whose TIOCMGET/TIOCMSET fail with ENOTTY on a pseudo-terminal, so Open throws.
 * Preloaded (LD_PRELOAD=.../libptymodem.so), this ioctl wrapper answers those modem-line requests
 * for a terminal that has no modem lines: reads give no line set, writes succeed. Every other call,
 * and every call on a real serial port, passes through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);
    int result = real_ioctl(fd, request, argument);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && argument != NULL)
            *(int *)argument = 0;
        errno = 0;
        result = 0;
    }
    return result;
}
