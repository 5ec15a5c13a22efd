/*
 * Attaches a register address to a register class, optionally scoped to a chip family, chip side
 * and case number; several may be applied, so one class can list a different address per family,
 * side or case.
 */
using System;
using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RegDefinitionAttribute : Attribute
    {
        public RegAddress Address { get; }

        public ChipFamily Family { get; }

        public ChipSide Side { get; }

        public byte Case { get; }

        /// <summary>
        /// Omitted arguments fall back to the default family, the default side and case 0.
        /// </summary>
        public RegDefinitionAttribute(uint address) : this(address, default(ChipFamily), default(ChipSide), 0)
        {
        }

        public RegDefinitionAttribute(uint address, byte @case) : this(address, default(ChipFamily), default(ChipSide), @case)
        {
        }

        public RegDefinitionAttribute(uint address, ChipFamily family) : this(address, family, default(ChipSide), 0)
        {
        }

        public RegDefinitionAttribute(uint address, ChipFamily family, ChipSide side) : this(address, family, side, 0)
        {
        }

        public RegDefinitionAttribute(uint address, ChipFamily family, byte @case) : this(address, family, default(ChipSide), @case)
        {
        }

        public RegDefinitionAttribute(uint address, ChipFamily family, ChipSide side, byte @case)
        {
            // The raw number is cast to RegAddress unchanged.
            Address = (RegAddress)address;
            Family = family;
            Side = side;
            Case = @case;
        }
    }
}
