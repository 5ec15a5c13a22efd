/*
 * Discovers the network reachable through one port connection. Local detection yields the local
 * chip info, and network detection uses it together with the optional device tree and APhy
 * topology. The resulting links are then used to set partner references on the top-level chips.
 */
using System.Linq;
using Privito.Discovering.APhy;

namespace Privito.Discovering
{
    public class PortDiscoverer
    {
        public IPortConnection Port { get; }

        public APhyDeviceTree DeviceTree { get; }

        public PortDiscoverer(IPortConnection port) : this(port, null)
        {
        }

        public PortDiscoverer(IPortConnection port, APhyDeviceTree dt) : this(port, dt, null)
        {
        }

        public PortDiscoverer(IPortConnection port, APhyDeviceTree dt, IAPhyAppTopology topology)
        {
            Port = port;
            DeviceTree = dt;
            APhyTopology = topology;
        }

        public IAPhyAppTopology APhyTopology { get; }

        public NetworkInfo Discover(Abstractions.IFirmware localFirmware = null, IDiscoveryLog log = null)
        {
            var localDetector = new LocalDetector(Port, log, DeviceTree) { APhyTopology = APhyTopology };
            var localInfo = localDetector.Detect(Port.Protocol, localFirmware);

            var network = NetworkDetector.Create(Port, log, localInfo, DeviceTree, APhyTopology).Detect();

            foreach (var link in network.Links)
            {
                // Single throws unless exactly one top-level chip has the link end's address, so
                // each end of every link must map to exactly one top-level chip.
                var src = network.Chips.Single(x => x.IsTopLevel && x.Address == link.From);
                var dst = network.Chips.Single(x => x.IsTopLevel && x.Address == link.To);

                var srcPortCount = src.Ports.Count(x => x.Type == link.Type);
                // A partner is set only when the chip has exactly one port of the link's type,
                // because with several ports the link does not say which one it uses; link types
                // other than HDBT and APhy set nothing.
                if (srcPortCount == 1)
                {
                    if (link.Type == Abstractions.LinkType.Hdbt)
                        src.HdbtPartner = dst;
                    else if (link.Type == Abstractions.LinkType.APhy)
                    {
                        src.APhyPartner = dst;
                        src.APhyPartnerPortId = link.ToPortID;
                    }
                }

                var dstPortCount = dst.Ports.Count(x => x.Type == link.Type);
                if (dstPortCount == 1)
                {
                    if (link.Type == Abstractions.LinkType.Hdbt)
                        dst.HdbtPartner = src;
                    else if (link.Type == Abstractions.LinkType.APhy)
                    {
                        dst.APhyPartner = src;
                        dst.APhyPartnerPortId = link.FromPortID;
                    }
                }
            }

            return network;
        }
    }
}
