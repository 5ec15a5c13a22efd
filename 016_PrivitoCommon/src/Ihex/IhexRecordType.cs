namespace Privito.Common.Ihex
{
    /// <summary>
    /// Intel HEX record type codes.
    /// </summary>
    public enum IhexRecordType : byte
    {
        Data = 0,
        EndOfFile = 1,
        ExtendedSegmentAddress = 2,
        StartSegmentAddress = 3,
        ExtendedLinearAddress = 4,
        StartLinearAddress = 5,
    }
}
