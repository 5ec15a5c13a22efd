/*
 * Decodes the bonding configuration register into product code, chip family, chip side and, for
 * Gen1 only, the chip type.
 */
using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    [RegDefinition(0x80000000)]
    public class BndCfgReg : Reg
    {
        [RegFieldDefinition(16, 8)]
        public byte ProductCode => (byte)FieldValue("ProductCode");

        public ChipFamily ChipFamily => ProductCodes.ParseFamilyBndReg(ProductCode);

        [RegFieldDefinition(24, 1)]
        public ChipSide ChipSide
        {
            // Checked in order: a Gen1 Ayalon is always Right, a family without sides is Entire,
            // and otherwise bit 24 set means Left and clear means Right.
            get
            {
                // Special case - Ayalon
                if (ChipFamily == ChipFamily.Gen1 && ChipTypeAyalon == ChipType.Ayalon)
                    return ChipSide.Right;

                if (!ChipFamily.HasSides())
                    return ChipSide.Entire;

                if (FieldValue("ChipSide") != 0)
                    return ChipSide.Left;

                return ChipSide.Right;
            }
        }

        [RegFieldDefinition(0, 6)]
        public ChipType ChipTypeAyalon => ChipFamily == ChipFamily.Gen1 ?
            ProductCodes.ParseChipGen1BndReg((byte)FieldValue("ChipTypeAyalon")) : ChipType.Unknown;
    }
}
