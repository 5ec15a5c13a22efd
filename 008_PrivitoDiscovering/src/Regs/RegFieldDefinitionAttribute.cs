/*
 * Marks a register property with the bit range it occupies, optionally scoped to a chip family and
 * side; several may be applied when the position differs per family or side.
 */
using System;
using Privito.Abstractions;

namespace Privito.Discovering.Regs
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class RegFieldDefinitionAttribute : Attribute
    {
        /// <summary>
        /// Offset is the lowest bit and Length the bit count, so (16, 8) covers bits 16 to 23.
        /// </summary>
        public byte Offset { get; }

        public byte Length { get; }

        public ChipFamily Family { get; }

        public ChipSide Side { get; }

        public RegFieldDefinitionAttribute(byte offset, byte length) : this(offset, length, default(ChipFamily), default(ChipSide))
        {
        }

        public RegFieldDefinitionAttribute(byte offset, byte length, ChipFamily family) : this(offset, length, family, default(ChipSide))
        {
        }

        public RegFieldDefinitionAttribute(byte offset, byte length, ChipFamily family, ChipSide side)
        {
            Offset = offset;
            Length = length;
            Family = family;
            Side = side;
        }
    }
}
