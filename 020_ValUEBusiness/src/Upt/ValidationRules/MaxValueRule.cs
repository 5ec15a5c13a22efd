/*
 * Checks that a numeric leaf's Max lies between 0 and the largest value its byte size holds. Any
 * exception thrown during the check becomes an error carrying its message text.
 */
using System;
using System.Collections.Generic;
using ValUE.Business.Resources;
using Privito.Leaves;

namespace ValUE.Business.Upt.ValidationRules
{
    public class MaxValueRule : NumericRules
    {
        protected override IEnumerable<string> Checks(LeafDefinition leaf)
        {
            var result = new List<string>();

            try
            {
                // A leaf without Max yields no errors.
                if (leaf.Data.Max == null) return result;

                var min = (ulong)0;
                if (leaf.Data.Max < min || leaf.Data.Max > MaxPossibleValue)
                {
                    result.Add(string.Format(UserMessages.MaxValueShouldBeFromTo, min, MaxPossibleValue));
                }
            }
            catch (Exception ex)
            {
                result.Add(ex.Message);
            }

            return result;
        }
    }
}
