/*
 * Declares the managed mirrors of native SDK types for the Cyletra devices: error severities, BIST
 * parameter indices and counter blocks, FUSA region and SM IDs for the 7031 and 7044 parts,
 * processor IDs, a VPG config block and version strings. The types hold no logic; they only fix
 * numeric values and memory layouts. Several enums give one value more than one name, so
 * Enum.ToString or Enum.GetName on such a value may return any of those names, and code should
 * compare values rather than names. Every enum here is byte-sized, so each value must stay within
 * 0 to 255.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Severity of an application error.
    /// </summary>
    public enum CyletraAppErrorSeverityEnum : byte
    {
        // Minor error
        APP_ERROR_MINOR     = 0,
        // Major error
        APP_ERROR_MAJOR     = 1,
        // Fatal error
        APP_ERROR_FATAL     = 2,
        /// <summary>
        /// One past the last real severity (0 to 2), so it works as a count or upper bound, not as
        /// a severity a caller should report.
        /// </summary>
        MAX_APP_ERROR       = 3,

        // Other spellings used by ValUE.
        CYLETRA_ERR_MAJOR    = APP_ERROR_MAJOR,
        /// <summary>
        /// Both aliases reuse existing values, MAJOR as 1 and CRITICAL as 2, so they compare equal
        /// to APP_ERROR_MAJOR and APP_ERROR_FATAL.
        /// </summary>
        CYLETRA_ERR_CRITICAL = APP_ERROR_FATAL,
    }

    /// <summary>
    /// Matches C-SDK va70xx_bist_param_tx_t / va70xx_bist_param_rx_t.
    /// </summary>
    public enum CyletraBistParamEnum : byte
    {
        // TX BIST - A0 parameter
        BIST_TX_PARAM_BISTQ             = 0,
        /// <summary>
        /// TX A0 parameters run without gaps from 0 to 16, seventeen indices in all.
        /// </summary>
        BIST_TX_PARAM_BISTP             = 1,
        BIST_TX_PARAM_BISTR             = 2,
        BIST_TX_PARAM_BISTL             = 3,
        BIST_TX_PARAM_BISTT             = 4,
        BIST_TX_PARAM_BIST_MODE         = 5,
        BIST_TX_PARAM_BIST_PATT         = 6,
        BIST_TX_PARAM_BISTO             = 7,
        BIST_TX_PARAM_BIST_BAD          = 8,
        BIST_TX_PARAM_BISTB             = 9,
        BIST_TX_PARAM_BIST_L_MIN        = 10,
        BIST_TX_PARAM_BIST_TS_HOST_SEL  = 11,
        BIST_TX_PARAM_BIST_ORDER        = 12,
        BIST_TX_PARAM_BIST_EXT_MC       = 13,
        BIST_TX_PARAM_BIST_EXT_TS       = 14,
        BIST_TX_PARAM_BIST_R_MAX        = 15,
        BIST_TX_PARAM_BIST_R_MIN        = 16,
        /// <summary>
        /// LAST markers are inclusive bounds that share the value of their block's final parameter,
        /// here 16 with BIST_R_MIN. A range test is therefore index &lt;= BIST_TX_LAST_A0_PARAM,
        /// not &lt;.
        /// </summary>
        BIST_TX_LAST_A0_PARAM           = 16,
        // RX BIST - A0 parameter
        BIST_RX_PARAM_BIST_RCLK_STEP    = 17,
        /// <summary>
        /// RX A0 indices continue at 17, straight after the TX block, and end at 32, sixteen in
        /// all.
        /// </summary>
        BIST_RX_PARAM_BIST_SAMPLE_TO    = 18,
        BIST_RX_PARAM_BIST_PER_THR_L    = 19,
        BIST_RX_PARAM_BIST_PER_THR_H    = 20,
        BIST_RX_PARAM_BIST_BER_THR_L    = 21,
        BIST_RX_PARAM_BIST_BER_THR_H    = 22,
        BIST_RX_PARAM_BIST_BUCKET_THR_0 = 23,
        BIST_RX_PARAM_BIST_BUCKET_THR_1 = 24,
        BIST_RX_PARAM_BIST_BUCKET_THR_2 = 25,
        BIST_RX_PARAM_BIST_BUCKET_THR_3 = 26,
        BIST_RX_PARAM_BIST_BUCKET_THR_4 = 27,
        BIST_RX_PARAM_BIST_BUCKET_THR_5 = 28,
        BIST_RX_PARAM_BIST_BUCKET_THR_6 = 29,
        BIST_RX_PARAM_BIST_BUCKET_THR_7 = 30,
        BIST_RX_PARAM_BIST_BUCKET_THR_8 = 31,
        BIST_RX_PARAM_BIST_BUCKET_THR_9 = 32,
        /// <summary>
        /// Inserting a parameter anywhere renumbers every later value, so the following LAST
        /// markers and BIST_ALL_PARAMS_COUNT would have to move with it.
        /// </summary>
        BIST_RX_LAST_A0_PARAM           = 32,
        // TX BIST - B0+ parameter
        BIST_TX_PARAM_TWO_BIST_PKT_LEN_EN  = 33,
        /// <summary>
        /// The B0+ TX block adds three indices, 33 to 35, and the B0+ RX block adds one, 36.
        /// </summary>
        BIST_TX_PARAM_TWO_BIST_PKT_LEN_THR = 34,
        BIST_TX_PARAM_BIST_EXT_CRC         = 35,
        BIST_TX_LAST_B0_PARAM              = 35,
        // RX BIST - B0+ parameter
        BIST_RX_PARAM_CRC_OK_PRBS_MISMTCH_THR = 36,
        /// <summary>
        /// The count is the last index plus one: 17 + 16 + 3 + 1 = 37 parameters, numbered 0 to 36.
        /// </summary>
        BIST_RX_LAST_B0_PARAM                 = 36,
        // total count
        BIST_ALL_PARAMS_COUNT                  = 37,
    }

    /// <summary>
    /// Matches C-SDK va70xx_bist_rx_config_t
    /// </summary>
    public struct CyletraBistRxConfig
    {
        /// <summary>
        /// The whole configuration is carried as one 32-bit word, so the struct marshals to 4
        /// bytes.
        /// </summary>
        public uint config;
    }

    /// <summary>
    /// Matches C struct cyletra_bist_rx_counters
    /// </summary>
    public struct CyletraBistRxCounters
    {
        /// <summary>
        /// Fields marshal in declaration order as 29 unsigned 32-bit words: eleven before
        /// latency_counters, ten in it and eight after, 116 bytes in all.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint PER_good_pkt_cnt_L;
        /// <summary>
        /// Each _L/_H pair holds the low and high halves of one 64-bit count. The value is
        /// ((ulong)H &lt;&lt; 32) | L, so L = 5 and H = 1 give 4294967301.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint PER_good_pkt_cnt_H;
        [MarshalAs(UnmanagedType.U4)]
        public uint PER_bad_crc_pkt_cnt_L;
        [MarshalAs(UnmanagedType.U4)]
        public uint PER_bad_crc_pkt_cnt_H;
        [MarshalAs(UnmanagedType.U4)]
        public uint PER_missing_pkt_cnt_L;
        [MarshalAs(UnmanagedType.U4)]
        public uint PER_missing_pkt_cnt_H;

        /// <summary>
        /// This counter is a single 32-bit word with no high half to combine.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint bistBADbitCounter;

        [MarshalAs(UnmanagedType.U4)]
        public uint BER_total_pkt_cnt_L;
        [MarshalAs(UnmanagedType.U4)]
        public uint BER_total_pkt_cnt_H;
        [MarshalAs(UnmanagedType.U4)]
        public uint BER_prbs_err_bit_cnt_L;
        [MarshalAs(UnmanagedType.U4)]
        public uint BER_prbs_err_bit_cnt_H;

        /// <summary>
        /// ByValArray with SizeConst 10 places ten uints inline in the struct. Unmarshaling creates
        /// a new ten-element array, while a default-constructed struct leaves this field null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public uint[] latency_counters;

        [MarshalAs(UnmanagedType.U4)]
        public uint MinTimeJitterReg;
        [MarshalAs(UnmanagedType.U4)]
        public uint MaxTimeJitterReg;
        /// <summary>
        /// In this pair the high half is declared before the low half, the reverse of the other
        /// pairs, so in memory the words sit as H then L. Combine them by name, not by position.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint SumOfBistJitterReg_H;
        [MarshalAs(UnmanagedType.U4)]
        public uint SumOfBistJitterReg_L;
        [MarshalAs(UnmanagedType.U4)]
        public uint NumElementsInSumDeltaTSReg;
        [MarshalAs(UnmanagedType.U4)]
        public uint bistMissOrderCntReg;
        /// <summary>
        /// The rx time counter goes back to the usual L-then-H order.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint BistRxTimeCntReg_L;
        [MarshalAs(UnmanagedType.U4)]
        public uint BistRxTimeCntReg_H;
    }

    /// <summary>
    /// Matches C-SDK va70xx_bist_tx_config_t
    /// </summary>
    public struct CyletraBistTxConfig
    {
        /// <summary>
        /// Same single-word shape as CyletraBistRxConfig: 4 bytes when marshaled.
        /// </summary>
        public uint config;
    }

    /// <summary>
    /// Mirrors C-SDK va70xx_fusa_region_bit_7031_e.
    /// Full list of all FUSA module bit IDs for 7031 (0..24).
    /// </summary>
    public enum CyletraFusaRegionBit7031E : byte
    {
        /// <summary>
        /// IDs run without gaps from 0 to 24, 25 regions in all. As bit positions they fit in a
        /// 32-bit word.
        /// </summary>
        FUSA_RGN_31_SYS_CLK_MON         = 0,
        FUSA_RGN_31_VL_SOC_ACMP0        = 1,
        FUSA_RGN_31_VL_SOC_ACMP1        = 2,
        FUSA_RGN_31_GPIO_ONE_CH         = 3,
        FUSA_RGN_31_VOLTAGE_MONITOR     = 4,
        FUSA_RGN_31_TEMP_SENSOR         = 5,
        FUSA_RGN_31_VL_SOC_IRAM         = 6,
        FUSA_RGN_31_VL_SOC_DRAM         = 7,
        FUSA_RGN_31_PLL_LOCK            = 8,
        FUSA_RGN_31_SRC_RCLOCK          = 9,
        FUSA_RGN_31_CSI_SRC             = 10,
        FUSA_RGN_31_GPIO_DUP            = 11,
        FUSA_RGN_31_I2C_MASTER          = 12,
        FUSA_RGN_31_SRC_RCLOCK_PLL_LOCK = 13,
        FUSA_RGN_31_SRC_RCLOCK_CLK_MON  = 14,
        FUSA_RGN_31_SPI_ADAPT_P         = 15,
        FUSA_RGN_31_MSIO_CONFIG         = 16,
        FUSA_RGN_31_GPIO_HIGHZ_MODE_CONFIG = 17,
        FUSA_RGN_31_RCLK_CONFIG         = 18,
        FUSA_RGN_31_RCLK_PLL_CONFIG     = 19,
        FUSA_RGN_31_I2C_MASTER_TADP_CONFIG = 20,
        FUSA_RGN_31_SPI_ADAPT_P_CONFIG  = 21,
        FUSA_RGN_31_IOMUX_CONFIG        = 22,
        FUSA_RGN_31_TOP_REGS_CONFIG     = 23,
        FUSA_RGN_31_SAFETY_CTRL         = 24,
    }

    /// <summary>
    /// Mirrors C-SDK va70xx_fusa_region_bit_7044_e.
    /// Full list of all FUSA module bit IDs for 7044 (0..48).
    /// </summary>
    public enum CyletraFusaRegionBit7044E : byte
    {
        /// <summary>
        /// IDs run from 0 to 48, 49 regions in all. As bit positions the upper ones need a 64-bit
        /// word: in C#, 1u &lt;&lt; 48 silently becomes 1u &lt;&lt; 16 because the shift count is
        /// masked.
        /// </summary>
        FUSA_RGN_44_REF_CLK_MON         = 0,
        FUSA_RGN_44_SYS_CLK_MON         = 1,
        FUSA_RGN_44_VOLTAGE_MONITOR     = 2,
        FUSA_RGN_44_TEMP_SENSOR         = 3,
        FUSA_RGN_44_VL_SOC_IRAM         = 4,
        FUSA_RGN_44_VL_SOC_DRAM         = 5,
        FUSA_RGN_44_I2CSLV_CH0          = 6,
        FUSA_RGN_44_I2CSLV_CH1          = 7,
        FUSA_RGN_44_I2CSLV_CH2          = 8,
        FUSA_RGN_44_I2CSLV_CH3          = 9,
        FUSA_RGN_44_MSIO_CH0            = 10,
        FUSA_RGN_44_MSIO_CH1            = 11,
        FUSA_RGN_44_MSIO_CH2            = 12,
        FUSA_RGN_44_MSIO_CH3            = 13,
        FUSA_RGN_44_CLK_ADAPT_CH0       = 14,
        FUSA_RGN_44_CLK_ADAPT_CH1       = 15,
        FUSA_RGN_44_CLK_ADAPT_CH2       = 16,
        FUSA_RGN_44_CLK_ADAPT_CH3       = 17,
        FUSA_RGN_44_CSI_SNK             = 18,
        FUSA_RGN_44_CSI_SRC             = 19,
        FUSA_RGN_44_VL_SOC_ACMP0        = 20,
        FUSA_RGN_44_VL_SOC_ACMP1        = 21,
        FUSA_RGN_44_CLKCOMMON           = 22,
        FUSA_RGN_44_GPIO_AL_COMMON      = 23,
        FUSA_RGN_44_AFE_PLL_LOCK        = 24,
        FUSA_RGN_44_SPI_ADAPT           = 25,
        FUSA_RGN_44_I2CSLV_CH0_CONFIG   = 26,
        FUSA_RGN_44_I2CSLV_CH1_CONFIG   = 27,
        FUSA_RGN_44_I2CSLV_CH2_CONFIG   = 28,
        FUSA_RGN_44_I2CSLV_CH3_CONFIG   = 29,
        FUSA_RGN_44_MSIO_CH0_CONFIG     = 30,
        FUSA_RGN_44_MSIO_CH1_CONFIG     = 31,
        FUSA_RGN_44_MSIO_CH2_CONFIG     = 32,
        FUSA_RGN_44_MSIO_CH3_CONFIG     = 33,
        FUSA_RGN_44_CLK_ADAPT_CH0_CONFIG = 34,
        FUSA_RGN_44_CLK_ADAPT_CH1_CONFIG = 35,
        FUSA_RGN_44_CLK_ADAPT_CH2_CONFIG = 36,
        FUSA_RGN_44_CLK_ADAPT_CH3_CONFIG = 37,
        FUSA_RGN_44_SPI_ADAPT_CH0_CONFIG = 38,
        FUSA_RGN_44_SPI_ADAPT_CH1_CONFIG = 39,
        FUSA_RGN_44_SPI_ADAPT_CH2_CONFIG = 40,
        FUSA_RGN_44_SPI_ADAPT_CH3_CONFIG = 41,
        FUSA_RGN_44_CLKCOMMON_CONFIG    = 42,
        FUSA_RGN_44_GPIO_AL_COMMON_CONFIG = 43,
        FUSA_RGN_44_IOMUX_CONFIG        = 44,
        FUSA_RGN_44_TOP_REGS_CONFIG     = 45,
        FUSA_RGN_44_CSI_SNK_CONFIG      = 46,
        FUSA_RGN_44_SPI_ADAPT_H_COMMON_CONFIG = 47,
        FUSA_RGN_44_SAFETY_CTRL         = 48,
    }

    /// <summary>
    /// Mirrors C-SDK va70xx_fusa_sm_7031_e.
    /// </summary>
    public enum CyletraFusaSm7031E : byte
    {
        /// <summary>
        /// Values 0 to 15 follow the same order as the first sixteen members of
        /// CyletraFusaRegionBit7031E, so a cast between the two enums keeps the number. The two
        /// lists part at 16, where this enum ends with CONTROLLER and the region enum continues.
        /// </summary>
        FUSA_SM_7031_SYS_CLK_MON      = 0,
        FUSA_SM_7031_ACMP0_UNUSED     = 1,
        FUSA_SM_7031_ACMP1_UNUSED     = 2,
        FUSA_SM_7031_GPIO_ONE_CH      = 3,
        FUSA_SM_7031_VOLTAGE_MON      = 4,
        FUSA_SM_7031_TEMP_SENSOR      = 5,
        FUSA_SM_7031_IRAM_UNUSED      = 6,
        FUSA_SM_7031_DRAM_UNUSED      = 7,
        FUSA_SM_7031_PLL_LOCK         = 8,
        FUSA_SM_7031_RCLK             = 9,
        FUSA_SM_7031_CSI              = 10,
        FUSA_SM_7031_GPIO_DUP         = 11,
        FUSA_SM_7031_I2C_MSTR         = 12,
        FUSA_SM_7031_RCLK_PLL_LOCK    = 13,
        FUSA_SM_7031_RCLK_CLK_MON     = 14,
        FUSA_SM_7031_SPI              = 15,
        FUSA_SM_7031_CONTROLLER       = 16,
    }

    /// <summary>
    /// Mirrors C-SDK va70xx_fusa_sm_7044_e.
    /// </summary>
    public enum CyletraFusaSm7044E : byte
    {
        /// <summary>
        /// As with 7031, values 0 to 25 follow the order of CyletraFusaRegionBit7044E's first
        /// twenty-six members. This enum ends at 26 with CONTROLLER, while the region enum goes on
        /// to 48.
        /// </summary>
        FUSA_SM_7044_REF_CLK_MON      = 0,
        FUSA_SM_7044_SYS_CLK_MON      = 1,
        FUSA_SM_7044_VOLTAGE_MON      = 2,
        FUSA_SM_7044_TEMP_SENSOR      = 3,
        FUSA_SM_7044_IRAM_UNUSED      = 4,
        FUSA_SM_7044_DRAM_UNUSED      = 5,
        FUSA_SM_7044_I2C0             = 6,
        FUSA_SM_7044_I2C1             = 7,
        FUSA_SM_7044_I2C2             = 8,
        FUSA_SM_7044_I2C3             = 9,
        FUSA_SM_7044_GPIO0            = 10,
        FUSA_SM_7044_GPIO1            = 11,
        FUSA_SM_7044_GPIO2            = 12,
        FUSA_SM_7044_GPIO3            = 13,
        FUSA_SM_7044_CLK_ADAPT0       = 14,
        FUSA_SM_7044_CLK_ADAPT1       = 15,
        FUSA_SM_7044_CLK_ADAPT2       = 16,
        FUSA_SM_7044_CLK_ADAPT3       = 17,
        FUSA_SM_7044_CSI_SNK          = 18,
        FUSA_SM_7044_CSI_SRC          = 19,
        FUSA_SM_7044_ACMP0_UNUSED     = 20,
        FUSA_SM_7044_ACMP1_UNUSED     = 21,
        FUSA_SM_7044_CLK_COMMON       = 22,
        FUSA_SM_7044_GPIO_DUP         = 23,
        FUSA_SM_7044_AFE_PLL_LOCK     = 24,
        FUSA_SM_7044_SPI              = 25,
        FUSA_SM_7044_CONTROLLER       = 26,
    }

    /// <summary>
    /// Processor ID enum, matching C-SDK proc_id_t.
    /// </summary>
    public enum CyletraProcIdEnum : byte
    {
        /// <summary>
        /// Only PROC_NONE has an explicit value, and the next members count up implicitly. That
        /// makes PROC_VA7044 1, PROC_VA7031_0 to PROC_VA7031_3 2 to 5, and PROC_FUSA 6.
        /// </summary>
        PROC_NONE = 0,
        /// <summary>
        /// Inserting a member here would shift every later implicit value, and the aliases that
        /// copy those members would shift with them.
        /// </summary>
        PROC_VA7044,
        PROC_VA7031_0,
        PROC_VA7031_1,
        PROC_VA7031_2,
        PROC_VA7031_3,
        PROC_FUSA,

        // Other spellings used by Privito.Discovering.
        CyletraProcId_va7044App = PROC_VA7044,
        CyletraProcId_va7031App0 = PROC_VA7031_0,
        CyletraProcId_va7031App1 = PROC_VA7031_1,
        CyletraProcId_va7031App2 = PROC_VA7031_2,
        CyletraProcId_va7031App3 = PROC_VA7031_3,
        CyletraProcId_aphyFusa = PROC_FUSA,

        // Other spellings used by ValUE: the host app runs on the VA7044.
        Host = PROC_VA7044,
        /// <summary>
        /// Host equals PROC_VA7044 (1), and FuSa, Fusa and MlSoraFusaController all equal PROC_FUSA
        /// (6). FuSa and Fusa differ only in case and are still two distinct names.
        /// </summary>
        FuSa = PROC_FUSA,
        Fusa = PROC_FUSA,
        /// <summary>
        /// A new member added after this alias without an initializer would take this alias's value
        /// plus one, which is 7.
        /// </summary>
        MlSoraFusaController = PROC_FUSA,
    }

    /// <summary>
    /// Matches C-SDK va70xx_snk_vpg_config_s_backward.
    /// </summary>
    public struct CyletraSnkVpgConfig_Backward
    {
        /// <summary>
        /// Without an explicit StructLayout the struct still lays out sequentially. Three bytes
        /// come first, then one padding byte so that vpg_hline_time starts on a 2-byte boundary at
        /// offset 4, then four ushorts: 12 bytes in all when marshaled.
        /// </summary>
        public byte idALL;
        public byte vpg_vc_vcx;
        public byte vpg_orientation;
        public ushort vpg_hline_time;
        public ushort vpg_vfp_lines;
        public ushort vpg_pkt_size;
        public ushort vpg_bk_lines;
    }

    /// <summary>
    /// Matches C-SDK va70xx_version struct.
    /// MAX_STRING_LEN = 32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CyletraVersion
    {
        /// <summary>
        /// With no CharSet given, ByValTStr uses the default ANSI set, so each field is a 32-byte
        /// inline buffer and the struct marshals to 128 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string appVer;

        /// <summary>
        /// ByValTStr keeps one slot for the terminating null, so at most 31 characters survive;
        /// longer strings are truncated when marshaled to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string libVer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string drvVer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string fwVer;
    }

    /// <summary>
    /// Matches C-SDK va70xx_version_type_t.
    /// </summary>
    public enum CyletraVersionTypeEnum : byte
    {
        /// <summary>
        /// ALL_VERSIONS is 0. APP to FW take 1 to 4 in the same order as CyletraVersion's fields:
        /// app, lib, drv, fw.
        /// </summary>
        ALL_VERSIONS = 0,
        APP_VERSION,
        LIB_VERSION,
        DRV_VERSION,
        FW_VERSION,
        /// <summary>
        /// MAX_VERSION, 5, is one past the last type and serves only as a bound.
        /// </summary>
        MAX_VERSION,
    }
}
