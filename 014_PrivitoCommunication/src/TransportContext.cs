using System;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Communication.Vcp;

namespace Privito.Communication
{
    /// <summary>
    /// Options of one exchange. Create gives a fresh bag; ApplyCommunicationOptions fills what the
    /// process-wide options say for the port.
    /// </summary>
    public class TransportContext
    {
        private TransportContext()
        {
        }

        public TransportContextOptions Options { get; } = new TransportContextOptions();

        /// <summary>
        /// A context nobody configures: no expected length, no rate.
        /// </summary>
        public static TransportContext Default => new TransportContext();

        public static TransportContext Create()
        {
            return Create(null);
        }

        public static TransportContext Create(Action<TransportContextOptions> configure)
        {
            var context = new TransportContext();
            configure?.Invoke(context.Options);
            return context;
        }

        /// <summary>
        /// Sets the UART rate that CommunicationOptions gives the port (or the serial console an ACMP
        /// terminal port runs on), so a rate changed there reaches contexts applied again.
        /// </summary>
        public TransportContext ApplyCommunicationOptions(PortName port)
        {
            if (port is AcmpOverTerminalAPhyHostPortName terminal)
            {
                port = terminal.SerialName;
            }

            if (port != null && port.Interface == InterfaceType.Uart && port.IsLocal)
            {
                Options.Rate = CommunicationOptions.UartBaudRates[port];
            }

            return this;
        }
    }

    public class TransportContextOptions
    {
        public int? ExpectedResponseLength { get; set; }

        public int? Rate { get; set; }

        /// <summary>
        /// The payload is already framed by the caller and goes out unchanged.
        /// </summary>
        public bool PassThrough { get; set; }

        public VcpOptionsBag Vcp { get; } = new VcpOptionsBag();

        public Hif1OptionsBag Hif1 { get; } = new Hif1OptionsBag();

        public APhyOptionsBag APhy { get; } = new APhyOptionsBag();

        public class VcpOptionsBag
        {
            public VcpAddress? Address { get; set; }

            public VcpTransportPayloadType PayloadType { get; set; }

            public bool SubsystemIdExists { get; set; } = true;
        }

        public class Hif1OptionsBag
        {
            public bool HasRetCode { get; set; }
        }

        public class APhyOptionsBag
        {
            public APhyAppId? App { get; set; }

            public byte Device { get; set; }

            public byte SeqNum { get; set; }

            public ushort Command { get; set; }

            public APhyEventAwaiter EventAwaiter { get; set; }

            /// <summary>
            /// A negative app status comes back with the payload instead of being thrown.
            /// </summary>
            public bool PassThrough { get; set; }
        }
    }
}
