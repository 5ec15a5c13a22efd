using System;
using System.Text;
using Privito.Leaves;
using Privito.Common;
using Privito.Common.Converters;

namespace ValUE.Business.Upt
{
    /// <summary>
    /// Leaf presenting UTF16 string (no trailing zero)
    /// </summary>
    public class UnicodeStringLeaf : StringLeaf
    {
        #region Constructor

        public UnicodeStringLeaf(LeafDefinition definition) : base(definition) { }

        #endregion

        #region Overrides

        protected override LeafType Type { get { return LeafType.UnicodeString; } }

        // no trailing 0
        protected override byte[] SerializeValue() // little-endain UTF16 bytes array, no trailing 0
        {
            // Writes two or more bytes per character, little-endian, with no terminator.
            return Encoding.Unicode.GetBytes(ValueString); // no trailing 0
        }

        protected override object DeserializeValue(byte[] data) // little-endian UTF16 bytes array
        {
            // Unlike StringLeaf no zero terminator is looked for, so padding zeros stay in the
            // string as '\0' characters.
            return Encoding.Unicode.GetString(data); // U will be replaced when not valid UTF16
        }

        // validate UTF16 string at most defined size (may be less) 
        protected override void ValidateValueString(string value)
        {
            // Counts characters, not bytes, against ValueSize; the UTF8 check of the base class is
            // left out.
            if (value.Length > ValueSize)
                throw new ArgumentException(string.Format("String with length less or equal {0} expected. Actual length: {1}",
                    ValueSize, value.Length), "value");
        }

        #endregion
    }
}
