/*
 * A connection point on a graph node, with its direction, connection state and whether it affects
 * placement.
 */
namespace ValUE.Business.Graphs
{
    public interface IGraphConnector
    {
        GraphNode Node { get; set; }
        ConnectorDirection Direction { get; set; }
        bool IsConnected { get; set; }
        bool AffectsPlacement { get; set; }
    }
}
