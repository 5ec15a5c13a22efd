/*
 * Describes where a leaf applies: per-chip enabled states, chip sides and firmware version ranges,
 * with property setters that normalize every assignment. A location can be split per chip family,
 * merged with another, tested against an ILeafFilter, deep-copied and compared by its string
 * forms; LeafLocationChipComparer equates chip states by chip and flag when merging.
 */
using Privito.Abstractions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Leaves;

public class LeafLocation : System.ICloneable
{
	public List<LeafLocationChipState> ChipStates
	{
		get => _chipStates;
		// Null becomes an empty list, and chips whose SupportsUpt() is false are dropped;
		// MergeWith, WithFamily, Clone and RemoveFamily all assign through here, so their results
		// are filtered too.
		set => _chipStates = (value ?? new List<LeafLocationChipState>()).Where(x => x.Chip.SupportsUpt()).ToList();
	}

	public IEnumerable<ChipType> EnabledChips
	{
		get
		{
			return ChipStates.Where(x => x.Enabled).Select(x => x.Chip);
		}
	}

	public bool HasEnabledChips => EnabledChips.Any();

	public ChipSide[] Sides
	{
		get => _sides;
		// Drops ChipSide.None and duplicates, so [Inner, None, Inner] is stored as [Inner]; null
		// becomes an empty array.
		set => _sides = (value ?? new ChipSide[0]).Where(x => x != ChipSide.None).Distinct().ToArray();
	}

	public FirmwareVersionSet Versions
	{
		get => _versions;
		set => _versions = value ?? new FirmwareVersionSet();
	}

	public IEnumerable<ChipFamily> Families => ChipStates.Select(x => x.Chip.GetFamily()).Distinct();

	public IEnumerable<LeafLocation> ByFamily
	{
		get
		{
			return Families.Select(f => WithFamily(f));
		}
	}

	/// <summary>
	/// Disabled chip states do not count, so a location whose chips are all disabled is empty even
	/// when it has version ranges.
	/// </summary>
	public bool IsEmpty => !HasEnabledChips || !Versions.Ranges.Any();

	public void MergeWith(LeafLocation location)
	{
		// If both locations contain a family with sides, their side sets must match or an
		// ArgumentException is thrown; if only the other does, its sides are taken; if neither
		// does, the sides are united; if only this one does, its sides are kept.
		bool thisHasSides = Families.Any(f => f.HasSides());
		bool otherHasSides = location.Families.Any(f => f.HasSides());
		if (thisHasSides && otherHasSides)
		{
			// Sides of chips of different should be the same
			if (!(new HashSet<ChipSide>(Sides).SetEquals(location.Sides)))
			{
				throw new System.ArgumentException("Cannot merge locations because of conflicting Sides");
			}
		}
		else if (!thisHasSides)
		{
			if (otherHasSides)
			{
				Sides = location.Sides.ToArray();
			}
			else
			{
				// Get unique Sides
				Sides = Sides.Union(location.Sides).ToArray();
			}
		}
		// The comparer equates states by chip and flag, so the same chip disabled here and enabled
		// there yields two entries; version ranges are added into this location's own set.
		ChipStates = ChipStates.Union(location.ChipStates, new LeafLocationChipComparer()).ToList();
		Versions.AddRanges(location.Versions);
	}

	public LeafLocation WithFamily(ChipFamily family)
	{
		// Families without sides get both Inner and Outer; chip states and the side array are
		// copied rather than shared with this location.
		LeafLocation filtered = new LeafLocation
		{
			ChipStates = ChipStates.Where(c => c.Chip.GetFamily() == family).Select(x => new LeafLocationChipState(x.Chip, x.Enabled)).ToList(),
			Sides = family.HasSides() ? (ChipSide[])Sides.Clone() : new ChipSide[] { ChipSide.Inner, ChipSide.Outer },
			Versions = new FirmwareVersionSet(Versions.Ranges.Where(r => r.Family == family).ToArray()),
		};

		return filtered;
	}

	public string VersionString => Versions.ToString();

	public string SidesString => string.Join(",", Sides);

	public string EnabledChipsString => string.Join(",", EnabledChips);

	public bool RemoveFamily(ChipFamily family)
	{
		var newStates = ChipStates.ToList();
		// The non-short-circuit | makes Versions.RemoveFamily run even when chips were removed;
		// true means chips or version ranges were removed.
		var result = 0<newStates.RemoveAll(c => c.Chip.GetFamily() == family);
		ChipStates = newStates;
		return result | Versions.RemoveFamily(family);
	}

	/// <summary>
	/// Default location including all chips of a family on both sides with version 0.0.0 - 255.255.255.
	/// This location should be used for LEAF investigation leaves.
	/// </summary>
	/// <param name="family">Chip family.</param>
	/// <returns>LeafLocation for LEAF investigation.</returns>
	public static LeafLocation DefaultLocation(ChipFamily family)
	{
		LeafLocation location = new LeafLocation
		{
			ChipStates = family.GetChipTypes().Select(x => new LeafLocationChipState(x, true)).ToList(),
			Sides = new ChipSide[] { ChipSide.Inner, ChipSide.Outer },
			Versions = FirmwareVersionSet.Parse(family, "*")
		};
		return location;
	}

	public override string ToString()
	{
		return new LeafLocationFormatter(Enum.GetValues(typeof(ChipFamily)).Cast<ChipFamily>().ToArray()).Format(this);
	}

	/// <summary>
	/// Version is checked only when Chip is also set, because the family passed to Includes comes
	/// from the chip; a Version without a Chip is ignored.
	/// </summary>
	public bool Matches(ILeafFilter filter)
	{
		if (filter.Chip.HasValue)
		{
			if (!EnabledChips.Contains(filter.Chip.Value))
			{
				return false;
			}
		}
		if (filter.Side.HasValue)
		{
			if (!Sides.Contains(filter.Side.Value))
			{
				return false;
			}
		}
		if (filter.Chip.HasValue)
		{
			if (filter.Version.HasValue)
			{
				return Versions.Ranges.Any(x => x.Includes(filter.Chip.Value.GetFamily(), filter.Version.Value));
			}
		}
		return true; // All filters are passed or null
	}

	private List<LeafLocationChipState> _chipStates = new List<LeafLocationChipState>();
	private ChipSide[] _sides = new ChipSide[0];
	private FirmwareVersionSet _versions = new();

	public object Clone()
	{
		// MemberwiseClone would share the list, array and version set, so each is replaced with a
		// copy.
		var copy = MemberwiseClone();
		LeafLocation copiedLocation = (LeafLocation)copy;
		copiedLocation.ChipStates = ChipStates.Select(x => new LeafLocationChipState(x.Chip, x.Enabled)).ToList();
		copiedLocation.Sides = (ChipSide[])Sides.Clone();
		copiedLocation.Versions = Versions.Copy();
		return copy;
	}

	public LeafLocation Copy()
	{
		return (LeafLocation)this.Clone();
	}

	public override bool Equals(object? obj)
	{
		if (!(obj is LeafLocation right))
		{
			return false;
		}
		if (ReferenceEquals(this, right))
		{
			return true;
		}
		// Equality uses the string forms, so side order matters and disabled chips are ignored;
		// GetHashCode hashes the same three strings to stay consistent.
		bool versionsEquals = (VersionString.Equals(right.VersionString));
		bool sidesEquals = (SidesString.Equals(right.SidesString));
		bool chipsEquals = (EnabledChipsString.Equals(right.EnabledChipsString));
		return sidesEquals && chipsEquals && versionsEquals;
	}

	public override int GetHashCode()
	{
		return new
		{
			Chips = EnabledChipsString,
			Sides = SidesString,
			Versions = VersionString
		}.GetHashCode();
	}

	public LeafLocation WithVersions(ChipFamily family, string range)
	{
		// Replaces the versions of this instance and returns it, not a copy.
		Versions = Privito.Abstractions.FirmwareVersionSet.Parse(family, range);
		return this;
	}

	public static LeafLocation Everywhere(ChipFamily family)
	{
		return new LeafLocation
		{
			ChipStates = Enum.GetValues(typeof(ChipType)).Cast<ChipType>().Where(x => x.GetFamily() == family).Select(x => new LeafLocationChipState(x, true)).ToList(),
			Sides = new ChipSide[] { ChipSide.Inner, ChipSide.Outer },
			Versions = new FirmwareVersionSet(new FirmwareVersionRange(family, new FirmwareVersion(0, 0, 0), new FirmwareVersion(255, 255, 255))),
		};
	}
}

public class LeafLocationChipState
{
	public ChipType Chip { get; set; }

	public bool Enabled { get; set; }

	public LeafLocationChipState(ChipType chip, bool enabled)
	{
		Chip = chip;
		Enabled = enabled;
	}
}

public class LeafLocationChipComparer : IEqualityComparer<LeafLocationChipState>
{
	public bool Equals(LeafLocationChipState? x, LeafLocationChipState? y)
	{
		return x.Chip == y.Chip && x.Enabled == y.Enabled;
	}

	public int GetHashCode(LeafLocationChipState obj)
	{
		return obj.Chip.GetHashCode() ^ obj.Enabled.GetHashCode();
	}
}
