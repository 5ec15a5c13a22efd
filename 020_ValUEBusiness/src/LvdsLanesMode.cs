/*
 * LVDS lane count: four, five, six or eight, or NotAvailable.
 */
namespace ValUE.Business
{
    public enum LvdsLanesMode
    {
        NotAvailable,
        Four,
        Five,
        Six,
        Eight 
    }
}
