/*
 * Connector directions. Input and Output are aliases that share the values of In and Out.
 */
namespace ValUE.Business.Graphs2
{
    public enum ConnectorType
    {
        In,
        Out,
        InOut,
        Input = In,
        Output = Out,
    }
}
