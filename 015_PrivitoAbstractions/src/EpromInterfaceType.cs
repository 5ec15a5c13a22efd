/*
 * Two interface choices; Standard is 0 and so the default.
 */
namespace Privito.Abstractions
{
    public enum EpromInterfaceType
    {
        Standard,
        TinyEprom,
    }
}
