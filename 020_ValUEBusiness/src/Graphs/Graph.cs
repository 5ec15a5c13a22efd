/*
 * Keeps the lists of nodes and lines of a graph, raises an event for each node or line added or
 * removed, and lays nodes out through a placement strategy. Connecting two connectors creates a
 * GraphLine, marks both ends as connected and stores it, while disconnecting removes it and clears
 * both flags. PlaceNodes gives the placement-relevant lines to the strategy to group the nodes,
 * then has the strategy assign coordinates. MeasureWidthAndHeight can then derive the overall
 * extent from node positions and sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.Graphs {
    public class Graph {
        private List<GraphNode> _nodes = new List<GraphNode>();
        private List<GraphLine> _lines = new List<GraphLine>();
        protected IGraphPlacementStrategy _nodesPlacementStrategy = new DefaultGraphPlacementStrategy();

        public IEnumerable<GraphNode> Nodes { get { return _nodes; } }
        public bool IsEmpty { get { return !Nodes.Any(); } }
        public IEnumerable<GraphLine> Lines { get { return _lines; } }

        public event Action<GraphNode> NodeAdded;
        public event Action<GraphNode> NodeRemoved;
        public event Action<GraphLine> LineAdded;
        public event Action<GraphLine> LineRemoved;

        protected virtual void OnNodeAdded(GraphNode node) {
            NodeAdded?.Invoke(node);
        }

        protected virtual void OnNodeRemoved(GraphNode node) {
            NodeRemoved?.Invoke(node);
        }

        protected virtual void OnLineAdded(GraphLine line) {
            LineAdded?.Invoke(line);
        }

        protected virtual void OnLineRemoved(GraphLine line) {
            LineRemoved?.Invoke(line);
        }

        public void Clear() {
            ClearGraphScene();
        }

        protected void ClearGraphScene() {

            // Lines are snapshotted with ToArray because DisconnectNodes removes from the same
            // list, and changing a List during foreach throws. Lines go first, so each connector
            // is reset before its node is removed.
            foreach (var line in Lines.ToArray()) {
                DisconnectNodes(line);
            }

            foreach (var node in Nodes.ToArray()) {
                RemoveNode(node);
            }
        }

        public virtual void AddNode(GraphNode node) {
            node.Graph = this;
            _nodes.Add(node);
            OnNodeAdded(node);
        }

        public virtual void RemoveNode(GraphNode node) {
            _nodes.Remove(node);
            OnNodeRemoved(node);
        }

        public virtual void ConnectNodes(IGraphConnector source, IGraphConnector target) {
            var connection = new GraphLine(source, target);
            AddConnection(connection);
        }

        public virtual void AddConnection(GraphLine connection) {

            connection.From.IsConnected = true;
            connection.To.IsConnected = true;

            _lines.Add(connection);
            OnLineAdded(connection);
        }

        public virtual void DisconnectNodes(GraphLine connection) {
            _lines.Remove(connection);
            connection.From.IsConnected = false;
            connection.To.IsConnected = false;
            OnLineRemoved(connection);
        }

        public void PlaceNodes(int horizontalSpacing = 10, int verticalSpacing = 10) {

            if (Nodes.Count() == 0) return;

            // Only lines whose two ends both have AffectsPlacement set take part in grouping.
            // Other lines stay in the graph but are ignored for layout.
            var connectionsForPlacement = Lines.Where(x => x.From.AffectsPlacement && x.To.AffectsPlacement);
            var nodesGroupsInPlacementOrder = _nodesPlacementStrategy.GroupNodesIntoPlacementGroups(Nodes, connectionsForPlacement);
            _nodesPlacementStrategy.SetNodesCoordinates(nodesGroupsInPlacementOrder, horizontalSpacing, verticalSpacing);
        }

        public void MeasureWidthAndHeight() {

            if (Nodes.Any()) {

                // The extent is the furthest node edge: a node at YPosition 20 with Height 30
                // gives 50. On an empty graph the previous values are kept.
                MaxHeight = Convert.ToInt32(Nodes.Max(n => n.YPosition + n.Height));
                MaxWidth = Convert.ToInt32(Nodes.Max(n => n.XPosition + n.Width));
            }
        }

        public int MaxHeight { get; private set; }
        public int MaxWidth { get; private set; }

    }
}
