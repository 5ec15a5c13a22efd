using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;
using ValUE.Business.Graphs;
using ValUE.Common.Logging;

namespace ValUE.Business.Topology
{
    /// <summary>
    /// A chip inside a unit node of the topology graph, with connectors for its ports, its
    /// T-adaptors and, on chips with audio insertion/extraction (AIE), its HDMI and I2S pins.
    /// </summary>
    public class TopologyChipNode
    {
        public TopologyChipNode(Chip chip, TopologyUnitNode unitNode)
        {
            Chip = chip;
            UnitNode = unitNode;

            foreach (var port in chip.Ports)
            {
                var connector = port is Va6kChipPort va6kPort ? new Va6kChipPortConnector(va6kPort, this) : new ChipPortConnector(port, this);
                connector.Direction = chip.IsRx ? ConnectorDirection.To : ConnectorDirection.From;
                Ports.Add(connector);
            }

            foreach (var adaptor in chip.TAdaptors)
            {
                TAdaptors.Add(new TAdaptorConnector(adaptor, this)
                {
                    PortConnector = Ports.FirstOrDefault(x => x.Entity.Id == adaptor.TGroup.PortId),
                });
            }

            if (chip.Family.SupportsAie())
            {
                foreach (var type in new[] { PinType.HdmiIn, PinType.HdmiOut, PinType.I2sIn, PinType.I2sOut })
                {
                    var pin = new PinConnector(this) { Type = type };
                    pin.Direction = pin.IsOut ? ConnectorDirection.From : ConnectorDirection.To;
                    Pins.Add(pin);
                }
            }
        }

        public Chip Chip { get; }

        public TopologyUnitNode UnitNode { get; }

        public List<ChipPortConnector> Ports { get; } = new List<ChipPortConnector>();

        public List<TopologyConnector> TAdaptors { get; } = new List<TopologyConnector>();

        public List<PinConnector> Pins { get; } = new List<PinConnector>();

        public IEnumerable<TopologyConnector> Connectors => Ports.Cast<TopologyConnector>().Concat(TAdaptors).Concat(Pins);

        /// <summary>
        /// Whether the chip's HDMI output is also monitored locally, as last read by
        /// UpdateVs3kLocalMonitoring.
        /// </summary>
        public bool LocalMonitoringEnabled { get; private set; }

        /// <summary>
        /// Reads the HDMI-out local monitoring leaf; firmware without it counts as off, and a
        /// failed read is logged and keeps the last state.
        /// </summary>
        public void UpdateVs3kLocalMonitoring()
        {
            try
            {
                LocalMonitoringEnabled = LeafAddressExtensions.Supports(Chip.Firmware, LeafAddresses.HdmiOutLocalMonitoring)
                    && new HifApi(Chip.ActiveTransport).Get<HdmiOutLocalMonitoringLeaf>(Chip).Enabled;
            }
            catch (Exception ex)
            {
                Logs.Get(Chip.PortName).Warn($"Failed to read the local monitoring of {Chip.FullName}.", ex);
            }
        }

        public override string ToString() => Chip.ToString();
    }
}
