/*
 * Checks RIF framing over a real serial port by opening the slave side of a pseudo-terminal, while
 * the test reads and writes on the master side. It covers escaping in both directions, a log frame
 * arriving before the reply, a timeout when nothing answers, and a counted read on an idle port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Privito.Communication.Rif;
using Privito.Communication.Serial;

namespace Privito.Communication.Tests;

/// <summary>
/// The far end of a UART is played by the test on the master side of a pseudo-terminal; the
/// product opens the slave side as a serial port.
/// </summary>
public class RifOverUartTests
{
    [Fact]
    public void RifFrameGoesOutAndReplyComesBack()
    {
        using var pty = new PseudoTerminal();
        var uart = new UartInterface(pty.SlaveName, new SerialPortLinux(pty.SlaveName));
        // Cleared in the finally block before the port is closed.
        var rif = RifTransport.GetOrCreate(uart);
        try
        {
            // ESC (1B) in a payload is doubled on the wire; a frame is 1B type .. 1B B0.
            var expectedRequest = new byte[] { 0x1B, 0xA2, 0x01, 0x1B, 0x1B, 0x02, 0x1B, 0xB0, 0x00, 0x00, 0x00 };
            var farEnd = Task.Run(() =>
            {
                // Reads exactly the request length, waiting up to 5 seconds.
                var request = pty.Read(expectedRequest.Length);
                // A frame of type A1 that carries "hi", sent ahead of the reply.
                pty.Write(new byte[] { 0x1B, 0xA1, (byte)'h', (byte)'i', 0x1B, 0xB0 });
                // A reply of type A2 whose 1B in the payload is doubled on the wire.
                pty.Write(new byte[] { 0x1B, 0xA2, 0xAA, 0x1B, 0x1B, 0xBB, 0x1B, 0xB0 });
                return request;
            });

            // Exchange must skip the A1 frame and return the A2 frame's payload.
            var reply = rif.Exchange(new byte[] { 0x01, 0x1B, 0x02 }, TransportContext.Create().ApplyCommunicationOptions(uart.Definition));

            Assert.Equal(expectedRequest, farEnd.Result);
            // The doubled 1B is undone, so the payload is 3 bytes.
            Assert.Equal(new byte[] { 0xAA, 0x1B, 0xBB }, reply);
            // The log frame that came before the reply is kept as a firmware log.
            Assert.Equal("hi", Assert.Single(rif.GetLogs(DateTime.MinValue)).Text);
        }
        finally
        {
            RifTransport.Clear();
            uart.Close();
        }
    }

    [Fact]
    public void NoReplyEndsInTimeout()
    {
        using var pty = new PseudoTerminal();
        var uart = new UartInterface(pty.SlaveName, new SerialPortLinux(pty.SlaveName));
        var rif = RifTransport.GetOrCreate(uart);
        try
        {
            // Nothing is written on the master side, so the exchange ends in RifTimeoutException.
            Assert.Throws<RifTimeoutException>(() => rif.Exchange(new byte[] { 0x10 }, TransportContext.Create().ApplyCommunicationOptions(uart.Definition)));
        }
        finally
        {
            RifTransport.Clear();
            uart.Close();
        }
    }

    [Fact]
    public void CountedReadBeforeDataArrivesGivesNothing()
    {
        using var pty = new PseudoTerminal();
        var serial = new SerialPortLinux(pty.SlaveName);
        serial.Open();
        try
        {
            // Receive(4) with no data waiting returns an empty result instead of blocking or
            // throwing.
            Assert.Empty(serial.Receive(4));
        }
        finally
        {
            serial.Close();
        }
    }

    /// <summary>
    /// A pty pair from libc; the master is kept here, the slave's name is relative to /dev.
    /// </summary>
    private sealed class PseudoTerminal : IDisposable
    {
        /// <summary>
        /// Linux open() flag values passed to posix_openpt.
        /// </summary>
        private const int O_RDWR = 0x2;
        private const int O_NOCTTY = 0x100;
        /// <summary>
        /// Non-blocking reads on the master return at once when no data is waiting, which lets Read
        /// poll against its deadline.
        /// </summary>
        private const int O_NONBLOCK = 0x800;

        private readonly int _master;

        public PseudoTerminal()
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY | O_NONBLOCK);
            Assert.True(_master >= 0, "posix_openpt failed");
            // POSIX needs grantpt then unlockpt before the slave side can be opened.
            Assert.Equal(0, grantpt(_master));
            Assert.Equal(0, unlockpt(_master));
            // ptsname gives "/dev/pts/N"; dropping "/dev/" leaves "pts/N", the name the port
            // classes are given.
            SlaveName = Marshal.PtrToStringAnsi(ptsname(_master))!.Substring("/dev/".Length);
        }

        public string SlaveName { get; }

        /// <summary>
        /// Gathers bytes until count is reached or 5 seconds pass, so it can return fewer than
        /// asked; callers compare the result.
        /// </summary>
        public byte[] Read(int count)
        {
            var received = new List<byte>();
            var buffer = new byte[256];
            var watch = Stopwatch.StartNew();
            while (received.Count < count && watch.ElapsedMilliseconds < 5000)
            {
                var n = read(_master, buffer, buffer.Length);
                if (n > 0)
                    received.AddRange(buffer.Take(n));
                else
                    Thread.Sleep(1);
            }
            return received.ToArray();
        }

        /// <summary>
        /// Fails the test unless one write call takes every byte.
        /// </summary>
        public void Write(byte[] data) => Assert.Equal(data.Length, write(_master, data, data.Length));

        public void Dispose() => close(_master);

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int read(int fd, byte[] buffer, int count);
        [DllImport("libc", SetLastError = true)] private static extern int write(int fd, byte[] buffer, int count);
        [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
    }
}
