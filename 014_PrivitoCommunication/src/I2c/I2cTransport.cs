namespace Privito.Communication.I2c
{
    /// <summary>
    /// Raw I2C: writes the request to the slave, then reads ExpectedResponseLength bytes back
    /// (nothing when no length is expected).
    /// </summary>
    public class I2cTransport : ITransport
    {
        private readonly IInterface _port;

        public I2cTransport(IInterface port)
        {
            _port = port;
        }

        public ProtocolType Protocol => ProtocolType.I2c;

        public string PortName => _port.Name;

        public PortName PortDefinition => _port.Definition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            _port.Send(request, context);
            return _port.Receive(context);
        }
    }
}
