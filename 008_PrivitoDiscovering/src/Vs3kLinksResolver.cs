/*
 * Links each unit to the next over HDBT, restarting from the first unit whenever the chain number
 * changes, so every chain branches from units[0].
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Discovering.APhy;

namespace Privito.Discovering
{
    internal class Vs3kLinksResolver : NetworkLinksResolver
    {
        protected override LinkInfo[] ResolveHdbt(UnitInfo[] units)
        {
            var links = new List<LinkInfo>();

            for (var i = 0; i < units.Length - 1; i++)
            {
                var unit1 = units[i];
                var unit2 = units[i + 1];

                // Restart links resolution if another chain is detected
                if (unit1.ChainNumber != unit2.ChainNumber)
                    unit1 = units[0];

                ResolveLinks(unit1, unit2, links);
            }

            return links.ToArray();
        }

        private void ResolveLinks(UnitInfo unit1, UnitInfo unit2, List<LinkInfo> links)
        {
            var hdbtPorts1 = unit1.Chips.Where(x => x.Ports.Any(xx => xx.Type == LinkType.Hdbt));
            var hdbtPorts2 = unit2.Chips.Where(x => x.Ports.Any(xx => xx.Type == LinkType.Hdbt));

            // Within the same chain the first female chip is used; otherwise unit2's chain number
            // picks the female chip, so chain 2 takes the third one, and none is found if there
            // are fewer.
            var chainPortIndex = unit1.ChainNumber == unit2.ChainNumber ? 0 : unit2.ChainNumber;
            var p1 = hdbtPorts1.Count() > 1 ?
                hdbtPorts1.Where(x => x.Gender == ChipGender.Female).ElementAtOrDefault(chainPortIndex) : hdbtPorts1.SingleOrDefault();
            // With several HDBT chips, the first male one is the target.
            var p2 = hdbtPorts2.Count() > 1 ?
                hdbtPorts2.Where(x => x.Gender == ChipGender.Male).FirstOrDefault() : hdbtPorts2.SingleOrDefault();

            if (p1 == null || p2 == null)
                return;

            // For Gen1 HDBT targets the port id comes from the address: PortId 0x80 shifted right
            // by 6 gives port 2.
            var link = new LinkInfo(p1.Address, p2.Address, LinkType.Hdbt)
            {
                FromPortID = p1.Ports.First(x => x.Type == LinkType.Hdbt).Id,
                ToPortID = p2.Family.IsHdbtGen1() ?
                    (ushort)((p2.Address as VcpNetworkAddress).PortId >> 6) :
                    p2.Ports.First(x => x.Type == LinkType.Hdbt).Id
            };
            links.Add(link);
        }
    }
}
