using System;

namespace Privito.Communication.Vcp
{
    // Declarations only: the VCP/HIF issue writes the VCP frame and these transports. They are
    // here so that Hif1Transport, which keeps a VCP route over I2C, builds meanwhile.

    /// <summary>
    /// VCP framing over an inner transport.
    /// </summary>
    public class VcpTransport : ITransport
    {
        private readonly ITransport _inner;

        public VcpTransport(ITransport inner)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        public ProtocolType Protocol => _inner.Protocol;

        public string PortName => _inner.PortName;

        public PortName PortDefinition => _inner.PortDefinition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            throw new NotSupportedException("VCP framing is not available yet.");
        }
    }

    /// <summary>
    /// VCP frames over an I2C slave.
    /// </summary>
    public class VcpI2cTransport : ITransport
    {
        private readonly IInterface _port;

        public VcpI2cTransport(IInterface port)
        {
            _port = port ?? throw new ArgumentNullException(nameof(port));
        }

        public ProtocolType Protocol => ProtocolType.VcpOverI2c;

        public string PortName => _port.Name;

        public PortName PortDefinition => _port.Definition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            throw new NotSupportedException("VCP over I2C is not available yet.");
        }
    }
}
