/*
 * Rule that checks a LeafDatabase and returns a message for each problem it finds.
 */
using System.Collections.Generic;
using Privito.Leaves;

namespace ValUE.Business.Upt.ValidationRules {

   public interface IDataBaseValidationRule {
      IEnumerable<string> Validate(LeafDatabase db);
   }
}
