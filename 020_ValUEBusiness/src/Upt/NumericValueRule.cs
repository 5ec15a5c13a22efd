/*
 * Checks that Min does not exceed Max and that the parsed default value lies between them, adding
 * the first override's serialized text to each message.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Leaves;

namespace ValUE.Business.Upt
{
    public class NumericValueRule : NumericRules
    {
        protected override IEnumerable<string> Checks(LeafDefinition leaf)
        {
            var overrideString = leaf.AllLeafVariations.Skip(1).Count() == 0 ? string.Empty : $"\n{leaf.AllLeafVariations.Skip(1).First().Serialize(leaf.Family).ToString()}";
            var errors = new List<string>();
            if (leaf.Data.Min > leaf.Data.Max)
            {
                errors.Add($"Min({leaf.Data.Min}) must be less then Max({leaf.Data.Max})\n{overrideString}");
            }

            // A comparison with a null side is false, so a missing Min, Max or default value skips
            // that check.
            if (DefValue < leaf.Data.Min)
            {
                errors.Add($"DefValue({leaf.Data.DefValue}) less then alowed Min({leaf.Data.Min})\n{overrideString}");
            }

            if (DefValue > leaf.Data.Max)
            {
                errors.Add($"DefValue({leaf.Data.DefValue}) more then alowed Max({leaf.Data.Max})\n{overrideString}");
            }

            return errors;
        }
    }
}
