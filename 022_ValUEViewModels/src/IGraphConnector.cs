namespace ValUE.ViewModels
{
    /// <summary>
    /// Connector of a graph node, where edges start and end.
    /// </summary>
    public interface IGraphConnector : IGraphObject
    {
    }
}
