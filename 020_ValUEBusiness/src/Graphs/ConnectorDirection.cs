/*
 * Tells whether a graph connector points to its node or from it.
 */
namespace ValUE.Business.Graphs
{
    public enum ConnectorDirection
    {
        To, 
        From
    }
}
