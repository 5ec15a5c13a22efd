using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Common.Bytes;

namespace Privito.Regs
{
    /// <summary>
    /// Definition of one register: name, address, reset value, access and its bit fields.
    /// </summary>
    public class RegDefinition
    {
        public RegDefinition(string space, string name, RegAddress address)
        {
            Space = space;
            Name = name;
            Address = address;
        }

        public string Space { get; }
        public string Name { get; }
        public RegAddress Address { get; }
        public ushort Address16 => (ushort)Address;
        public uint DefaultValue { get; set; }
        public RegAccess Access { get; set; } = RegAccess.ReadWrite;
        public string Description { get; set; }
        public RegFieldDefinitionCollection Fields { get; } = new RegFieldDefinitionCollection();

        public override string ToString() => Name;
    }

    /// <summary>
    /// A bit field of Length bits starting at bit Offset of a 32-bit register value.
    /// </summary>
    public class RegFieldDefinition
    {
        public RegFieldDefinition(string name, byte offset, byte length, EnumDefinition predefValues = null, string comment = null)
        {
            Name = name;
            Offset = offset;
            Length = length;
            PredefValues = predefValues ?? new EnumDefinition();
            Comment = comment;
        }

        public string Name { get; }
        public byte Offset { get; }
        public byte Length { get; }
        public EnumDefinition PredefValues { get; }
        public string Comment { get; }

        public uint ExtractFieldValue(uint regValue) => ByteConverter.ExtractField(regValue, (uint)Offset, (uint)Length);

        /// <summary>
        /// The field read as a two's complement number, e.g. 4-bit 0xF gives -1.
        /// </summary>
        public int ExtractFieldValueS(uint regValue)
        {
            var shift = 32 - Length;
            return Length == 0 ? 0 : (int)(ExtractFieldValue(regValue) << shift) >> shift;
        }

        /// <summary>
        /// Bits of fieldValue beyond Length are dropped.
        /// </summary>
        public uint ApplyFieldValue(uint regValue, uint fieldValue) => ByteConverter.ApplyField(regValue, fieldValue, Offset, Length);

        public uint ApplyFieldValueS(uint regValue, int fieldValue) => ApplyFieldValue(regValue, unchecked((uint)fieldValue));

        public override string ToString() => Name;
    }

    /// <summary>
    /// Fields of one register in the order they were added, looked up by name.
    /// </summary>
    public class RegFieldDefinitionCollection : IEnumerable<RegFieldDefinition>
    {
        private readonly List<RegFieldDefinition> _fields = new List<RegFieldDefinition>();

        public RegFieldDefinition this[string name] => GetField(name, false);

        public RegFieldDefinition Add(string name, byte offset, byte length) => Add(new RegFieldDefinition(name, offset, length));

        public RegFieldDefinition Add(RegFieldDefinition field)
        {
            _fields.Add(field);
            return field;
        }

        public bool Contains(string name, bool ignoreCase = false) => Find(name, ignoreCase) != null;

        /// <summary>
        /// Throws when no field has that name.
        /// </summary>
        public RegFieldDefinition GetField(string name, bool ignoreCase)
        {
            return Find(name, ignoreCase) ?? throw new KeyNotFoundException($"Could not find field \"{name}\".");
        }

        private RegFieldDefinition Find(string name, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return _fields.FirstOrDefault(x => string.Equals(x.Name, name, comparison));
        }

        public IEnumerator<RegFieldDefinition> GetEnumerator() => _fields.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
