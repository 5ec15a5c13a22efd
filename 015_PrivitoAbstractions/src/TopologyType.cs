/*
 * Topology kinds zero through eight; Empty, SingleUnit and DaisyChain alias None, Standalone and
 * Chain.
 */
namespace Privito.Abstractions
{
    public enum TopologyType
    {
        None,
        Standalone,
        P2p,
        Chain,
        BasicTopology,
        Line,
        Network,
        Star,
        Tunneling,
        Empty = None,
        SingleUnit = Standalone,
        DaisyChain = Chain,
    }
}
