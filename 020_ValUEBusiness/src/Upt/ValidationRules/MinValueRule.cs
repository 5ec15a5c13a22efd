/*
 * Checks that a numeric leaf's Min lies between 0 and the largest value its byte size holds. Any
 * exception thrown during the check becomes an error carrying its message text.
 */
using System;
using System.Collections.Generic;
using ValUE.Business.Resources;
using Privito.Leaves;

namespace ValUE.Business.Upt.ValidationRules
{
    public class MinValueRule : NumericRules
    {
        protected override IEnumerable<string> Checks(LeafDefinition leaf)
        {
            var result = new List<string>();

            try
            {
                // A leaf without Min yields no errors.
                if (leaf.Data.Min == null) return result;

                var min = (ulong)0;
                if (leaf.Data.Min < min || leaf.Data.Min > MaxPossibleValue)
                {
                    result.Add(string.Format(UserMessages.MinValueShouldBeFromTo, min, MaxPossibleValue));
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
