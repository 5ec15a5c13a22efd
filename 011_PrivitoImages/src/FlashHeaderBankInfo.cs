/*
 * Holds one bank record as written into the flash header: raw family and type codes plus parent
 * bank, start address and size, 16 bytes in all. The constructors chain from a bank definition to
 * enum values to raw codes, converting through ProductCodes and BankTypeMapper. Family and Type
 * convert the codes back on each read.
 */
using Privito.Abstractions;

namespace Privito.Images
{
    public class FlashHeaderBankInfo
    {
        public static readonly uint BankInfoSize = sizeof(uint) * 4; // 4 * 32bit

        public ushort FamilyCode { get; set; }
        /// <summary>
        /// Only the low byte of FamilyCode is used to find the family.
        /// </summary>
        public ChipFamily Family => ProductCodes.ParseFamily((byte)FamilyCode);
        public ushort TypeCode { get; set; }
        public BankType Type => BankTypeMapper.GetBankTypeByCode(Family, TypeCode);
        public uint ParentBank { get; set; }
        public uint StartAddress { get; set; }
        public uint Size { get; set; }

        public FlashHeaderBankInfo(ChipFamily family, FlashHeaderBankDefinition definition)
            : this(family, definition.Type, definition.ParentBank, definition.StartAddress, definition.Size)
        {
        }

        public FlashHeaderBankInfo(ChipFamily family, BankType type, uint parent, uint address, uint size)
            : this((ushort)ProductCodes.GetFamilyCode(family), (ushort)BankTypeMapper.GetCodeByBankType(family, type), parent, address, size)
        {
        }

        public FlashHeaderBankInfo(ushort family, ushort type, uint parent, uint address, uint size)
        {
            this.FamilyCode = family;
            this.TypeCode = type;
            this.ParentBank = parent;
            this.StartAddress = address;
            this.Size = size;
        }
    }
}
