namespace ValUE.Business
{
    /// <summary>
    /// Data pattern of the A-PHY BIST generator (BIST_PARAM_PATTERN_SELECT).
    /// </summary>
    public enum BistPattern
    {
        Unknown = -1,
        PRBS = 0,
        Incremental = 1,
    }

    public static class BistPatternExtensions
    {
        /// <summary>
        /// The register code: PRBS 0, Incremental 1.
        /// </summary>
        public static byte ToByte(this BistPattern pattern) => (byte)pattern;

        /// <summary>
        /// The pattern for a register code; Unknown for any other code.
        /// </summary>
        public static BistPattern FromByte(this byte code)
        {
            switch (code)
            {
                case 0:
                    return BistPattern.PRBS;
                case 1:
                    return BistPattern.Incremental;
                default:
                    return BistPattern.Unknown;
            }
        }
    }
}
