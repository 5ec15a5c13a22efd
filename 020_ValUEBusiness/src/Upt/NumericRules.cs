/*
 * Base for numeric leaf rules. AppliesTo accepts integer and float leaves and keeps the leaf in
 * _leaf, which DefValue and MaxPossibleValue read, so AppliesTo must run first. Validate runs the
 * subclass Checks once for each leaf variation after the first, with a filter built from that
 * variation set on the leaf. It then runs Checks once more with the filter cleared, gathering
 * every message into the shared _errors list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Leaves;
using Privito.Common;

namespace ValUE.Business.Upt
{
    public abstract class NumericRules : IValidationRule<LeafDefinition>
    {
        protected LeafDefinition _leaf;
        protected List<string> _errors;

        #region Private Methods
        /// <summary>
        /// Yields null for empty or n/a text and for text that does not parse. Unparsable text adds
        /// one invalid-DefValue error to _errors, however often the property is read.
        /// </summary>
        protected ulong? DefValue
        {
            get
            {
                ulong? defValue;
                try
                {
                    if (string.IsNullOrEmpty(_leaf.Data.DefValue) || _leaf.Data.DefValue.ToLower() == "n/a")
                    {
                        return null;
                    }

                    defValue = _leaf.Data.DefValue.HexOrDecToUInt64();
                }
                catch (Exception)
                {
                    if (!_errors.Contains("Invalid DefValue property"))
                    {
                        _errors.Add("Invalid DefValue property");
                    }

                    return null;
                }

                return defValue;
            }
        }

        protected abstract IEnumerable<string> Checks(LeafDefinition leaf);

        protected ulong MaxPossibleValue
        {
            // Largest unsigned value for the leaf's byte size; size 2 gives 2^16 − 1 = 65535.
            get { return (ulong)Math.Pow(2, 8 * _leaf.Data.Size) - 1; }
        }

        protected LeafFilter GenerateFilterSettings(LeafDefinition @override)
        {
            // Only the first chip, side and version range are used. No chips means all chips, and
            // no sides means both sides.
            var chipType = @override.Location.EnabledChips.Count() == 0 ? ChipType.All : @override.Location.EnabledChips.First();
            var chipSide = @override.Location.Sides.Count() == 0 ? ChipSide.FrontAndBack : @override.Location.Sides.First();
            var firmwareVersion = @override.Location.Versions.Ranges.First().From;

            return new LeafFilter(chipType, chipSide, firmwareVersion);
        }
        #endregion

        #region Public Methods

        public virtual bool AppliesTo(LeafDefinition leaf)
        {
            if (leaf.Type == LeafType.Integer || leaf.Type == LeafType.Float)
            {
                _leaf = leaf;

                return true;
            }

            return false;
        }

        public virtual IEnumerable<string> Validate(LeafDefinition leaf)
        {
            _errors = new List<string>();
            if (leaf.AllLeafVariations != null)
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
    }
}
