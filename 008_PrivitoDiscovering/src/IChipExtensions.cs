/*
 * Provides IChip extension methods that classify chips by family, revision and firmware version,
 * derive addresses from a chip's Address or side, and answer feature-support questions. The Va70xx
 * predicates build on each other: the A0 and Bx tests decide from the revision byte with a
 * firmware-version fallback, and the family-specific variants combine them with a family check.
 * The methods read only chip properties and throw for unsupported address types, casts or sides.
 */
namespace Privito.Discovering
{
    using System;
    using Privito.Abstractions;
    using Privito.Communication;
    using Privito.Communication.APhy;
    using Privito.Communication.Vcp;

    public static class IChipExtensions
    {
        public static bool IsRemote(this IChip chip)
        {
            return !chip.IsLocal;
        }

        public static bool IsVa70xx(this IChip chip)
        {
            return chip.Family.IsVa70xx();
        }

        /// <summary>
        /// Revision 0xa0 means A0. Revision 0 falls back to firmware, so version 1.9.0 gives A0 and
        /// 2.0.0 does not; any other revision, or a non-Va70xx family, gives false.
        /// </summary>
        public static bool IsVa70xxA0(this IChip chip)
        {
            if (chip.Family.IsVa70xx())
            {
                if (chip.Revision == 0xa0)
                {
                    return true;
                }
                else if (chip.Revision == 0)
                {
                    return chip.Firmware.Version.IsL(2, 0, 0);
                }
            }

            return false;
        }

        /// <summary>
        /// Revisions 0xb0 and 0xb1 are Bx; revision 0 counts as Bx from firmware 2.0.0 upward,
        /// mirroring the A0 fallback.
        /// </summary>
        public static bool IsVa70xxBx(this IChip chip)
        {
            if (chip.Family.IsVa70xx())
            {
                if (chip.Revision == 0xb0 || chip.Revision == 0xb1)
                {
                    return true;
                }
                else if (chip.Revision == 0)
                {
                    return chip.Firmware.Version.IsGE(2, 0, 0);
                }
            }

            return false;
        }

        /// <summary>
        /// True only for Bx chips on firmware below 3.5.0; for example, a revision-0 chip on 2.x or
        /// 3.4.x qualifies.
        /// </summary>
        public static bool IsVa70xx_FuSaLock(this IChip chip)
        {
            return chip.IsVa70xxBx() && chip.Firmware.Version.IsL(3, 5, 0);
        }

        public static bool IsVa7031(this IChip chip)
        {
            return chip.Family == ChipFamily.Va7031;
        }

        public static bool IsVa7031A0(this IChip chip)
        {
            return chip.IsVa7031() && chip.IsVa70xxA0();
        }

        public static bool IsVa7031Bx(this IChip chip)
        {
            return chip.IsVa7031() && chip.IsVa70xxBx();
        }

        public static bool IsVa7044(this IChip chip)
        {
            return chip.Family == ChipFamily.Va7044;
        }

        public static bool IsVa7044A0(this IChip chip)
        {
            return chip.IsVa7044() && chip.IsVa70xxA0();
        }

        public static bool IsVa7044Bx(this IChip chip)
        {
            return chip.IsVa7044() && chip.IsVa70xxBx();
        }

        /// <summary>
        /// Remote VCP chips use their stored VcpAddress, and local ones get an address with an
        /// empty MAC, the same Tpg and 0xFFFF as the third argument. Any HIF1 chip maps to the
        /// fixed HIF1 remote address in VCP form; other address types, or a null address, throw.
        /// </summary>
        public static VcpAddress GetEffectiveVcpAddress(this IChip chip)
        {
            if (chip.Address is VcpNetworkAddress vcpAddress)
            {
                if (chip.IsRemote())
                {
                    return vcpAddress.VcpAddress;
                }
                else if (chip.IsLocal)
                {
                    return new VcpAddress(MacAddress.Empty, vcpAddress.VcpAddress.Tpg, 0xFFFF);
                }
            }
            else if (chip.Address is Hif1NetworkAddress)
            {
                return Hif1NetworkAddress.Remote.ToVcpAddress();
            }

            throw new Exception($"IChip with Address of type VcpNetworkAddress expected. Actual: {chip.Address?.GetType()?.FullName ?? "null"}.");
        }

        /// <summary>
        /// Gets ANA2DVO spider chip address of an aggregator chip (left and right Voyager HDBaseT).
        /// </summary>
        /// <param name="parent">Aggreagator chip (must be Left or Right Voyager).</param>
        /// <returns>Spider address of ANA2DVO in left or right Voyager HDBaseT.</returns>
        public static byte GetSpiderAddress(this IChip parent)
        {
            // Any side other than Left or Right, such as Center, throws.
            switch (parent.Side)
            {
                case ChipSide.Left:
                    return 0x60;
                case ChipSide.Right:
                    return 0x64;
                default:
                    throw new Exception("Unsupported value of IChip.Side for Spider operation.");
            }
        }

        /// <summary>
        /// Only SdiTx chips qualify, and only when there is no HDBaseT partner or the partner is
        /// HexagonR.
        /// </summary>
        public static bool SupportsFiber(this IChip chip)
        {
            var partner = chip.HdbtPartner;
            return chip.Type == ChipType.SdiTx && (partner == null || partner.Family == ChipFamily.HexagonR);
        }

        /// <summary>
        /// Example: a Vs3k on 5.00.126 or later supports USB2, as does a Spiderman from 1.14.0
        /// unless it is the EQ type; families not listed here return false.
        /// </summary>
        public static bool SupportsUsb2(this IChip chip)
        {
            if (chip.Family.In(ChipFamily.HexagonR, ChipFamily.OberonL, ChipFamily.Idun, ChipFamily.Nemea))
            {
                return true;
            }
            else if (chip.Family == ChipFamily.Vs3k && chip.Firmware.Version >= FirmwareVersion.FW_5_00_126)
            {
                return true;
            }
            else if (chip.Family == ChipFamily.Spiderman &&
                     chip.Firmware.Version >= FirmwareVersion.FW_1_14_0 &&
                     chip.Type != ChipType.SpidermanEQ)
            {
                return true;
            }

            return false;
        }

        public static bool SupportsUsb3(this IChip chip)
        {
            return chip.Family.In(ChipFamily.Idun, ChipFamily.Nemea);
        }

        /// <summary>
        /// B0 parts are told apart by the same revision and firmware rule as IsVa70xxBx.
        /// </summary>
        public static bool IsVa70xxB0(this IChip chip)
        {
            return chip.IsVa70xxBx();
        }

        /// <summary>
        /// The FuSa process on the chip's own device.
        /// </summary>
        public static NetworkAddress GetFuSaAddress(this IChip chip)
        {
            // The cast throws InvalidCastException when the chip's address is of another type.
            return ((APhyNetworkAddress)chip.Address).ToFuSaAddress();
        }

        /// <summary>
        /// The SPI cs-mode the device tree gives a discovered chip; other chips keep the default.
        /// </summary>
        public static SpiCsModeEnum GetSpiCsMode(this IChip chip)
        {
            return chip is ChipInfo info ? info.SpiCsMode : SpiCsModeEnum.ALWAYS_DRIVEN;
        }
    }
}
