/*
 * Builds HDBT links between neighbouring units when every chip uses AbNet addressing. Each
 * adjacent pair is linked from the last root chip of the first unit to the first root chip of the
 * second.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace Privito.Discovering
{
    internal class AbNetLinksResolver : NetworkLinksResolver
    {
        protected override LinkInfo[] ResolveHdbt(UnitInfo[] units)
        {
            var links = new List<LinkInfo>();
            // The loop runs Length - 1 times, so an empty array or a single unit gives no links.
            for (int i = 0; i < units.Length - 1; i++)
            {
                UnitInfo u1 = units[i];
                UnitInfo u2 = units[i + 1];
                ChipInfo c1 = u1.Chips.LastOrDefault(x => x.Parent is null);
                ChipInfo c2 = u2.Chips.FirstOrDefault(x => x.Parent is null);
                if (c1?.HdbtEnabled == true && c2?.HdbtEnabled == true)
                {
                    // A link is added only when at least one of the two chips lacks HDI. When both
                    // have HDI, no HDBT link is made here.
                    if (!c1.HdiExists || !c2.HdiExists)
                    {
                        // First throws if a chosen chip has no HDBT port.
                        var link = new LinkInfo(c1.Address, c2.Address, LinkType.Hdbt)
                        {
                            FromPortID = c1.Ports.First(x => x.Type == LinkType.Hdbt).Id,
                            ToPortID = c2.Ports.First(x => x.Type == LinkType.Hdbt).Id
                        };
                        links.Add(link);
                    }
                }
            }
            return links.ToArray();
        }
    }
}
