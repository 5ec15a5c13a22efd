/*
 * Modes by position; Unspecified and NA both alias Unknown (five) and Null aliases None (zero), so
 * None and Unknown stay distinct.
 */
namespace Privito.Abstractions
{
    public enum UsbMode
    {
        None,
        UsbHub,
        UsbHost,
        UsbDevice,
        UsbProxy,
        Unknown,
        Off,
        Active,
        Suspended,
        USB2,
        USB3,
        USBExtend,
        USBMixture,
        NotS2P,
        Unspecified = Unknown,
        NA = Unknown,
        Null = None,
    }
}
