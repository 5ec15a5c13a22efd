using Privito.Abstractions;
using Privito.Regs;


namespace Privito.Discovering.Regs
{
    /// <summary>
    /// The address without a family serves families other than Gen2, Gen3 and VA7044.
    /// </summary>
    [RegDefinition(0x83000330)]
    [RegDefinition(0x80001000, ChipFamily.Gen2)]
    [RegDefinition(0x80001000, ChipFamily.Gen3)]
    [RegDefinition((uint)RegAddresses.EFUSE_VA70XX, ChipFamily.Va7044)]
    public class EfuseReg : Reg
    {
        [RegFieldDefinition(0, 8, ChipFamily.Gen2)]
        [RegFieldDefinition(0, 8, ChipFamily.Gen3)]
        [RegFieldDefinition(0, 8, ChipFamily.Va7044)]
        public byte ProductCode => (byte)FieldValue("ProductCode");

        [RegFieldDefinition(8, 8, ChipFamily.Gen2)]
        [RegFieldDefinition(8, 8, ChipFamily.Gen3)]
        [RegFieldDefinition(8, 8, ChipFamily.Va7044)]
        public byte Revision => (byte)FieldValue("Revision");

        /// <summary>
        /// Without a ProductCode field, bits 8 to 15 and 16 to 23 are ORed together, so 0x00120000
        /// gives 0x12.
        /// </summary>
        public ChipType ChipType => FieldExists("ProductCode") ? ProductCodes.ParseChip(ProductCode) :
            ProductCodes.ParseChip((byte)(((Value >> 8) & 0xFF) | ((Value >> 16) & 0xFF)));

        /// <summary>
        /// Falls back to the family default when the whole register reads zero.
        /// </summary>
        public ChipType ParseChipTypeWithEmptyEfuseSpecialCase(ChipFamily family)
        {
            // This is an ugly special case for Gen 3.0 HDBT5-133 devices.
            // On those devices, the E-Fuse isn't being read well (due to a silicon issue),
            // so the result may be all 0s in addition (or instead) to the expected product code.
            // Pending a silicon solution, we're forcing lower bytes to 0 (by design) to also represent HDBT-133.
            if (Value == 0) return family.DefaultChipType();

            return ChipType;
        }
    }
}
