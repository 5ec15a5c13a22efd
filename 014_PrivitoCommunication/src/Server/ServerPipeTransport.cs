/*
 * Frames text messages on a pipe stream as UTF-16 followed by an <END> marker, with one write for
 * each Send and one read for each Receive.
 */
namespace Privito.Communication.Server
{
    using System;
    using System.IO;
    using System.IO.Pipes;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;

    public class ServerPipeTransport
    {
        private Stream _ioStream;
        private UnicodeEncoding _encoding;
        private string END_OF_MESSAGE => "<END>";
        /// <summary>
        /// Receive reads at most this many bytes at once, so a message and its marker must fit in
        /// 1024 bytes, which is 512 UTF-16 characters.
        /// </summary>
        private int MAX_MSG_LENGTH => 1024;

        public static readonly string SERVER = ".";
        public static readonly string NAME = "TORDENO_PIPE";
        public static int CONNECTION_TIMEOUT => 1000;

        public ServerPipeTransport(Stream ioStream)
        {
            _ioStream = ioStream;
            _encoding = new UnicodeEncoding();
        }

        public string Receive()
        {
            var inBuffer = new byte[MAX_MSG_LENGTH];
            // A zero-byte read, as when the client has gone, yields empty text, and the parse
            // below then throws.
            var numBytes = _ioStream.Read(inBuffer, 0, inBuffer.Length);
            var raw = _encoding.GetString(inBuffer, 0, numBytes);

            // The lazy group stops at the first marker; anything read after that marker is
            // dropped.
            var match = Regex.Match(raw, "(?<payload>.*?)" + END_OF_MESSAGE);
            if (match.Success)
            {
                return match.Groups["payload"].Value;
            }

            throw new Exception("Server Pipe Message could not be parsed - '" + raw + "'");
        }

        public void Send(string payload)
        {
            var message = payload + END_OF_MESSAGE;
            var outBuffer = _encoding.GetBytes(message);
            _ioStream.Write(outBuffer, 0, outBuffer.Length);
            _ioStream.Flush();
        }
    }
}
