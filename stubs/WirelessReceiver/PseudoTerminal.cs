// Stands in for the serial cable to the receiver box: a Linux pseudo-terminal pair. The driver opens
// the slave path (e.g. /dev/pts/3) as its COM port; the box reads and writes the master side.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace WirelessReceiver
{
    internal sealed class PseudoTerminal : IDisposable
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int Fd; public short Events; public short Revents; }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);

        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1;
        private readonly int _master;
        private readonly int _slave;
        private readonly Thread _reader;
        private volatile bool _running = true;

        /// <summary>Path of the slave side, to be used as the port name.</summary>
        public string SlavePath { get; }

        /// <summary>Raised on the reader thread with each chunk the driver wrote.</summary>
        public event Action<byte[]> Received;

        public PseudoTerminal()
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
                throw new InvalidOperationException("Cannot create a pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            SlavePath = Marshal.PtrToStringAnsi(ptsname(_master));
            // The slave is kept open (raw, no echo) so the pair lives while the driver closes and
            // reopens the port.
            _slave = open(SlavePath, O_RDWR | O_NOCTTY);
            var termios = new byte[64];
            tcgetattr(_slave, termios);
            cfmakeraw(termios);
            tcsetattr(_slave, 0, termios);
            _reader = new Thread(ReadLoop) { IsBackground = true, Name = "Receiver box " + SlavePath };
            _reader.Start();
        }

        public void Write(byte[] data)
        {
            write(_master, data, (IntPtr)data.Length);
        }

        private void ReadLoop()
        {
            var buffer = new byte[4096];
            var fds = new[] { new PollFd { Fd = _master, Events = POLLIN } };
            while (_running)
            {
                if (poll(fds, 1, 50) <= 0 || (fds[0].Revents & POLLIN) == 0)
                    continue;
                int n = (int)read(_master, buffer, (IntPtr)buffer.Length);
                if (n <= 0)
                    continue;
                var chunk = new byte[n];
                Array.Copy(buffer, chunk, n);
                Received?.Invoke(chunk);
            }
        }

        public void Dispose()
        {
            _running = false;
            _reader.Join();
            close(_slave);
            close(_master);
        }
    }
}
