using System;
using System.Linq;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Images;
using Privito.Leaves;

namespace ValUE.Business.Upt
{
    /// <summary>
    /// A leaf as a UPT package holds it: its definition and value.
    /// </summary>
    public interface IUptLeaf
    {
        LeafDefinition Definition { get; }

        LeafAddress Address { get; }

        object Value { get; }

        string FormatValue();
    }

    /// <summary>
    /// One setting leaf of a UPT package. The payload is the parameter bytes (index or leaf
    /// parameter, Definition.ParameterSize long) followed by the value bytes; a UPT record is the
    /// leaf address (4 bytes), the payload length (2 bytes) and the payload, both numbers in the
    /// byte order the UPT header version gives.
    /// </summary>
    public abstract class UptLeaf : IUptLeaf
    {
        private object _value;

        protected UptLeaf(LeafDefinition definition)
        {
            Definition = definition ?? throw new ArgumentNullException(nameof(definition));
            ParameterValue = ParseParameter(definition);
            _value = DefaultValue;
        }

        public LeafDefinition Definition { get; }

        public UptPackage Package { get; set; }

        protected abstract LeafType Type { get; }

        public LeafAddress Address => Definition.Address;

        public LeafRole Role => Definition.Data.Role;

        public byte IndexCount => Definition.IndexCount;

        /// <summary>
        /// Bytes of the value (the leaf size without its parameter).
        /// </summary>
        public int ValueSize => Definition.ValueSize;

        public bool ForceFullSize => Definition.Data.ForceFullSize;

        /// <summary>
        /// The leaf parameter bytes; empty when the leaf has none.
        /// </summary>
        public byte[] ParameterValue { get; set; }

        /// <summary>
        /// The index of an indexed leaf (first parameter byte); null otherwise.
        /// </summary>
        public byte? Index => Definition.HasIndex && ParameterValue.Length > 0 ? ParameterValue[0] : null;

        /// <summary>
        /// Records are written in address order, indexed leaves by index.
        /// </summary>
        public ulong Order => ((ulong)Address.Address << 8) | (Index ?? 0);

        public object Value
        {
            get => _value;
            set
            {
                ValidateValue(value);
                _value = value;
            }
        }

        /// <summary>
        /// The definition's default value; null when it has none.
        /// </summary>
        public object DefaultValue => Definition.HasDefValue && !string.IsNullOrEmpty(Definition.DefValue) ? ParseValue(Definition.DefValue) : null;

        public virtual string FormatValue() => Value?.ToString() ?? string.Empty;

        /// <summary>
        /// Parses the text and sets it as the value; throws when it is not a valid value.
        /// </summary>
        public virtual UptLeaf SetValue(string value)
        {
            Value = ParseValue(value) ?? throw new FormatException($"\"{value}\" is not a valid {Type} value of leaf {Address}.");
            return this;
        }

        protected abstract byte[] SerializeValue();

        protected abstract object DeserializeValue(byte[] data);

        protected abstract object ParseValue(string value);

        protected virtual void ValidateValue(object value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value), $"Value of leaf {Address} expected.");
        }

        public byte[] SerializePayload() => ParameterValue.Concat(SerializeValue()).ToArray();

        public void LoadPayload(byte[] payload)
        {
            var parameterSize = Math.Min(Definition.ParameterSize, payload.Length);
            ParameterValue = payload.Take(parameterSize).ToArray();
            Value = DeserializeValue(payload.Skip(parameterSize).ToArray());
        }

        public void LoadRecord(int valueSize, byte[] value)
        {
            LoadPayload(value.Take(valueSize).ToArray());
        }

        public byte[] SerializeRecord()
        {
            var payload = SerializePayload();
            var bigEndian = Package?.HeaderVersion.EndiannessFlag == true;
            return ToBytes(BitConverter.GetBytes((uint)Address), bigEndian)
                .Concat(ToBytes(BitConverter.GetBytes((ushort)payload.Length), bigEndian))
                .Concat(payload)
                .ToArray();
        }

        /// <summary>
        /// Reads one record (see the class summary).
        /// </summary>
        public static void ReadRecord(ByteReader reader, UptHeaderVersion headerVersion, out LeafAddress address, out int valueSize, out byte[] value)
        {
            var bigEndian = headerVersion?.EndiannessFlag == true;
            address = BitConverter.ToUInt32(ToBytes(reader.ReadBytes(4), bigEndian), 0);
            valueSize = BitConverter.ToUInt16(ToBytes(reader.ReadBytes(2), bigEndian), 0);
            value = reader.ReadBytes(valueSize);
        }

        /// <summary>
        /// The leaf type for the definition's data type.
        /// </summary>
        public static UptLeaf Create(LeafDefinition definition)
        {
            switch (definition.Type)
            {
                case LeafType.Integer:
                    return new IntegerLeaf(definition);
                case LeafType.IntegerHex:
                    return new IntegerHexLeaf(definition);
                case LeafType.Enum:
                    return new EnumLeaf(definition);
                case LeafType.Octet:
                    return new OctetLeaf(definition);
                case LeafType.String:
                    return new StringLeaf(definition);
                case LeafType.UnicodeString:
                    return new UnicodeStringLeaf(definition);
                default:
                    throw new NotSupportedException($"Leaf {definition.Address} of type {definition.Type} can not be stored in UPT.");
            }
        }

        public override string ToString() => $"{Address} = {FormatValue()}";

        private static byte[] ParseParameter(LeafDefinition definition)
        {
            var size = definition.ParameterSize;
            var bytes = new byte[size];
            var text = definition.Data.ParameterDefValue;
            if (!string.IsNullOrWhiteSpace(text) && ulong.TryParse(text.Trim().TrimStart("0x"), System.Globalization.NumberStyles.HexNumber, null, out var value))
            {
                for (var i = 0; i < size && i < sizeof(ulong); i++)
                    bytes[i] = (byte)(value >> (8 * i));
            }
            return bytes;
        }

        private static byte[] ToBytes(byte[] littleEndian, bool bigEndian)
        {
            // BitConverter is little-endian on every platform this runs on.
            return bigEndian ? littleEndian.Reverse().ToArray() : littleEndian;
        }
    }
}
