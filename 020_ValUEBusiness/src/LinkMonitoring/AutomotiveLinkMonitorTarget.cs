/*
 * Monitors and configures a chip's link over the HIF API. The constructor sets up five packet
 * counter groups, and Init stores the session whose port ID GetSample uses. GetSample reads
 * routing, per-type counters and the error pin settings into one sample. AfterGetSample then runs
 * the resets that were asked for during the poll. ApplyConfiguration writes the interrupt source
 * word and error pin output type back to the chip. Init must run before GetSample.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using ValUE.Business.Hif.Extensions;

namespace ValUE.Business.LinkMonitoring
{
    /// <summary>
    /// Link monitor target of a Va60xx chip: the port's routing (type, rate, role), the packet
    /// counters per interface and the GPIO4 error pin (interrupt sources and output type).
    /// </summary>
    public class AutomotiveLinkMonitorTarget : ILinkMonitorTarget
    {
        /// <summary>
        /// Bits 16, 17 and 18 of the interrupt source selection; the pin source code is the low
        /// byte.
        /// </summary>
        private const int AssertIfErrorBit = 16, AssertIfLostBit = 17, AssertIfRetransmissionBit = 18;

        private readonly Chip _chip;
        private readonly List<LinkMonitorPacketsCounter> _counters = new List<LinkMonitorPacketsCounter>();
        private LinkMonitorSession _session;

        public AutomotiveLinkMonitorTarget(Chip chip)
        {
            _chip = chip;
            AddCounter("Ethernet", PType.Ethernet);
            // The USB group spans two packet types; GetSample adds up the counts of every type in
            // a group.
            AddCounter("USB", PType.USB2, PType.USB3);
            AddCounter("I2S", PType.I2S);
            AddCounter("UART", PType.Uart);
            AddCounter("I2C", PType.I2C);
        }

        /// <summary>
        /// A new HifApi is built on each access, over whatever transport the chip has active then.
        /// Methods take it once into a local to reuse it for several reads.
        /// </summary>
        private HifApi Api => new HifApi(_chip.ActiveTransport);

        public IEnumerable<LinkMonitorPacketsCounter> Counters => _counters;

        private void AddCounter(string name, params PType[] types)
        {
            // The reset delegate captures the group's own types and passes them to
            // ResetPacketCounters.
            _counters.Add(new LinkMonitorPacketsCounter(name, types, () => Api.ResetPacketCounters(_chip, types)));
        }

        public void Init(LinkMonitorSession session)
        {
            _session = session;
        }

        public void BeforeGetSample()
        {
        }

        public LinkMonitorSample GetSample()
        {
            var api = Api;
            // The session's port ID, cut to one byte, is the routing leaf's parameter, so this
            // fails if Init has not stored a session.
            var routing = api.GetP<PortRoutingLeaf>(_chip, (byte)_session.PortID);
            var tx = api.Get<TxPacketCounterLeaf>(_chip);
            var rx = api.Get<RxPacketCounterLeaf>(_chip);
            var error = api.Get<RxErrorPacketCounterLeaf>(_chip);
            var interrupts = api.Get<InterruptSourceSelectionLeaf>(_chip);

            foreach (var counter in _counters)
            {
                // E.g. USB with 10 USB2 and 5 USB3 packets shows 15; each sum is cast to uint.
                counter.TransmittedPackets = (uint)counter.PTypes.Sum(x => tx.GetPacketsCount(x));
                counter.ReceivedPackeets = (uint)counter.PTypes.Sum(x => rx.GetPacketsCount(x));
                counter.ErrorPackets = (uint)counter.PTypes.Sum(x => error.GetPacketsCount(x));
            }

            return new LinkMonitorSample
            {
                PortType = routing.PortType,
                LinkSpeed = routing.VA6KProAvi_LinkRate.GetDisplayName(),
                LinkRole = routing.PortRole,
                Counters = _counters.Select(x => new PacketCounterInfo { Name = x.Name, TransmittedPackets = x.TransmittedPackets, ReceivedPackets = x.ReceivedPackeets, ErrorPackets = x.ErrorPackets }).ToList(),
                AssertIfError = interrupts.AssertIfError,
                AssertIfLost = interrupts.AssertIfLost,
                AssertIfRetransmission = interrupts.AssertIfRetransmission,
                ErrorPinOutput = api.Get<ErrorIndicationLeaf>(_chip).Mode,
            };
        }

        /// <summary>
        /// Resets asked for with PushReset run after the sample holds the counted values.
        /// </summary>
        public void AfterGetSample()
        {
            foreach (var counter in _counters.Where(x => x.PendReset))
            {
                counter.Reset();
                counter.PopReset();
            }
        }

        public void ApplyConfiguration(LinkMonitorConfiguration config)
        {
            // Starts from the pin source code and ORs in one flag bit per checked assertion. E.g.
            // source 3 with error and lost checked gives 3 | 0x10000 | 0x20000 = 0x30003.
            var sources = config.ErrorPinSourceCode
                | (config.AssertIfError ? 1u << AssertIfErrorBit : 0)
                | (config.AssertIfLost ? 1u << AssertIfLostBit : 0)
                | (config.AssertIfRetransmission ? 1u << AssertIfRetransmissionBit : 0);
            var api = Api;
            api.Set(_chip, new InterruptSourceSelectionLeaf(sources));
            // The output type is converted only after the interrupt word is written. An
            // unsupported type therefore throws with the new interrupt sources already on the
            // chip.
            api.Set(_chip, new ErrorIndicationLeaf(ToErrorIndication(config.ErrorPinOutputType)));
        }

        /// <summary>
        /// The codes ErrorIndicationLeaf.Mode reads back: 0 sink, 1 source, 2 high impedance.
        /// </summary>
        private static byte ToErrorIndication(ErrorPinOutputType type)
        {
            switch (type)
            {
                case ErrorPinOutputType.Sink: return 0;
                case ErrorPinOutputType.Source: return 1;
                case ErrorPinOutputType.HighImpedance: return 2;
                default: throw new System.ArgumentException($"Error pin output {type} is not supported.");
            }
        }
    }
}
