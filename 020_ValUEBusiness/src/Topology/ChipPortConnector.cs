/*
 * Topology connector whose entity is a ChipPort on a chip node.
 */
namespace ValUE.Business.Topology
{
    public class ChipPortConnector : TopologyConnector<ChipPort>
    {
        public ChipPortConnector(ChipPort context, TopologyChipNode chip) : base(context, chip)
        {
        }
    }

}
