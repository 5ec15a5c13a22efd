/*
 * Wraps a libc pseudo-terminal. openpty gives a master and a slave descriptor, and the slave's
 * device name without its /dev/ prefix becomes PortName. The code under test opens that name as a
 * serial port, while the test reads and writes raw bytes on the master. Dispose closes both
 * descriptors.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Privito.Vcp.Tests
{
    /// <summary>
    /// A pseudo-terminal: the code under test opens the slave as a UART (PortName "pts/N"), the
    /// test plays the device on the master.
    /// </summary>
    public sealed class Pty : IDisposable
    {
        private readonly int _master;
        private readonly int _slave;

        public Pty()
        {
            if (openpty(out _master, out _slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
            {
                // SetLastError on the openpty import lets GetLastWin32Error report its errno.
                throw new InvalidOperationException($"openpty failed, errno {Marshal.GetLastWin32Error()}.");
            }

            // ttyname gives a path such as /dev/pts/3, and cutting the /dev/ prefix leaves pts/3.
            PortName = Marshal.PtrToStringAnsi(ttyname(_slave)).Substring("/dev/".Length);
        }

        public string PortName { get; }

        /// <summary>
        /// Blocks until the code under test has written something.
        /// </summary>
        public byte[] Read()
        {
            var buffer = new byte[4096];
            // One read returns at most 4096 bytes, so a longer message arrives over several calls.
            var count = read(_master, buffer, buffer.Length);
            // A result of 0, or -1 on error, gives an empty array instead of throwing.
            return count > 0 ? buffer.Take(count).ToArray() : Array.Empty<byte>();
        }

        public void Write(byte[] data)
        {
            write(_master, data, data.Length);
        }

        public void Dispose()
        {
            close(_master);
            close(_slave);
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termp, IntPtr winp);

        [DllImport("libc")]
        private static extern IntPtr ttyname(int fd);

        /// <summary>
        /// IntPtr matches the pointer-sized size_t count of the native signature.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int read(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern int write(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc")]
        private static extern int close(int fd);
    }
}
