/*
 * Derives links along a chain of units given in connection order, pairing each unit only with the
 * next one. Resolve picks a resolver from the chip families, then collects HDBT links from that
 * subclass and HDI links from the shared ResolveHdi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace Privito.Discovering
{
    public abstract class NetworkLinksResolver
    {
        protected abstract LinkInfo[] ResolveHdbt(UnitInfo[] units);

        public static LinkInfo[] Resolve(params UnitInfo[] units)
        {
            return Create(units).ResolveInternal(units);
        }

        private static NetworkLinksResolver Create(params UnitInfo[] units)
        {
            IEnumerable<ChipInfo> chips = units.SelectMany(x => x.Chips);
            // All is true for an empty sequence, so no units, or units without chips, select the
            // AbNet resolver.
            if (chips.All(y => y.Family.HasAbNetAddressing()))
            {
                return new AbNetLinksResolver();
            }
            else if (chips.Any(x => x.Family == ChipFamily.VS3KU))
            {
                return new Vs3kLinksResolver();
            }
            else
            {
                return new RegularLinksResolver();
            }
        }

        protected virtual LinkInfo[] ResolveInternal(UnitInfo[] units)
        {
            var links = new List<LinkInfo>();
            // HDBT links come before HDI links in the result.
            links.AddRange(ResolveHdbt(units));
            links.AddRange(ResolveHdi(units));
            return links.ToArray();
        }

        protected LinkInfo[] ResolveHdi(UnitInfo[] units)
        {
            var links = new List<LinkInfo>();
            for (int i = 0; i < units.Length - 1; i++)
            {
                UnitInfo u1 = units[i];
                UnitInfo u2 = units[i + 1];
                // Only root chips with HDI count. For units A, B and C where only A and C have
                // such a chip, no HDI link is made, because B breaks both pairs.
                ChipInfo c1 = u1.Chips.FirstOrDefault(x => x.Parent is null && x.HdiExists);
                ChipInfo c2 = u2.Chips.FirstOrDefault(x => x.Parent is null && x.HdiExists);
                if (c1 is not null && c2 is not null)
                {
                    // First throws if the chosen chip has no HDI port.
                    var link = new LinkInfo(c1.Address, c2.Address, LinkType.Hdi)
                    {
                        FromPortID = c1.Ports.First(x => x.Type == LinkType.Hdi).Id,
                        ToPortID = c2.Ports.First(x => x.Type == LinkType.Hdi).Id
                    };
                    links.Add(link);
                }
            }
            return links.ToArray();
        }
    }
}
