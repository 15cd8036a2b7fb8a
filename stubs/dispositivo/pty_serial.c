/* Stand-in for MonoPosixHelper's set_signal (the DTR/RTS lines of System.IO.Ports.SerialPort under
   Mono), so that the program can open the pseudo-terminal of the stand-in device (dispositivo.py)
   as a serial port. Mono's own set_signal tolerates pseudo-terminals only when TIOCMGET fails with
   EINVAL; Linux answers ENOTTY, and SerialPort.Open() then throws. This one sets the lines the same
   way on a real port and reports success on a pseudo-terminal, which has no such lines.
   PortaSerialPty.cs maps it in. signal: Mono's SerialSignal (Cd=1, Cts=2, Dsr=4, Dtr=8, Rts=16). */
#include <errno.h>
#include <sys/ioctl.h>

int set_signal(int fd, int signal, int value)
{
    int bits = 0, linhas;
    if (signal & 1) bits |= TIOCM_CAR;
    if (signal & 2) bits |= TIOCM_CTS;
    if (signal & 4) bits |= TIOCM_DSR;
    if (signal & 8) bits |= TIOCM_DTR;
    if (signal & 16) bits |= TIOCM_RTS;
    if (ioctl(fd, TIOCMGET, &linhas) == -1)
        return (errno == EINVAL || errno == ENOTTY) ? 1 : -1;
    linhas = value ? (linhas | bits) : (linhas & ~bits);
    return ioctl(fd, TIOCMSET, &linhas) == -1 ? -1 : 1;
}
