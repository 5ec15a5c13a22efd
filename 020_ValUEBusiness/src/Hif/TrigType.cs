/*
 * Byte codes for trigger type: Internal, Source, External or SW.
 */
namespace ValUE.Business.Hif
{
    public enum TrigType : byte
    {
        Internal = 0x0,
        Source = 0x1,
        External = 0x2,
        SW = 0x3
    }
}
