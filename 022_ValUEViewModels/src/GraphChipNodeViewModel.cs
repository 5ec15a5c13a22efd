/*
 * Presents a graph node whose internal entity is a Chip. At construction it splits the node's
 * connectors into input and output lists of connector view models. Connector-added and
 * connector-removed events for this node then keep those lists in step. A connector of any other
 * type goes into neither list. Title and image are both read from the chip.
 */
using System.Collections.Generic;
using Privito.Common.PubSubEvents;
using ValUE.Business;
using System.Linq;
using ValUE.Business.Graphs2;
using ValUE.Common;
using System;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    public class GraphChipNodeViewModel : GraphNodeViewModel<GraphNode>
    {
        public GraphChipNodeViewModel(GraphNode entity) : base(entity)
        {
            InputConnectors = (entity.Connectors.Where(x => x.Type == ConnectorType.Input).Select(x => ConnectorViewModelBase.Create(x, this))).ToObservableCollection();
            OutputConnectors = (entity.Connectors.Where(x => x.Type == ConnectorType.Output).Select(x => ConnectorViewModelBase.Create(x, this))).ToObservableCollection();

            // Both subscriptions filter on the connector's node being this Entity, so events for
            // connectors on other nodes never reach AddConnector or RemoveConnector.
            EventAggregator.Subscribe<GraphConnectorAdded>(m => m.Connector.Node == Entity, AddConnector);
            EventAggregator.Subscribe<GraphConnectorRemoved>(m => m.Connector.Node == Entity, RemoveConnector);

        }

        public Chip Chip
        {
            get { return Entity.InternalEntity as Chip; }
        }

        public string ImageUrl {
            get { return ChipNodeViewModel.GetImageUrl(Chip); }
        }

        


        public override string Title
        {
            get{ return (Entity.InternalEntity as Chip).FullName; }
        }

        private void AddConnector(GraphConnectorAdded arg)
        {
            if (arg.Connector == null)
                return;
            var connectorViewModelBase = ConnectorViewModelBase.Create(arg.Connector, this);

            // A connector that is neither Input nor Output still gets a view model created above,
            // but it is added to no collection.
            if (arg.Connector.Type == ConnectorType.Input)
            {
                InputConnectors.Add(connectorViewModelBase);
            }
            else if (arg.Connector.Type == ConnectorType.Output)
            {
                OutputConnectors.Add(connectorViewModelBase);
            }
            
            
            
        }

        /// <summary>
        /// Input connectors are searched before output connectors, and only the first match is
        /// removed. A connector found in neither list is ignored without error.
        /// </summary>
        private void RemoveConnector(GraphConnectorRemoved arg)
        {
            if (arg.Connector == null)
                return;

            var connector = InputConnectors.FirstOrDefault(x => x.Connector == arg.Connector);
            if (connector != null)
            {
                InputConnectors.Remove(connector);
                return;
            }
            connector = OutputConnectors.FirstOrDefault(x => x.Connector == arg.Connector);
            if (connector != null)
            {
                OutputConnectors.Remove(connector);
                return;
            }
           
        }
    }
}
