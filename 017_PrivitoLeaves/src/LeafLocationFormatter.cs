/*
 * Renders a LeafLocation as readable text for the chip families given to the constructor. Format
 * first checks for full coverage, and prints a single "Everywhere" when it finds it. Full coverage
 * means every supported chip of every configured family, both sides where relevant, and only
 * any-version ranges. Otherwise it writes one line per enabled family, with chip, side and version
 * parts separated by " | ". The supported chip set is rebuilt from the families on each use and
 * keeps only chip types whose SupportsUpt returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Abstractions;

namespace Privito.Leaves
{
    public class LeafLocationFormatter
    {
        private IEnumerable<ChipFamily> _allFamilies;
        /// <summary>
        /// Re-evaluated on every access, including once per family inside the Format loop.
        /// </summary>
        private IEnumerable<ChipType> _allChips =>
            _allFamilies
                .SelectMany(x => x.GetChipTypes())
                .Where(x => x.SupportsUpt());

        /// <summary>
        /// The one-, two- and three-family constructors wrap their arguments in an array. The array
        /// constructor stores whatever array it receives as it is.
        /// </summary>
        public LeafLocationFormatter(ChipFamily family) : this(
            new[] { family })
        { }
        public LeafLocationFormatter(ChipFamily family1, ChipFamily family2) : this(
            new[] { family1, family2 })
        { }
        public LeafLocationFormatter(ChipFamily family1, ChipFamily family2, ChipFamily family3) : this(
            new[] { family1, family2, family3 })
        { }
        public LeafLocationFormatter(ChipFamily[] families)
        {
            _allFamilies = families;
        }

        public string Format(LeafLocation location)
        {
            StringBuilder sb = new StringBuilder();
            // Distinct keeps first-seen order, so families print in the order their chips appear
            // in EnabledChips, and lastFamily is the last family printed.
            var enabledFamilies = location.EnabledChips
                .Select(c => c.GetFamily())
                .Distinct();
            var lastFamily = enabledFamilies.LastOrDefault();

            bool anyChip = new HashSet<ChipType>(location.EnabledChips).SetEquals(_allChips)
                && new HashSet<ChipFamily>(enabledFamilies).SetEquals(_allFamilies);
            // All returns true on an empty range list, so the Any check is needed: a location with
            // no ranges does not count as any version.
            bool anyVersion = location.Versions.Ranges.All(r => r.IsAny) && location.Versions.Ranges.Any();

            if (!location.EnabledChips.Any())
            {
                sb.Append("No Chips");
            }

            // Sides only matter when some enabled family has sides. In that case the sides must be
            // exactly A and B, compared as sets so that order and duplicates are ignored.
            if (anyChip && anyVersion && (!enabledFamilies.Any(f => f.HasSides())
                || new HashSet<ChipSide>(location.Sides).SetEquals(new[] { ChipSide.A, ChipSide.B })))
            {
                sb.Append("Everywhere");
            }
            else
            {
                foreach (var fam in enabledFamilies)
                {
                    // Type part
                    sb.Append(XmlFile.GetXmlName(fam) + ": ");

                    var familyChips = _allChips.Where(c => c.GetFamily() == fam);
                    var enabledFamilyChips = location.EnabledChips.Where(c => c.GetFamily() == fam);
                    // Compared only against the family's UPT-capable chips. For example, enabling
                    // C1 when C1 and C2 are supported leaves this false, and the chips are then
                    // listed by name.
                    bool isFullType = new HashSet<ChipType>(enabledFamilyChips).SetEquals(familyChips);

                    // Version part
                    var versionRanges = location.Versions.Ranges.Where(r => r.Family == fam);
                    bool isAnyVersion = versionRanges.All(r => r.IsAny) && versionRanges.Any();
                    // With no ranges for this family, isAnyVersion is false and isNoVersion is
                    // true, so the line ends with "No Versions".
                    bool isNoVersion = !versionRanges.Any();

                    // Joint part
                    List<ChipSide> sides = new List<ChipSide> { ChipSide.A, ChipSide.B };
                    // Sides come from the whole location rather than from each family, so every
                    // sided family shows the same side part.
                    bool areSidesAny = new HashSet<ChipSide>(location.Sides).SetEquals(sides);

                    // Combine them all
                    if ((isFullType && (fam.HasSides() && areSidesAny || !fam.HasSides()) && isAnyVersion))
                    {
                        // A family collapses to "Everywhere" when it covers all its chips, covers
                        // both sides if it is sided, and has only any-version ranges.
                        sb.Append("Everywhere");
                    }
                    else
                    {
                        // Otherwise the line reads like "F: C1, C2 | A | range". Each part is
                        // followed by " | " except the version part, which ends the line.
                        if (isFullType)
                            sb.Append("Any Chip | ");
                        else
                        {
                            sb.Append(FormatCollection(enabledFamilyChips, c => c.ToString(), ", ", false));
                            sb.Append(" | ");
                        }

                        if (fam.HasSides())
                        {
                            if (areSidesAny)
                                sb.Append("Any Side | ");
                            else
                            {
                                sb.Append(FormatCollection(location.Sides, s => s.ToString(), ", ", false));
                                sb.Append(" | ");
                            }
                        }

                        if (isAnyVersion)
                            sb.Append("Any Version");
                        else if (isNoVersion)
                            sb.Append("No Versions");
                        else
                            sb.Append(FormatCollection(versionRanges, r => r.Format(false, true, true), ", ", false));
                    }
                    // The newline goes only between families, so the result has no trailing line
                    // break.
                    if (fam != lastFamily)
                    {
                        sb.Append(Environment.NewLine);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns "none" for an empty sequence. Brackets are optional, and every call in Format
        /// passes false.
        /// </summary>
        private static string FormatCollection<T>(IEnumerable<T> items, Func<T, string> itemFormatter, string delimiter = ", ", bool useBrackets = true)
        {
            if (items.Count() > 0)
            {
                string first = useBrackets ? "[" : string.Empty;
                string last = useBrackets ? "]" : string.Empty;
                return first + string.Join(delimiter, items.Select(i => itemFormatter(i))) + last;
            }
            return "none";
        }
    }
}
