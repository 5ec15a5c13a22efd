using System;
using System.Diagnostics;
using System.Linq;
using Privito.Communication.Hif1;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// VCP frames over an I2C slave. A write is a ControlReg word (WRITE_CMD, frame length)
    /// followed by the frame. Reads of one word give the ControlReg until it shows CAN_READ_STATUS
    /// with the reply length; the next read of that length gives the reply frame. Words are
    /// big-endian (DataReg).
    /// </summary>
    public class VcpI2cTransport : ITransport
    {
        private const int WordLength = 4;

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
            var command = new ControlReg(ControlReg.RegState.WRITE_CMD, (uint)request.Length);
            _port.Send(new DataReg(command.Value).GetData(WordLength).Concat(request).ToArray(), context);

            var watch = Stopwatch.StartNew();
            do
            {
                var control = new ControlReg(new DataReg(Read(WordLength, context)).Value);
                if (control.State == ControlReg.RegState.CAN_READ_STATUS)
                {
                    return Read((int)control.Length, context);
                }
            }
            while (watch.ElapsedMilliseconds <= CommunicationOptions.DeviceResponseTimeout);

            throw new TransportTimeoutException("No VCP reply from the I2C slave within timeout", (int)watch.ElapsedMilliseconds);
        }

        private byte[] Read(int length, TransportContext context)
        {
            var read = TransportContext.Create(options =>
            {
                options.ExpectedResponseLength = length;
                options.Rate = context.Options.Rate;
            });
            return _port.Receive(read) ?? Array.Empty<byte>();
        }
    }
}
