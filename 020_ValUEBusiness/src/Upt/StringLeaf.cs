using System;
using System.Linq;
using System.Text;
using Privito.Leaves;
using Privito.Common;
using Privito.Common.Converters;

namespace ValUE.Business.Upt
{
    /// <summary>
    /// Leaf presenting UTF8 string (no trailing zero)
    /// </summary>
    public class StringLeaf : UptLeaf
    {
        #region Constructor

        public StringLeaf(LeafDefinition definition) : base(definition) { }

        #endregion

        #region Overrides

        protected override LeafType Type { get { return LeafType.String; } }

        public String ValueString
        {
            get { return (String)Value; }
            set { Value = value; }
        }

        public String DefaultValueString
        {
            get { return (String)DefaultValue; }
        }

        public override string FormatValue() // value
        {
            return (String)Value;
        }

        /// <summary>
        /// Writes UTF8 bytes with no terminator; a string of non-ASCII characters can take more
        /// bytes than it has characters.
        /// </summary>
        protected override byte[] SerializeValue() // little-endain UTF8 bytes array, no trailing 0
        {
            return Encoding.UTF8.GetBytes(ValueString); // no trailing 0
        }

        protected override object DeserializeValue(byte[] data) // little-endian UTF8 bytes array, check trailing 0
        {
            // Everything from the first zero byte on is dropped, so padded buffers read back
            // without the trailing zeros.
            var t = Array.IndexOf(data, (Byte)0); // trailing 0?
            var l = (t >= 0) ? t : data.Length;
            // Invalid byte runs are replaced by U+FFFD instead of raising an error.
            return Encoding.UTF8.GetString(data.Take(l).ToArray()); // U will be replaced when not valid UTF8
        }

        protected override object ParseValue(string value)
        {
            return value; // as is
        }

        // UTF8 string at most defined size (may be less) 
        protected override void ValidateValue(object value)
        {
            base.ValidateValue(value);
            ValidateValueString((String)value);
        }

        // validate UTF8 string at most defined size (may be less) 
        protected virtual void ValidateValueString(string value)
        {
            // Counts UTF-16 characters, not encoded bytes, so a string that passes this check can
            // still be longer than ValueSize once encoded.
            if (value.Length > ValueSize)
                throw new ArgumentException(string.Format("String with length less or equal {0} expected. Actual length: {1}",
                    ValueSize, value.Length), "value");
            if (!value.IsUTF8())
                throw new ArgumentException("String is not UTF8", "value");
        }

        #endregion
    }
}
