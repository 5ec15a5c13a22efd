/*
 * Link kinds by position, Hdbt zero through Vlink3 twenty-two, so the default value is Hdbt, not
 * None.
 */
namespace Privito.Abstractions
{
    public enum LinkType
    {
        Hdbt,
        Hdi,
        APhy,
        Csi,
        Uart,
        None,
        Unknown,
        A,
        Coax,
        Copper,
        DisplayPort,
        Fiber,
        HDMI,
        Hssl,
        Lan,
        Link,
        MHL,
        Mipi,
        Phy,
        PhyChipUp,
        Virtual,
        Vlink0,
        Vlink3,
        /// <summary>
        /// HDMI above is its own member at twelve, while these upper-case names alias earlier
        /// members.
        /// </summary>
        HDBT = Hdbt,
        HDBaseT = Hdbt,
        HDI = Hdi,
        APHY = APhy,
        Aphy = APhy,
        CSI = Csi,
        UART = Uart,
    }
}
