/* Stand-in for the CaveSniper instrument: part of its serial line. Preloaded (LD_PRELOAD) into
   mono so that SerialPort.Open() works on a pseudo-terminal: Mono's modem-line ioctls get ENOTTY
   from a pty, and those four are answered here with success (no lines set). Every other call,
   and these four on a real serial port, go through unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int r;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real)
		real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	r = real(fd, request, arg);
	if (r == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET
			|| request == TIOCMBIS || request == TIOCMBIC)) {
		if (request == TIOCMGET)
			*(int *)arg = 0;
		return 0;
	}
	return r;
}
