
/*
 * Generic node view model that stores the wrapped entity and then builds its context menu.
 */
namespace ValUE.ViewModels
{
    public class GraphNodeViewModel<T> : GraphNodeViewModelBase
    {
        public T Entity { get; set; }

        public GraphNodeViewModel(T entity)
        {
            Entity = entity;
            InitContextMenu();
        }

       
    }


    

}
