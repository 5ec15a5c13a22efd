using System.Diagnostics;
using Privito.Communication.Dbg;
using Privito.Communication.Hif1;
using Privito.Communication.Utils;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// VCP frames through the DBG register commands, via a mailbox in the chip's address space:
    /// the frame is written at DataAddress (big-endian words, the last one zero-padded), then
    /// ControlAddress gets a ControlReg of WRITE_CMD and the frame length. The chip answers by
    /// putting the reply at DataAddress and CAN_READ_STATUS with the reply length at
    /// ControlAddress, which is polled until then.
    /// </summary>
    public class VcpDbgTransport : ITransport
    {
        public const uint ControlAddress = 0x00F00000;
        public const uint DataAddress = 0x00F00004;

        private readonly DbgApi _dbg;

        public VcpDbgTransport(ITransport dbg)
        {
            _dbg = new DbgApi(dbg);
        }

        public ProtocolType Protocol => ProtocolType.VcpOverDbg;

        public string PortName => _dbg.Transport.PortName;

        public PortName PortDefinition => _dbg.Transport.PortDefinition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            var command = new ControlReg(ControlReg.RegState.WRITE_CMD, (uint)request.Length);
            _dbg.WriteRegsData(DataAddress, request);
            _dbg.WriteReg(ControlAddress, command.Value);

            var watch = Stopwatch.StartNew();
            do
            {
                var control = new ControlReg(_dbg.ReadReg(ControlAddress));
                if (control.State == ControlReg.RegState.CAN_READ_STATUS)
                {
                    return _dbg.ReadRegsData(DataAddress, control.Length).Truncate((int)control.Length);
                }
            }
            while (watch.ElapsedMilliseconds <= CommunicationOptions.DeviceResponseTimeout);

            throw new TransportTimeoutException("No VCP reply in the DBG mailbox within timeout", (int)watch.ElapsedMilliseconds);
        }
    }
}
