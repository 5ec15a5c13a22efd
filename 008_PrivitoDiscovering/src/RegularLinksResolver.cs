/*
 * Builds HDBT links between consecutive units, carrying a chip side from pair to pair to choose
 * the top-level chip on each unit; a link is added only when both chips are found and their sides
 * give a direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Discovering.APhy;

namespace Privito.Discovering
{
    internal class RegularLinksResolver : NetworkLinksResolver
    {
        protected override LinkInfo[] ResolveHdbt(UnitInfo[] units)
        {
            var links = new List<LinkInfo>();
            // Starts as the side of the first unit's last chip; an empty units array or chip list
            // throws here.
            var infiniDisplayPortTerrace2ChipSideTmp = units[0].Chips.Last().Side;

            for (var i = 0; i < units.Length - 1; i++)
            {
                var unit1 = units[i];
                var unit2 = units[i + 1];
                var childrenPeer = unit1.Chips.Where(x => x.Side == infiniDisplayPortTerrace2ChipSideTmp && x.Parent == null);
                // With several matching top-level chips the HDBT-enabled one is chosen, which may
                // be none. With one or none, SingleOrDefault is used, so zero matches gives
                // null.
                var p1 = childrenPeer.Count() > 1 ? childrenPeer.FirstOrDefault(x => x.HdbtEnabled) : childrenPeer.SingleOrDefault();
                // The second unit accepts any side compatible with the tracked one, not only an
                // equal one.
                var childrenPeer2 = unit2.Chips.Where(x => x.Side.IsCompatible(infiniDisplayPortTerrace2ChipSideTmp) && x.Parent == null);
                var p2 = childrenPeer2.Count() > 1 ? childrenPeer2.FirstOrDefault(x => x.HdbtEnabled) : childrenPeer2.SingleOrDefault();
                var childParent = unit2.Chips.FirstOrDefault(x => x != p2);

                // The tracked side becomes that of the second unit's first chip other than p2,
                // updated before the null check so it advances even when this pair yields no link.
                if (childParent != null)
                    infiniDisplayPortTerrace2ChipSideTmp = childParent.Side;

                if (p1 == null || p2 == null)
                    continue;

                // Left to Right, or an Entire first chip, makes p1 the source; Right then Left
                // makes p2 the source; any other side pair adds no link.
                if (p1.Side == ChipSide.Left && p2.Side == ChipSide.Right || p1.Side == ChipSide.Entire)
                {
                    var link = new LinkInfo(p1.Address, p2.Address, LinkType.Hdbt)
                    {
                        FromPortID = p1.Ports.First(x => x.Type == LinkType.Hdbt).Id,
                        ToPortID = p2.Ports.First(x => x.Type == LinkType.Hdbt).Id
                    };
                    links.Add(link);
                }
                else if (p2.Side == ChipSide.Left && p1.Side == ChipSide.Right)
                {
                    var link = new LinkInfo(p2.Address, p1.Address, LinkType.Hdbt)
                    {
                        FromPortID = p2.Ports.First(x => x.Type == LinkType.Hdbt).Id,
                        ToPortID = p1.Ports.First(x => x.Type == LinkType.Hdbt).Id
                    };
                    links.Add(link);
                }
            }

            return links.ToArray();
        }
    }
}
