/*
 * Gives the fixed flash offsets and sizes of Gen2 banks, tells which bank types take a parent
 * bank, and supplies display names for bank types. The two Gen2 methods throw for any type outside
 * the Gen2 set. OverlayBank shares the boot loader's region, so both map to the same 4 KB window.
 */
using System;

namespace Privito.Abstractions
{
    public static class BankTypeExtensions
    {
        /// <summary>
        /// Gen2 flash layout (2 MB): zero bank 0x0-0x6FFFF, boot loader bank 1 at 0x7E000 (4 KB,
        /// it holds the UPT overlay), full banks 3 and 4 of 0xC0000 at 0x80000 and 0x140000.
        /// </summary>
        public static uint GetGen2Offset(this BankType type)
        {
            // Power-on data at 0x80000 plus 0xC0000 ends at 0x140000, where the application
            // starts. The application bank then ends at 0x200000, the 2 MB end of flash.
            switch (type)
            {
                case BankType.Gen2ZeroBank: return 0x0;
                case BankType.Gen2BootLoader:
                case BankType.OverlayBank: return 0x7E000;
                case BankType.Gen2PowerOnData: return 0x80000;
                case BankType.Gen2ApplicationFw: return 0x140000;
                default: throw new ArgumentException($"{type} is not a Gen2 bank.");
            }
        }

        public static uint GetGen2Size(this BankType type)
        {
            switch (type)
            {
                case BankType.Gen2ZeroBank: return 0x70000;
                case BankType.Gen2BootLoader:
                // This 0x1000-byte window ends at 0x7F000, below the power-on data bank at
                // 0x80000.
                case BankType.OverlayBank: return 0x1000;
                case BankType.Gen2PowerOnData:
                case BankType.Gen2ApplicationFw: return 0xC0000;
                default: throw new ArgumentException($"{type} is not a Gen2 bank.");
            }
        }

        /// <summary>
        /// UPT banks (Upt, User) belong to the firmware bank their header entry names as parent.
        /// </summary>
        public static bool CanHaveParentBank(this BankType type) => type == BankType.Upt || type == BankType.User;

        /// <summary>
        /// ApplicationFw and Gen2ApplicationFw both print "Application FW", so the name alone does
        /// not tell these types apart. Types without a case fall back to ToString.
        /// </summary>
        public static string GetOfficialName(this BankType type)
        {
            switch (type)
            {
                case BankType.SingleBank: return "Single Bank";
                case BankType.Upt: return "UPT";
                case BankType.FullHealthy: return "Full Healthy";
                case BankType.FullDegraded: return "Full Degraded";
                case BankType.ApplicationFw: return "Application FW";
                case BankType.OverlayBank: return "Overlay";
                case BankType.APHY: return "A-PHY";
                case BankType.APhyConfig: return "A-PHY Config";
                case BankType.Gen2ZeroBank: return "Zero Bank";
                case BankType.Gen2BootLoader: return "Boot Loader";
                case BankType.Gen2PowerOnData: return "Power On Data";
                case BankType.Gen2ApplicationFw: return "Application FW";
                default: return type.ToString();
            }
        }
    }
}
