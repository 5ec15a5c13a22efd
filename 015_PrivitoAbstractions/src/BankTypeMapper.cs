using System;

namespace Privito.Abstractions
{
    /// <summary>
    /// Bank type codes are the BankType values for every family (flash headers carry the family
    /// code beside them).
    /// </summary>
    public static class BankTypeMapper
    {
        public static BankType GetBankTypeByCode(ChipFamily family, ushort code) => (BankType)code;

        public static ushort GetCodeByBankType(ChipFamily family, BankType type) => (ushort)type;

        public static BankType GetGen3BankTypeByCode(byte code) => (BankType)code;

        /// <summary>
        /// Gen2 bank numbers: 0 zero bank, 1 boot loader (UPT), 3 power-on data, 4 application.
        /// </summary>
        public static BankType GetGen2BankTypeByNumber(uint number)
        {
            switch (number)
            {
                case 0: return BankType.Gen2ZeroBank;
                case 1: return BankType.Gen2BootLoader;
                case 3: return BankType.Gen2PowerOnData;
                case 4: return BankType.Gen2ApplicationFw;
                default: throw new ArgumentException($"Gen2 bank {number} does not exist.");
            }
        }

        /// <summary>
        /// Flash sizes of the families whose flash layout is fixed.
        /// </summary>
        public static uint GetFullMemorySize(ChipFamily family)
        {
            if (family.IsHdbtGen2())
                return 0x200000;
            if (family == ChipFamily.ITE)
                return 0x100000;
            if (family == ChipFamily.Lattice)
                return 0x800000;
            throw new ArgumentException($"Flash size of {family} is not known.");
        }
    }
}
