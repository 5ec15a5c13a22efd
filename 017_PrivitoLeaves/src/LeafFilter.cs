using Privito.Abstractions;
using System;

namespace Privito.Leaves
{
    public class LeafFilter : ILeafFilter
    {
        /// <summary>
        /// Shared filter with no criteria, so it matches every location.
        /// </summary>
        public static readonly LeafFilter Empty = new LeafFilter();
        public ChipType? Chip { get; }
        public ChipSide? Side { get; }
        /// <summary>
        /// Version is checked only when Chip is also set, because the chip gives the family the
        /// version range belongs to.
        /// </summary>
        public FirmwareVersion? Version { get; }

        /// <summary>
        /// Filters with NULL properties.
        /// </summary>
        public LeafFilter() : this(null, null, null) { }

        /// <summary>
        /// Constructor with filtering properties.
        /// </summary>
        /// <param name="chip">Chip or null (don't apply filter).</param>
        /// <param name="side">Chip side or null (don't apply filter).</param>
        public LeafFilter(ChipType? chip, ChipSide? side = null, FirmwareVersion? version = null)
        {
            Chip = chip;
            Side = side;
            Version = version;
        }
    }
}
