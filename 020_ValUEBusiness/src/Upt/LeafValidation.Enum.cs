/*
 * Checks enum leaf definitions for a non-empty element list, a default value that is among the
 * element values, a size of 1, 2 or 4, and no element above the inherited MaxPossibleValue.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using ValUE.Business.Resources;

namespace ValUE.Business.Upt
{
    public class EnumNumericRules : NumericRules
    {
        private static readonly int[] AllowedSizes = new int[] { 1, 2, 4 };

        public override bool AppliesTo(Privito.Leaves.LeafDefinition leaf)
        {
            // Stores the leaf in the inherited _leaf field before the type test, so it is set even
            // when false is returned.
            _leaf = leaf;
            return leaf.Data.Type == Privito.Leaves.LeafType.Enum;
        }

        protected override IEnumerable<string> Checks(Privito.Leaves.LeafDefinition leaf)
        {
            // Suffix for most messages: empty when there is one variation; with three variations
            // it is a newline plus the serialized third one.
            string varString = leaf.AllLeafVariations.Skip(1).Count() == 0 ? string.Empty : $"\n{leaf.AllLeafVariations.Skip(1).Last().Serialize(leaf.Family)}";
            var errors = new List<string>();
            if (leaf.Data.EnumElements == null ||
                leaf.Data.EnumElements?.Count() == 0)
            {
                errors.Add(UserMessages.EnumShouldNotBeEmpty);
                // Returns at once, so the later checks never enumerate a null or empty list.
                return errors;
            }

            var enumValues = leaf.Data.EnumElements.Select(x => x.Value);

            if (DefValue.HasValue && !enumValues.Any(x => x == DefValue))
                errors.Add($"Default Value not found in Values list{varString}");

            if (!AllowedSizes.Contains((int)leaf.Data.Size))
                errors.Add($"Incorrect Size {leaf.Data.Size} for Enum leaf. Following sizes are correct: {string.Join(", ", AllowedSizes)}{varString}");

            foreach (var notValidValue in enumValues.Where(x => x > MaxPossibleValue))
            {
                // Adds one error per out-of-range value, naming the first element that has that
                // value.
                errors.Add($"Values list contains element more then max possible value for this size({leaf.Data.Size}): " + $"<Val>{notValidValue}, {leaf.Data.EnumElements.FirstOrDefault(x => x.Value == notValidValue).Name}</Val>{varString}");
            }

            return errors;
        }
    }
}
