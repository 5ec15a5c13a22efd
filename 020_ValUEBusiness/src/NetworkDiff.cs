/*
 * Collects the differences between two views of a network: units removed, added or updated, links
 * removed or added, and flags for protocol, topology and group changes. Each record holds the
 * existing Unit or Link, the discovered UnitInfo or LinkInfo, or both; additions and updates
 * expose a settable Unit or Link that can be filled in after construction.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Discovering;

namespace ValUE.Business;

public class NetworkDiff
{
    public List<UnitRemoval> UnitRemovals { get; } = new List<UnitRemoval>();
    public List<UnitAddition> UnitAdditions { get; } = new List<UnitAddition>();
    public List<UnitUpdate> UnitUpdates { get; } = new List<UnitUpdate>();
    public List<LinkRemoval> LinkRemovals { get; } = new List<LinkRemoval>();
    public List<LinkAddition> LinkAdditions { get; } = new List<LinkAddition>();
    public bool ProtocolChanged { get; set; }
    public bool TopologyReplaced { get; set; }
    /// <summary>
    /// This is true only when units were added or removed, so unit updates or link changes alone
    /// leave it false, and it does not read TopologyReplaced.
    /// </summary>
    public bool TopologyChanged => UnitRemovals.Count > 0 || UnitAdditions.Count > 0;
    public bool TGroupsChanged { get; set; }

    public class UnitRemoval
    {
        public string Name { get; }
        public Unit Unit { get; }

        public UnitRemoval(Unit unit) 
        {
            Name = unit.Name;
            Unit = unit;
        }
    }

    public class UnitAddition
    {
        public UnitInfo UnitInfo { get; }
        public Unit Unit { get; set; }

        public UnitAddition(UnitInfo info)
        {
            UnitInfo = info;
        }
    }

    public class UnitUpdate
    {
        public UnitInfo UnitInfo { get; set; }
        public Unit Unit { get; set; }
    }

    public class LinkRemoval 
    {
        public Link Link { get; }
        public LinkRemoval(Link link) 
        {
            Link = link;
        }
    }

    public class LinkAddition
    {
        public LinkInfo LinkInfo { get; }
        public Link Link { get; set; }

        public LinkAddition(LinkInfo info)
        {
            LinkInfo = info;
        }
    }
}
