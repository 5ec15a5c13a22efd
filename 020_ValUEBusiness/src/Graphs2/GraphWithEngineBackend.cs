/*
 * Builds an MSAGL geometry graph from a network of chips and links, lays it out, and lets callers
 * remove a chip's node. BuildGraph adds one rectangle node per chip and then one edge per link;
 * ResetLayout runs the layered layout on that graph. Each node's UserData is a GraphChipNode and
 * each edge's UserData is a GraphEdge; edges and removals find their nodes through these objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Msagl.Core.Geometry;
using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Core.Layout;
using Microsoft.Msagl.Layout.Layered;

namespace ValUE.Business.Graphs2
{
    public class GraphWithEngineBackend
    {
        private GeometryGraph _graph;

        /// <summary>
        /// Every node starts as a 50 by 100 rectangle centered on the origin; the layout only
        /// positions these rectangles.
        /// </summary>
        private static readonly double _width = 50.0;
        private static readonly double _height = 100.0;

        public GraphWithEngineBackend()
        {
            _graph = new GeometryGraph();
        }

        public void ResetLayout()
        {
            SugiyamaLayoutSettings settings = new SugiyamaLayoutSettings()
            {
                NodeSeparation = 200.0,
                LayerSeparation = 300.0
            };

            // Node positions come from the Sugiyama layered layout using the separations above.
            new LayeredLayout(_graph, settings).Run();

            // swap Y-axis values
            double halfHeight = 0.65;
            // Maps each point (x, y) to (-0.65y, 1 - 0.65x), which swaps the axes and scales and
            // mirrors both of them.
            _graph.Transform(new PlaneTransformation(
                0.0, -halfHeight, 0.0,
                -halfHeight, 0.0, 1.0));
            _graph.UpdateBoundingBox();
            // After the transform the bounding box is moved so that its left-bottom corner sits at
            // the origin.
            Point offset = new Point(-_graph.BoundingBox.Left, -_graph.BoundingBox.Bottom);
            _graph.Translate(offset);
        }

        public IEnumerable<Node> Nodes => _graph.Nodes;

        public IEnumerable<Edge> Edges => _graph.Edges;

        /// <summary>
        /// Returns this so calls can be chained; every node is added before any edge, because edge
        /// creation finds its endpoints among the existing nodes.
        /// </summary>
        public GraphWithEngineBackend BuildGraph(Network network)
        {
            foreach (Chip chip in network.Chips)
            {
                Node node = CreateNode(chip);
                _graph.Nodes.Add(node);
            }
            foreach (Link link in network.Links.Reverse())
            {
                // Endpoints are found by comparing each node's InternalEntity with the chip at
                // each end of the link.
                var fromNode = _graph.Nodes.Select(x => x.UserData as GraphNode).FirstOrDefault(x => x?.InternalEntity == link.From.Chip);
                var toNode = _graph.Nodes.Select(x => x.UserData as GraphNode).FirstOrDefault(x => x?.InternalEntity == link.To.Chip);
                var fromConnector = fromNode.Connectors.FirstOrDefault(x => x.InternalEntity == link.From);
                // A connector's direction is set by the links that use it, so a port keeps
                // whatever type the last link processed gives it.
                fromConnector.Type = ConnectorType.Out;
                var toConnector = toNode.Connectors.FirstOrDefault(x => x.InternalEntity == link.To);
                toConnector.Type = ConnectorType.In;
                var internalEdge = CreateEdge(_graph, fromConnector, toConnector);
                if (internalEdge != null)
                {
                    _graph.Edges.Add(internalEdge);
                }
            }
            return this;
        }

        private Node CreateNode(Chip chip)
        {
            // Ports for which GraphConnector.Create returns null are dropped by OfType.
            return new Node(CreateNodeCurve(), new GraphChipNode(chip, chip.Ports.Select(x => GraphConnector.Create(x)).OfType<GraphConnector>().ToList() )
            {
                Graph = this
            });
        }

        private static ICurve CreateNodeCurve()
        {
            return CurveFactory.CreateRectangle(width: _width, height: _height, center: default);
        }

        private static Edge CreateEdge(GeometryGraph graph, Link link)
        {
            var fromNode = graph.FindNodeByUserData(link.From.Chip);
            var toNode = graph.FindNodeByUserData(link.To.Chip);
            var edge = new Edge(fromNode, toNode);
            edge.UserData = link;

            return edge;
        }

        private static Edge CreateEdge(GeometryGraph graph, GraphConnector outConnector, GraphConnector inConnector)
        {
            var fromNode = graph.FindNodeByUserData(outConnector.Node);
            var toNode = graph.FindNodeByUserData(inConnector.Node);
            var edge = new Edge(fromNode, toNode);
            // The edge's GraphEdge records the two connectors, and RemoveNode later uses them to
            // find this edge.
            edge.UserData = new GraphEdge()
            {
                Output = outConnector,
                Input = inConnector
            };
            return edge;
        }

        public void RemoveNode(GraphNode entity)
        {
            // Every edge entering or leaving one of the node's connectors is removed.
            var edges = _graph.Edges.Where(x => x.UserData is GraphEdge).Where(x => entity.Connectors.Contains((x.UserData as GraphEdge).Input) || entity.Connectors.Contains((x.UserData as GraphEdge).Output)).ToList();
            foreach (var edge in edges)
            {
                // Edges are removed before the node, so no edge left in the graph still points at
                // the removed node.
                _graph.Edges.Remove(edge);
            }
            var internalNode = _graph.FindNodeByUserData(entity);
            _graph.Nodes.Remove(internalNode);
        }
    }

    /// <summary>
    /// Carries the connector that was added.
    /// </summary>
    public class GraphConnectorAdded
    {
        public GraphConnector Connector { get; private set; }

        public GraphConnectorAdded(GraphConnector connector)
        {
            Connector = connector;
        }
    }

    /// <summary>
    /// Carries the connector that was removed.
    /// </summary>
    public class GraphConnectorRemoved
    {
        public GraphConnector Connector { get; private set; }

        public GraphConnectorRemoved(GraphConnector connector)
        {
            Connector = connector;
        }
    }

}
