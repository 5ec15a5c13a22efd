/*
 * Turns a Network into the object list a graph view draws. A GraphWithEngineBackend builds and
 * lays out the graph, then UpdateGraph fills Source with chip node view models and edge view
 * models linked to their connectors. A SelectedObjectChangedEvent handler keeps one object
 * selected at a time, and an UpdateGraph event rebuilds the list from the current layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Msagl.Core.Layout;
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Graphs2;
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace ValUE.ViewModels
{
    public class GraphViewModel : ViewModelBaseExtended
    {
        private GraphWithEngineBackend _graph;
        private ObservableCollection<IGraphObject> _source = new ObservableCollection<IGraphObject>();
        private ViewModelBaseExtended _details;
        private IGraphObject selectedObject;

        public GraphViewModel(Network network)
        {
            Network = network;
            Update(network);

            // Selecting an object deselects every other node, edge and node connector; the nested
            // events those changes publish carry IsSelected false and are ignored here.
            PubSubEvents.EventAggregator.Subscribe<SelectedObjectChangedEvent>(x =>
            {
                if (x.GraphObject.IsSelected)
                {
                    foreach (var other in Source.OfType<IGraphObject>()
                        .Concat(Source.OfType<GraphNodeViewModelBase>().SelectMany(n => 
                        {
                            var result = new List<IGraphObject>();
                            result.AddRange(n.InputConnectors);
                            result.AddRange(n.OutputConnectors);
                            return result;
                        }))
                        .Where(o => o != x.GraphObject).ToList())
                    {
                        other.IsSelected = false;
                    }

                    SelectedObject = x.GraphObject;
                }
            });

            PubSubEvents.EventAggregator.Subscribe<UpdateGraph>(x => UpdateGraph());
        }

        public Network Network { get; private set; }

        public ObservableCollection<IGraphObject> Source
        {
            get { return _source; }
            set { SetProperty(ref _source, value); }
        }
        public ViewModelBaseExtended Details
        {
            get { return _details; }
            set { SetProperty(ref _details, value); }
        }

        public IGraphObject SelectedObject
        {
            get => selectedObject;
            set => SetProperty(ref selectedObject, value);
        }

        public void ResetPosition()
        {
            // The layout is reset before the objects are rebuilt, so positions come from the fresh
            // layout.
            _graph.ResetLayout();
            UpdateGraph();
        }

        public void Update(Network network)
        {
            // A new collection replaces the old one, so views bound to Source see a property
            // change rather than item changes.
            Source = new ObservableCollection<IGraphObject>();

            _graph = new GraphWithEngineBackend();
            // The graph is built from the Network property set in the constructor.
            _graph.BuildGraph(Network);
            ResetPosition();

            UpdateNodesData();
        }

        public void UpdateNodesData()
        {
            Network.ReadVa70xxChipPortsConfigurations();
        }

        private void UpdateGraph()
        {
            Source.Clear();
            
            // Every node is shifted by the smallest Top: tops of 120 and 300 give shiftY -120 and
            // YPos values of 0 and 180. An empty graph uses no shift.
            double delta = _graph.Nodes.Any() ? _graph.Nodes.Min(x => x.BoundingBox.Top) : 0;
            var shiftY = -1 * delta;

            // Only nodes whose UserData is a GraphNode are considered, and only Chip entities get
            // a node view model.
            foreach (var node in _graph.Nodes.Where(x => x.UserData is GraphNode))
            {
                var nodeData = node.UserData as GraphNode;
                if (nodeData != null)
                {
                    GraphNodeViewModelBase nodeViewModel = null;
                    if (nodeData.InternalEntity is Chip)
                    {
                        nodeViewModel = new GraphChipNodeViewModel(nodeData)
                        {
                            XPos = node.BoundingBox.LeftTop.X,
                            YPos = node.BoundingBox.LeftTop.Y + shiftY,
                        };
                    }
                    Source.Add(nodeViewModel);
                }
            }

            // Edges are handled after all nodes are in Source, because each edge looks up its
            // connectors there; an edge is added only when both its output and input connectors
            // are found.
            foreach (var edge in _graph.Edges)
            {
                var edgeData = edge.UserData as GraphEdge;
                var outputConnector = Source.OfType<GraphNodeViewModelBase>().SelectMany(x => x.OutputConnectors).FirstOrDefault(c => c.Connector == edgeData.Output);
                var inputConnector = Source.OfType<GraphNodeViewModelBase>().SelectMany(x => x.InputConnectors).FirstOrDefault(c => c.Connector == edgeData.Input);

                if (outputConnector != null && inputConnector != null)
                {
                    Source.Add(new GraphEdgeViewModel(edgeData) { Source = outputConnector, Target = inputConnector });
                }
            }
        }
    }
}
