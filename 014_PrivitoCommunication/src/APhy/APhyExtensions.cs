/*
 * Extension methods translate between the device enumeration and the process enumeration, derive
 * fixed UDP port numbers and device bytes from a process, and turn state, gear, link and cable
 * enums into display text. The two mapping methods are inverses over the same five members (VA7044
 * and VA7031_0 to _3), and any other member throws. The text methods never throw: an unlisted
 * member falls back to the enum's own ToString(). APhyClusterInfo groups one VA7044 host
 * application with an array of VA7031 host applications under a cluster number.
 */
using System;
using Privito.Common;

namespace Privito.Communication.APhy
{
    public class APhyClusterInfo
    {
        public byte Number { get; set; }
        public HostApplication Va7044App { get; set; }
        /// <summary>
        /// Starts as an empty array rather than null, so callers can enumerate it on a new
        /// instance; the setter can still assign null.
        /// </summary>
        public HostApplication[] Va7031Apps { get; set; } = new HostApplication[0];
    }

    public static class privito_aphy_extensions
    {
        public static bool IsVa7044(this Va70xxDeviceIdEnum device)
        {
            return device == Va70xxDeviceIdEnum.VA7044;
        }
        /// <summary>
        /// Matches only PROC_VA7044; the PROC_VA7031_ members and PROC_FUSA return false.
        /// </summary>
        public static bool IsVa7044(this CyletraProcIdEnum value)
        {
            return value == CyletraProcIdEnum.PROC_VA7044;
        }

        /// <summary>
        /// True for exactly the four PROC_VA7031_0 to _3 members, so IsVa7044 and IsVa7031 are
        /// never both true for one value.
        /// </summary>
        public static bool IsVa7031(this CyletraProcIdEnum value)
        {
            return (value == CyletraProcIdEnum.PROC_VA7031_0
                 || value == CyletraProcIdEnum.PROC_VA7031_1
                 || value == CyletraProcIdEnum.PROC_VA7031_2
                 || value == CyletraProcIdEnum.PROC_VA7031_3);
        }

        /// <summary>
        /// Maps VA7044 and VA7031_0 to _3 one-to-one onto their PROC_ counterparts, e.g. VA7031_2
        /// gives PROC_VA7031_2; any other device member throws a plain Exception naming both enum
        /// types.
        /// </summary>
        public static CyletraProcIdEnum MapToProcess(this Va70xxDeviceIdEnum device)
        {
            switch (device)
            {
                case Va70xxDeviceIdEnum.VA7044: return CyletraProcIdEnum.PROC_VA7044;
                case Va70xxDeviceIdEnum.VA7031_0: return CyletraProcIdEnum.PROC_VA7031_0;
                case Va70xxDeviceIdEnum.VA7031_1: return CyletraProcIdEnum.PROC_VA7031_1;
                case Va70xxDeviceIdEnum.VA7031_2: return CyletraProcIdEnum.PROC_VA7031_2;
                case Va70xxDeviceIdEnum.VA7031_3: return CyletraProcIdEnum.PROC_VA7031_3;
                default:
                    throw new Exception($"Could not map {nameof(Va70xxDeviceIdEnum)} member {device} to {nameof(CyletraProcIdEnum)}.");
            }
        }

        /// <summary>
        /// Inverse of MapToProcess: MapToDevice(MapToProcess(d)) returns d for each of the five
        /// mapped devices. PROC_FUSA has a port in ToStaticUdpPort but no device here, so it
        /// throws.
        /// </summary>
        public static Va70xxDeviceIdEnum MapToDevice(this CyletraProcIdEnum process)
        {
            switch (process)
            {
                case CyletraProcIdEnum.PROC_VA7044: return Va70xxDeviceIdEnum.VA7044;
                case CyletraProcIdEnum.PROC_VA7031_0: return Va70xxDeviceIdEnum.VA7031_0;
                case CyletraProcIdEnum.PROC_VA7031_1: return Va70xxDeviceIdEnum.VA7031_1;
                case CyletraProcIdEnum.PROC_VA7031_2: return Va70xxDeviceIdEnum.VA7031_2;
                case CyletraProcIdEnum.PROC_VA7031_3: return Va70xxDeviceIdEnum.VA7031_3;
                default:
                    throw new Exception($"Could not map {nameof(CyletraProcIdEnum)} member {process} to {nameof(Va70xxDeviceIdEnum)}.");
            }
        }

        /// <summary>
        /// PROC_VA7044 gives 20100 and PROC_VA7031_n gives 20102 + n, e.g. PROC_VA7031_3 gives
        /// 20105, with PROC_FUSA at 20106; no process gets 20101. Unlisted processes throw.
        /// </summary>
        public static ushort ToStaticUdpPort(this CyletraProcIdEnum process)
        {
            switch (process)
            {
                case CyletraProcIdEnum.PROC_VA7044: return 20100;
                case CyletraProcIdEnum.PROC_VA7031_0: return 20102;
                case CyletraProcIdEnum.PROC_VA7031_1: return 20103;
                case CyletraProcIdEnum.PROC_VA7031_2: return 20104;
                case CyletraProcIdEnum.PROC_VA7031_3: return 20105;
                case CyletraProcIdEnum.PROC_FUSA: return 20106;
                default:
                    throw new Exception($"Could not map {nameof(CyletraProcIdEnum)} {process} static UDP port.");
            }
        }

        /// <summary>
        /// Follows the port table with 20100 subtracted, e.g. PROC_VA7031_1 gives 3 where its port
        /// is 20103; unlike the port table, PROC_FUSA is not mapped here and throws.
        /// </summary>
        public static byte ToStaticDevice(this CyletraProcIdEnum process)
        {
            switch (process)
            {
                case CyletraProcIdEnum.PROC_VA7044: return 0;
                case CyletraProcIdEnum.PROC_VA7031_0: return 2;
                case CyletraProcIdEnum.PROC_VA7031_1: return 3;
                case CyletraProcIdEnum.PROC_VA7031_2: return 4;
                case CyletraProcIdEnum.PROC_VA7031_3: return 5;
                default:
                    throw new Exception($"Could not map {nameof(CyletraProcIdEnum)} {process} static device.");
            }
        }
        /// <summary>
        /// Returns short labels for the five listed host states; any other value, including an
        /// undefined number cast to the enum, falls back to ToString().
        /// </summary>
        public static string ToText(this HostStateEnum state)
        {
            switch (state)
            {
                case HostStateEnum.HOST_BOOT_STATE: return "Boot";
                case HostStateEnum.HOST_FW_LOAD_STATE: return "FW Load";
                case HostStateEnum.HOST_INIT_STATE: return "Init";
                case HostStateEnum.HOST_OPERATIONAL_STATE: return "Operational";
                case HostStateEnum.HOST_RESET_STATE: return "Reset";
                default: return state.ToString();
            }
        }

        public static string ToText(this DeviceStateEnum state)
        {
            switch (state)
            {
                case DeviceStateEnum.DEV_BOOT_STATE: return "Boot";
                case DeviceStateEnum.DEV_SW_PROTOCOL_STATE: return "SW Protocol";
                case DeviceStateEnum.DEV_INIT_STATE: return "Init";
                case DeviceStateEnum.DEV_OPERATIONAL_STATE: return "Operational";
                case DeviceStateEnum.DEV_SLEEP_STATE: return "Sleep";
                case DeviceStateEnum.DEV_ERROR_STATE: return "Error";
                default: return state.ToString();
            }
        }

        /// <summary>
        /// showGbps appends the rate in parentheses, e.g. G2U gives "G2 PAM4 (4Gbps)" with it and
        /// "G2 PAM4" without; by default the short form is returned.
        /// </summary>
        public static string ToText(this APhyLinkGearModeEnum gear, bool showGbps = false)
        {
            switch (gear)
            {
                case APhyLinkGearModeEnum.APHY_LINK_GEAR_G1_MODE: return showGbps ? "G1 (2Gbps)" : "G1";
                case APhyLinkGearModeEnum.APHY_LINK_GEAR_G2_MODE: return showGbps ? "G2 (4Gbps)" : "G2";
                case APhyLinkGearModeEnum.APHY_LINK_GEAR_G2U_MODE: return showGbps ? "G2 PAM4 (4Gbps)" : "G2 PAM4";
                case APhyLinkGearModeEnum.APHY_LINK_GEAR_G3_MODE: return showGbps ? "G3 (8Gbps)" : "G3";
                case APhyLinkGearModeEnum.APHY_LINK_GEAR_G1U_MODE: return showGbps ? "G1 PAM4 (2Gbps)" : "G1 PAM4";
                default: return gear.ToString();
            }
        }
    
        /// <summary>
        /// Most members map to a CamelCase word, but LINK_STATE_RESERVED and LINK_STATE_MAX return
        /// their full enum names unchanged.
        /// </summary>
        public static string ToText(this LinkStateEnum linkState)
        {
            switch (linkState)
            {
                case LinkStateEnum.LINK_STATE_UNKNOWN_ERROR: return "UnknownError";
                case LinkStateEnum.LINK_STATE_POWER_UP: return "PowerUp";
                case LinkStateEnum.LINK_STATE_START_UP: return "StartUp";
                case LinkStateEnum.LINK_STATE_SLEEP: return "Sleep";
                case LinkStateEnum.LINK_STATE_NORMAL: return "Normal";
                case LinkStateEnum.LINK_STATE_SHUTDOWN: return "Shutdown";
                case LinkStateEnum.LINK_STATE_RESERVED: return "LINK_STATE_RESERVED";
                case LinkStateEnum.LINK_STATE_TEST: return "Test";
                case LinkStateEnum.LINK_STATE_MAX: return "LINK_STATE_MAX";
                default: return linkState.ToString();
            }
        }

        /// <summary>
        /// Named GetDisplayName rather than ToText but works the same way: SDP and Coax get labels,
        /// and other values fall back to ToString().
        /// </summary>
        public static string GetDisplayName(this APhyCableTypeEnum cable)
        {
            switch (cable)
            {
                case APhyCableTypeEnum.APHY_CABLE_SDP: return "SDP";
                case APhyCableTypeEnum.APHY_CABLE_COAX: return "Coax";
                default: return cable.ToString();
            }
        }

        public static string ToText(this LinkQualityLevelEnum level)
        {
            switch (level)
            {
                case LinkQualityLevelEnum.LINK_QUALITY_NO: return "NoLink";
                case LinkQualityLevelEnum.LINK_QUALITY_BAD: return "Bad";
                case LinkQualityLevelEnum.LINK_QUALITY_MARGINAL_BAD: return "MarginalBad";
                case LinkQualityLevelEnum.LINK_QUALITY_MARGINAL_GOOD: return "MarginalGood";
                case LinkQualityLevelEnum.LINK_QUALITY_GOOD: return "Good";
                case LinkQualityLevelEnum.LINK_QUALITY_EXCELLENT: return "Excellent";
                default: return level.ToString();
            }
        }
    }
}
