/*
 * Represents an inclusive span of firmware versions for one chip family; the constructor rejects
 * From greater than To, but the settable bounds are not checked again. Membership and overlap
 * tests compare the family first and then the versions. Substract and TryMergeWith build on these
 * tests to cut one range out of another or to absorb an overlapping or adjacent one in place.
 * Format produces text, collapsing single versions and, in human-readable mode, full, whole-major
 * or whole-minor spans into one bound.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Privito.Abstractions
{
    public class FirmwareVersionRange : ICloneable
    {
        public ChipFamily Family { get; }

        public FirmwareVersion From { get; set; }

        public FirmwareVersion To { get; set; }

        /// <summary>
        /// Copy constructor; the bounds are validated again through the main constructor.
        /// </summary>
        public FirmwareVersionRange(FirmwareVersionRange other)
            : this(other.Family, other.From, other.To)
        {

        }

        /// <summary>
        /// Single-version range where From and To are equal.
        /// </summary>
        public FirmwareVersionRange(ChipFamily family, FirmwareVersion version)
            : this(family, version, version)
        {
        }

        public FirmwareVersionRange(ChipFamily family, FirmwareVersion from, FirmwareVersion to)
        {
            if (from > to)
                throw new ArgumentException("FirmwareVersion \"from\" must be less or equal than \"to\".");

            Family = family;
            From = from;
            To = to;
        }

        public bool IsAny => From.IsMinimal && To.IsMaximal;

        public bool Includes(ChipFamily family, FirmwareVersion version)
        {
            // Both bounds are inclusive, and a range of another family never includes the version.
            return Family == family && From <= version && version <= To;
        }

        public override string ToString()
        {
            return Format(true, false, false);
        }

        public string Format(bool showFamily, bool collapseSingle, bool humanReadable)
        {
            var bld = new StringBuilder();
            if (showFamily)
                bld.Append($"{Family.GetOfficialName()}: ");
            // A single version forces collapsed, non-human-readable output, so 1.2.3-1.2.3 prints
            // only once.
            if (From == To)
            {
                collapseSingle = true;
                humanReadable = false;
            }
            // From has a minimal minor and To a maximal minor within the same major.
            bool IsAnyMajor(FirmwareVersion v1, FirmwareVersion v2) => v1.IsMinimalMinor && v2.IsMaximalMinor && v1.Major == v2.Major;
            bool IsAnyMinor(FirmwareVersion v1, FirmwareVersion v2) => v1.IsMinimalPatch && v2.IsMaximalPatch && v1.Major == v2.Major && v1.Minor == v2.Minor;

            // With both flags set, a full, whole-major or whole-minor span is written as To alone.
            if (collapseSingle && humanReadable && (From.IsMinimal && To.IsMaximal || IsAnyMajor(From, To) || IsAnyMinor(From, To)))
            {
                bld.Append(To.Format(humanReadable));
            }
            else
            {
                bld.Append(From.Format(humanReadable));
                if (!collapseSingle || From != To)
                    bld.Append("-" + To.Format(humanReadable));
            }

            return bld.ToString();
        }

        /// <summary>
        /// Tests whether either range contains an endpoint of the other. This also catches full
        /// containment, and it is false whenever the families differ.
        /// </summary>
        public bool Overlaps(FirmwareVersionRange range)
        {
            return Includes(range.Family, range.From) ||
                   Includes(range.Family, range.To) ||
                   range.Includes(Family, From) ||
                   range.Includes(Family, To);
        }

        /// <summary>
        /// Returns zero, one or two pieces of one that lie outside sub. For example, 1.0.0-3.0.0
        /// minus 2.0.0-2.5.0 gives 1.0.0 up to 2.0.0.Decrement(), plus 2.5.0.Increment() up to
        /// 3.0.0. If sub covers one entirely, the list is empty. If they do not overlap, the list
        /// holds a copy of one.
        /// </summary>
        public static IEnumerable<FirmwareVersionRange> Substract(FirmwareVersionRange one, FirmwareVersionRange sub)
        {
            if (one.Family != sub.Family)
                throw new ArgumentException($"Families must be the same, but got {one.Family} and {sub.Family}");

            var items = new List<FirmwareVersionRange>();

            if (one.Overlaps(sub))
            {
                // Pieces exist only when sub does not cover both bounds of one.
                if (!(sub.Includes(one.Family, one.From) && sub.Includes(one.Family, one.To)))
                {
                    if (one.From < sub.From)
                    {
                        var item1 = new FirmwareVersionRange(one.Family, one.From, sub.From.Decrement());
                        items.Add(item1);
                    }

                    if (one.To > sub.To)
                    {
                        var item2 = new FirmwareVersionRange(one.Family, sub.To.Increment(), one.To);
                        items.Add(item2);
                    }
                }
            }
            else
            {
                items.Add(one.Copy());
            }

            return items;
        }

        /// <summary>
        /// Widens this range in place to the smaller From and the larger To when other has the same
        /// family and overlaps or touches it. Returns whether that happened, and other is never
        /// modified.
        /// </summary>
        public bool TryMergeWith(FirmwareVersionRange other)
        {
            // Adjacency is checked in both directions and with both Increment and Decrement.
            bool IsNeighbourith() => other.To.Increment() == From ||
                                     To.Increment() == other.From ||
                                     other.To == From.Decrement() ||
                                     To == other.From.Decrement();
            var res = Family == other.Family && (IsNeighbourith() || Overlaps(other));
            if (res)
            {
                From = FirmwareVersion.Min(From, other.From);
                To = FirmwareVersion.Max(To, other.To);
            }
            return res;
        }

        public object Clone()
        {
            // Shallow copy of the family and both bounds.
            return MemberwiseClone();
        }

        public FirmwareVersionRange Copy()
        {
            return (FirmwareVersionRange)Clone();
        }
    }
}
