using System;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// These are one-byte state codes exchanged with the firmware; CSI_STATE_UNDEFINED is 4 and is
    /// not a real state.
    /// </summary>
    public enum CsiStateEnum : byte
    { CSI_STATE_RESET = 0, CSI_STATE_ENABLE = 1, CSI_STATE_DISABLE = 2, CSI_STATE_OUT_OF_RESET = 3, CSI_STATE_UNDEFINED = 4,
      // ValUE's names: a port is configured while disabled and runs while enabled.
      Configuration = CSI_STATE_DISABLE, Running = CSI_STATE_ENABLE,
      // A port whose state is not known shows as Unconfigured.
      Enable = CSI_STATE_ENABLE, Unconfigured = CSI_STATE_UNDEFINED }

    /// <summary>
    /// This is a flags type whose members overlap across chip families, so ToString and HasFlag may
    /// report 7044 names for a 7031 value, and the reverse.
    /// </summary>
    [System.FlagsAttribute]
    public enum FusaAgentsBitmaskEnum : int
    {
        // 7044 bitmasks (bits 0 to 26):
        FUSA_AGENTS_NONE = 0
        ,FUSA_AGENTS_7044_ALL = 0b00000000_01_11_11_11_11_11_11_11_11_11_11_11_11_11         // 27 bits

        // Fatal : Permanent faults, if failed - Then fatal (motivation is to stay always at Decentralized mode, if failed in the past - stay there forever, unless clearing mask & reset)
        , FUSA_AGENTS_7044_ANALOG_REF_CLK_MON = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_00_00_01        // Common analog 22.05.12 - all agents
        , FUSA_AGENTS_7044_ANALOG_SYS_CLK_MON = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_00_00_10         // Common analog 22.05.02 - all agents
        , FUSA_AGENTS_7044_ANALOG_VOLTAGE_MON = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_00_01_00         // Common analog 22.05.11 - all agents
        , FUSA_AGENTS_7044_ANALOG_TEMP_SENSOR = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_00_10_00         // Common analog 22.00.02 - all agents

        , FUSA_AGENTS_7044_IRAM_UNUSED               = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_01_00_00        // Un-used memory data integrity check
        , FUSA_AGENTS_7044_DRAM_UNUSED               = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_10_00_00        // Un-used memory data integrity check

        , FUSA_AGENTS_7044_I2C0                      = 0b00000000_00_00_00_00_00_00_00_00_00_00_01_00_00_00        // 22.16.01 - all agents
        , FUSA_AGENTS_7044_REMOTE_I2C1               = 0b00000000_00_00_00_00_00_00_00_00_00_00_10_00_00_00        // 22.16.02 - all agents
        , FUSA_AGENTS_7044_REMOTE_I2C2               = 0b00000000_00_00_00_00_00_00_00_00_00_01_00_00_00_00        // 22.16.03 - all agents
        , FUSA_AGENTS_7044_REMOTE_I2C3               = 0b00000000_00_00_00_00_00_00_00_00_00_10_00_00_00_00        // 22.16.04 - all agents
        , FUSA_AGENTS_7044_GPIO0                     = 0b00000000_00_00_00_00_00_00_00_00_01_00_00_00_00_00        // 22.20.01 - all agents
        , FUSA_AGENTS_7044_REMOTE_GPIO1              = 0b00000000_00_00_00_00_00_00_00_00_10_00_00_00_00_00        // 22.20.02 - all agents
        , FUSA_AGENTS_7044_REMOTE_GPIO2              = 0b00000000_00_00_00_00_00_00_00_01_00_00_00_00_00_00        // 22.20.03 - all agents
        , FUSA_AGENTS_7044_REMOTE_GPIO3              = 0b00000000_00_00_00_00_00_00_00_10_00_00_00_00_00_00        // 22.20.04 - all agents

        , FUSA_AGENTS_7044_CLK_ADAPT0                = 0b00000000_00_00_00_00_00_00_01_00_00_00_00_00_00_00        // 22.21.01 - all agents
        , FUSA_AGENTS_7044_REMOTE_CLK_ADAPT1         = 0b00000000_00_00_00_00_00_00_10_00_00_00_00_00_00_00        // 22.21.02 - all agents
        , FUSA_AGENTS_7044_REMOTE_CLK_ADAPT2         = 0b00000000_00_00_00_00_00_01_00_00_00_00_00_00_00_00        // 22.21.03 - all agents
        , FUSA_AGENTS_7044_REMOTE_CLK_ADAPT3         = 0b00000000_00_00_00_00_00_10_00_00_00_00_00_00_00_00        // 22.21.04 - all agents

        , FUSA_AGENTS_7044_CSI_SNK                   = 0b00000000_00_00_00_00_01_00_00_00_00_00_00_00_00_00        // 22.40.31 - Fatal: (with multiple possible sub-units / fault causes)
        , FUSA_AGENTS_7044_CSI_SRC                   = 0b00000000_00_00_00_00_10_00_00_00_00_00_00_00_00_00        // 22.40.32 - Fatal: (with multiple possible sub-units / fault causes)

        , FUSA_AGENTS_7044_ACMP0_UNUSED              = 0b00000000_00_00_00_01_00_00_00_00_00_00_00_00_00_00        // MC register compare unused mode
        , FUSA_AGENTS_7044_ACMP1_UNUSED              = 0b00000000_00_00_00_10_00_00_00_00_00_00_00_00_00_00        // MC register compare unused mode

        // Section 1, continues ...
        , FUSA_AGENTS_7044_CLK_COMMON                = 0b00000000_00_00_01_00_00_00_00_00_00_00_00_00_00_00        // 22.06.12 Common ref & sys
        , FUSA_AGENTS_7044_GPIO_DUP                  = 0b00000000_00_00_10_00_00_00_00_00_00_00_00_00_00_00        // 22.22.01 Duplicate GPIOs checks, specified in SRS
        , FUSA_AGENTS_7044_AFE_PLL_LOCK              = 0b00000000_00_01_00_00_00_00_00_00_00_00_00_00_00_00        // AFE / RCLK PLLLocked Check Test (Outside 22.33.xx)
        , FUSA_AGENTS_7044_SPI                       = 0b00000000_00_10_00_00_00_00_00_00_00_00_00_00_00_00        // 22.25.02 SPI
        , FUSA_AGENTS_7044_CONTROLLER                = 0b00000000_01_00_00_00_00_00_00_00_00_00_00_00_00_00        // 22.26.01

        // 7031 bitmasks (bits 0 to 16):
        , FUSA_AGENTS_7031_ALL                       = 0b00000000_00_00_00_00_00_01_11_11_11_11_11_11_11_11        // 17 bits
        , FUSA_AGENTS_7031_SYS_CLK_MON               = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_00_00_01
        , FUSA_AGENTS_7031_ACMP0_UNUSED              = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_00_00_10
        , FUSA_AGENTS_7031_ACMP1_UNUSED              = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_00_01_00
        , FUSA_AGENTS_7031_GPIO_ONE_CH               = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_00_10_00
        , FUSA_AGENTS_7031_VOLTAGE_MON               = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_01_00_00
        , FUSA_AGENTS_7031_TEMP_SENSOR               = 0b00000000_00_00_00_00_00_00_00_00_00_00_00_10_00_00
        , FUSA_AGENTS_7031_PARITY_IRAM_UNUSED        = 0b00000000_00_00_00_00_00_00_00_00_00_00_01_00_00_00
        , FUSA_AGENTS_7031_PARITY_DRAM_UNUSED        = 0b00000000_00_00_00_00_00_00_00_00_00_00_10_00_00_00
        , FUSA_AGENTS_7031_PLL_LOCK                  = 0b00000000_00_00_00_00_00_00_00_00_00_01_00_00_00_00
        , FUSA_AGENTS_7031_RCLK                      = 0b00000000_00_00_00_00_00_00_00_00_00_10_00_00_00_00
        , FUSA_AGENTS_7031_CSI                       = 0b00000000_00_00_00_00_00_00_00_00_01_00_00_00_00_00
        , FUSA_AGENTS_7031_GPIO_DUP                  = 0b00000000_00_00_00_00_00_00_00_00_10_00_00_00_00_00
        , FUSA_AGENTS_7031_I2C_MSTR                  = 0b00000000_00_00_00_00_00_00_00_01_00_00_00_00_00_00
        , FUSA_AGENTS_7031_RCLK_PLL_LOCK             = 0b00000000_00_00_00_00_00_00_00_10_00_00_00_00_00_00
        , FUSA_AGENTS_7031_RCLK_CLK_MON              = 0b00000000_00_00_00_00_00_00_01_00_00_00_00_00_00_00
        , FUSA_AGENTS_7031_SPI                       = 0b00000000_00_00_00_00_00_00_10_00_00_00_00_00_00_00
        , FUSA_AGENTS_7031_CONTROLLER                = 0b00000000_00_00_00_00_00_01_00_00_00_00_00_00_00_00
    }

    public enum FusaSwEventTypeEnum : byte
    {
        /// <summary>
        /// The values are implicit, numbered 0 to 8, with SAFETY_EVT_MAX as the count; inserting a
        /// member shifts every later value on the wire.
        /// </summary>
        SAFETY_EVT_HW_GPIO, SAFETY_EVT_VOLT_MON_CRC, SAFETY_EVT_TEMP_MON_CRC, SAFETY_EVT_CSI_PHY_PAR, SAFETY_EVT_ACMP_MC_R, SAFETY_EVT_ACMP_MC_W, SAFETY_EVT_ACMP_CRC_R, SAFETY_EVT_ACMP_CRC_W, SAFETY_EVT_READ_ERROR, SAFETY_EVT_MAX
    }

    public enum MNG_NOTIFICATION_ID_Enum : byte
    {
        WAIT_FOR_HOST_ID = 0,
        FW_INIT_DONE_ID = 1,
        FW_ERROR_ID = 2,
        FW_RX_FIFO_ERROR = 3,
        FW_TX_FIFO_ERROR = 4,
        FW_REF_CLOCK_TEST_FAILED = 5,
        FW_LOAD_FAIL_IMAGE_HEADER = 6,
        FW_LOAD_FAIL_EEPROM_HEADER = 7,
        FW_LOAD_FAIL_ACTIVE_HEADER = 8,
        FW_LOAD_FAIL_NO_VALID_FW = 9,
        FW_LOAD_FAIL_SHA_VERIFY = 10,
        FW_LOAD_FAIL_ROM_HEADER = 11,
        FW_LOAD_FAIL_EFUSE_NOT_READY = 12,
        FW_LOAD_FAIL_I2C_MASTER = 13,
        FW_LOAD_FAIL_PRODUCTION_NO_EEPROM = 14,
        FW_LOAD_FAIL_IRAM_LOAD_ERROR = 15,
        HW_REG_WR_FAILED = 16,
        /// <summary>
        /// This is one past the last real notification, 16, so it can serve as a count or bound;
        /// any new notification has to go before it, with this value raised to match.
        /// </summary>
        MAX_MNG_NOTIFICATION_ID = 17,

        // Spellings of ValUE's notification handling; a device that aborts has no id above, so it
        // takes one past the bound.
        MSG_DEVICE_BOOTED = FW_INIT_DONE_ID,
        MSG_FW_ERROR = FW_ERROR_ID,
        MSG_DEVICE_ABORTED = 18,
    }

    public enum CsiVcInputPortEnum : byte
    {
        CSI_VC_LOCAL_PORT = 0,
        CSI_VC_APHY0_PORT = 1,
        CSI_VC_APHY1_PORT = 2,
        CSI_VC_APHY2_PORT = 3,
        CSI_VC_APHY3_PORT = 4,
        /// <summary>
        /// This is the count of real ports, 0 to 4, used as a bound; CSI_VC_NO_PORT is 7, not 5 or
        /// 6, and marks a route with no input port.
        /// </summary>
        CSI_VC_MAX_PORTS = 5,
        CSI_VC_NO_PORT = 7
    }

    [System.FlagsAttribute]
    public enum MsioNotifyBitmaskEnum : int
    {
        MSIO_BITMASK_TX_FIFO_UNDERFLOW = 1 << 0,
        MSIO_BITMASK_TX_FIFO_OVERFLOW = 1 << 1,
        MSIO_BITMASK_RX_FIFO_UNDERFLOW = 1 << 2,
        MSIO_BITMASK_RX_FIFO_OVERFLOW = 1 << 3,
        MSIO_BITMASK_VALIDOWN_INT = 1 << 4,
        MSIO_BITMASK_APKT_PARSE_ERROR = 1 << 5,
        MSIO_BITMASK_MSIO_DATA_UPDATE = 1 << 6,
        MSIO_BITMASK_TS_ERR = 1 << 7,
        /// <summary>
        /// Bits 8 to 23 carry one data flag per MSIO channel 0 to 15, so the flag for channel n is
        /// 1 &lt;&lt; (8 + n).
        /// </summary>
        MSIO_BITMASK_MSIO_DATA_0 = 1 << 8,
        MSIO_BITMASK_MSIO_DATA_1 = 1 << 9,
        MSIO_BITMASK_MSIO_DATA_2 = 1 << 10,
        MSIO_BITMASK_MSIO_DATA_3 = 1 << 11,
        MSIO_BITMASK_MSIO_DATA_4 = 1 << 12,
        MSIO_BITMASK_MSIO_DATA_5 = 1 << 13,
        MSIO_BITMASK_MSIO_DATA_6 = 1 << 14,
        MSIO_BITMASK_MSIO_DATA_7 = 1 << 15,
        MSIO_BITMASK_MSIO_DATA_8 = 1 << 16,
        MSIO_BITMASK_MSIO_DATA_9 = 1 << 17,
        MSIO_BITMASK_MSIO_DATA_10 = 1 << 18,
        MSIO_BITMASK_MSIO_DATA_11 = 1 << 19,
        MSIO_BITMASK_MSIO_DATA_12 = 1 << 20,
        MSIO_BITMASK_MSIO_DATA_13 = 1 << 21,
        MSIO_BITMASK_MSIO_DATA_14 = 1 << 22,
        MSIO_BITMASK_MSIO_DATA_15 = 1 << 23
    }

    public enum MsioRxRoutingSourceEnum : byte
    {
        MSIO_GPIO_SOURCE_INPUT = 0,
        MSIO_SW_REG_INPUT = 1,
        MSIO_PWM_SOURCE = 2,
        MSIO_NONE_SOURCE_INPUT = 3,
        msio_rx_pin_master_cpu = 4,
        msio_rx_pin_master_d2m = 5
    }

    /// <summary>
    /// This struct has no StructLayout attribute, but structs default to sequential layout; each
    /// array has to hold exactly 8 elements before marshalling or the marshaller rejects it.
    /// </summary>
    public struct MsioRxRoutingTable
    {
        /// <summary>
        /// One entry is kept per routed channel, and the same index in selSourceArr and
        /// sourceIndexArr describes that channel.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] isRoutedChannelArr;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] selSourceArr;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] sourceIndexArr;
    }

    public enum DtNodeId : byte
    {
        DT_MNG_NODE_ID = 0,
        DT_APHY_PORT_NODE_ID = 1,
        DT_CSI_SNK_IF_NODE_ID = 2,
        DT_CSI_SRC_IF_NODE_ID = 3,
        DT_GPIO_IF_NODE_ID = 4,
        DT_PWM_IF_NODE_ID = 5,
        DT_RCLK_INPUT_IF_NODE_ID = 6,
        DT_RCLK_OUTPUT_IF_NODE_ID = 7,
        DT_PAD_IF_NODE_ID = 8,
        DT_SPI_SLV_IF_NODE_ID = 9,
        DT_SPI_MSTR_IF_NODE_ID = 10,
        /// <summary>
        /// This count of node IDs, 0 to 10, has to stay last and be kept in step with the entries
        /// above it.
        /// </summary>
        DT_MAX_NODE_ID = 11
    }

    /// <summary>
    /// The codes are grouped into numeric ranges by area, and gaps between groups are left unused;
    /// a new code has to go inside its area's range and must not reuse a value already held there.
    /// </summary>
    public enum HostCmdEnum : ushort// HostCommandsIdEnum
    {
        HOST_CLT_READY_CMD = 0x00,
        HOST_CHANGE_STATE_CMD = 0x01,
        HOST_READ_VERSION_CMD = 0x02,
        HOST_REGISTER_EVENT_CMD = 0x03,
        HOST_DEV_FIFO_INIT_CMD = 0x04,
        HOST_FW_PROG_INIT_I2C_CMD = 0x05,
        HOST_FW_PROG_NEXT_CMD = 0x06,
        HOST_FW_PROG_END_CMD = 0x07,
        HOST_CLIENT_CLOSE_CMD = 0x08,
        HOST_GET_STATES_CMD = 0x09,
        HOST_GET_EVENTS_REG_CMD = 0x0A,
        HOST_CTRL_REGISTER_CMD = 0x0B,
        HOST_SET_MAX_LOG_SIZE = 0x0C,
        HOST_OVERRIDE_BOOTSTRAPS = 0x0D,
        /// <summary>
        /// This value stays reserved even though it is unused, so the numbering of the other codes
        /// does not shift.
        /// </summary>
        HOST_FW_PROG_INIT_SPI_CMD = 0x0E, // Deprecated! Do not remove, kept for backwards compatibility
        /// <summary>
        /// 0x0F is not assigned; the control commands end below 0x10 and the register-access
        /// commands start here.
        /// </summary>
        HOST_READ_REGISTER = 0x10, //end of ControlMsgCommand IDs, start of RegisterAccessMsgCommand IDs
        HOST_WRITE_REGISTER = 0x11,
        // The RIF register commands' names for the two above.
        RIF_REG_READ = HOST_READ_REGISTER,
        RIF_REG_WRITE = HOST_WRITE_REGISTER,

        HOST_READ_FIFO = 0x12,
        HOST_WRITE_FIFO = 0x13,

        HOST_READ_ACMD = 0x14,
        HOST_WRITE_ACMD = 0x15,
        HOST_GET_ACMP_MODE = 0x16,
        HOST_GET_TOPOLOGY = 0x17,//end of RegisterAccessMsgCommand IDs

        HOST_NOTIFICATION_SUBSCRIBE = 0x20, //RegisterAccessMsgCommand IDs
        HOST_NOTIFICATION_UNSUBSCRIBE = 0x21,
        HOST_NOTIFICATION_CLEAR = 0x22,
        HOST_NOTIFICATION_GET_SUBSCRIBE = 0x23, //end of RegisterAccessMsgCommand IDs

        HOST_DEVICE_LOGIC_RESET = 0x28,


        // I2C Config
        HOST_I2C_CONF_RX_FILTER_MODE = 0x32,
        HOST_I2C_CONF_TX_DEVICE_TO_HOST = 0x33,
        HOST_I2C_CONF_TX_MCAST_ADDRESS_NEAR_END = 0x34,
        HOST_I2C_CONF_TX_MCAST_ADDRESS_FAR_END = 0x35,
        HOST_I2C_CONF_TX_LOGICAL_ADDRESS_NEAR_END = 0x36,
        HOST_I2C_CLEAR_TX_LOGICAL_ADDRESS_NEAR_END = 0x37,
        HOST_I2C_GET_TX_LOGICAL_ADDRESS_NEAR_END = 0x38,
        HOST_I2C_SET_M_BIT_RATE = 0x39,
        HOST_I2C_SET_WD_TIMEOUT = 0x3A,
        HOST_I2C_SET_CHANNEL_WD_TIMEOUT = 0x3B,
        HOST_I2C_SET_TSU_DATA = 0x3C,
        HOST_I2C_MEASURE_READ_TIME = 0x3D,
        HOST_I2C_GET_CHANNEL_WD_TIMEOUT = 0x3E,
        HOST_I2C_GET_M_BIT_RATE = 0x3F,
        IPC_CSI_TO_FUSA_CONF_REQ = 0x4B,
        IPC_FUSA_TO_CSI_CONF_RES = 0x4C,

        // Dtree
        HOST_DT_GET_MNG_DATA = 0x64,
        HOST_DT_GET_CSI_SNK_DATA = 0x65,
        HOST_DT_GET_GPIO_DATA = 0x66,
        HOST_DT_GET_PWM_DATA = 0x67,
        HOST_DT_GET_RCLK_INP_DATA = 0x68,
        HOST_DT_GET_RCLK_OUT_DATA = 0x69,
        HOST_DT_GET_CSI_SRC_DATA = 0x6A,
        HOST_DT_GET_SPI_DATA = 0x6B,
        HOST_DT_GET_PORT_MNG_DATA = 0x6E,
        HOST_DT_GET_PORT_CSI_DATA = 0x6F,
        HOST_DT_GET_PORT_MSIO_DATA = 0x70,
        HOST_DT_GET_PORT_I2C_DATA = 0x71,
        HOST_DT_GET_PORT_RCLK_DATA = 0x72,
        HOST_DT_GET_PORT_DATA = 0x73,

        // Fusa
        HOST_FUSA_SET_REG_LOCKS = 0x94,
        HOST_FUSA_GET_REG_LOCKS = 0x95,
        HOST_FUSA_INIT_SAFETY = 0x96,
        HOST_FUSA_RUN_SELFTEST_SERVICES = 0x97,
        HOST_FUSA_SET_SAFETY_SERVICES = 0x98,
        HOST_FUSA_DISABLE_SAFETY = 0x99,
        HOST_FUSA_ENABLE_SAFETY = 0x9A,
        HOST_FUSA_GET_STATE = 0x9B,
        HOST_FUSA_GET_SERVICE_STATE = 0x9C,
        HOST_FUSA_MOVE_HW_TO_SW_SERVICES = 0x9D,
        HOST_FUSA_ESS_START_PERIODIC_VERIFY = 0x9E,
        HOST_FUSA_ESS_RESET = 0x9F,
        HOST_FUSA_ENABLE_CHAN = 0xA0,
        HOST_FUSA_GET_ESS_STATE = 0xA1,
        HOST_FUSA_GET_CHAN_ENABLED = 0xA2,
        HOST_FUSA_GET_HW_SERVICES = 0xA3,

        // CSI SRC
        HOST_CSI_SRC_INIT_CFG_AL = 0xC8,
        HOST_CSI_SRC_INIT_CFG_PHY = 0xC9,
        HOST_CSI_SRC_READ_PHY_PARAMS = 0xCA,
        HOST_CSI_SRC_START = 0xCB,
        HOST_CSI_SRC_SET_STATE = 0xCC,
        HOST_CSI_SRC_GET_COUNTERS = 0xCD,
        HOST_CSI_SRC_SET_TEST_MODE = 0xCE,
        HOST_CSI_SRC_GET_ERR_COUNTERS = 0xCF,
        HOST_CSI_SRC_CONFIG_PPI = 0xD0,
        HOST_CSI_SRC_START_PPI = 0xD1,
        HOST_CSI_SRC_STOP_PPI = 0xD2,
        HOST_CSI_SRC_GET_STAT_PPI = 0xD3,
        HOST_CSI_SRC_FREEZE_COUNTERS = 0xD4,
        HOST_CSI_SRC_FREEZE_ERR_COUNTERS = 0xD5,
        HOST_CSI_SRC_GET_STATE = 0xD6,
        HOST_CSI_SRC_GET_CONFIG_PPI = 0xD7,
        HOST_CSI_SRC_GET_CONV_MAPPING = 0xD8,

        // CSI SNK
        HOST_CSI_SNK_INIT_CFG_AL = 0xFA,
        HOST_CSI_SNK_INIT_CFG_PHY = 0xFB,
        HOST_CSI_SNK_READ_PHY_PARAMS = 0xFC,
        HOST_CSI_SNK_START = 0xFD,
        HOST_CSI_SNK_SET_STATE = 0xFE,
        HOST_CSI_SNK_GET_ALL_COUNTERS = 0xFF,
        HOST_CSI_SNK_GET_A2I_COUNTERS = 0x100,
        HOST_CSI_SNK_GET_ALL_ERRORS = 0x101,
        HOST_CSI_SNK_GET_A2I_ERRORS = 0x102,
        HOST_CSI_SNK_SET_TEST_MODE = 0x103,
        HOST_CSI_SNK_SET_VC_TABLE = 0x104,
        HOST_CSI_SNK_GET_VC_TABLE = 0x105,
        HOST_CSI_SNK_CONFIG_VPG = 0x106,
        HOST_CSI_SNK_START_VPG = 0x107,
        HOST_CSI_SNK_STOP_VPG = 0x108,
        HOST_CSI_SNK_GET_STAT_VPG = 0x109,
        HOST_CSI_SNK_FREEZE_ALL_COUNTERS = 0x10A,
        HOST_CSI_SNK_FREEZE_A2I_COUNTERS = 0x10B,
        HOST_CSI_SNK_GET_STATE = 0x10C,
        HOST_CSI_SNK_GET_CONFIG_VPG = 0x10D,
        HOST_CSI_SNK_READ_SKEW_PARAMS = 0x10E,
        HOST_CSI_SNK_SET_CLK_MODE = 0x10F,
        HOST_CSI_SNK_SET_DESKEW = 0x110,

        // RCLK
        HOST_RCLK_SET_INPUT_STATE = 0x12C,
        HOST_RCLK_SET_OUTPUT_STATE = 0x12D,
        HOST_RCLK_GET_PLL_LOCK_STATE = 0x12E,
        HOST_RCLK_OUTPUT_LOGIC_RESET = 0x12F,
        HOST_RCLK_STATUS_READING = 0x130,
        HOST_RCLK_GET_FIRST_DELTA_TS = 0x131,
        HOST_RCLK_GET_CLEAR_MAX_TS = 0x132,
        HOST_RCLK_GET_VIRTUAL_FIFO_DEVIATION = 0x133,
        HOST_RCLK_SET_PLL_EN_STATE = 0x134,
        HOST_RCLK_GET_OUTPUT_STATE = 0x135,
        HOST_RCLK_GET_INPUT_STATE = 0x136,

        // MSIO
        HOST_MSIO_AL_SET_STATE = 0x140,
        HOST_MSIO_AL_TIME_STAMP = 0x141,
        HOST_MSIO_CONFIG_SAMPLING_SCHEME = 0x142,
        HOST_MSIO_AL_SET_FAST_CH = 0x143,
        HOST_MSIO_AL_SET_OSR_SAMPLE_RATE = 0x144,
        HOST_MSIO_AL_CONFIG_KEEP_ALIVE = 0x145,
        HOST_MSIO_AL_SET_DUP_CH = 0x146,
        /// <summary>
        /// The reserved entries keep the codes after them at fixed values, so removing them would
        /// shift every later MSIO command.
        /// </summary>
        HOST_MSIO_AL_BACKWARD_RESERVED1 = 0x147,
        HOST_MSIO_MTX_RX_ROUTE = 0x148,
        HOST_MSIO_MTX_TX_ROUTE = 0x149,
        HOST_MSIO_SET_SW_REG_VAL = 0x14A,
        HOST_MSIO_GET_SW_REG_VAL = 0x14B,
        HOST_MSIO_AL_SET_DEFAULT_CH = 0x14C,
        HOST_MSIO_I2C_RESET = 0x14D,
        HOST_MSIO_I2C_RESET_DONE = 0x14E,
        HOST_MSIO_I2C_RESET_RMT_INT = 0x14F,
        HOST_MSIO_AL_BACKWARD_RESERVED2 = 0x150,
        HOST_MSIO_AL_CONFIG_TS_OFFSET = 0x151,
        HOST_MSIO_GPIO_GET_INFO = 0x152,
        HOST_MSIO_GPIO_GET_KPA_TO = 0x153,
        HOST_MSIO_SET_CTRL_SOC_PWM = 0x154,
        HOST_MSIO_SET_CONTROL_CHAN_AL_PWM = 0x155,
        HOST_MSIO_ENABLE_SOC_PWM = 0x156,
        HOST_MSIO_ENABLE_AL_PWM = 0x157,
        HOST_MSIO_GET_RX_ROUTING_TABLE = 0x158,
        HOST_MSIO_GET_TX_ROUTING_TABLE = 0x159,
        HOST_MSIO_GET_CHAN_PROPS = 0x15A,
        HOST_MSIO_GET_CHAN_DUP_RX_PROPS = 0x15B,
        HOST_MSIO_GET_CHAN_DUP_TX_PROPS = 0x15C,
        HOST_MSIO_TS_CHK_STATE = 0x15D,

        // BIST TX
        HOST_BIST_CHANGE_PARAMS_TX = 0x15E,
        HOST_BIST_CONFIGURE_TX = 0x15F,
        HOST_BIST_ENABLE_TX = 0x160,
        HOST_BIST_START_TX = 0x161,
        HOST_BIST_STOP_TX = 0x162,
        HOST_BIST_SINGLE_GO_TX = 0x163,
        HOST_BIST_READ_COUNT_TX = 0x164,
        HOST_BIST_CLEAR_COUNT_TX = 0x165,
        HOST_BIST_READ_CONFIG_TX = 0x166,
        HOST_BIST_RESERVED_TX = 0x167,
        HOST_BIST_GET_START_TX = 0x168,

        // BIST RX
        HOST_BIST_CHANGE_PARAMS_RX = 0x172,
        HOST_BIST_CONFIGURE_RX = 0x173,
        HOST_BIST_ENABLE_RX = 0x174,
        HOST_BIST_READ_RESULTS_RX = 0x175,
        HOST_BIST_CLEAR_RESULTS_RX = 0x176,
        HOST_BIST_READ_CONFIG_RX = 0x177,

        // SPI
        HOST_SPI_SET_STATE = 0x190,
        HOST_SPI_GET_STATE = 0x191,
        HOST_SPI_SET_WORD_SIZE = 0x192,
        HOST_SPI_GET_WORD_SIZE = 0x193,
        HOST_SPI_SET_TX_FIFO_THRESHOLD = 0x194,
        HOST_SPI_GET_TX_FIFO_THRESHOLD = 0x195,
        HOST_SPI_SET_ROUND_TRIP_DELAY = 0x196,
        HOST_SPI_GET_ROUND_TRIP_DELAY = 0x197,
        HOST_SPI_SET_LOOPBACK_MODE = 0x198,
        HOST_SPI_GET_LOOPBACK_MODE = 0x199,
        HOST_SPI_SET_SPI_CLK_FREQ = 0x19A,
        HOST_SPI_GET_SPI_CLK_FREQ = 0x19B,
        HOST_SPI_SET_OUTPUT_DIR = 0x19C,
        HOST_SPI_GET_OUTPUT_DIR = 0x19D,
        HOST_SPI_SET_CS_NEGATION = 0x19E,
        HOST_SPI_GET_CS_NEGATION = 0x19F,
        HOST_SPI_SET_PACKET_GEN = 0x1A0,
        HOST_SPI_DRV_OPEN_DEVICE = 0x1A1,
        HOST_SPI_DRV_CLOSE_DEVICE = 0x1A2,
        HOST_SPI_DRV_CFG_PINMUX = 0x1A3,
        HOST_SPI_DRV_CFG_GPIO = 0x1A4,
        HOST_SPI_DRV_WRITE = 0x1A5,
        HOST_SPI_DRV_READ = 0x1A6,

        // RTD
        HOST_APHY_READ_RTS_DIAG_CNTRS = 0x1AE,
        HOST_APHY_CLEAR_RTS_DIAG_CNTRS = 0x1AF,
        HOST_APHY_ENABLE_RTS_DIAG_CNTRS = 0x1B0,

        // CM
        HOST_APHY_APPLY_PATCH = 0x1B1,
        HOST_APHY_CONFIGURE = 0x1B2,
        HOST_APHY_CHANGE_PARAMS = 0x1B3,
        HOST_APHY_CHANGE_GEAR = 0x1B4,
        HOST_APHY_CLEAR_LINK_IND = 0x1B5,
        HOST_APHY_RESET_LINK = 0x1B6,
        HOST_APHY_READ_PARAMS = 0x1B7,
        HOST_APHY_MONITOR_GEAR = 0x1B8,
        HOST_APHY_MONITOR_PER_COUNTERS = 0x1B9,
        HOST_APHY_SET_UPDATE_ID = 0x1BA,
        HOST_APHY_MONITOR_LINK_STATUS = 0x1BB,
        HOST_APHY_MONITOR_INST_DESC = 0x1BC,
        HOST_APHY_READ_ACMD_CAPABILITIES = 0x1BD,
        HOST_APHY_MONITOR_DSP = 0x1BE,
        HOST_APHY_CLEAR_DSP_STATS = 0x1BF,
        HOST_APHY_GET_RCLK_STEP_SIZE = 0x1C0,
        HOST_APHY_LINK_UP_7031 = 0x1C1,
        HOST_APHY_LINK_UP_7044 = 0x1C2,
        HOST_APHY_SLEEP_REQUEST = 0x1C3,
        HOST_APHY_WAKE_UP_REQUEST = 0x1C4,
        HOST_APHY_MANUAL_STOP_REQUEST = 0x1C5,
        HOST_APHY_TEST_MODE_EN = 0x1C6,
        HOST_APHY_GET_LOWEST_LINK_QUALITY_LEVEL = 0x1C7,

        HOST_FW_ERROR_DATA = 0x1F4,
        HOST_CLEAR_FW_RETRY_COUNTER = 0x1F5,

        // Codes the callers use that have no member above (chosen here, distinct from the rest).
        CmdGetRclkStatus = 0x1F6,
        READ_I2C_ADDR = 0x1F7,

        /// <summary>
        /// Because this takes the next value after the last code, 0x1F8, it moves whenever a code
        /// is added at the end; use it only as an upper bound, never as a fixed wire value.
        /// </summary>
        HOST_MAX_CMD,

        // Other names of the codes above, as the command classes write them.
        HOST_CMD_APHY_APPLY_PATCH = HOST_APHY_APPLY_PATCH,
        HOST_CMD_APHY_CHANGE_GEAR = HOST_APHY_CHANGE_GEAR,
        HOST_CMD_APHY_CHANGE_PARAMS = HOST_APHY_CHANGE_PARAMS,
        HOST_CMD_APHY_CLEAR_DSP = HOST_APHY_CLEAR_DSP_STATS,
        HOST_CMD_APHY_CLEAR_LINK_INDICATOR = HOST_APHY_CLEAR_LINK_IND,
        HOST_CMD_APHY_CLEAR_RTS_DIAG_COUNTERS = HOST_APHY_CLEAR_RTS_DIAG_CNTRS,
        HOST_CMD_APHY_CONFIGURE = HOST_APHY_CONFIGURE,
        HOST_CMD_APHY_ENABLE_RTS_DIAG_COUNTERS = HOST_APHY_ENABLE_RTS_DIAG_CNTRS,
        HOST_CMD_APHY_GET_LOWEST_LINK_QUALITY_LEVEL = HOST_APHY_GET_LOWEST_LINK_QUALITY_LEVEL,
        HOST_CMD_APHY_LINK_UP_7031 = HOST_APHY_LINK_UP_7031,
        HOST_CMD_LINK_UP7044 = HOST_APHY_LINK_UP_7044,
        APhyPortManualStop = HOST_APHY_MANUAL_STOP_REQUEST,
        HOST_CMD_APHY_MONITOR_GEAR = HOST_APHY_MONITOR_GEAR,
        HOST_CMD_START_MONITOR_LINK_STATUS = HOST_APHY_MONITOR_LINK_STATUS,
        HOST_CMD_APHY_MONITOR_PER_COUNTERS = HOST_APHY_MONITOR_PER_COUNTERS,
        HOST_CMD_APHY_READ_PARAMS = HOST_APHY_READ_PARAMS,
        HOST_CMD_APHY_READ_RTS_DIAG_COUNTERS = HOST_APHY_READ_RTS_DIAG_CNTRS,
        HOST_CMD_APHY_RESET_LINK = HOST_APHY_RESET_LINK,
        HOST_CMD_APHY_SET_UPDATE_ID = HOST_APHY_SET_UPDATE_ID,
        APhyPortSleep = HOST_APHY_SLEEP_REQUEST,
        APhyPortEnableTestMode = HOST_APHY_TEST_MODE_EN,
        APhyPortWakeUp = HOST_APHY_WAKE_UP_REQUEST,
        HOST_CMD_BIST_CHANGE_PARAM_RX = HOST_BIST_CHANGE_PARAMS_RX,
        HOST_CMD_BIST_CHANGE_PARAM_TX = HOST_BIST_CHANGE_PARAMS_TX,
        HOST_CMD_BIST_CLEAR_COUNT_TX = HOST_BIST_CLEAR_COUNT_TX,
        HOST_CMD_BIST_CLEAR_COUNTERS_RX = HOST_BIST_CLEAR_RESULTS_RX,
        HOST_CMD_BIST_CONFIGURE_RX = HOST_BIST_CONFIGURE_RX,
        HOST_CMD_BIST_CONFIGURE_TX = HOST_BIST_CONFIGURE_TX,
        HOST_CMD_BIST_ENABLE_RX = HOST_BIST_ENABLE_RX,
        HOST_CMD_BIST_ENABLE_TX = HOST_BIST_ENABLE_TX,
        HOST_CMD_BIST_GET_START_TX = HOST_BIST_GET_START_TX,
        HOST_CMD_BIST_READ_COUNT_TX = HOST_BIST_READ_COUNT_TX,
        HOST_CMD_BIST_READ_RESULTS_RX = HOST_BIST_READ_RESULTS_RX,
        HOST_CMD_BIST_SINGLE_GO_TX = HOST_BIST_SINGLE_GO_TX,
        HOST_CMD_BIST_START_TX = HOST_BIST_START_TX,
        HOST_CMD_BIST_STOP_TX = HOST_BIST_STOP_TX,
        HOST_CMD_CHANGE_STATE = HOST_CHANGE_STATE_CMD,
        HOST_CMD_CLEAR_FW_ERROR_COUNTER = HOST_CLEAR_FW_RETRY_COUNTER,
        Closeclient = HOST_CLIENT_CLOSE_CMD,
        HOST_CMD_CLIENT_CLOSE = HOST_CLIENT_CLOSE_CMD,
        HOST_CMD_CLIENT_READY = HOST_CLT_READY_CMD,
        Hst_VPG_CONFIG = HOST_CSI_SNK_CONFIG_VPG,
        Hst_CSI_A2I_RQ_FRZ = HOST_CSI_SNK_FREEZE_A2I_COUNTERS,
        Hst_CSI_FRZ = HOST_CSI_SNK_FREEZE_ALL_COUNTERS,
        Hst_CSI_A2I_RQ = HOST_CSI_SNK_GET_A2I_COUNTERS,
        Hst_CSI_CNT_AL_RQ = HOST_CSI_SNK_GET_ALL_COUNTERS,
        Hst_VPG_GET_CONFIG = HOST_CSI_SNK_GET_CONFIG_VPG,
        Hst_CSI_SNK_GET_STATE = HOST_CSI_SNK_GET_STATE,
        Hst_CSI_SNK_GET_VPG_IS_RUNNING = HOST_CSI_SNK_GET_STAT_VPG,
        APhyCsiSnkReadVcRoutingTable = HOST_CSI_SNK_GET_VC_TABLE,
        Hst_CSI_SNK_INIT_CFG_PHY = HOST_CSI_SNK_INIT_CFG_PHY,
        Hst_CSI_SNK_READ_PHY_PARAMS = HOST_CSI_SNK_READ_PHY_PARAMS,
        Hst_CSI_SNK_SET_STATE = HOST_CSI_SNK_SET_STATE,
        APhyCsiSnkWriteVcRoutingTable = HOST_CSI_SNK_SET_VC_TABLE,
        Hst_CSI_SNK_START = HOST_CSI_SNK_START,
        Hst_VPG_START = HOST_CSI_SNK_START_VPG,
        Hst_VPG_STOP = HOST_CSI_SNK_STOP_VPG,
        Hst_CSI_SRC_CONFIG_VPG = HOST_CSI_SRC_CONFIG_PPI,
        HOST_CMD_CSI_SRC_FREEZE_COUNTERS = HOST_CSI_SRC_FREEZE_COUNTERS,
        Hst_CSI_SRC_GET_CONFIG_VPG = HOST_CSI_SRC_GET_CONFIG_PPI,
        HOST_CMD_CSI_SRC_GET_COUNTERS = HOST_CSI_SRC_GET_COUNTERS,
        Hst_CSI_SRC_GET_STATE = HOST_CSI_SRC_GET_STATE,
        Hst_CSI_SRC_GET_VPG_IS_RUNNING = HOST_CSI_SRC_GET_STAT_PPI,
        Hst_CSI_SRC_INIT_CFG_PHY = HOST_CSI_SRC_INIT_CFG_PHY,
        Hst_CSI_SRC_READ_PHY_PARAMS = HOST_CSI_SRC_READ_PHY_PARAMS,
        Hst_CSI_SRC_SET_STATE = HOST_CSI_SRC_SET_STATE,
        Hst_CSI_SRC_START = HOST_CSI_SRC_START,
        Hst_CSI_SRC_START_VPG = HOST_CSI_SRC_START_PPI,
        Hst_CSI_SRC_STOP_VPG = HOST_CSI_SRC_STOP_PPI,
        HOST_CMD_REGISTER_CONTROLLER = HOST_CTRL_REGISTER_CMD,
        HOST_CMD_FUSA_DISABLE = HOST_FUSA_DISABLE_SAFETY,
        HOST_CMD_FUSA_CHANNEL_ENABLE = HOST_FUSA_ENABLE_CHAN,
        HOST_CMD_FUSA_ENABLE = HOST_FUSA_ENABLE_SAFETY,
        HOST_CMD_FUSA_ESS_RESET = HOST_FUSA_ESS_RESET,
        HOST_CMD_FUSA_ESS_START_VERIFY = HOST_FUSA_ESS_START_PERIODIC_VERIFY,
        HOST_CMD_FUSA_CHANNEL_GET_STATUS = HOST_FUSA_GET_CHAN_ENABLED,
        HOST_CMD_FUSA_ESS_GET_STATUS = HOST_FUSA_GET_ESS_STATE,
        HOST_CMD_FUSA_GET_HW_SERVICES = HOST_FUSA_GET_HW_SERVICES,
        HOST_CMD_FUSA_GET_SERVICE_STATE = HOST_FUSA_GET_SERVICE_STATE,
        HOST_CMD_FUSA_GET_STATE = HOST_FUSA_GET_STATE,
        HOST_CMD_FUSA_INIT_SAFETY = HOST_FUSA_INIT_SAFETY,
        HOST_CMD_FUSA_MOVE_HW_TO_SW_SERVICES = HOST_FUSA_MOVE_HW_TO_SW_SERVICES,
        HOST_CMD_FUSA_RUN_SELFTESTS = HOST_FUSA_RUN_SELFTEST_SERVICES,
        HOST_CMD_FUSA_SET_CONF = HOST_FUSA_SET_SAFETY_SERVICES,
        HOST_CMD_GET_FWERROR_DATA = HOST_FW_ERROR_DATA,
        FW_PROG_END = HOST_FW_PROG_END_CMD,
        FW_PROG_INIT_I2C = HOST_FW_PROG_INIT_I2C_CMD,
        FW_PROG_INIT_SPI = HOST_FW_PROG_INIT_SPI_CMD,
        FW_PROG_NEXT = HOST_FW_PROG_NEXT_CMD,
        HOST_CMD_GET_SUBS_EVENT = HOST_GET_EVENTS_REG_CMD,
        HOST_CMD_GET_STATES = HOST_GET_STATES_CMD,
        HOST_CMD_GET_TOPOLOGY = HOST_GET_TOPOLOGY,
        HOST_CMD_I2C_CLEAR_TX_LOGICAL_ADDRESSES = HOST_I2C_CLEAR_TX_LOGICAL_ADDRESS_NEAR_END,
        HOST_CMD_I2C_CONF_TX_LOGICAL_ADDR = HOST_I2C_CONF_TX_LOGICAL_ADDRESS_NEAR_END,
        MSIO_SET_KEEP_ALIVE_TIMEOUTS = HOST_MSIO_AL_CONFIG_KEEP_ALIVE,
        HOST_CMD_MSIO_SET_DEFAULT_FRAK = HOST_MSIO_AL_SET_DEFAULT_CH,
        MSIO_SET_DUPLICATION_CHANNEL = HOST_MSIO_AL_SET_DUP_CH,
        HOST_CMD_MSIO_SET_FAST_FRAK = HOST_MSIO_AL_SET_FAST_CH,
        HOST_CMD_MSIO_SETFRAKRATE = HOST_MSIO_AL_SET_OSR_SAMPLE_RATE,
        HOST_CMD_MSIO_SET_AL_STATE = HOST_MSIO_AL_SET_STATE,
        HOST_CMD_MSIO_ENABLE_AL_TIMESTAMP = HOST_MSIO_AL_TIME_STAMP,
        HOST_CMD_MSIO_START_NOTIF = HOST_MSIO_CONFIG_SAMPLING_SCHEME,
        MSIO_GPIO_CHANNELS_PROPERTIES_GET = HOST_MSIO_GET_CHAN_PROPS,
        MSIO_GET_RX_ROUTING_TABLE = HOST_MSIO_GET_RX_ROUTING_TABLE,
        MSIO_GET_SW_REG = HOST_MSIO_GET_SW_REG_VAL,
        MSIO_GET_TX_ROUTING_TABLE = HOST_MSIO_GET_TX_ROUTING_TABLE,
        MSIO_GET_GPIO_INFO = HOST_MSIO_GPIO_GET_INFO,
        MSIO_GET_KEEP_ALIVE_TIMEOUTS = HOST_MSIO_GPIO_GET_KPA_TO,
        HOST_CMD_I2C_RESET = HOST_MSIO_I2C_RESET,
        HOST_CMD_I2C_DONE = HOST_MSIO_I2C_RESET_DONE,
        HOST_CMD_I2C_REMOTE_INIT_RESET = HOST_MSIO_I2C_RESET_RMT_INT,
        MSIO_SET_RX_ROUTING = HOST_MSIO_MTX_RX_ROUTE,
        MSIO_SET_TX_ROUTING = HOST_MSIO_MTX_TX_ROUTE,
        MSIO_SET_SW_REG = HOST_MSIO_SET_SW_REG_VAL,
        MSIO_SET_TS_CHECK_STATE = HOST_MSIO_TS_CHK_STATE,
        Hst_NOTIFICATION_CLEAR = HOST_NOTIFICATION_CLEAR,
        HOST_CMD_GET_NOTIF_MASK = HOST_NOTIFICATION_GET_SUBSCRIBE,
        Hst_APP_SUBSCRIBE_TO_NOTIFICATIONS = HOST_NOTIFICATION_SUBSCRIBE,
        Hst_APP_UNSUBSCRIBE_TO_NOTIFICATIONS = HOST_NOTIFICATION_UNSUBSCRIBE,
        RCLK_GET_AND_CLEAR_MAX_TIMESTAMP = HOST_RCLK_GET_CLEAR_MAX_TS,
        RCLK_GET_FIRST_DELTA_TIMESTAMP = HOST_RCLK_GET_FIRST_DELTA_TS,
        RCLK_GET_PLL_LOCK_STATE = HOST_RCLK_GET_PLL_LOCK_STATE,
        RCLK_GET_VIRTUAL_FIFO_DEVIATION = HOST_RCLK_GET_VIRTUAL_FIFO_DEVIATION,
        RCLK_RESET_OUT_LOGIC = HOST_RCLK_OUTPUT_LOGIC_RESET,
        RCLK_SET_INPUT_STATE = HOST_RCLK_SET_INPUT_STATE,
        RCLK_SET_OUTPUT_STATE = HOST_RCLK_SET_OUTPUT_STATE,
        RCLK_SET_PLL_STATE = HOST_RCLK_SET_PLL_EN_STATE,
        RCLK_STATUS_READING = HOST_RCLK_STATUS_READING,
        READ_ACMD_REG = HOST_READ_ACMD,
        READ_VERSIONS = HOST_READ_VERSION_CMD,
        Hst_REGISTER_TO_EVENT = HOST_REGISTER_EVENT_CMD,
        APhySpiGetCsNegationEnabled = HOST_SPI_GET_CS_NEGATION,
        APhySpiGetLoopbackMode = HOST_SPI_GET_LOOPBACK_MODE,
        APhySpiGetOutputDir = HOST_SPI_GET_OUTPUT_DIR,
        APhySpiGetRttDelays = HOST_SPI_GET_ROUND_TRIP_DELAY,
        APhySpiGetClkFreq = HOST_SPI_GET_SPI_CLK_FREQ,
        APhySpiGetAdapterState = HOST_SPI_GET_STATE,
        APhySpiGetFifoThreshold = HOST_SPI_GET_TX_FIFO_THRESHOLD,
        APhySpiGetWordSize = HOST_SPI_GET_WORD_SIZE,
        APhySpiSetCsNegationEnabled = HOST_SPI_SET_CS_NEGATION,
        APhySpiSetLoopbackMode = HOST_SPI_SET_LOOPBACK_MODE,
        APhySpiSetOutputDir = HOST_SPI_SET_OUTPUT_DIR,
        APhySpiSetRttDelays = HOST_SPI_SET_ROUND_TRIP_DELAY,
        APhySpiSetClkFreq = HOST_SPI_SET_SPI_CLK_FREQ,
        APhySpiSetAdapterState = HOST_SPI_SET_STATE,
        APhySpiSetFifoThreshold = HOST_SPI_SET_TX_FIFO_THRESHOLD,
        APhySpiSetWordSize = HOST_SPI_SET_WORD_SIZE,
        WRITE_ACMD_REG = HOST_WRITE_ACMD
    }

    [System.FlagsAttribute]
    public enum CsiSrcPhyNotifyBitmaskEnum : int
    {
        CSI_SRC_PHY_INT_PHY_FATAL = (1 << 0),
        CSI_SRC_PHY_INT_PKT_FATAL = (1 << 1),
        CSI_SRC_PHY_INT_BNDRY_FRAME_FATAL = (1 << 2),
        CSI_SRC_PHY_INT_SEQ_FRAME_FATAL = (1 << 3),
        CSI_SRC_PHY_INT_CRC_FRAME_FATAL = (1 << 4),
        CSI_SRC_PHY_INT_PLD_CRC_FATAL = (1 << 5),
        CSI_SRC_PHY_INT_DATA_ID = (1 << 6),
        CSI_SRC_PHY_INT_ECC_CORRECTED = (1 << 7),
        /// <summary>
        /// Bits 8 to 15 are unused here; the PHY and line interrupts sit at bits 16 and 17, so this
        /// mask needs the full int.
        /// </summary>
        CSI_SRC_PHY_INT_PHY = (1 << 16),
        CSI_SRC_PHY_INT_LINE = (1 << 17)
    }

    /// <summary>
    /// Only bits 0 and 1 are defined, and the underlying type is one byte wide.
    /// </summary>
    [System.FlagsAttribute]
    public enum I2cNotifyBitmaskEnum : byte
    {
        I2C_BITMASK_1 = 1 << 0,
        I2C_BITMASK_2 = 1 << 1
    }

    public enum GpioDirectionIdEnum : byte
    {
        GPIO_DIR_OUT = 0,
        GPIO_DIR_IN = 1,
        output = GPIO_DIR_OUT,
        input = GPIO_DIR_IN
    }

    public enum GpioSelPhySourceIdEnum : byte
    {
        VA70XX_GPIO_PHY_O_SRC = 0,
        VA70XX_GPIO_PHY_1_SRC = 1,
        VA70XX_GPIO_PHY_2_SRC = 2,
        VA70XX_GPIO_PHY_3_SRC = 3,
        phy0 = VA70XX_GPIO_PHY_O_SRC,
        phy1 = VA70XX_GPIO_PHY_1_SRC,
        phy2 = VA70XX_GPIO_PHY_2_SRC,
        phy3 = VA70XX_GPIO_PHY_3_SRC
    }

    public enum GpioHizStateIdEnum : byte
    {
        VA70XX_GPIO_DRIVE_STATE = 0,
        VA70XX_GPIO_HIZ_STATE = 1,
        off = VA70XX_GPIO_DRIVE_STATE,
        on = VA70XX_GPIO_HIZ_STATE
    }

    public enum HostStateEnum : byte
    {
        HOST_BOOT_STATE = 0, // should not be used in CLT
        HOST_FW_LOAD_STATE = 1, //should not be used in CLT
        HOST_INIT_STATE = 2,
        HOST_OPERATIONAL_STATE = 3,
        HOST_RESET_STATE = 4,
        kHostState_Wait4Host = 5,

        // Other spellings used by ValUE's sync state machine: the host reads the ports while it
        // initialises and is operational once the VA7044 is initialised.
        kHostState_ReadPorts = HOST_INIT_STATE,
        kHostState_Init7044 = HOST_OPERATIONAL_STATE,
        kHostState_Reset = HOST_RESET_STATE,
    }

    [System.FlagsAttribute]
    public enum HostStatusEnum : byte
    {//size = 1
        HOST_STATUS_SUCCESS = 0,
        HOST_STATUS_FAIL = 1,
        HOST_STATUS_FAIL_INV_INPUT = 2,
        HOST_STATUS_FAIL_UNKN_CMD = 3,
        HOST_STATUS_FAIL_NOT_READY = 4,
        HOST_STATUS_FAIL_FORBIDDEN = 5
    }

    public enum FusaFsmStateEnum : byte
    {
        /// <summary>
        /// No state has the value 0, so a zeroed response does not map to any named state.
        /// </summary>
        FUSA_FSM_STATE_SELF_TEST = 1, FUSA_FSM_STATE_PRE_NORMAL = 2, FUSA_FSM_STATE_NORMAL = 3, FUSA_FSM_STATE_SAFE = 4
    }

    public enum EnumSpiGpioT : byte
    {
        E_SPI_GPIO_CSE_0 = 0,//! Chip select emulation for slave no. 0.
        E_SPI_GPIO_CSE_1 = 1,//! Chip select emulation for slave no. 1.
        E_SPI_GPIO_CSE_2 = 2,//! Chip select emulation for slave no. 2.
        E_SPI_GPIO_CSE_3 = 3,//! Chip select emulation for slave no. 3.
        E_SPI_GPIO_RDR = 4,//! Reset&Clock&Run operation mode.
        E_SPI_GPIO_IT = 5,//! Interrupt operation mode.
        E_SPI_GPIO_MAX = 6
    }

    public enum MsioAlWorkingModeEnum : byte
    {
        VA70XX_MSIO_EVENT_DRIVEN_MODE, VA70XX_MSIO_SAMPLING_MODE
    }

    public enum MsioDirectionEnum : byte
    {
        MSIO_RX_PATH_TO_LINK,
        MSIO_TX_PATH_FROM_LINK
    }

    public enum HwPlatformIdEnum : byte
    {
        HW_PLATFORM_ID_FIRST = (byte)0u,
        /// <summary>
        /// This is an alias of FIRST with the value 0, so converting 0 to a name may return either
        /// one; HW_PLATFORM_ID_MAX comes out as 2.
        /// </summary>
        HW_PLATFORM_ID_XAVIER = HW_PLATFORM_ID_FIRST,
        HW_PLATFORM_ID_RPI = (byte)1u,
        HW_PLATFORM_ID_MAX
    }

    public enum EventsRequestOpEnum : byte
    {
        EVT_REQ_UNREGISTER, EVT_REQ_REGISTER
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct CsiVcTable // HostDeviceVcTable
    {
        /// <summary>
        /// Marshalling needs exactly 16 entries; a null or shorter array fails when the struct is
        /// converted to native memory.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        public CsiVcRoutingInfo[] vcInfo;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public unsafe struct MsioRxDupChannProperties
    {
        /// <summary>
        /// The array has to hold exactly 6 bytes when it is marshalled.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] dupChannels;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public unsafe struct MsioSamplingScheme
    {
        public MsioAlWorkingModeEnum workingMode;

        //! Number of rounds in each PWM state.
        public byte samplingRounds;

        //! Number of states in the pulse.
        public byte numberOfStates;

        /// <summary>
        /// There are 8 four-byte masks, but only the first numberOfStates are meaningful.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = (int)8)]
        public uint[] stateMask;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public unsafe struct MsioRxRouting
    {
        public MsioRxRoutingSourceEnum selSource;
        public byte sourceIndex;
        /// <summary>
        /// With sequential layout, the two one-byte fields fill the first two bytes, so this ushort
        /// starts at offset 2 with no padding, for 4 bytes in total.
        /// </summary>
        public ushort selChannel;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct HostTopology
    {
        public ushort reserved;
        public ushort clustersCount;
        /// <summary>
        /// There are 6 entries in numOfSer, one per cluster slot; clustersCount tells how many of
        /// them are in use.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public ushort[] numOfSer;
        /// <summary>
        /// The 6 cluster slots' apps inline, cluster by cluster, APHY_PORT_MAX (4) serializer apps
        /// per cluster, one per A-PHY port.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6 * (int)APhyPortEnum.APHY_PORT_MAX)]
        public HostApplication[] apps;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public unsafe struct FusaSwEvent
    {
        public FusaSwEventTypeEnum type;
        public byte device;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public unsafe struct FusaGetStateResp
    {
        public FusaFsmStateEnum controllerState;
        public byte scTimerExpStatus;
        /// <summary>
        /// The scDoneListExp, scDoneList and scFailList fields, and the op versions below, are
        /// four-byte bitmasks of FusaAgentsBitmaskEnum that have to be decoded against the chip
        /// that answered.
        /// </summary>
        public FusaAgentsBitmaskEnum scDoneListExp;
        public FusaAgentsBitmaskEnum scDoneList;
        public FusaAgentsBitmaskEnum scFailList;
        public byte opTimerExpStatus;
        public FusaAgentsBitmaskEnum opDoneListExp;
        public FusaAgentsBitmaskEnum opDoneList;
        public FusaAgentsBitmaskEnum opFailList;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    unsafe public struct FsmInput
    {
        public SyncFsmSignalEnum signal;
        public UInt16 service;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    unsafe public struct FsmInputsQueue
    {
        public IntPtr mutex;
        public IntPtr cond;
        /// <summary>
        /// The queue is a ring of 16 slots where head and tail index into data and count runs from
        /// 0 to 16; all three are written by native code under the mutex.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        public FsmInput[] data;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
        public uint head;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
        public uint tail;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
        public uint count;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public unsafe struct DevHostSync
    {
        public SyncStateEnum syncState;
        public IntPtr mutex;
        public IntPtr thread;
        public IntPtr pUserContext;
        public IntPtr pUserCallback;
        /// <summary>
        /// There are exactly 4 64-bit RTD values.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public ulong[] RTD;
        public IntPtr pClient;
        /// <summary>
        /// The cluster is stored inline here despite the pointer-style name, so its full size is
        /// part of this struct.
        /// </summary>
        public ClusterInfo pCluster;
        public SyncFsmStateEnum prevState;
        public SyncFsmStateEnum currentState;
        public FsmInputsQueue fsmQueue;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public unsafe struct EventsClient
    {
        public IntPtr pArg;
        /// <summary>
        /// There are 7 handler slots, each a native function pointer, so a delegate stored here has
        /// to be kept alive by the caller for as long as native code may call it.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 7)]
        public IntPtr[] handlers;
        public IntPtr next;
    }

    /// <summary>
    /// A delegate handed to native code as a function pointer has to stay referenced from managed
    /// code, or the garbage collector can reclaim it while native code still calls it.
    /// </summary>
    public unsafe delegate void EventHandlerFunc(IntPtr p0, IntPtr p1, IntPtr p2);
}
