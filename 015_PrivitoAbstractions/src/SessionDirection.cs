/*
 * Byte-sized direction codes by position; None is zero and Undefined aliases it.
 */
namespace Privito.Abstractions
{
    public enum SessionDirection : byte
    {
        None,
        Upstream,
        Downstream,
        SelfSession,
        Drop,
        End,
        Source,
        Undefined = None,
    }
}
