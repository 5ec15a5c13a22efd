/*
 * Holds firmware version ranges, possibly for several chip families. Each AddRanges call appends
 * and then folds overlapping or adjacent same-family ranges together. Subtraction replaces each
 * same-family range with what remains after cutting out the removed range. Parse turns
 * comma-separated text such as "1.0.*, 2.0.0-2.3.*" into ranges. In that text a star expands to 0
 * parts on the from side and 255 parts on the to side.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Abstractions
{
    public class FirmwareVersionSet : ICloneable
    {
        public List<FirmwareVersionRange> Ranges { get; private set; } = new List<FirmwareVersionRange>();

        /// <summary>
        /// Goes through AddRanges so the initial ranges are merged too; a null array throws, while
        /// an empty call gives an empty set.
        /// </summary>
        public FirmwareVersionSet(params FirmwareVersionRange[] ranges)
        {
            if (ranges == null)
                throw new ArgumentNullException(nameof(ranges));
            AddRanges(ranges);
        }

        public void AddRanges(FirmwareVersionSet set)
        {
            AddRanges(set.Ranges.ToArray());
        }

        public void AddRanges(params FirmwareVersionRange[] ranges)
        {
            if (ranges == null)
                throw new ArgumentNullException(nameof(ranges));
            Ranges.AddRange(ranges);
            Merge();
        }

        public bool RemoveFamily(ChipFamily family)
        {
            // True only if at least one range was removed.
            return Ranges.RemoveAll(r => r.Family == family) > 0;
        }

        public void SubstractRanges(FirmwareVersionSet set)
        {
            SubstractRanges(set.Ranges.ToArray());
        }

        public void SubstractRanges(params FirmwareVersionRange[] ranges)
        {
            if (ranges == null)
                throw new ArgumentNullException(nameof(ranges));
            foreach (var range in ranges)
                SubstractRange(range);
        }

        /// <summary>
        /// Rebuilds the list: each range of sub's family is replaced by the pieces from Substract,
        /// and ranges of other families are kept as they are.
        /// </summary>
        public void SubstractRange(FirmwareVersionRange sub)
        {
            var items = new List<FirmwareVersionRange>();
            foreach (var range in Ranges)
            {
                if (range.Family == sub.Family)
                {
                    items.AddRange(FirmwareVersionRange.Substract(range, sub));
                }
                else
                {
                    items.Add(range);
                }
            }

            Ranges.Clear();
            Ranges.AddRange(items);
        }

        public FirmwareVersionSet AppendParse(ChipFamily family, string value)
        {
            AddRanges(Parse(family, value));
            return this;
        }

        public bool Includes(ChipFamily family, FirmwareVersion version)
        {
            return Ranges.Any(x => x.Includes(family, version));
        }

        /// <summary>
        /// Looks for any overlapping pair with one range from each set. Identical range objects are
        /// skipped, so comparing a set with itself reports only overlaps between distinct ranges.
        /// </summary>
        public bool IsOverlappedWith(FirmwareVersionSet fwSet)
        {
            var res = false;
            foreach (var range in Ranges)
                foreach (var fwRange in fwSet.Ranges)
                    if (!ReferenceEquals(range, fwRange) && range.Overlaps(fwRange))
                        return true;
            return res;
        }

        /// <summary>
        /// Each range is copied, and every collected item the copy merges with is removed, because
        /// the copy has widened to cover it. For example, 1.0.0-1.2.0, 3.0.0-4.0.0 and 1.1.0-3.5.0
        /// end as one 1.0.0-4.0.0. Caller-supplied objects are replaced by copies and never
        /// widened.
        /// </summary>
        private void Merge()
        {
            var items = new List<FirmwareVersionRange>();
            foreach (var range in Ranges)
            {
                var mergedItem = range.Copy();
                items.RemoveAll(i => mergedItem.TryMergeWith(i));
                items.Add(mergedItem);
            }
            Ranges.Clear();
            Ranges.AddRange(items);
        }

        public override string ToString()
        {
            // Each range prints through its ToString, which includes the family name.
            return !Ranges.Any() ? "No Versions" : string.Join(", ", Ranges);
        }

        public static FirmwareVersionSet Parse(ChipFamily family, string value)
        {
            return new FirmwareVersionSet(ParseRanges(family, value));
        }

        /// <summary>
        /// Families and values are paired by index, so values needs at least as many entries as
        /// familys.
        /// </summary>
        public static FirmwareVersionSet Parse(ChipFamily[] familys, string[] values)
        {
            var items = new List<FirmwareVersionRange>();
            for (int i = 0; i < familys.Length; i++)
            {
                items.AddRange(ParseRanges(familys[i], values[i]));
            }
            return new FirmwareVersionSet(items.ToArray());
        }

        private static FirmwareVersionRange[] ParseRanges(ChipFamily family, string range)
        {
            var ranges = new List<FirmwareVersionRange>();

            // Empty comma-separated items are dropped. An item with a dash is a from-to pair, and
            // any other item is a single pattern.
            foreach (var item in range.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                if (item.Contains('-'))
                {
                    var versionElements = item.Split("-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    // Only the first two dash-separated parts are read.
                    var fromStr = ExpandStarSign(versionElements[0].Trim(), true);
                    var toStr = ExpandStarSign(versionElements[1].Trim(), false);
                    ranges.Add(new FirmwareVersionRange(family, new FirmwareVersion(fromStr), new FirmwareVersion(toStr)));
                }
                else
                {
                    var single = item.Trim();
                    var itemRange = ParseSingleRange(family, single);
                    ranges.Add(itemRange);
                }
            }

            return ranges.ToArray();
        }

        /// <summary>
        /// A single pattern is expanded once for each side: "2.1.*" gives 2.1.0-2.1.255, and
        /// "2.1.3" gives 2.1.3-2.1.3.
        /// </summary>
        private static FirmwareVersionRange ParseSingleRange(ChipFamily family, string singleRange)
        {
            var from = new FirmwareVersion(ExpandStarSign(singleRange, true));
            var to = new FirmwareVersion(ExpandStarSign(singleRange, false));
            return new FirmwareVersionRange(family, from, to);
        }

        /// <summary>
        /// The first star replaces itself and every later part. For example, "3.*" gives "3.0.0" on
        /// the from side and "3.255.255" on the to side. A star-free bound is returned unchanged,
        /// but it needs three parts or the index lookup throws.
        /// </summary>
        private static string ExpandStarSign(string bound, bool fromSide)
        {
            string[] elements = bound.Split('.');
            string minValues, minMinorValues, minMajorValues;
            if (fromSide)
            {
                minValues = "0.0.0";
                minMinorValues = ".0.0";
                minMajorValues = ".0";
            }
            else
            {
                minValues = "255.255.255";
                minMinorValues = ".255.255";
                minMajorValues = ".255";
            }
            if (elements[0] == "*")
            {
                return minValues;
            }
            if (elements[1] == "*")
            {
                return string.Format(elements[0] + minMinorValues);
            }
            if (elements[2] == "*")
            {
                return string.Format(elements[0] + "." + elements[1] + minMajorValues);
            }
            else
            {
                return bound;
            }

        }

        public object Clone()
        {
            // After the memberwise copy the range list is deep-copied, so changing ranges in the
            // clone leaves this set untouched.
            var set = MemberwiseClone() as FirmwareVersionSet;
            set.Ranges = Ranges.Select(r => r.Copy()).ToList();
            return set;
        }

        public FirmwareVersionSet Copy()
        {
            return (FirmwareVersionSet)Clone();
        }
    }
}
