/*
 * Event payloads about a Network, each carrying the network it concerns through the shared
 * NetworkEvent base, read-only after construction.
 */
namespace ValUE.Business
{
    public abstract class NetworkEvent
    {
        public Network Network { get; }

        public NetworkEvent(Network network)
        {
            Network = network;
        }
    }

    public class NetworkDiscoveryCompletedEvent : NetworkEvent
    {
        public NetworkDiff Diff { get; }

        public NetworkDiscoveryCompletedEvent(Network network, NetworkDiff diff)
            : base(network)
        {
            Diff = diff;
        }

        /// <summary>
        /// These flags forward to Diff on every read, so a null diff passed to the constructor
        /// makes them throw NullReferenceException.
        /// </summary>
        public bool ProtocolChanged => Diff.ProtocolChanged;
        public bool TopologyReplaced => Diff.TopologyReplaced;
        public bool TopologyChanged => Diff.TopologyChanged;
        public bool TGroupsChanged => Diff.TGroupsChanged;
    }

    /// <summary>
    /// Carries only the network and no data about the sessions found.
    /// </summary>
    public class SessionsDiscoveredEvent : NetworkEvent
    {
        public SessionsDiscoveredEvent(Network network)
            : base(network)
        {
        }
    }

    public class AieDiscoveredEvent : NetworkEvent
    {
        public AieDiscoveredEvent(Network network)
            : base(network)
        {
        }
    }
}
