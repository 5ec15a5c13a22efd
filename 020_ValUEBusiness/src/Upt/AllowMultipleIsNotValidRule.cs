/*
 * Flags indexed leaf definitions that have AllowMultiple set: AppliesTo selects leaves with a
 * non-null Data.Index, and Validate returns one error or an empty list.
 */
using System.Collections.Generic;
using Privito.Leaves;

namespace ValUE.Business.Upt
{
    public class AllowMultipleIsNotValidRule : IValidationRule<LeafDefinition>
    {
        public bool AppliesTo(LeafDefinition leaf)
        {
            return leaf.Data.Index != null;
        }

        public IEnumerable<string> Validate(LeafDefinition leaf)
        {
            var errors = new List<string>();
            if (leaf.Data.AllowMultiple)
                errors.Add("Allow Multiple Should be False for Indexed leaves");
            return errors;
        }
    }
}
