/*
 * Off is zero; Disconnected and Connected alias Off and On.
 */
namespace Privito.Abstractions
{
    public enum VBusStatus
    {
        Off,
        On,
        Disconnected = Off,
        Connected = On,
    }
}
