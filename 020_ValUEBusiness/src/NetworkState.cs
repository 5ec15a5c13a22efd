/*
 * Wraps a network with an ordered address list, a topology and an addressing type. It answers
 * questions against them: a unit's position number, whether a chip is local, and whether an
 * existing unit or link matches discovered info.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Discovering;

namespace ValUE.Business;

public class NetworkState
{
    public Network Network { get; }
    protected List<NetworkAddress> Addresses { get; }
    public TopologyType Topology { get; }
    public AddressingType Addressing { get; }

    public NetworkState(Network network, IEnumerable<NetworkAddress> addresses, TopologyType topology, AddressingType addressing) 
    {
        Network = network;
        // The addresses are copied into a list here, and the order of that list fixes the unit
        // numbers.
        Addresses = addresses.ToList();
        Topology = topology;
        Addressing = addressing;
    }

    /// <summary>
    /// Returns the 1-based position of the unit's address, or 0 when it is absent; for example,
    /// addresses [A, B, C] and a unit at B give 2.
    /// </summary>
    public int GetUnitNumber(Unit unit)
    {
        if (!Addresses.Contains(unit.Address))
            return 0;

        return Addresses.IndexOf(unit.Address) + 1;
    }

    public bool IsChipLocal(Chip chip)
    {
        return chip.IsTopLevel && chip.Address == Network.LocalAddress;
    }

    public bool IsMatch(Unit unit, UnitInfo info)
    {
        if (unit.Address != info.Address || unit.Type != info.Type || unit.Chips.Count() != info.Chips.Length)
            return false;

        // Chips are compared by position, so the same chips in a different order do not match.
        for (int i = 0; i < unit.Chips.Count(); i++)
        {
            var thisChip = unit.Chips.ElementAt(i);
            var otherChip = info.Chips[i];

            if (thisChip.Address != otherChip.Address || 
                thisChip.Side != otherChip.Side ||
                thisChip.Type != otherChip.Type)
                return false;
        }

        return true;
    }

    public bool IsMatch(Link link, LinkInfo info) 
    {
        return
            link.From.Chip.Address == info.From &&
            link.From.Id == info.FromPortID &&
            link.To.Chip.Address == info.To &&
            link.To.Id == info.ToPortID &&
            link.Type == info.Type;
    }
}
