namespace ValUE.ViewModels
{
    /// <summary>
    /// Published by a graph node, edge or connector when its IsSelected changes.
    /// </summary>
    public class SelectedObjectChangedEvent
    {
        public IGraphObject GraphObject { get; set; }
    }
}
