/*
 * Holds the bindable state shared by graph nodes: position, size, highlight, selection, connector
 * collections and context menu items. Most setters go through SetProperty so bound views are
 * notified. A selection change also publishes a SelectedObjectChangedEvent that carries the node.
 * Subclasses fill the connector lists and may override Title and InitContextMenu.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;

namespace ValUE.ViewModels
{
    public class GraphNodeViewModelBase: ViewModelBaseExtended, IGraphNode
    {
        protected double _xPos;
        protected double _yPos;
        protected double _nodeWidth;
        protected double _nodeHeight;
        protected bool _highlited;

        public GraphNodeViewModelBase()
        {
            // Width and height start as NaN rather than 0, so no size counts as set until one is
            // assigned.
            NodeWidth = double.NaN;
            NodeHeight = double.NaN;
        }
        
        public virtual double XPos { 
            get { return _xPos; }
            set { SetProperty(ref _xPos, value); } }
        
        public virtual double YPos
        {
            get { return _yPos; }
            set { SetProperty(ref _yPos, value); }
        }

        public virtual double NodeWidth
        {
            get { return _nodeWidth; }
            set { SetProperty(ref _nodeWidth, value); }
        }

        public virtual double NodeHeight
        {
            get { return _nodeHeight; }
            set { SetProperty(ref _nodeHeight, value); }
        }

        /// <summary>
        /// Unlike the neighbouring properties, DeviceSelected is a plain auto property and raises
        /// no change notification.
        /// </summary>
        public virtual bool DeviceSelected { get; set; }
        
        public virtual bool Highlited
        {
            get { return _highlited; }
            set { SetProperty(ref _highlited, value); }
        }
        
        public virtual string Title { get; }
        
        public ICommand SelectionChangedCommand {
            // Each read of this property creates a new RelayCommand. Running it toggles
            // IsSelected, which in turn publishes the selection event.
            get { return new RelayCommand(() => { IsSelected = !IsSelected; });}
        }

        private ObservableCollection<ConnectorViewModelBase> inputConnectors = new ObservableCollection<ConnectorViewModelBase>();
        public ObservableCollection<ConnectorViewModelBase> InputConnectors
        {
            get { return inputConnectors; }
            set { SetProperty(ref inputConnectors, value); }
        }

        private ObservableCollection<ConnectorViewModelBase> outputConnectors = new ObservableCollection<ConnectorViewModelBase>();

        public ObservableCollection<ConnectorViewModelBase> OutputConnectors
        {
            get { return outputConnectors; }
            set { SetProperty(ref outputConnectors, value); }
        }

        private ObservableCollection<ConnectorViewModelBase> otherConnectors = new ObservableCollection<ConnectorViewModelBase>();
        public ObservableCollection<ConnectorViewModelBase> OtherConnectors
        {
            get { return otherConnectors; }
            set { SetProperty(ref otherConnectors, value); }
        }

        protected ObservableCollection<MenuItemViewModel> contextMenuItems = new ObservableCollection<MenuItemViewModel>();
        public ObservableCollection<MenuItemViewModel> ContextMenuItems
        {
            get
            {
                return contextMenuItems;
            }
        }
        /// <summary>
        /// Called from the GraphNodeViewModel constructor. An override therefore runs before the
        /// derived class's own constructor body, and it sees only the fields set by initializers
        /// and base constructors.
        /// </summary>
        public virtual void InitContextMenu()
        {
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The event is published only when SetProperty reports a change, so assigning the
                // current value again publishes nothing.
                if (SetProperty(ref _isSelected, value))
                {
                    EventAggregator.Publish(new SelectedObjectChangedEvent() { GraphObject = this } );
                }
            }
        }
   }
}
