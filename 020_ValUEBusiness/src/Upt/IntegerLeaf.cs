/*
 * Unsigned integer leaf of 1, 2, 4 or 8 bytes: it turns text into a UInt64, checks it against a
 * minimum and maximum, and converts it to and from a byte array whose length picks the width. The
 * hex and enumeration leaves reuse this storage and validation and change only parsing, formatting
 * or the membership rule.
 */
using System;
using System.Globalization;
using Privito.Leaves;
using Privito.Common;
using Privito.Common.Bytes;

namespace ValUE.Business.Upt
{
    /// <summary>
    /// Leaf presenting unsigned integer value (1, 2, 4 or 8 bytes)
    /// </summary>
    public class IntegerLeaf : UptLeaf
    {
        #region Constructor

        public IntegerLeaf(LeafDefinition definition) : base(definition)
        {
            // Sizes other than 2 are rejected at construction for indexed leaves, before any value
            // is set.
            if (Definition.IndexCount > 0 && Definition.Size != 2)
                throw new Exception("Indexed leaves of type Integer, IntegerHex and Enum can have Size 2 only (1 byte for index + 1 byte for value)");
        }

        #endregion

        #region Overrides

        protected override LeafType Type { get { return LeafType.Integer; } }

        // unsigned integer value

        public UInt64 ValueUInt64
        {
            // Unboxes the stored object, so the value must hold a UInt64; other numeric types
            // throw on cast.
            get { return (UInt64)Value; }
            set { Value = value; }
        }

        public UInt64? DefaultValueUInt64
        {
            get { return (UInt64?)DefaultValue; }
        }

        protected override byte[] SerializeValue()
        {
            // The width follows ValueSize, while the hex format uses Definition.Size.
            switch (ValueSize) // little-endian bytes array
            {
                case 1: return new byte[] { (byte)ValueUInt64 };
                case 2: return ByteConverter.GetBytes((UInt16)ValueUInt64);
                case 4: return ByteConverter.GetBytes((UInt32)ValueUInt64);
                case 8: return ByteConverter.GetBytes(ValueUInt64);
                default: throw new ArgumentException(string.Format("Invalid {0} leaf {1} data size: {2}. Expected sizes: 1, 2, 4, 8.", Type, Address, ValueSize));
            }
        }

        protected override object DeserializeValue(byte[] data)
        {
            // The width is taken from the received length, not from the definition, so a 2-byte
            // reply decodes as UInt16 even on a 4-byte leaf.
            switch (data.Length)
            {
                case 1: return (UInt64)data[0];
                case 2: return (UInt64)ByteConverter.ToUInt16(data);
                case 4: return (UInt64)ByteConverter.ToUInt32(data);
                case 8: return (UInt64)ByteConverter.ToUInt64(data);
                default: throw new ArgumentException(string.Format("Invalid {0} leaf {1} data size: {2}. Expected sizes: 1, 2, 4, 8.", Type, Address, data.Length));
            }
        }

        // HEX with "0x" prefix, decimal otherwise
        protected override object ParseValue(string value)
        {
            // NumberStyles.None accepts digits only, so "42" gives 42 and "0x1F" gives 31, but "
            // 42" or "-1" give null.
            var styles = value.StartsWith("0x") ? NumberStyles.HexNumber : NumberStyles.None;
            value = value.TrimStart("0x");
            return UInt64.TryParse(value, styles, CultureInfo.InvariantCulture, out UInt64 v) ? v : (UInt64?)null;
        }

        // unsigned Decimal (check min/max)
        protected override void ValidateValue(object value)
        {
            base.ValidateValue(value);
            ValidateValueUInt64((UInt64)value);
        }

        // validate min/max
        protected virtual void ValidateValueUInt64(UInt64 value)
        {
            // Without Data.Min the minimum is 0; without Data.Max the maximum comes from the size,
            // e.g. size 1 allows 0 to 255 and 256 throws.
            var min = Definition.Data.Min ?? 0;
            var max = GetMaxValue();
            if (value < min || value > max)
                throw new ArgumentOutOfRangeException("value", string.Format("Value within range {0} - {1} expected. Actual: {2}", min, max, value));
        }

        #endregion

        #region Public Methods

        // max value size limit or by received size attribute
        private UInt64 GetMaxValue()
        {
            // Throws for a size outside 1, 2, 4 and 8 when no Max is defined.
            return Definition.Data.Max ?? GetMaxValue(Definition.Size);
        }

        // check size: 1, 2, 4, or 8
        public static Boolean IsCorrectSize(Int32 size)
        {
            // Accepts the same sizes that GetMaxValue and the serializers handle.
            switch (size)
            {
                case 1: return true;
                case 2: return true;
                case 4: return true;
                case 8: return true;
                default: return false;
            }
        }

        // max value by size
        public static UInt64 GetMaxValue(Int32 size)
        {
            switch (size)
            {
                case 1: return 0xFF;
                case 2: return 0xFFFF;
                case 4: return 0xFFFFFFFF;
                case 8: return UInt64.MaxValue;
                default: throw new InvalidOperationException(string.Format("Invalid size: {0}", size));
            }
        }

        #endregion
    }
}
