/*
 * Selects which side a BIST operation concerns: TX or RX.
 */
namespace ValUE.Business
{
    public enum BistType
    {
        TX,
        RX
    }
}
