/*
 * Addressing choices; Undefined, the first member, is the default value.
 */
namespace Privito.Abstractions
{
    public enum AddressingType
    {
        Undefined,
        Vcp,
        Hif1,
        DbgPort,
        Automatic,
    }
}
