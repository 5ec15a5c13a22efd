using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// VCP frames over an interface that moves them as packets (Ethernet, HID): the frame goes out
    /// in one Send, and received bytes are gathered until they hold a whole reply frame; padding
    /// after it is dropped.
    /// </summary>
    public class VcpPacketTransport : ITransport
    {
        private readonly IInterface _port;

        public VcpPacketTransport(IInterface port, ProtocolType protocol)
        {
            _port = port ?? throw new ArgumentNullException(nameof(port));
            Protocol = protocol;
        }

        public ProtocolType Protocol { get; }

        public string PortName => _port.Name;

        public PortName PortDefinition => _port.Definition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            _port.Send(request, context);

            var received = new List<byte>();
            var watch = Stopwatch.StartNew();
            do
            {
                received.AddRange(_port.Receive(context) ?? Array.Empty<byte>());
                var bytes = received.ToArray();
                var length = VcpFrame.GetLength(bytes);
                if (length > 0)
                {
                    return bytes.Take(length).ToArray();
                }
            }
            while (watch.ElapsedMilliseconds <= CommunicationOptions.DeviceResponseTimeout);

            throw new TransportTimeoutException($"No VCP reply on {PortName} within timeout. Received {received.Count} bytes.", (int)watch.ElapsedMilliseconds);
        }
    }

    public class VcpEthernetTransport : VcpPacketTransport
    {
        public VcpEthernetTransport(IInterface port)
            : base(port, ProtocolType.VcpOverEthernet)
        {
        }
    }
}
