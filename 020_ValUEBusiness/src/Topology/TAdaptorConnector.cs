/*
 * Wraps a TAdaptor as a chip topology connector, with a settable link to a port connector.
 */
using Privito.Abstractions;


namespace ValUE.Business.Topology
{
    public class TAdaptorConnector : TopologyConnector<TAdaptor>
    {
        public TAdaptorConnector(TAdaptor context, TopologyChipNode chip) : base(context, chip)
        {
        }

        public ChipPortConnector PortConnector { get; set; }
    }
}
