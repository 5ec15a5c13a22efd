/*
 * Checks that a leaf's parameter size agrees with its field sizes, for leaves that have both a
 * parameter and fields. When an index size is set, the first field must match it exactly and is
 * then left out of the sum, unless it is the only field.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Leaves;

namespace ValUE.Business.Upt
{
    public class LeafParameterIsValidRule : IValidationRule<LeafDefinition>
    {
        #region Public Methods
        public bool AppliesTo(LeafDefinition leaf)
        {
            return leaf != null && leaf.Data.HasParameter && leaf.Data.HasFields;
        }

        public IEnumerable<string> Validate(LeafDefinition leaf)
        {
            var errors = new List<string>();

            if (leaf.Data.ParameterIndexSize != null)
            {
                var firstFieldSize = leaf.Data.Fields.OfType<IFieldDefinition>().FirstOrDefault().Size;
                if (firstFieldSize != leaf.Data.ParameterIndexSize)
                {
                    errors.Add("Parameter Index Size should be qeual first field size in definition");

                    return errors;
                }
            }
            var paramSizeWithoutIndex = leaf.Data.ParameterSize - (leaf.Data.ParameterIndexSize ?? 0);
            uint fieldSummarySize = 0;
            var fields = leaf.Data.Fields.OfType<IFieldDefinition>();
            if (leaf.Data.ParameterIndexSize != null && leaf.Data.Fields.Count() > 1)
            {
                fields = leaf.Data.Fields.OfType<IFieldDefinition>().Skip(1);
            }
            foreach (var field in fields)
            {
                fieldSummarySize += field.Size;
                // The loop stops at the first running total that reaches the target. A target of 4
                // with fields 2, 2, 8 stops at 4 and passes, while fields 3, 3 stop at 6 and fail.
                if ((long)fieldSummarySize >= paramSizeWithoutIndex)
                {
                    break;
                }
            }
            if (fieldSummarySize != paramSizeWithoutIndex)
            {
                // A target of zero never yields an error.
                if (paramSizeWithoutIndex != 0)
                {
                    errors.Add("Parameter Size does not corresponds with fields definitions");
                }
            }

            return errors;
        }
        #endregion
    }
}
