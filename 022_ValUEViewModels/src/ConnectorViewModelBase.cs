/*
 * Base view model for a connector on a graph node: it keeps the business connector and its owning
 * node, tracks selection and holds context menu items. Changing IsSelected publishes a
 * SelectedObjectChangedEvent, which the graph uses to keep a single selection. Create picks the
 * derived view model from the connector's runtime type.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Graphs2;

namespace ValUE.ViewModels
{
    public class ConnectorViewModelBase : ViewModelBaseExtended, IGraphConnector
    {
        private GraphNodeViewModelBase _node;
        private bool _isSelected;
        private ObservableCollection<MenuItemViewModel> _contextMenuItems = new ObservableCollection<MenuItemViewModel>();

        protected ConnectorViewModelBase(GraphConnector connector, GraphNodeViewModelBase node)
        {
            Connector = connector;
            _node = node;

            // This virtual call runs before a derived constructor's body, so overrides cannot rely
            // on fields that the derived constructor sets.
            InitContextMenu();
        }

        public GraphConnector Connector { get; set; }
        public GraphNodeViewModelBase Node { get => _node; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The event is published only when the value actually changes.
                if (SetProperty(ref _isSelected, value))
                {
                    PubSubEvents.EventAggregator.Publish(new SelectedObjectChangedEvent { GraphObject = this });
                }
            }
        }

        public virtual bool IsVirtual
        {
            get => false;
        }

        public virtual string Title
        {
            // Null when the entity is not a ChipPort.
            get => (Connector.InternalEntity as ChipPort)?.ToString();
        }

        public ICommand SelectionChangedCommand
        {
            get
            {
                // A new command is built on each read; running it toggles selection.
                return new RelayCommand(() =>
                {
                    IsSelected = !IsSelected;
                });
            }
        }

        public ObservableCollection<MenuItemViewModel> ContextMenuItems
        {
            get => _contextMenuItems;
            set => SetProperty(ref _contextMenuItems, value);
        }

        public ConnectorViewModelBase Self => this;

        protected virtual void InitContextMenu() { }

        public static ConnectorViewModelBase Create(GraphConnector connectror, GraphNodeViewModelBase node)
        {
            // Checks run in this order and the first match wins, so a type must be tested before
            // any type it derives from; connectors matching none get the base class.
            if (connectror is GraphConnectorCsiPort csiConnector)
            {
                return new CSIConnectorViewModel(connectror, node);
            }

            if (connectror is GraphConnectorAPhyPort aphyConnector)
            {
                return new APhyConnectorViewModel(connectror, node);
            }

            if (connectror is GraphConnectorChipPort chipConnector)
            {
                return new ChipPortConnectorViewModel(connectror, node);
            }

            return new ConnectorViewModelBase(connectror, node);
        }
    }
}
