/*
 * Node of the Graphs2 model that wraps an entity and owns a list of connectors; GraphNodeT gives
 * typed access and GraphChipNode wraps a chip. Adding or removing a connector publishes a
 * notification unless the caller opts out. Connectors passed to a constructor are adopted silently
 * and linked back to the node.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Common.PubSubEvents;
using Privito.Abstractions;
using Privito.Discovering;

namespace ValUE.Business.Graphs2 {

    /// <summary>
    /// node of GraphWithEngineBackend graph
    /// </summary>
    public abstract class GraphNode {

        public object InternalEntity { get; private set; }
        public IEnumerable<GraphConnector> Connectors => _connectors;
        protected List<GraphConnector> _connectors = new List<GraphConnector>();

        public GraphNode(object entity) {
            InternalEntity = entity;
        }

        public void AddConnector(GraphConnector connector, bool sendNotification = true) {

            if (connector == null)
                return;

            // Duplicates are detected by reference, so adding the same connector twice keeps one
            // entry and publishes once. The connector's Node is not set here.
            var isConnectorAlreadyPresent = _connectors.Any(x => x == connector);
            if (isConnectorAlreadyPresent)
                return;

            _connectors.Add(connector);

            if (sendNotification) {
                EventAggregator.Publish(new GraphConnectorAdded(connector));
            }
        }

        public void RemoveConnector(GraphConnector connector, bool sendNotification = true) {

            if (connector == null)
                return;

            // Removing a connector that is absent or null does nothing and publishes nothing.
            var isConnectorPresentAtAll = _connectors.Any(x => x == connector);
            if (!isConnectorPresentAtAll)
                return;

            _connectors.Remove(connector);

            if (sendNotification) {
                EventAggregator.Publish(new GraphConnectorRemoved(connector));
            }
        }

        public GraphWithEngineBackend Graph { get; set; }
    }

    public class GraphNodeT<TEntity> : GraphNode {
        public TEntity Entity { get { return (TEntity)InternalEntity; } }

        public GraphNodeT(TEntity entity) : base(entity) { }

        public GraphNodeT(TEntity entity, IEnumerable<GraphConnector> connectors) : base(entity) {

            // The supplied sequence is copied into a new list, and each connector's Node is
            // pointed at this node. No add events are published.
            _connectors = connectors.ToList();
            foreach (var connector in Connectors) {
                connector.Node = this;
            }
        }
    }

    public class GraphChipNode : GraphNodeT<Chip> {
        public GraphChipNode(Chip entity) : this(entity, new List<GraphConnector>()) { }

        public GraphChipNode(Chip entity, IEnumerable<GraphConnector> connectors) : base(entity, connectors) {
            ResolveVa70xxAPhyConnectorsType();
        }

        /// <summary>
        /// Connectors for enabled APhy ports of Va70xx chips are resolved according to the chip type
        /// </summary>
        void ResolveVa70xxAPhyConnectorsType() {

            // This runs only from the constructor, over enabled APhy ports. Va7044 chips give In
            // and every other chip gives Out, so connectors added later through AddConnector are
            // not resolved.
            var aphyConnectors = Connectors.Where(x => x.InternalEntity is ChipPort port && port.IsAPhy && port.Enabled);
            foreach (var portConnector in aphyConnectors) {
                portConnector.Type = Entity.IsVa7044() ? ConnectorType.In : ConnectorType.Out;
            }
        }
    }
}
