/*
 * Holds the leaf definitions that share one address and keeps them consistent. AddLeaf, which the
 * constructor also uses, rejects any leaf whose address differs from the group's. Unmerge expands
 * each leaf into its per-family entries and Merge folds leaves with equal Data back together, both
 * rewriting the list in place. Error runs validation on each read and reports, per chip family,
 * duplicated data and overlapping or inverted firmware ranges, or returns null when it finds none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Abstractions;

namespace Privito.Leaves
{
    public class LeafDefinitionGroup
    {
        public LeafAddress Address { get; }

        private List<LeafDefinition> _leaves = new List<LeafDefinition>();

        public IEnumerable<LeafDefinition> Leaves => _leaves;

        public LeafDefinitionGroup(LeafAddress address, params LeafDefinition[] leaves)
        {
            Address = address;
            foreach(var item in leaves)
            {
                AddLeaf(item);
            }
        }

        /// <summary>
        /// Recomputed on every access, so it reflects the current list.
        /// </summary>
        public string Error => Validate();

        public void AddLeaf(LeafDefinition leaf)
        {
            if (Address != leaf.Address)
            {
                throw new System.ArgumentException($"Leaf address {leaf.Address} does not match group address {Address}");
            }

            _leaves.Add(leaf);
        }

        public bool RemoveLeaf(LeafDefinition leaf)
        {
            return _leaves.Remove(leaf);
        }

        public bool RemoveLeaves(LeafDefinition def)
        {
            // RemoveLeaf drops only the first match, while this drops every element equal to def
            // by == and reports whether any was removed.
            return _leaves.RemoveAll(l => l == def) > 0;
        }

        /// <summary>
        /// Each leaf expanded by location specific fiurmware
        /// </summary>
        public void Unmerge()
        {
            var unmerged = _leaves.SelectMany(l => l.ByFamily).ToList();
            _leaves.Clear();
            _leaves.AddRange(unmerged);
        }

        /// <summary>
        /// Merges all leaves that have the same Data into one with merged locations based on firmware versions
        /// </summary>
        public void Merge()
        {
            // Grouping uses Data's own equality and hash code; within each group the first leaf
            // absorbs each later leaf that TryMergeWith accepts, and rejected leaves are kept as
            // separate entries.
            var leafGroups = Leaves.GroupBy(l => l.Data);
            var unmergeable = new List<LeafDefinition>();
            foreach (var dataGroup in leafGroups)
            {
                var mergedLeaf = dataGroup.First();
                var leavesToMerge = dataGroup.Skip(1).ToList();
                if (leavesToMerge.Any())
                {
                    leavesToMerge.RemoveAll(l => mergedLeaf.TryMergeWith(l));
                    unmergeable.AddRange(leavesToMerge);
                }

                // Rejected leaves are added before their group's merged leaf, so list order can
                // change after merging.
                unmergeable.Add(mergedLeaf);
            }

            _leaves.Clear();
            _leaves.AddRange(unmergeable);
        }

        public LeafDefinitionGroup Copy()
        {
            var group = (LeafDefinitionGroup) MemberwiseClone();
            // MemberwiseClone shares Address, but the list and each leaf are copied, so edits to
            // the copy's leaves do not reach this group.
            group._leaves = _leaves.Select(l => l.Copy()).ToList();
            return group;
        }

        public bool ContainsFamily(ChipFamily family)
        {
            return _leaves.Any(x => x.Location.Families.Contains(family));
        }

        private string Validate()
        {
            // A leaf whose location lists no family falls into the group with the default key.
            var familyGroups = Leaves.GroupBy(l => l.Location.Families.FirstOrDefault());

            var errorSb = new List<string>();

            foreach(var familyGroup in familyGroups)
            {
                if (familyGroup.Count() > 1)
                {
                    // Duplication is not allowed
                    var duplicates = familyGroup.Distinct(new LeafDefinitionJustDataComparer());
                    // If Distinct shrinks the count, at least two leaves in the family are equal
                    // by data.
                    var anyDuplicates = duplicates.Count() != familyGroup.Count();

                    // Firmware range validation
                    var fwRanges = familyGroup.SelectMany(l => l.Location.Versions.Ranges).OrderBy(i => i.From).ToList();
                    var allValidFwRanges = fwRanges.All(r => r.From < r.To);
                    bool didOverlap = false;
                    do
                    {
                        if (fwRanges.Count == 0) break;
                        var first = fwRanges.First();
                        fwRanges = fwRanges.Skip(1).ToList();
                        // Ranges are sorted by From; each pass takes the lowest and flags an
                        // overlap if any later range does not both start and end after it ends.
                        // Example: [1,3] then [5,7] passes; [1,5] then [3,7] fails because 5 < 3
                        // is false; touching ranges [1,3] and [3,5] also fail.
                        didOverlap = fwRanges.Any(r => !(first.From < r.From && first.To < r.From && first.To < r.To));
                    }
                    while (!didOverlap && fwRanges.Count > 0);

                    if (anyDuplicates || didOverlap || !allValidFwRanges)
                    {
                        // Error line merging
                        var errorBuilder = new StringBuilder();
                        errorBuilder.Append($"Family: {XmlFile.GetXmlName(familyGroup.Key)}.");
                        if (anyDuplicates)
                        {
                            errorBuilder.Append($" No differences in data fields.");
                        }
                        if (didOverlap)
                        {
                            errorBuilder.Append($" Location Firmware ranges overlapped.");
                        }
                        if (!allValidFwRanges)
                        {
                            errorBuilder.Append($" Location Firmware range is not valid.");
                        }
                        errorSb.Add(errorBuilder.ToString());
                    }
                }
                else
                {
                    // A lone leaf has only its first range checked.
                    var fwRanges = familyGroup.First().Location.Versions.Ranges.First();

                    if (fwRanges.From >= fwRanges.To)
                    {
                        errorSb.Add($"Family: {XmlFile.GetXmlName(familyGroup.Key)}. Location Firmware range is not valid.");
                    }
                }
            }

            if (!errorSb.Any())
            {
                return null;
            }

            return string.Join(System.Environment.NewLine, errorSb);
        }
    }

}
