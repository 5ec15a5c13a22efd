using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Business.Graphs;

namespace ValUE.Business.Graphs {
    public static class GraphHelper {
        /// <summary>
        /// Follows links from connector across nodes and collects the nodes reached. It stops at
        /// unlinked connectors, at a node that is not a T or was reached already, or when the chain
        /// comes back to the initiator. The default selector takes every other linked
        /// SingleExternalGraphConnector of the node.
        /// </summary>
        public static List<T> GetNodesChain<T>(SingleExternalGraphConnector connector, SingleExternalGraphConnector initiator = null, Func<T, SingleExternalGraphConnector, IEnumerable<SingleExternalGraphConnector>> nodeConnectorsSelector = null, HashSet<GraphNode> visited = null) where T : GraphNode {
            var result = new List<T>();
            initiator = initiator ?? connector;
            visited = visited ?? new HashSet<GraphNode>();
            nodeConnectorsSelector = nodeConnectorsSelector ?? new Func<T, SingleExternalGraphConnector, IEnumerable<SingleExternalGraphConnector>>((node, currentConnector) => {
                return (IEnumerable<SingleExternalGraphConnector>)node.FromConnectors.Concat(node.ToConnectors).Except(new[] { currentConnector }).OfType<SingleExternalGraphConnector>().Where(x => x.Link != null);
            });

            // An unlinked connector ends the chain with its own node, if that node is of type T.
            if (connector.Link == null) {

                var node = connector.Node as T;
                if (node != null) {
                    result.Add(node);
                }
                return result;
            }

            //determine forth node and add it
            var partner = connector.Link.GetConnectorPartner(connector) as SingleExternalGraphConnector;
            if (partner == null || !(partner.Node is T) || !visited.Add(partner.Node)) {
                return result;
            }

            result.Add(partner.Node as T);

            //find connected component (connectors) of the node
            var node1 = partner.Node;
            var nodeConnectors = nodeConnectorsSelector(node1 as T, partner);

            //find the one that leads further
            if (!nodeConnectors.Any() || nodeConnectors.Contains(initiator)) {
                return result;
            }

            foreach (var nodeConnector in nodeConnectors) {
                result.AddRange(GetNodesChain(nodeConnector, initiator, nodeConnectorsSelector, visited));
            }

            return result;
        }

        /// <summary>
        /// Breadth-first search over Neighbors, so the returned path has the fewest hops. If
        /// endPoint cannot be reached, the path is empty.
        /// </summary>
        public static List<T> FindShortestPathBetweenConnectors<T>(T startPoint, T endPoint) where T : GraphConnector { 

            Queue<T> queue = new Queue<T>();
            queue.Enqueue(startPoint);

            Dictionary<T, T> visitedTiles = new Dictionary<T, T>();
            // The start maps to null; walking back from any visited node ends at startPoint.
            visitedTiles[startPoint] = null;

            T current = null;
            while (queue.Any()) {
                current = queue.Dequeue();
                if (current == endPoint) break;

                foreach (var neighbor in current.Neighbors.OfType<T>()) {
                    if (!visitedTiles.ContainsKey(neighbor)) {
                        queue.Enqueue(neighbor);
                        visitedTiles[neighbor] = current;
                    }
                }
            }

            // Construct the path from end to start
            var path = new List<T>();
            if (current == endPoint) {
                path.Add(current);
                while (current != startPoint) {
                    current = visitedTiles[current];
                    path.Add(current);
                }
                path.Reverse();
            }

            // Output the path
            return path;
        }
    }
}
