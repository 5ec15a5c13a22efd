namespace Privito.Abstractions
{
    /// <summary>
    /// Role of a chip in its unit (Tx/Rx), in a chain (Master/Slave) or of an HDBaseT port
    /// (Male/Female). Zero means unset.
    /// </summary>
    public enum ChipGender
    {
        None = 0,
        Unknown = None,
        Unspecified = None,
        Tx,
        Rx,
        Extender,
        Standard,
        Master,
        Slave,
        Timecode,
        Hybrid,
        Main,
        Return,
        Male,
        Female,
    }

    public static class ChipGenderExtensions
    {
        public static string GetDisplayName(this ChipGender gender) => gender.ToString();

        /// <summary>
        /// Tx and Master chips sit on the source side, Rx and Slave chips on the sink side; other
        /// genders have no side.
        /// </summary>
        public static ChipSide ToChipSide(this ChipGender gender)
        {
            switch (gender)
            {
                case ChipGender.Tx:
                case ChipGender.Master:
                    return ChipSide.TX;
                case ChipGender.Rx:
                case ChipGender.Slave:
                    return ChipSide.RX;
                default:
                    return ChipSide.None;
            }
        }
    }
}
