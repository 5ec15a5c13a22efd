/*
 * Database rule with no checks; Validate returns null instead of a list, so callers must handle
 * null.
 */
using System.Collections.Generic;

using Privito.Leaves;

namespace ValUE.Business.Upt.ValidationRules
{
    public class DataBaseValidationRule : IDataBaseValidationRule
    {
        #region Public Methods

        public IEnumerable<string> Validate(LeafDatabase db)
        {
            return null;
        }
        #endregion
    }
}
