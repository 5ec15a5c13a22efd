namespace Privito.Abstractions
{
    public static class ChipSideExtensions
    {
        /// <summary>
        /// TX and RX swap; any other side has no opposite and comes back unchanged.
        /// </summary>
        public static ChipSide Opposite(this ChipSide side)
        {
            switch (side)
            {
                case ChipSide.TX:
                    return ChipSide.RX;
                case ChipSide.RX:
                    return ChipSide.TX;
                default:
                    return side;
            }
        }

        /// <summary>
        /// A chip links to the opposite side of its peer; a chip without sides links to any side.
        /// </summary>
        public static bool IsCompatible(this ChipSide side, ChipSide other)
        {
            return side == other.Opposite() || side == ChipSide.NA || other == ChipSide.NA;
        }
    }
}
