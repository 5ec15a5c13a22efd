using System;
using Privito.Leaves;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Common.Converters;

namespace ValUE.Business.Upt
{
    /// <summary>
    /// Leaf presenting byte array
    /// </summary>
    public class OctetLeaf : UptLeaf
    {
        #region Constructor

        public OctetLeaf(LeafDefinition definition) : base(definition) { }

        #endregion

        #region Overrides

        protected override LeafType Type { get { return LeafType.Octet; } }

        // byte array value

        public Byte[] ValueByteArray
        {
            get { return (Byte[])Value; }
            set { Value = value; }
        }

        public Byte[] DefaultValueByteArray
        {
            get { return (Byte[])DefaultValue; }
        }

        public override string FormatValue() // HEX, %02X no leading "0x"
        {
            // Two hex digits per byte with no separator, e.g. {0x0A, 0xFF} gives "0AFF".
            return ValueByteArray.ToHexString("");
        }

        protected override byte[] SerializeValue() // little-endain bytes array
        {
            // The array is sent as stored, so a shorter array than ValueSize is written at its own
            // length.
            return ValueByteArray;
        }

        protected override object DeserializeValue(byte[] data) // little-endian bytes array
        {
            return data;
        }

        // @StringExtensions.HexToBytes, HEX, no leading "0x", no separator between bytes, big-endian, null for N/A
        protected override object ParseValue(string value)
        {
            // The text "N/A" gives a null value instead of bytes.
            return value != "N/A" ? value.HexToBytes() : null;
        }

        // byte array at most defined size (may be less) unless Length attribute set (always of that size)
        protected override void ValidateValue(object value)
        {
            base.ValidateValue(value);
            var array = (Byte[])value;
            // With GetSize set the maximum-length check is skipped; with ForceFullSize the array
            // must also be exactly ValueSize bytes long.
            if (!Definition.Data.GetSize.HasValue && array.Length > ValueSize)
                throw new ArgumentException(string.Format("Byte array of length less or equal {0} expected. Actual length: {1}",
                    ValueSize, array.Length), "value");
            if (ForceFullSize && array.Length < ValueSize)
                throw new ArgumentException(string.Format("Byte array of length {0} expected, because leaf ForceFullSize option is enabled. Actual: {1}",
                    ValueSize, array.Length), "value");
        }

        #endregion
    }
}
