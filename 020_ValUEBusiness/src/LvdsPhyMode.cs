/*
 * PHY modes for LVDS, including D-PHY and two C-PHY CSI variants, or NotAvailable.
 */
namespace ValUE.Business
{
    public enum LvdsPhyMode
    {
        NotAvailable,
        Single,
        Dual,
        Twin,
        DPhy,
        CphyCsi1,
        CphyCsi2
    }
}
