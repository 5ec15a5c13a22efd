/*
 * Compares, groups and clones leaf definitions. Two lazy iterators walk the same fixed list of
 * Data fields and then the Location's chips, sides and firmware versions, emitting one entry per
 * difference, either as a readable sentence built by DescribeChange or as a DiffItemData subclass
 * built by CreateDiffItem. GroupLeafDefinitionsByData splits a sequence into groups that
 * LeafDefinitionJustDataComparer treats as equal. CloneDefinition builds a new definition from the
 * per-family entry of an existing one and rebuilds its location when the chip family changes.
 */
using Privito.Abstractions;
using Privito.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Leaves
{
    public static class LeafDefinitionExtensions
    {
        /// <summary>
        /// Lazy iterator: nothing is compared until the caller enumerates, and a message appears
        /// only when its field differs, in the order of the checks below; identical definitions
        /// give an empty sequence. Both arguments, their Data and their Location are dereferenced
        /// directly by every check. Labels come from nameof where the property name is used as is,
        /// and from literal text such as "Parameter Size" elsewhere.
        /// </summary>
        public static IEnumerable<string> GetLeafDefinitionChagnesByFields(this LeafDefinition original, LeafDefinition changed)
        {
            // Data fields are compared with !=, so a reference-typed field uses the equality
            // operator its type defines, or reference identity if it defines none; strings compare
            // by value.
            if (original.Data.Address != changed.Data.Address)
            {
                yield return DescribeChange(nameof(original.Data.Address), original.Data.Address, changed.Data.Address);
            }
            if (original.Data.Branch != changed.Data.Branch)
            {
                yield return DescribeChange(nameof(original.Data.Branch), original.Data.Branch, changed.Data.Branch);
            }
            if (original.Data.Category != changed.Data.Category)
            {
                yield return DescribeChange(nameof(original.Data.Category), original.Data.Category, changed.Data.Category);
            }
            if (original.Data.Name != changed.Data.Name)
            {
                yield return DescribeChange(nameof(original.Data.Name), original.Data.Name, changed.Data.Name);
            }
            if (original.Data.Type != changed.Data.Type)
            {
                yield return DescribeChange(nameof(original.Data.Type), original.Data.Type, changed.Data.Type);
            }
            if (original.Data.Size != changed.Data.Size)
            {
                // Example: if Size holds 4 in the original and 8 in the changed definition, this
                // yields 'Size' changed from '4' to '8'.
                yield return DescribeChange(nameof(original.Data.Size), original.Data.Size, changed.Data.Size);
            }
            if (original.Data.GetSize != changed.Data.GetSize)
            {
                yield return DescribeChange(nameof(original.Data.GetSize), original.Data.GetSize, changed.Data.GetSize);
            }
            if (original.Data.DefValue != changed.Data.DefValue)
            {
                yield return DescribeChange(nameof(original.Data.DefValue), original.Data.DefValue, changed.Data.DefValue);
            }
            // Enum elements are compared by their ToString text rather than item by item, so the
            // outcome depends on what that collection's ToString returns.
            if (original.Data.EnumElements?.ToString() != changed.Data?.EnumElements.ToString())
            {
                // Multi-line values are framed between dashed lines, with the old and new content
                // each on its own lines and the elements joined with ", ".
                yield return $"-------------------{Environment.NewLine}'Enum Elements' changed from{Environment.NewLine}{string.Join(", ", original.Data.EnumElements)}{Environment.NewLine}to{Environment.NewLine}{string.Join(", ", changed.Data.EnumElements)}{Environment.NewLine}-------------------";
            }
            if (original.Data.Min != changed.Data.Min)
            {
                yield return DescribeChange(nameof(original.Data.Min), original.Data.Min, changed.Data.Min);
            }
            if (original.Data.Max != changed.Data.Max)
            {
                yield return DescribeChange(nameof(original.Data.Max), original.Data.Max, changed.Data.Max);
            }
            if (original.Data.ForceFullSize != changed.Data.ForceFullSize)
            {
                yield return DescribeChange(nameof(original.Data.ForceFullSize), original.Data.ForceFullSize, changed.Data.ForceFullSize);
            }
            if (original.Data.ParameterSize != changed.Data.ParameterSize)
            {
                // From here on several labels are literal phrases, so renaming these properties
                // does not change the message text.
                yield return DescribeChange("Parameter Size", original.Data.ParameterSize, changed.Data.ParameterSize);
            }
            if (original.Data.ParameterDefValue != changed.Data.ParameterDefValue)
            {
                yield return DescribeChange("Parameter Default Value", original.Data.ParameterDefValue, changed.Data.ParameterDefValue);
            }
            if (original.Data.ParameterIndexSize != changed.Data.ParameterIndexSize)
            {
                yield return DescribeChange("Parameter Index Size", original.Data.ParameterIndexSize, changed.Data.ParameterIndexSize);
            }
            if (original.Data.Index != changed.Data.Index)
            {
                yield return DescribeChange("Index", original.Data.Index, changed.Data.Index);
            }
            if (original.Data.BU != changed.Data.BU)
            {
                yield return DescribeChange(nameof(original.Data.BU), original.Data.BU, changed.Data.BU);
            }
            if (original.Data.LocalPermission != changed.Data.LocalPermission)
            {
                yield return DescribeChange(nameof(original.Data.LocalPermission), original.Data.LocalPermission, changed.Data.LocalPermission);
            }
            if (original.Data.RemotePermission != changed.Data.RemotePermission)
            {
                yield return DescribeChange(nameof(original.Data.RemotePermission), original.Data.RemotePermission, changed.Data.RemotePermission);
            }
            if (original.Data.Role != changed.Data.Role)
            {
                yield return DescribeChange(nameof(original.Data.Role), original.Data.Role, changed.Data.Role);
            }
            if (original.Data.AllowMultiple != changed.Data.AllowMultiple)
            {
                yield return DescribeChange(nameof(original.Data.AllowMultiple), original.Data.AllowMultiple, changed.Data.AllowMultiple);
            }
            if (original.Data.Info != changed.Data.Info)
            {
                // Info and FieldsXml use the same dashed framing as the enum elements and print
                // the whole old and new text.
                yield return $"-------------------{Environment.NewLine}'Info' changed from{Environment.NewLine}{original.Data.Info}{Environment.NewLine}to{Environment.NewLine}{changed.Data.Info}{Environment.NewLine}-------------------";
            }
            if (original.Data.FieldsXml != changed.Data.FieldsXml)
            {
                yield return $"-------------------{Environment.NewLine}'Fields' changed from {Environment.NewLine}{original.Data.FieldsXml}{Environment.NewLine} to {Environment.NewLine}{changed.Data.FieldsXml}{Environment.NewLine}-------------------";
            }

            // SequenceEqual is order-sensitive, so the same chips or sides in a different order
            // count as a change.
            if (!original.Location.EnabledChips.SequenceEqual(changed.Location.EnabledChips))
            {
                yield return $"'Chips' changed from {string.Join(", ", original.Location.EnabledChips)} to {string.Join(", ", changed.Location.EnabledChips)}";
            }

            if (!original.Location.Sides.SequenceEqual(changed.Location.Sides))
            {
                yield return $"'Sides' changed from {string.Join(", ", original.Location.Sides)} to {string.Join(", ", changed.Location.Sides)}";
            }

            // Version sets are compared through their ToString text, so two sets that print the
            // same count as equal.
            if (original.Location.Versions.ToString() != changed.Location.Versions.ToString())
            {
                yield return $"'Fw Versions' changed from {original.Location.Versions.ToString()} to {changed.Location.Versions.ToString()}";
            }

        }

        /// <summary>
        /// Same checks in the same order as the string overload, but each difference becomes a new
        /// T carrying the field label and both values as strings. T must derive from DiffItemData
        /// and have a public parameterless constructor.
        /// </summary>
        public static IEnumerable<T> GetLeafDefinitionChagnesByFields<T>(this LeafDefinition original, LeafDefinition changed) where T: DiffItemData, new()
        {
            if (original.Data.Address != changed.Data.Address)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Address), original.Data.Address, changed.Data.Address);
            }
            if (original.Data.Branch != changed.Data.Branch)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Branch), original.Data.Branch, changed.Data.Branch);
            }
            if (original.Data.Category != changed.Data.Category)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Category), original.Data.Category, changed.Data.Category);
            }
            if (original.Data.Name != changed.Data.Name)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Name), original.Data.Name, changed.Data.Name);
            }
            if (original.Data.Type != changed.Data.Type)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Type), original.Data.Type, changed.Data.Type);
            }
            if (original.Data.Size != changed.Data.Size)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Size), original.Data.Size, changed.Data.Size);
            }
            if (original.Data.GetSize != changed.Data.GetSize)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.GetSize), original.Data.GetSize, changed.Data.GetSize);
            }
            if (original.Data.DefValue != changed.Data.DefValue)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.DefValue), original.Data.DefValue, changed.Data.DefValue);
            }
            if (original.Data.EnumElements?.ToString() != changed.Data?.EnumElements.ToString())
            {
                // Enum elements are flattened to a ", "-joined string here, while chips and sides
                // below are joined with a bare comma.
                yield return CreateDiffItem<T>("Enum Elements", string.Join(", ", original.Data.EnumElements), string.Join(", ", changed.Data.EnumElements));
            }
            if (original.Data.Min != changed.Data.Min)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Min), original.Data.Min, changed.Data.Min);
            }
            if (original.Data.Max != changed.Data.Max)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Max), original.Data.Max, changed.Data.Max);
            }
            if (original.Data.ForceFullSize != changed.Data.ForceFullSize)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.ForceFullSize), original.Data.ForceFullSize, changed.Data.ForceFullSize);
            }
            if (original.Data.ParameterSize != changed.Data.ParameterSize)
            {
                yield return CreateDiffItem<T>("Parameter Size", original.Data.ParameterSize, changed.Data.ParameterSize);
            }
            if (original.Data.ParameterDefValue != changed.Data.ParameterDefValue)
            {
                yield return CreateDiffItem<T>("Parameter Default Value", original.Data.ParameterDefValue, changed.Data.ParameterDefValue);
            }
            if (original.Data.ParameterIndexSize != changed.Data.ParameterIndexSize)
            {
                yield return CreateDiffItem<T>("Parameter Index Size", original.Data.ParameterIndexSize, changed.Data.ParameterIndexSize);
            }
            if (original.Data.Index != changed.Data.Index)
            {
                yield return CreateDiffItem<T>("Index", original.Data.Index, changed.Data.Index);
            }
            if (original.Data.BU != changed.Data.BU)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.BU), original.Data.BU, changed.Data.BU);
            }
            if (original.Data.LocalPermission != changed.Data.LocalPermission)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.LocalPermission), original.Data.LocalPermission, changed.Data.LocalPermission);
            }
            if (original.Data.RemotePermission != changed.Data.RemotePermission)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.RemotePermission), original.Data.RemotePermission, changed.Data.RemotePermission);
            }
            if (original.Data.Role != changed.Data.Role)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.Role), original.Data.Role, changed.Data.Role);
            }
            if (original.Data.AllowMultiple != changed.Data.AllowMultiple)
            {
                yield return CreateDiffItem<T>(nameof(original.Data.AllowMultiple), original.Data.AllowMultiple, changed.Data.AllowMultiple);
            }
            if (original.Data.Info != changed.Data.Info)
            {
                // Info keeps its property name as the label, whereas FieldsXml is reported under
                // "Fields".
                yield return CreateDiffItem<T>(nameof(original.Data.Info), original.Data.Info, changed.Data.Info);
            }
            if (original.Data.FieldsXml != changed.Data.FieldsXml)
            {
                yield return CreateDiffItem<T>("Fields", original.Data.FieldsXml, changed.Data.FieldsXml);
            }

            if (!original.Location.EnabledChips.SequenceEqual(changed.Location.EnabledChips))
            {
                yield return CreateDiffItem<T>("Chips", string.Join(",", original.Location.EnabledChips), string.Join(",", changed.Location.EnabledChips));
            }

            if (!original.Location.Sides.SequenceEqual(changed.Location.Sides))
            {
                yield return CreateDiffItem<T>("Sides", string.Join(",", original.Location.Sides), string.Join(",", changed.Location.Sides));
            }

            if ( original.Location.Versions.ToString() != changed.Location.Versions.ToString() )
            {
                yield return CreateDiffItem<T>("Fw Versions", original.Location.Versions.ToString(), changed.Location.Versions.ToString());
            }

        }

        /// <summary>
        /// Lazy: each yielded group is itself a deferred query over the input, so enumerating it
        /// later re-runs the comparisons, and an empty input yields no groups. Groups come out in
        /// the order their first element appears, and each group keeps input order.
        /// </summary>
        public static IEnumerable<IEnumerable<LeafDefinition>> GroupLeafDefinitionsByData(this IEnumerable<LeafDefinition> leaves)
        {
            var localLeaves = leaves;
            var comparer = new LeafDefinitionJustDataComparer();
            while (localLeaves.Any())
            {
                // current is declared inside the loop, so each yielded query captures its own
                // element and not the one from a later pass.
                var current = localLeaves.First();
                // Every element equal to the current one by the comparer is dropped, so each pass
                // removes the whole group of the current element.
                var withDifferentData = localLeaves.Where(l => !comparer.Equals(l, current));
                yield return localLeaves.Where(l => comparer.Equals(l, current));
                // Each pass wraps the previous deferred query in another Where, so queries nest.
                // With n distinct groups the last query has n layers.
                localLeaves = withDifferentData;
            }
        }

        /// <summary>
        /// Builds a renamed copy from the ByFamily entry for newChipFamily, falling back to the
        /// first entry when none matches; First throws if ByFamily is empty. Address, category
        /// name, branch name, name and type are overwritten on the copy. The location is either
        /// reset for the new family or copied from the template.
        /// </summary>
        public static LeafDefinition CloneDefinition(
            this LeafDefinition original,
            LeafAddress newAddress,
            LeafCategory newCategory,
            LeafBranch newBranch,
            string newName,
            LeafType newType,
            ChipFamily newChipFamily,
            IEnumerable<ChipSide> newSides
            )
        {
            var templateDef = original.ByFamily.FirstOrDefault(x => x.Family == newChipFamily) ?? original.ByFamily.First();
            var copy = templateDef.Copy();
            copy.Data.Address = newAddress;
            // Category and branch are stored by name only, not as objects.
            copy.Data.Category = newCategory.Name;
            copy.Data.Branch = newBranch.Name;
            copy.Data.Name = newName;
            copy.Data.Type = newType;

            // "Reset" firmware information so the leaf is not overwritten later while merging
            if (templateDef.Family != newChipFamily)
            {
                // Family changed: every chip type of the new family is enabled, sides come from
                // newSides, and one version range runs from 0.0.0 to byte.MaxValue (255) in every
                // component.
                copy.Location = new LeafLocation()
                {
                    ChipStates = newChipFamily.GetChipTypes().Select(x => new LeafLocationChipState(x, true)).ToList(),
                    Sides = newSides.ToArray(),
                    Versions = new FirmwareVersionSet(new[]
                    {
                        new FirmwareVersionRange(
                        newChipFamily,
                        new FirmwareVersion(0, 0, 0),
                        new FirmwareVersion(byte.MaxValue, byte.MaxValue, byte.MaxValue)
                        )})
                };
            }
            else
            {
                // Same family: chip states and sides go into new collections and versions are
                // copied through Copy; newSides is not used in this branch.
                copy.Location = new LeafLocation()
                {
                    ChipStates = templateDef.Location.ChipStates.ToList(),
                    Sides = templateDef.Location.Sides.ToArray(),
                    Versions = templateDef.Location.Versions.Copy()
                };
            }

            return copy;
        }

        /// <summary>
        /// String interpolation prints a null value as empty text between the quotes.
        /// </summary>
        internal static string DescribeChange(string field, object from, object to) => $"'{field}' changed from '{from}' to '{to}'";
        /// <summary>
        /// A null from or to gives a null From or To rather than an empty string.
        /// </summary>
        internal static T CreateDiffItem<T>(string field, object from, object to) where T: DiffItemData, new() => new T() { PropertyName = field, From = from?.ToString(), To = to?.ToString() };
    }
}
