/*
 * Checks that a leaf's parameter default value, written in hex or decimal, parses and fits into
 * the parameter's byte size. A missing leaf, parameter or default value gives no error.
 */
using System;
using System.Collections.Generic;
using ValUE.Business.Resources;
using Privito.Leaves;
using Privito.Common;

namespace ValUE.Business.Upt.ValidationRules
{
    class ParameterDefaultValueRule : IValidationRule<LeafDefinition>
    {
        #region Public Methods

        public bool AppliesTo(LeafDefinition leaf)
        {
            return true;
        }

        public IEnumerable<string> Validate(LeafDefinition leaf)
        {
            var result = new List<string>();

            if (leaf == null)
            {
                return result;
            }

            if (!leaf.Data.HasParameter)
            {
                return result;
            }

            if (string.IsNullOrEmpty(leaf.Data.ParameterDefValue))
            {
                return result;
            }
            var value = 0UL;
            var parsed = true;
            // A malformed value is caught here and reported below as out of range.
            try
            {
                value = leaf.Data.ParameterDefValue.HexOrDecToUInt64();
            }
            catch (Exception)
            {
                parsed = false;
            }

            // Value throws if ParameterSize is unset, and that exception is not caught here.
            var parameterSize = leaf.Data.ParameterSize.Value;
            // A shift by 64 bits or more would not give 2^64, so sizes from 8 up take the full
            // range; size 2 gives (1 << 16) − 1 = 65535.
            var max = parameterSize >= 8 ? ulong.MaxValue : (1UL << (parameterSize * 8)) - 1UL;
            if (!parsed || value < 0 || value > max)
            {
                result.Add(string.Format(UserMessages.ParameterDefValueShouldBeFrom, LeafDefinition.ParameterDefValuePropertyName, max));
            }

            return result;
        }
        #endregion
    }
}
