/*
 * Chip port connector for Va6kChipPort entities, whose typed property reads Entity through an as
 * cast.
 */
using Privito.Abstractions;
using Privito.Communication;

namespace ValUE.Business.Topology
{
    public class Va6kChipPortConnector : ChipPortConnector
    {
        public Va6kChipPortConnector(Va6kChipPort context, TopologyChipNode chip) : base(context, chip)
        {
        }

        public Va6kChipPort Va6kChipPort => Entity as Va6kChipPort;
    }
}
