/*
 * Describes one 32-bit port configuration register through attributes. The class-level
 * RegDefinition entries have first values 2048 apart and second values running 0 to 3. Each
 * property maps to a bit field that is read and written through the base FieldValue helper.
 */
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    [RegDefinition(36868, (byte)0)]
    [RegDefinition(38916, 1)]
    [RegDefinition(40964, 2)]
    [RegDefinition(43012, 3)]
    public class PortConfigReg : Reg
    {
        /// <summary>
        /// The offset and width pairs tile bits 0 to 31 with no gap or overlap, so adding or
        /// widening a field means shifting its neighbours.
        /// </summary>
        [RegFieldDefinition(0, 4)]
        public uint CpMaxGear { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(4, 1)]
        public uint CpGl3P2 { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(5, 1)]
        public uint CpG3P1 { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(6, 1)]
        public uint CpGl3P2Opt { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(7, 1)]
        public uint CpReserved { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(8, 4)]
        public uint ConGearSelect { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(12, 1)]
        public uint ConGl3P2 { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(13, 1)]
        public uint ConG3P1 { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(14, 1)]
        public uint ConGl3P2Opt { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(15, 1)]
        public uint ConReserved { get => FieldValue(); set => FieldValue(value); }

        /// <summary>
        /// TestModeSelect, TestModeReserved, TestModeData and TestModeEnable together fill bits 16
        /// to 23.
        /// </summary>
        [RegFieldDefinition(16, 4)]
        public uint TestModeSelect { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(20, 1)]
        public uint TestModeReserved { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(21, 2)]
        public uint TestModeData { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(23, 1)]
        public uint TestModeEnable { get => FieldValue(); set => FieldValue(value); }

        [RegFieldDefinition(24, 8)]
        public uint Comp32Reserved0 { get => FieldValue(); set => FieldValue(value); }

        /// <summary>
        /// Values of ConGearSelect.
        /// </summary>
        public static class GearSelectEnum
        {
            /// <summary>
            /// Only 0, 1 and 3 are named; value 2 has no constant here, and the 4-bit ConGearSelect
            /// field can hold up to 15.
            /// </summary>
            public const uint Gear0 = 0;
            public const uint Gear12 = 1;
            public const uint Gear3 = 3;
        }
    }
}
