using System;
using System.Diagnostics;
using System.Linq;
using Privito.Communication.Rif;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// VCP frames over RIF on a UART, through the port's shared RifTransport and its background
    /// reader (which also collects the firmware logs).
    /// </summary>
    public class VcpRifTransport : ITransport
    {
        private readonly RifTransport _rif;

        public VcpRifTransport(IInterface port)
        {
            _rif = RifTransport.GetOrCreate(port);
        }

        public ProtocolType Protocol => ProtocolType.VcpOverRif;

        public string PortName => _rif.PortName;

        public PortName PortDefinition => _rif.PortDefinition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            return _rif.Exchange(request, context);
        }
    }

    /// <summary>
    /// VCP frames over RIF on a UART without a background reader: the reply is read in the
    /// caller's thread, and RIF messages other than VCP (logs) are dropped.
    /// </summary>
    public class VcpRifLiteTransport : ITransport
    {
        private readonly IInterface _port;

        public VcpRifLiteTransport(IInterface port)
        {
            _port = port ?? throw new ArgumentNullException(nameof(port));
        }

        public ProtocolType Protocol => ProtocolType.VcpOverRif;

        public string PortName => _port.Name;

        public PortName PortDefinition => _port.Definition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            var parser = new RifParser();
            _port.Send(RifSerializer.Serialize(RifMessageType.Vcp, request), context);

            var watch = Stopwatch.StartNew();
            do
            {
                parser.AppendBytes(_port.Receive(context) ?? Array.Empty<byte>());
                var response = parser.Parse().FirstOrDefault(x => x.Type == RifMessageType.Vcp);
                if (response != null)
                {
                    return response.Payload;
                }
            }
            while (watch.ElapsedMilliseconds <= CommunicationOptions.DeviceResponseTimeout);

            throw new RifTimeoutException("No valid RIF response received within timeout", (int)watch.ElapsedMilliseconds);
        }
    }
}
