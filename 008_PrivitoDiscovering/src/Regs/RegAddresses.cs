/*
 * Names the 32-bit register addresses for several device families, with names marking the family
 * and, for many entries, a TX or RX side. Per-channel and per-controller groups sit at fixed
 * offsets from one another, so one address follows from another by simple arithmetic. Some names
 * share one value, which matters wherever a value is mapped back to a name.
 */
namespace Privito.Discovering.Regs
{
    /// <summary>
    /// The uint backing is needed because every value is 0x80000000 or above, which an int can't
    /// hold without an unchecked cast; (uint)RegAddresses.EDID yields the raw address 0x96000000.
    /// </summary>
    public enum RegAddresses : uint
    {
        BND_CFG = 0x80000000,
        EFUSE = 0x83000330,
        /// <summary>
        /// EFUSE_VA70XX and SUB_PRODUCT_TYPE_VS3K both equal 0x80001000. The two compare equal,
        /// ToString on either may return either name, and a switch can't list both as case labels.
        /// </summary>
        EFUSE_VA70XX = 0x80001000,
        FIRMWARE_INFO_AYALON = 0x800003C4,
        FIRMWARE_INFO_DAN_TX = 0x80000404,
        FIRMWARE_INFO_DAN_RX = 0x80000294,
        FIRMWARE_INFO_VA70XX = 0x80000F44,
        FIRMWARE_INFO_EX_VA7044 = 0x9004002C,
        FIRMWARE_INFO_EX_VA7031 = 0x9001002C,
        CONFIG_BUS = 0x8000000C,
        SUB_PRODUCT_TYPE_VS3K = 0x80001000,
        EDID = 0x96000000,
        RESET_COUNT_AYALON_TX = 0x9000011C,
        RESET_COUNT_AYALON_RX = 0x9000007C,
        GPIO_AYALON_TX = 0x80000090,
        GPIO_AYALON_RX = 0x80000074,
        HPD_AYALON_TX = 0x80000114,
        /// <summary>
        /// HPD_AYALON_RX and TMDS_SPEED_AYALON_RX share 0x80000084, so one register read serves
        /// both names.
        /// </summary>
        HPD_AYALON_RX = 0x80000084,
        TMDS_SPEED_AYALON_TX = 0x8000010C,
        TMDS_SPEED_AYALON_RX = 0x80000084,
        TMDS_SPEED_DAN_TX = 0x80000138,
        TMDS_SPEED_DAN_RX = 0x800000F8,
        TMDS_SPEED_VS3K_TX = 0x9008169C,
        TMDS_SPEED_VS3K_RX = 0x9009FA4C,
        EEPROM_DATA_READ_AYALON_TX = 0x8000005C,
        EEPROM_DATA_READ_AYALON_RX = 0x80000050,
        /// <summary>
        /// The DAN EEPROM read and write addresses equal their Ayalon counterparts on each side,
        /// 0x8000005C and 0x80000050 for reads and 0x80000058 and 0x8000004C for writes. Only
        /// Ayalon has status entries.
        /// </summary>
        EEPROM_DATA_READ_DAN_TX = 0x8000005C,
        EEPROM_DATA_READ_DAN_RX = 0x80000050,
        EEPROM_DATA_WRITE_AYALON_TX = 0x80000058,
        EEPROM_DATA_WRITE_AYALON_RX = 0x8000004C,
        EEPROM_DATA_WRITE_DAN_TX = 0x80000058,
        EEPROM_DATA_WRITE_DAN_RX = 0x8000004C,
        EEPROM_STATUS_AYALON_TX = 0x80000054,
        EEPROM_STATUS_AYALON_RX = 0x80000048,
        /// <summary>
        /// The maps are 4 bytes apart, and the ALL1 group sits 0x1000 above ALL0. For example,
        /// ALL1_VCMAP3 = 0xC0081000 + 0x1000 + 3*4 = 0xC008200C.
        /// </summary>
        ALL0_VCMAP0 = 0xC0081000,
        ALL0_VCMAP1 = 0xC0081004,
        ALL0_VCMAP2 = 0xC0081008,
        ALL0_VCMAP3 = 0xC008100C,
        ALL0_VCMAP4 = 0xC0081010,
        ALL0_VCMAP5 = 0xC0081014,
        ALL1_VCMAP0 = 0xC0082000,
        ALL1_VCMAP1 = 0xC0082004,
        ALL1_VCMAP2 = 0xC0082008,
        ALL1_VCMAP3 = 0xC008200C,
        ALL1_VCMAP4 = 0xC0082010,
        ALL1_VCMAP5 = 0xC0082014,
        /// <summary>
        /// VA70XX channel blocks are 0x800 apart, so CHn = CH0 + n*0x800. For example,
        /// CH2_LINKGEAR_VA70XX = 0x90059004 + 2*0x800 = 0x9005A004, and every CH0..CH3 group below
        /// follows the same stride.
        /// </summary>
        CH0_LINKGEAR_VA70XX = 0x90059004,
        CH1_LINKGEAR_VA70XX = 0x90059804,
        CH2_LINKGEAR_VA70XX = 0x9005A004,
        CH3_LINKGEAR_VA70XX = 0x9005A804,
        CH0_LINKSTATUS_VA70XX = 0x90059010,
        CH1_LINKSTATUS_VA70XX = 0x90059810,
        CH2_LINKSTATUS_VA70XX = 0x9005A010,
        CH3_LINKSTATUS_VA70XX = 0x9005A810,
        CH0_LINKQUALITY_VA70XX = 0x90059014,
        CH1_LINKQUALITY_VA70XX = 0x90059814,
        CH2_LINKQUALITY_VA70XX = 0x9005A014,
        CH3_LINKQUALITY_VA70XX = 0x9005A814,
        CH0_DSP_STAT_2_VA70XX = 0x900591B0,
        CH1_DSP_STAT_2_VA70XX = 0x900599B0,
        CH2_DSP_STAT_2_VA70XX = 0x9005A1B0,
        CH3_DSP_STAT_2_VA70XX = 0x9005A9B0,
        CH0_BIST_CTRL_VA70XX = 0x900591F8,
        CH1_BIST_CTRL_VA70XX = 0x900599F8,
        CH2_BIST_CTRL_VA70XX = 0x9005A1F8,
        CH3_BIST_CTRL_VA70XX = 0x9005A9F8,
        CH0_BIST_EXT_CTRL_VA70XX = 0x900591E0,
        CH1_BIST_EXT_CTRL_VA70XX = 0x900599E0,
        CH2_BIST_EXT_CTRL_VA70XX = 0x9005A1E0,
        CH3_BIST_EXT_CTRL_VA70XX = 0x9005A9E0,
        CH0_BIST_CTRL2_VA70XX = 0x900591FC,
        CH1_BIST_CTRL2_VA70XX = 0x900599FC,
        CH2_BIST_CTRL2_VA70XX = 0x9005A1FC,
        CH3_BIST_CTRL2_VA70XX = 0x9005A9FC,
        CH0_BIST_PER_PKT_THR_L_VA70XX = 0x9005920C,
        CH1_BIST_PER_PKT_THR_L_VA70XX = 0x90059A0C,
        CH2_BIST_PER_PKT_THR_L_VA70XX = 0x9005A20C,
        CH3_BIST_PER_PKT_THR_L_VA70XX = 0x9005AA0C,
        CH0_BIST_PER_PKT_THR_H_VA70XX = 0x90059210,
        CH1_BIST_PER_PKT_THR_H_VA70XX = 0x90059A10,
        CH2_BIST_PER_PKT_THR_H_VA70XX = 0x9005A210,
        CH3_BIST_PER_PKT_THR_H_VA70XX = 0x9005AA10,
        CH0_BIST_BER_PKT_THR_L_VA70XX = 0x90059214,
        CH1_BIST_BER_PKT_THR_L_VA70XX = 0x90059A14,
        CH2_BIST_BER_PKT_THR_L_VA70XX = 0x9005A214,
        CH3_BIST_BER_PKT_THR_L_VA70XX = 0x9005AA14,
        CH0_BIST_BER_PKT_THR_H_VA70XX = 0x90059218,
        CH1_BIST_BER_PKT_THR_H_VA70XX = 0x90059A18,
        CH2_BIST_BER_PKT_THR_H_VA70XX = 0x9005A218,
        CH3_BIST_BER_PKT_THR_H_VA70XX = 0x9005AA18,
        /// <summary>
        /// BIST_RATE lies at block offset 0x204, below the threshold registers at 0x20C to 0x218,
        /// even though it is listed after them.
        /// </summary>
        CH0_BIST_RATE_VA70XX = 0x90059204,
        CH1_BIST_RATE_VA70XX = 0x90059A04,
        CH2_BIST_RATE_VA70XX = 0x9005A204,
        CH3_BIST_RATE_VA70XX = 0x9005AA04,
        /// <summary>
        /// These VA7044 channel blocks have no single stride: CH0 to CH1 is 0x50000, while CH1 to
        /// CH2 and CH2 to CH3 are 0x20000 each. A channel address can't be found by multiplying a
        /// channel index.
        /// </summary>
        CH0_I2C_SLV_MAP_REG_0_VA7044 = 0x900110F0,
        CH1_I2C_SLV_MAP_REG_0_VA7044 = 0x900610F0,
        CH2_I2C_SLV_MAP_REG_0_VA7044 = 0x900810F0,
        CH3_I2C_SLV_MAP_REG_0_VA7044 = 0x900A10F0,
        CH0_I2C_SLV_DDC_SNK_REG1_VA7044 = 0x90011000,
        CH1_I2C_SLV_DDC_SNK_REG1_VA7044 = 0x90061000,
        CH2_I2C_SLV_DDC_SNK_REG1_VA7044 = 0x90081000,
        CH3_I2C_SLV_DDC_SNK_REG1_VA7044 = 0x900A1000,
        /// <summary>
        /// Each C1 register is the C0 address plus 0x10000. For example, 0xC0090088 + 0x10000 =
        /// 0xC00A0088.
        /// </summary>
        A_C0_VPG_MODE_CFG_REG_VA70XX = 0xC0090088,
        A_C1_VPG_MODE_CFG_REG_VA70XX = 0xC00A0088,
        A_C0_VPG_PKT_SIZE_REG_VA70XX = 0xC0090090,
        A_C1_VPG_PKT_SIZE_REG_VA70XX = 0xC00A0090,
        A_C0_VPG_ACT_LINES_REG_VA70XX = 0xC00900AC,
        A_C1_VPG_ACT_LINES_REG_VA70XX = 0xC00A00AC,
        A_C0_VPG_PKT_CFG_REG_VA70XX = 0xC009008C,
        A_C1_VPG_PKT_CFG_REG_VA70XX = 0xC00A008C,
        A_C0_VPG_VSA_LINES_REG_VA70XX = 0xC00900A0,
        A_C1_VPG_VSA_LINES_REG_VA70XX = 0xC00A00A0,
        A_C0_VPG_VFP_LINES_REG_VA70XX = 0xC00900A8,
        A_C1_VPG_VFP_LINES_REG_VA70XX = 0xC00A00A8,
        A_C0_VPG_HBP_TIME_REG_VA70XX = 0xC0090098,
        A_C1_VPG_HBP_TIME_REG_VA70XX = 0xC00A0098,
        A_C0_VPG_HLINE_TIME_REG_VA70XX = 0xC009009C,
        A_C1_VPG_HLINE_TIME_REG_VA70XX = 0xC00A009C,
        A_C0_VPG_HSA_TIME_REG_VA70XX = 0xC0090094,
        A_C1_VPG_HSA_TIME_REG_VA70XX = 0xC00A0094,
        A_C0_VPG_VBP_LINES_REG_VA70XX = 0xC00900A4,
        A_C1_VPG_VBP_LINES_REG_VA70XX = 0xC00A00A4,
        A_C0_VPG_MAX_FRAME_NUM_REG_VA70XX = 0xC00900B0,
        A_C1_VPG_MAX_FRAME_NUM_REG_VA70XX = 0xC00A00B0,
        A_C0_VPG_BK_LINES_REG_VA70XX = 0xC00900BC,
        A_C1_VPG_BK_LINES_REG_VA70XX = 0xC00A00BC,
        PPI_PG_CONFIG_REG_VA70XX = 0xC0029068,
        PPI_PG_PATTERN_VRES_REG_VA70XX = 0xC0029060,
        PPI_PG_PATTERN_HRES_REG_VA70XX = 0xC0029064,
        /// <summary>
        /// SOFTWARE_REG_8 is 0x20 above SOFTWARE_REG_0, which is 8 * 4 bytes. That spacing matches
        /// 4-byte registers indexed by their number.
        /// </summary>
        SOFTWARE_REG_0_VA70XX = 0x80000F0C,
        SOFTWARE_REG_8_VA70XX = 0x80000F2C,
        SW_INIT_SRC1_REG = 0x90004004,
        SW_INT_STAT0_REG = 0x90004020,
        RESET_CONFIGURATION_BUS = 0x80000154
    }
}
