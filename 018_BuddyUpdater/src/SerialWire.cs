using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace BuddyUpdater {
    /// <summary>The main controller's SERVICE USB serial port: binary transfer frames and text commands.</summary>
    public sealed class SerialWire : IWire {
        /// <summary>A text reply is complete once the unit has been quiet this long after it began answering.</summary>
        const int QuietMs = 300;
        private readonly SerialPort port;

        public SerialWire(string name) {
            port = new SerialPort(name, 115200, Parity.None, 8, StopBits.One) { DtrEnable = true, RtsEnable = true, Encoding = new UTF8Encoding(false), WriteTimeout = 3000 };
            port.Open();
        }

        /// <summary>Sends one frame and reads back one frame; bytes before the reply's start byte (echo, log text) are skipped.</summary>
        public byte[] Exchange(byte[] bytes, int timeout) {
            var clock = Stopwatch.StartNew();
            port.DiscardInBuffer();
            port.Write(bytes, 0, bytes.Length);
            var one = new byte[1];
            do Read(one, 0, 1, clock, timeout); while (one[0] != Protocol.Start);
            var header = new byte[Protocol.HeaderLength];
            header[0] = Protocol.Start;
            Read(header, 1, header.Length - 1, clock, timeout);
            var frame = new byte[Protocol.HeaderLength + Protocol.PayloadLength(header) + 1];
            Array.Copy(header, frame, header.Length);
            Read(frame, header.Length, frame.Length - header.Length, clock, timeout);
            return frame;
        }

        private void Read(byte[] buffer, int offset, int count, Stopwatch clock, int timeout) {
            while (count > 0) {
                int left = timeout - (int)clock.ElapsedMilliseconds;
                if (left <= 0) throw new TimeoutException("The Buddy did not answer on " + port.PortName + ".");
                port.ReadTimeout = left;
                int read = port.Read(buffer, offset, count);
                offset += read; count -= read;
            }
        }

        /// <summary>Sends a command line and returns all text the unit answers until it falls quiet or the timeout passes.</summary>
        public string Text(string command, int timeout) {
            var clock = Stopwatch.StartNew();
            port.DiscardInBuffer();
            port.Write(command + "\r\n");
            var text = new StringBuilder();
            var buffer = new char[4096];
            while (true) {
                int left = timeout - (int)clock.ElapsedMilliseconds;
                if (left <= 0) break;
                port.ReadTimeout = text.Length == 0 ? left : Math.Min(left, QuietMs);
                try { text.Append(buffer, 0, port.Read(buffer, 0, buffer.Length)); }
                catch (TimeoutException) { if (text.Length > 0) break; }
            }
            return text.ToString();
        }

        public void Dispose() { port.Dispose(); }
    }
}
