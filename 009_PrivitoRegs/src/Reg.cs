using System;
using System.Runtime.CompilerServices;

namespace Privito.Regs
{
    /// <summary>
    /// A 32-bit register value. Named bit fields come from Definition.Fields; typed registers
    /// expose them as properties through FieldValue, whose name defaults to the calling property.
    /// </summary>
    public class Reg
    {
        private readonly uint _address;

        public Reg()
        {
        }

        public Reg(uint address, uint value = 0)
        {
            _address = address;
            Value = value;
        }

        public Reg(RegDefinition definition)
        {
            Definition = definition;
        }

        public RegDefinition Definition { get; set; }

        /// <summary>
        /// The definition's address, or the one given to the constructor when there is none.
        /// </summary>
        public uint Address => Definition != null ? Definition.Address : _address;

        public ushort Address16 => (ushort)Address;

        public uint Value { get; set; }

        public uint FieldValue([CallerMemberName] string name = null) => GetField(name).ExtractFieldValue(Value);

        public void FieldValue(uint value, [CallerMemberName] string name = null)
        {
            Value = GetField(name).ApplyFieldValue(Value, value);
        }

        public bool FieldExists(string name) => Definition != null && Definition.Fields.Contains(name);

        private RegFieldDefinition GetField(string name)
        {
            if (Definition == null)
                throw new InvalidOperationException($"Register {GetType().Name} at h{Address:X8} has no definition, so it has no field \"{name}\".");
            return Definition.Fields[name];
        }
    }
}
