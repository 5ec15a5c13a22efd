/*
 * Checks that a numeric leaf's size is 1, 2, 4 or 8 bytes and that Min, Max and the parsed default
 * value fit into that size. When the leaf has an override, each message ends with the first one,
 * serialized on a new line.
 */
using System.Collections.Generic;
using System.Linq;
using ValUE.Business.Resources;
using Privito.Abstractions;
using Privito.Leaves;

namespace ValUE.Business.Upt
{
    public class NumericSizeRule : NumericRules
    {
        protected override IEnumerable<string> Checks(LeafDefinition leaf)
        {
            var overrideString = leaf.AllLeafVariations.Skip(1).Count() == 0 ? string.Empty : $"\n{leaf.AllLeafVariations.Skip(1).First().Serialize(leaf.Family).ToString()}";
            var errors = new List<string>();
            var size = leaf.Data.Size;
            // Size is compared as text against these strings, so 3 fails and 4 passes.
            var sizes = new[] { "1", "2", "4", "8" };
            if (!sizes.Contains(size.ToString()))
            {
                errors.Add($"Incorrect Size {size} for Integer leaf. Following sizes are correct: {string.Join(", ", sizes)}{overrideString}");
            }

            if (leaf.Data.Min != null && leaf.Data.Min > MaxPossibleValue)
            {
                errors.Add(string.Format(UserMessages.MinPropertyValueGreaterThenPossibleForNumericLeavesWithSize, size, overrideString));
            }

            if (leaf.Data.Max != null && leaf.Data.Max > MaxPossibleValue)
            {
                errors.Add(string.Format(UserMessages.MaxPropertyValueGreaterThenPossibleForNumericLeavesWithSize, size, overrideString));
            }

            // A default value that does not parse reads as null and skips this check, while
            // DefValue records its own error.
            if (DefValue != null && DefValue > MaxPossibleValue)
            {
                errors.Add($"DefValue property value, more then possible for numeric leaves with size {size}{overrideString}");
            }

            return errors;
        }
    }
}
