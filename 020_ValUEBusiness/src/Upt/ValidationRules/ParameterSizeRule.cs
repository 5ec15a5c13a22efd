/*
 * Checks that a leaf with a parameter has a parameter size that converts to a byte from 1 to 255.
 * Any exception, such as a size too large for a byte, yields the incorrect value message.
 */
using System;
using System.Collections.Generic;
using ValUE.Business.Resources;
using Privito.Leaves;

namespace ValUE.Business.Upt.ValidationRules
{
    class ParameterSizeRule : IValidationRule<LeafDefinition>
    {
        #region Public Methods

        public bool AppliesTo(LeafDefinition leaf)
        {
            return true;
        }

        public IEnumerable<string> Validate(LeafDefinition leaf)
        {
            var result = new List<string>();

            try
            {
                if (leaf == null || !leaf.Data.HasParameter)
                {
                    return result;
                }

                // Convert.ToByte turns a null size into 0, which fails the lower bound.
                var value = Convert.ToByte(leaf.Data.ParameterSize);
                if (value < 1 || value > byte.MaxValue)
                {
                    result.Add(string.Format(UserMessages.ParameterSizeMustBeFrom, byte.MaxValue));
                }
            }
            catch (Exception)
            {
                result.Add(UserMessages.IncorrectValue);
            }

            return result;
        }
        #endregion
    }
}
