using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using ValUE.Business.Graphs;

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

        public override string ToString() => Chip.ToString();
    }
}
