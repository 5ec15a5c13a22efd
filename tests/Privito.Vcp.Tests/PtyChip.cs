using System;
using System.Linq;
using System.Threading.Tasks;
using Privito.Communication.Hif;
using Privito.Communication.Rif;
using Privito.Communication.Vcp;

namespace Privito.Vcp.Tests
{
    internal static class PtyChip
    {
        /// <summary>
        /// Plays the chip for one request: reads the RIF message, answers its HIF packet with the
        /// reply the function gives, and returns the frame bytes that were sent.
        /// </summary>
        public static Task<byte[]> Answer(Pty pty, Func<HifPacket, HifPacket> reply)
        {
            return Task.Run(() =>
            {
                var parser = new RifParser();
                RifMessage message;
                do
                {
                    parser.AppendBytes(pty.Read());
                    message = parser.Parse().FirstOrDefault();
                }
                while (message == null);

                var frame = new VcpFrame(message.Payload);
                var response = new VcpFrame(frame.Header, reply(new HifPacket(frame.Payload.Bytes)));
                pty.Write(RifSerializer.Serialize(RifMessageType.Vcp, response.Bytes));
                return message.Payload;
            });
        }
    }
}
