/*
 * Checks default value length against size for leaves whose data type is neither integer nor
 * float, reusing the numeric base for its variation loop and filter building. AppliesTo reads
 * Data.Type where the base reads Type, and keeps the leaf for the base members.
 */
using System.Collections.Generic;
using System.Linq;
using ValUE.Business.Resources;
using Privito.Leaves;

namespace ValUE.Business.Upt.ValidationRules
{
    class NonNumericValueRule : NumericRules
    {
        #region Public Methods
        public override bool AppliesTo(LeafDefinition leaf)
        {
            if (leaf.Data.Type != LeafType.Integer && leaf.Data.Type != LeafType.Float)
            {
                _leaf = leaf;

                return true;
            }
            return false;
        }

        public override IEnumerable<string> Validate(LeafDefinition leaf)
        {
            _errors = new List<string>();
            // AllLeafVariations must not be null here. Checks run once per override and then once
            // with the filter cleared.
            if (leaf.AllLeafVariations.Skip(1).Count() > 0)
            {
                foreach (var leafVariation in leaf.AllLeafVariations.Skip(1))
                {
                    leaf.Filter = GenerateFilterSettings(leafVariation);
                    _errors.AddRange(Checks(leaf));
                }
            }
            leaf.Filter = null;
            _errors.AddRange(Checks(leaf));

            return _errors;
        }
        #endregion

        #region Private Methods
        protected override IEnumerable<string> Checks(LeafDefinition leaf)
        {
            var result = new List<string>();
            // Enum and bitset values count one character per unit of size, and other non-binary
            // types pass.
            if (leaf.Data.Type == LeafType.Enum || leaf.Data.Type == LeafType.Bitset)
            {
                if (leaf.Data.DefValue != null && leaf.Data.DefValue.Length > leaf.Data.Size)
                {
                    result.Add("Default value Length should be less or equal Size");
                }
            }
            else if (leaf.Data.Type == LeafType.Binary)
            {
                // Binary text takes two characters per byte, and the halving rounds down, so nine
                // characters count as 4 bytes and pass size 4.
                if (leaf.Data.DefValue != null && (leaf.Data.DefValue.Length / 2) > leaf.Data.Size)
                {
                    result.Add(UserMessages.DefaultValueLengthShouldBeLessOrEqualSize);
                }
            }

            return result;
        }
        #endregion
    }
}
