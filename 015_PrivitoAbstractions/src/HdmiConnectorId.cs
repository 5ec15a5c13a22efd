/*
 * Connector index: SingleOrIn is zero, Out is one.
 */
namespace Privito.Abstractions
{
    public enum HdmiConnectorId
    {
        SingleOrIn,
        Out
    }
}
