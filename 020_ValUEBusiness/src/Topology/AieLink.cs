/*
 * Describes one link by its mode, source and target connectors and chip; IsSame treats two links
 * as equal when all four values compare equal.
 */
using Privito.Abstractions;

namespace ValUE.Business.Topology
{
    public class AieLink
    {
        public AieMode Mode { get; set; }
        public TopologyConnector From { get; set; }
        public TopologyConnector To { get; set; }
        public TopologyChipNode Chip { get; set; }

        public bool IsSame(AieLink other)
        {
            return Chip == other.Chip && From == other.From && To == other.To && Mode == other.Mode;
        }
    }
}
