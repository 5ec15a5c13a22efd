/*
 * A graph object that links a source connector to a target connector, both settable.
 */
namespace ValUE.ViewModels
{
    public interface IGraphEdge : IGraphObject
    {
        IGraphConnector Source { get; set; }

        IGraphConnector Target { get; set; }
    }
}
