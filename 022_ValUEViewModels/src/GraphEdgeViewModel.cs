/*
 * Edge view models for the graph: the abstract base holds the source and target connectors and the
 * selection flag, and the generic class adds the business entity the edge stands for.
 * GraphEdgeViewModel fixes that entity to GraphEdge, the form GraphViewModel creates.
 */
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business.Graphs2;

namespace ValUE.ViewModels
{
    public abstract class GraphEdgeViewModelBase : ViewModelBaseExtended, IGraphEdge
    {
        protected IGraphConnector _source;
        protected IGraphConnector _target;
        private bool _isSelected;

        public virtual IGraphConnector Source
        {
            get { return _source; }
            set { SetProperty(ref _source, value); }
        }

        public IGraphConnector Target
        {
            get { return _target; }
            set { SetProperty(ref _target, value); }
        }

        public string Title { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Like connectors, an edge publishes SelectedObjectChangedEvent only on a real
                // change, which lets the graph deselect all other objects.
                if (SetProperty(ref _isSelected, value))
                {
                    PubSubEvents.EventAggregator.Publish(new SelectedObjectChangedEvent { GraphObject = this });
                }
            }
        }
    }


    public class GraphEdgeViewModel<T> : GraphEdgeViewModelBase
    {
        public T Entity { get; set; }

        public GraphEdgeViewModel(T entity)
        {
            Entity = entity;
        }
    }


    public class GraphEdgeViewModel : GraphEdgeViewModel<GraphEdge>
    {
        public GraphEdgeViewModel(GraphEdge entity) : base(entity)
        {
        }
    }
}
