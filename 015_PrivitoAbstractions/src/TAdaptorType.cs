/*
 * Byte-sized adaptor kinds by position, None zero through Unknown twenty-five, followed by
 * aliases.
 */
namespace Privito.Abstractions
{
    public enum TAdaptorType : byte
    {
        None,
        Hdmi,
        Hdcctv,
        Usb,
        Usb3,
        SPdifTx,
        SPdifRx,
        IrTx,
        IrRx,
        Uart,
        I2STx,
        I2SRx,
        I2C,
        I2CMaster,
        I2CSlave,
        Lvds,
        Msio,
        DigIf,
        Ethernet,
        BIST,
        PCIe,
        FrameSync,
        HdmiRx,
        LogHdmi,
        LogControl,
        Unknown,
        ETHERNET = Ethernet,
        UART = Uart,
        IRRX = IrRx,
        IRTX = IrTx,
        /// <summary>
        /// I2SIn maps to I2SRx (eleven) and I2SOut to I2STx (ten), so In pairs with Rx.
        /// </summary>
        I2SIn = I2SRx,
        I2SOut = I2STx,
    }
}
