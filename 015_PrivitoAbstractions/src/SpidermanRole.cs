/*
 * Receiver is zero and the default; Repeater is one.
 */
namespace Privito.Abstractions
{
    public enum SpidermanRole
    {
        Receiver,
        Repeater
    }
}
