/*
 * Integer leaf shown and parsed as hexadecimal, with digit count set by the defined byte size.
 */
using System;
using System.Globalization;
using Privito.Leaves;
using Privito.Common;
using Privito.Regs;

namespace ValUE.Business.Upt
{
    /// <summary>
    /// Leaf presenting unsigned integer value in HEX format (X2, X4, X8 or X16)
    /// </summary>
    public class IntegerHexLeaf : IntegerLeaf
    {
        #region Constructor

        public IntegerHexLeaf(LeafDefinition definition) : base(definition) { }

        #endregion

        #region Overrides

        protected override LeafType Type { get { return LeafType.IntegerHex; } }

        public override string FormatValue() // HEX value
        {
            // E.g. size 2 and value 26 give "001A"; sizes other than 1, 2, 4 or 8 use eight
            // digits.
            switch (Definition.Size)
            {
                case 1: return ValueUInt64.ToString("X2");
                case 2: return ValueUInt64.ToString("X4");
                case 4: return ValueUInt64.ToString("X8");
                case 8: return ValueUInt64.ToString("X16");
                default: return ValueUInt64.ToString("X8");
            }
        }

        /// <summary>
        /// Unlike the base integer leaf, input is always read as hex, with or without the prefix,
        /// so "1A" gives 26; unparsable text gives null.
        /// </summary>
        protected override object ParseValue(string value) // parse HEX
        {
            value = value.TrimStart("0x"); // no 0x prefix
            return UInt64.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out UInt64 v) ? v : (UInt64?)null;
        }

        #endregion
    }
}
