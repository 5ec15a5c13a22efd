/*
 * Graph node for one unit, holding a TopologyChipNode for each chip of the unit. The constructor
 * wires internal links: every port is linked with every other port across all chips, and the
 * T-adaptors of chips without ports are linked to each port of the first chip that has ports.
 * Connector lists are gathered from the chips. Moving the node along X re-derives the From/To
 * direction of its connected T-adaptors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Business.Graphs;

namespace ValUE.Business.Topology
{
    public class TopologyUnitNode : GraphNode
    {
        public Unit Unit { get; }

        public List<TopologyChipNode> Chips { get; set; } = new List<TopologyChipNode>();

        public TopologyUnitNode(Unit unit)
        {
            Unit = unit;

            foreach (Chip chip in Unit.Chips)
            {
                Chips.Add(new TopologyChipNode(chip, this));
            }

            // The query is lazy and re-evaluated on each loop. Each pair is visited in both
            // orders, and the IsSame check keeps a port from getting a second line equivalent to
            // one it already has.
            var ports = Chips.SelectMany(x => x.Ports);
            foreach (var port in ports)
            {
                foreach (var connectPort in ports.Except(new[] { port }))
                {
                    var portConnection = new GraphLine(port, connectPort);

                    if (!port.InnerLinks.Any(x => x.IsSame(portConnection)))
                        port.InnerLinks.Add(portConnection);

                    if (!connectPort.InnerLinks.Any(x => x.IsSame(portConnection)))
                        connectPort.InnerLinks.Add(portConnection);
                }
            }

            // If no chip has ports, the T-adaptors stay unlinked; these links are added without a
            // duplicate check.
            var chipWithPorts = Chips.FirstOrDefault(x => x.Ports.Any());
            var chipsWithTAdapters = Chips.Where(x => !x.Ports.Any());

            foreach(var chip in chipsWithTAdapters)
            {
                if(chipWithPorts != null)
                {
                    foreach (var tAdapter in chip.TAdaptors)
                    {
                        foreach (var port in chipWithPorts.Ports)
                        {
                            var tAdapterConnection = new GraphLine(tAdapter, port);
                            tAdapter.InnerLinks.Add(tAdapterConnection);
                            port.InnerLinks.Add(tAdapterConnection);
                        }
                    }
                }
            }
        }

        public override IEnumerable<IGraphConnector> FromConnectors => Chips.SelectMany(x => x.Connectors).Where(x => x.Direction == ConnectorDirection.From);

        public override IEnumerable<IGraphConnector> ToConnectors => Chips.SelectMany(x => x.Connectors).Where(x => x.Direction == ConnectorDirection.To);

        public IEnumerable<IGraphConnector> AllConnectors => FromConnectors.Concat(ToConnectors);

        public IEnumerable<ChipPortConnector> Ports => Chips.SelectMany(x => x.Ports);

        public IEnumerable<TopologyConnector> TAdaptors => Chips.SelectMany(x => x.TAdaptors);

        public void UpdateTAdaptorsPosition()
        {
            var connectedAdapters = Chips.SelectMany(x => x.TAdaptors.Where(ta => ta.IsConnected));
            foreach (var tAdapter in connectedAdapters)
            {
                var partner = tAdapter.Link?.GetConnectorPartner(tAdapter);
                var partnerNodePosition = partner?.Node.XPosition;

                if (tAdapter.Link is TopologyConnection topologyConnection)
                {
                    if (!topologyConnection.IsAttached)
                    {
                        // A free connection points from the adaptor toward the partner's side.
                        // With this node at X 100 and the partner's node at 150 (or at 100), the
                        // adaptor becomes From and the partner To; with the partner at 50 the
                        // directions are reversed.
                        if (partnerNodePosition >= XPosition)
                        {
                            tAdapter.Direction = ConnectorDirection.From;
                            partner.Direction = ConnectorDirection.To;
                        }
                        else
                        {
                            tAdapter.Direction = ConnectorDirection.To;
                            partner.Direction = ConnectorDirection.From;
                        }
                    }
                    else
                    {
                        if (topologyConnection.IsValiadAttachedRoute)
                        {
                            // On an attached route the adaptor takes the opposite direction of its
                            // neighbour on the route: the second element when the adaptor is
                            // first, the second-to-last when it is last. An adaptor at neither end
                            // keeps its direction.
                            TopologyConnector prev = null;
                            if (topologyConnection.Route.First() == tAdapter)
                                prev = topologyConnection.Route.ElementAt(1);
                            else if (topologyConnection.Route.Last() == tAdapter)
                                prev = topologyConnection.Route.ElementAt(topologyConnection.Route.Count() - 2);

                            if (prev != null)
                                tAdapter.Direction = prev.Direction == ConnectorDirection.From ? ConnectorDirection.To : ConnectorDirection.From;
                        }
                    }
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // Only an XPosition change triggers the recompute, since the unattached case compares
            // X positions.
            if (propertyName == nameof(XPosition))
            {
                UpdateTAdaptorsPosition();
            }
        }
    }
}
