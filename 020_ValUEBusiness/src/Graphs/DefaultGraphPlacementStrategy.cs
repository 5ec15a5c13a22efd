using System;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.Graphs {
    /// <summary>
    /// Arranges nodes into left-to-right columns: nodes with no connected input connector form the
    /// first column, and each further column holds the nodes reached from the previous one.
    /// </summary>
    public class DefaultGraphPlacementStrategy : IGraphPlacementStrategy {

        public int XOrigin { get; set; }
        public int YOrigin { get; set; }

        /// <summary>
        /// Groups first, then reorders each column so its nodes follow the order of the outgoing
        /// connections of the column before it.
        /// </summary>
        public IEnumerable<IEnumerable<GraphNode>> GroupNodesIntoPlacementGroups(IEnumerable<GraphNode> nodes, IEnumerable<GraphLine> lines) {
            var unsortedList = GroupNodes(nodes, lines).ToList();
            if (unsortedList.Count == 0) return unsortedList;
            return SortNodesGroups(unsortedList, lines);
        }

        /// <summary>
        /// Columns are placed left to right starting at XOrigin; nodes in a column stack down from
        /// YOrigin. Example: origin 0,0, spacing 10, heights 30 and 20 give Y values 0 and 40; a
        /// column with widths 50 and 70 moves the next column to X 80.
        /// </summary>
        public void SetNodesCoordinates(IEnumerable<IEnumerable<GraphNode>> groups, int horizontalSpacing, int verticalSpacing) {

            var xPosition = XOrigin;
            var yPosition = YOrigin;
            foreach (var connectedNodeGroup in groups) {
                var maxWidth = 0;

                foreach (var node in connectedNodeGroup) {
                    node.XPosition = xPosition;
                    node.YPosition = yPosition;
                    yPosition += Convert.ToInt32(node.Height + verticalSpacing);
                    maxWidth = Math.Max(maxWidth, Convert.ToInt32(node.Width));
                }

                // Each new column starts again at the top.
                yPosition = YOrigin;
                xPosition += maxWidth + horizontalSpacing;
            }
        }

        /// <summary>
        /// A node counts as initial when none of its To connectors is connected, so a node with no
        /// connectors at all is initial too.
        /// </summary>
        private IEnumerable<IEnumerable<GraphNode>> GroupNodes(IEnumerable<GraphNode> nodes, IEnumerable<GraphLine> connections) {

            //identify and group together the initial nodes - and the rest
            //filtering can only remove nodes - no other entities should be added at this point
            var initialNodes = nodes
                .Where(n => n.ToConnectors.All(c => !c.IsConnected))
                .ToList();

            // When every node has a connected input (a cycle, for example), each node gets its own
            // column, in input order.
            if (initialNodes.Count() == 0) {

                //no initial nodes defined, all nodes are the initial ones
                var separateNodes = new List<IEnumerable<GraphNode>>();
                foreach (var node in nodes) {

                    var nodeSeparateGroup = new List<GraphNode> { node };
                    separateNodes.Add(nodeSeparateGroup);
                }

                return separateNodes;
            }

            // Except drops duplicate nodes, so a node listed twice is placed only once among the
            // leftovers.
            var leftoverNodes = nodes.Except(initialNodes).ToList();
            return GroupNodesLeftToRight(initialNodes, leftoverNodes, connections).ToList();
        }

        private IEnumerable<IEnumerable<GraphNode>> SortNodesGroups(List<IEnumerable<GraphNode>> nodeGroups, IEnumerable<GraphLine> lines) {
            return SortGroupsNodesByConnectionsLeftToRigth(nodeGroups, lines);
        }

        /// <summary>
        /// Builds one column per recursion step by following connections from the current column
        /// into the nodes not yet placed. Leftover nodes that are never reached are placed together
        /// in one final column, which ends the recursion.
        /// </summary>
        private IEnumerable<IEnumerable<GraphNode>> GroupNodesLeftToRight(IEnumerable<GraphNode> initial, IEnumerable<GraphNode> leftover, IEnumerable<GraphLine> connections) {
            //the initial group contains the first nodes, they have no other connections,
            //so the rest of the connections in them do not need to be considered below

            //base case
            if (leftover.Count() == 0) return new List<IEnumerable<GraphNode>> { initial };
            // An empty column means nothing further is reachable; the unreached nodes form the last
            // column.
            if (initial.Count() == 0) return new List<IEnumerable<GraphNode>> { leftover };

            //left to right
            //determine next nodes, create next layer
            //find all connections from initial nodes to remainder nodes
            var initialLeftToRight = connections
                .Where(c => initial.Contains(c.From.Node) && leftover.Contains(c.To.Node))
                .ToList()
                .Select(c => c.To.Node)
                .Distinct()
                .ToList();

            //get leftover nodes for next iteration
            var leftLeftToRight = leftover.Except(initialLeftToRight).ToList();

            var groupedTail = GroupNodesLeftToRight(initialLeftToRight, leftLeftToRight, connections);
            var result = new List<IEnumerable<GraphNode>>() { initial };
            result.AddRange(groupedTail);
            return result;
        }

        /// <summary>
        /// Sorts the tail first, then reorders the next column so the targets of this column's
        /// outgoing lines come first, in connector order, followed by its other nodes, and repeats
        /// until that column already matches this order.
        /// </summary>
        private IEnumerable<IEnumerable<GraphNode>> SortGroupsNodesByConnectionsLeftToRigth(IEnumerable<IEnumerable<GraphNode>> nodeGroups, IEnumerable<GraphLine> lines) {

            var first = nodeGroups.First();
            var tail = nodeGroups.Skip(1).ToList();
            if (tail.Count() == 0) {
                return new List<IEnumerable<GraphNode>>() { first };
            }

            // SequenceEqual compares order as well as content, so a column holding the same nodes
            // in a different order still counts as changed.
            var isChanged = true;
            //first pass
            var sortedTail = SortGroupsNodesByConnectionsLeftToRigth(tail, lines);
            do {

                //next layer is found
                var secondLayer = sortedTail.First();

                var nodesToPlaceForEquivalence = new List<GraphNode>();
                foreach (var currentNode in first) {

                    foreach (var outConnector in currentNode.FromConnectors.Where(c => c.IsConnected)) {

                        // Only the first line leaving a connector is used, so each outgoing
                        // connector contributes at most one node.
                        var line = lines.FirstOrDefault(c => c.From == outConnector);
                        if (line != null) {
                            nodesToPlaceForEquivalence.Add(line.To.Node);
                        }
                    }
                }

                nodesToPlaceForEquivalence = nodesToPlaceForEquivalence.Intersect(secondLayer).Union(secondLayer).ToList();
                if (secondLayer.SequenceEqual(nodesToPlaceForEquivalence)) {
                    isChanged = false;
                } else {
                    tail = new List<IEnumerable<GraphNode>>() { nodesToPlaceForEquivalence };
                    tail.AddRange(sortedTail.Skip(1));
                    sortedTail = SortGroupsNodesByConnectionsLeftToRigth(tail, lines);
                }

            } while (isChanged);

            var result = new List<IEnumerable<GraphNode>>() { first };
            result.AddRange(sortedTail);
            return result;
        }

        /// <summary>
        /// Mirror of the left-to-right sort, ordering each column by the sources of the next
        /// column's incoming lines. SingleOrDefault throws if two lines end at the same connector.
        /// </summary>
        private IEnumerable<IEnumerable<GraphNode>> SortGroupsNodesByConnectionsRigthToLeft(IEnumerable<IEnumerable<GraphNode>> nodeGroups, IEnumerable<GraphLine> connections) {

            var first = nodeGroups.First();
            var tail = nodeGroups.Skip(1).ToList();
            if (tail.Count() == 0) {
                return new List<IEnumerable<GraphNode>>() { first };
            }

            var sortedTail = SortGroupsNodesByConnectionsRigthToLeft(tail, connections);
            var secondLayer = sortedTail.First();

            var nodesToPlaceForEquivalence = new List<GraphNode>();
            foreach (var currentNode in secondLayer) {

                foreach (var inConnector in currentNode.ToConnectors.Where(c => c.IsConnected)) {

                    var line = connections.SingleOrDefault(c => c.To == inConnector);
                    if (line != null) {
                        nodesToPlaceForEquivalence.Add(line.From.Node);
                    }
                }
            }

            var result = new List<IEnumerable<GraphNode>>() { nodesToPlaceForEquivalence };
            result.AddRange(sortedTail);
            return result;
        }
    }
}
