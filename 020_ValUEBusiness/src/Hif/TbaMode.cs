/*
 * Byte codes for the TBA mode: Disable, Enable or one of two UPT modes.
 */
namespace ValUE.Business.Hif
{
    public enum TbaMode : byte
    {
        Disable = 0x0,
        Enable = 0x1,
        UptPreLink = 0x2,
        UptPostLink = 0x3
    }
}
