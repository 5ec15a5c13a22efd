/*
 * Splits a HIF1 request into consecutive commands by matching each remaining byte run against the
 * known command table and advancing by that command's request length. The transaction is then
 * classified by its first command. For example, a 3-byte command followed by a 4-byte one yields
 * commands at offsets 0 and 3, and parsing stops at 7.
 */
namespace Privito.Communication.Hif1
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class Hif1TransportCommand
    {
        public Hif1TransportCommand(Hif1CommandInfo info, byte[] payload)
        {
            Info = info;
            Payload = payload;
        }

        public Hif1CommandInfo Info { get; private set; }

        public byte[] Payload { get; private set; }
    }

    internal class Hif1TransportTransaction
    {
        public static readonly ushort DEV_DESC_STRING_ENTITY_ID = 0x3;
        public static readonly ushort USER_DEV_DESC_STRING_ENTITY_ID = 0xC;

        public List<Hif1TransportCommand> Commands { get; private set; }

        public Hif1TransportTransaction(byte[] request)
        {
            Commands = new List<Hif1TransportCommand>();
            uint offset = 0;
            while (offset != request.Length)
            {
                var cmd = TryParseCommand(request, offset);
                Commands.Add(cmd);
                offset += cmd.Info.RequestLength;
            }
        }

        private Hif1TransportCommand TryParseCommand(byte[] request, uint offset)
        {
            // The tail from the offset is passed so the lookup sees the command at its start; the
            // payload keeps only RequestLength bytes.
            var data = request.Skip((int)offset).ToArray();
            var info = Hif1Commands.FindCommandInfo(data);

            // An unrecognised command aborts the whole parse, and the message quotes the full
            // request.
            if (info is null)
            {
                throw new InvalidOperationException(
                    "Incorrect HIF Ayalon request: \"" + BitConverter.ToString(request) + "\"");
            }

            return new Hif1TransportCommand(info, data.Take((int)info.RequestLength).ToArray());
        }

        public bool IsReadHDCDTransaction
        {
            get
            {
                // A read-HDCD transaction starts with local code 0x12 or remote code 0x92; a
                // missing code counts as no match.
                byte? localCode = Commands.First().Info.LocalCode?[0];
                byte? remoteCode = Commands.First().Info.RemoteCode?[0];

                return (localCode.HasValue && localCode.Value == 0x12) ||
                       (remoteCode.HasValue && remoteCode.Value == 0x92);
            }
        }
    }
}
