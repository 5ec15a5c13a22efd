/*
 * Byte-sized kinds, None zero through FrameSync sixteen; numbers match TAdaptorType only through
 * Usb3 (four), so casts between them mismatch after that.
 */
namespace Privito.Abstractions
{
    public enum SessionType : byte
    {
        None,
        Hdmi,
        Hdcctv,
        Usb,
        Usb3,
        SPdif,
        Ir,
        Uart,
        I2S,
        I2C,
        Lvds,
        Msio,
        DigIf,
        Ethernet,
        BIST,
        PCIe,
        FrameSync
    }
}
