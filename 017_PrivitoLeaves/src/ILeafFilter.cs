/*
 * Optional chip, side and firmware version values for a leaf filter.
 */
using Privito.Abstractions;

namespace Privito.Leaves {
	public interface ILeafFilter {
		ChipType? Chip { get; }
		ChipSide? Side { get; }
		FirmwareVersion? Version { get; }
	}
}
