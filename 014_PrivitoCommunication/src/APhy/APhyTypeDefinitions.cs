/*
 * Declares the managed mirrors of the A-PHY host interface: byte-sized enums for blocks, link
 * indications, chips and CSI blocks, [Flags] masks in which each condition is one bit so one value
 * can carry several, and sequential-layout structs that the interop marshaller copies field by
 * field to and from native memory. The structs depend on declaration order, fixed-size inline
 * strings and arrays (ByValTStr, ByValArray) and explicit one-byte booleans, so reordering,
 * resizing or retyping a field changes the native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
	/// <summary>
	/// Stored as one byte; SDP is 0 and COAX is 1.
	/// </summary>
	public enum APhyCableTypeEnum : byte
	{
		APHY_CABLE_SDP,
		APHY_CABLE_COAX
	}

	/// <summary>
	/// The first two members count from 0, and MAX_APHY_INDICATION (2) is the number of real
	/// indications; BadLink and Error alias 0 and 1, so formatting one of these values may print
	/// either of its names.
	/// </summary>
	public enum APhyLinkIndicationEnum : byte
	{
		APHY_BAD_LINK_INDICATION,
		APHY_ALARM_CAUSE_VECTOR_INDICATION,
		MAX_APHY_INDICATION,

		BadLink = APHY_BAD_LINK_INDICATION,
		Error = APHY_ALARM_CAUSE_VECTOR_INDICATION,
	}

	/// <summary>
	/// Each member is a single bit from 0x2 up to 0x01000000, so one notification word can combine
	/// several events; test one with (value &amp; APHY_LINK_UP) != 0.
	/// </summary>
	[Flags]
	public enum APhyNofiticationBitmaskEnum : int
	{
		APHY_READY_IND = 0x00000002,
		APHY_LINK_UP = 0x00000004,
		APHY_LINK_DOWN = 0x00000008,
		APHY_POOR_LINK_QUALITY = 0x00000010,
		APHY_ENTER_SLEEP_ON_START_UP = 0x00000020,
		APHY_ENTER_TEST_MODE = 0x00000040,
		APHY_BIST_PER_THRESH_CROSSED = 0x00000080,
		APHY_BIST_BER_THRESH_CROSSED = 0x00000100,
		APHY_NORMAL_PER_THRESH_CROSSED = 0x00000200,
		APHY_CABLE_DIAG_DONE = 0x00000400,
		APHY_PACKET_FAILURE_DETECTED = 0x00000800,
		APHY_BIST_END_TRAFFIC = 0x00001000,
		APHY_NO_KEEP_ALIVE_ERR = 0x00002000,
		APHY_ACMD_PATCH_REG_FREE = 0x00004000,
		APHY_ACMD_RETURN_TO_DEFAULT = 0x00008000,
		APHY_RETRAIN_COND_FAILED = 0x00010000,
		APHY_RTS_ALARM = 0x00020000,
		APHY_ENTER_COORDINATED_SLEEP = 0x00040000,
		APHY_RTS_ALARM_HEAL = 0x00080000,
		APHY_BIST_RCV_WRONG = 0x00100000,
		APHY_MISSING_PKT_ERROR = 0x00200000,
		APHY_PATCH_TBL_RETURN_TO_DEFAULT = 0x00400000,
		APHY_PARTNER_DETECT_ERROR = 0x00800000,
		APHY_ACMD_CMND_BUFF_OVERFLOW = 0x01000000,

		// Interface event bit 3 of the A-PHY block: the link's clock dropped, the link is down.
		APHY_IFACE_RCVD_EVENTS_3_CLOCK_DROP = APHY_LINK_DOWN,
	}

	/// <summary>
	/// Sequential layout places state before quality; swapping the fields changes the layout the
	/// marshaller produces.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct APhyPortLinkInfo
	{
		public LinkStateEnum state;
		public LinkQualityLevelEnum quality;
	}

	/// <summary>
	/// Ids run from 0 (FULL_INFO) to 5 (RCLK_AL); APHY_PORT_MAX_SUBNODE_ID, 6, is the count of
	/// subnodes rather than a usable id.
	/// </summary>
	public enum APhyPortSubnodeIdEnum : byte
	{
		APHY_PORT_FULL_INFO_SUBNODE_ID,
		APHY_PORT_MNG_SUBNODE_ID,
		APHY_PORT_LINK_SUBNODE_ID,
		APHY_PORT_MSIO_AL_SUBNODE_ID,
		APHY_PORT_I2C_AL_SUBNODE_ID,
		APHY_PORT_RCLK_AL_SUBNODE_ID,
		APHY_PORT_MAX_SUBNODE_ID
	}

	/// <summary>
	/// Numbering starts at 1, so TEST_MODE_5 is 5 and the value 0 names no mode.
	/// </summary>
	public enum APhyPortTestMode : byte
	{
		TEST_MODE_1 = 1,
		TEST_MODE_2,
		TEST_MODE_3,
		TEST_MODE_4,
		TEST_MODE_5
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct APhyRxCounters
	{
		public UInt64 nrmlAccumGoodDelivered;
		public UInt64 accumGoodOrigDelivered;
		public UInt64 accumTotalDelivered;
	}

	/// <summary>
	/// One bit per ACMD notification: read is 1, write is 2 and not-full-address is 4, so read plus
	/// write is 3.
	/// </summary>
	[Flags]
	public enum AcmpNotificationBitmaskEnum : byte
	{
		ACMP_ACMD_RD = 1 << 0,
		ACMP_ACMD_WR = 1 << 1,
		ACMP_NOT_FULL_ADDR = 1 << 2
	}

	public enum AlPwmEnum : byte
	{
		MSIO_AL_PWM_0,
		MSIO_AL_PWM_1,
		MAX_MSIO_AL_PWM
	}

	/// <summary>
	/// CharSet.Ansi with ByValTStr stores name inline in a 20-byte buffer; the marshaller cuts a
	/// longer string to fit and keeps room for the terminating null. The two IntPtr fields are
	/// pointer-sized, so the struct's size differs between 32- and 64-bit processes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct AppInfo
	{
		public IntPtr pMachineAddr;
		public ushort udpPort;
		public ushort id;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
		public string name;
		public VersionInfo version;
		public AppTypeEnum type;
		public APhyPortEnum aphyPort;
		public ushort clusterId;
		public IntPtr transport;
	}

	/// <summary>
	/// The transport treats COMMAND (0) as the reply to its current request and EVENT (1) as an
	/// unsolicited event; the notification name is another name for EVENT.
	/// </summary>
	public enum AppMsgTypeEnum : byte
	{
		APP_MSG_COMMAND = 0x00,
		APP_MSG_EVENT = 0x01,
		VA70xx_APP_METHOD_TYPE_NOTIFICATION = APP_MSG_EVENT,
	}

	/// <summary>
	/// SUCCESS is 0, meaning no failure bit is set; each other member is its own bit so a status
	/// can report several failures at once, and UNDEFINED_BEHAVIOUR takes the sign bit, which as
	/// Int32 is the negative value int.MinValue.
	/// </summary>
	[Flags]
	public enum AppTransportStatusEnum : Int32
	{
		APP_TRANSPORT_SUCCESS = 0x0,
		APP_TRANSPORT_INVALID_ARGS = 0x1 << 0,
		APP_TRANSPORT_SEND_FAILED = 0x1 << 1,
		APP_TRANSPORT_POLL_SOCKET_FAILED = 0x1 << 2,
		APP_TRANSPORT_RECEIVE_FAILED = 0x1 << 3,
		APP_TRANSPORT_WAIT_FOR_RESPONSE_FAILED = 0x1 << 4,
		APP_TRANSPORT_INIT_MUTEX_FAILED = 0x1 << 5,
		APP_TRANSPORT_LOCK_MUTEX_FAILED = 0x1 << 6,
		APP_TRANSPORT_UNLOCK_MUTEX_FAILED = 0x1 << 7,
		APP_TRANSPORT_DESTROY_MUTEX_FAILED = 0x1 << 8,
		APP_TRANSPORT_SHUTDOWN_SOCK_FAILED = 0x1 << 9,
		APP_TRANSPORT_CLOSE_SOCK_FAILED = 0x1 << 10,
		APP_TRANSPORT_FULL_POLL_OF_TRANSACTIONS = 0x1 << 11,
		APP_TRANSPORT_RESPONSE_PARSE_ERROR = 0x1 << 12,
		APP_TRANSPORT_UNDEFINED_BEHAVIOUR = unchecked((int)(1 << 31))
	}

	public enum AppTypeEnum : byte
	{
		APP_TYPE_DES,
		APP_TYPE_SER,
		APP_TYPE_FUSA,
		APP_TYPE_UNDEFINED
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct AppUserInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
		public string name;
		public AppTypeEnum type;
		public ushort clusterId;
	}

	/// <summary>
	/// Numbering starts at 1: ACMP is 1, MNG 2, APHY 3 and so on to SPI at 12, with MAX_BLOCK_ID at
	/// 13. The names after it share those values, so comparisons work under any name, but
	/// formatting a value may print any of its names.
	/// </summary>
	public enum BLOCK_ID_Enum : byte
	{
		BLOCK_ID_ACMP = 0x01,
		BLOCK_ID_MNG,
		BLOCK_ID_APHY,
		BLOCK_ID_MSIO_AL,
		BLOCK_ID_I2C_AL,
		BLOCK_ID_BIST_AL,
		BLOCK_ID_RCLK_AL,
		BLOCK_ID_CSI_SNK,
		BLOCK_ID_CSI_SRC,
		BLOCK_ID_CSI_SNK_PHY,
		BLOCK_ID_CSI_SRC_PHY,
		BLOCK_ID_SPI,
		MAX_BLOCK_ID,

		// Other names the log decoder uses: the A-PHY block is the SERDES.
		BLOCK_ID_SERDES = BLOCK_ID_APHY,
		BLOCK_ID_MSIO = BLOCK_ID_MSIO_AL,
		BLOCK_ID_BIST = BLOCK_ID_BIST_AL,
		BLOCK_ID_RCLK = BLOCK_ID_RCLK_AL,

		// Other spellings used by Privito.Discovering.
		APhyPort = BLOCK_ID_APHY,

		// Spellings of ValUE's notification handling: the management block carries the device
		// notifications, the A-PHY block the link ones, and the RCLK block the recovered clock.
		BLK_ID_CYLETRA_CTRL = BLOCK_ID_MNG,
		BLK_ID_APHY_MNG = BLOCK_ID_APHY,
		BLK_ID_ARM_CPU_RCLK_CTRL = BLOCK_ID_RCLK_AL,
		kBLOCK_ID_RECOVERY_CLOCK = BLOCK_ID_RCLK_AL,
	}

	[Flags]
	public enum BistNotifyBitmaskEnum : byte
	{
		BIST_RX_NOTIFY_BITMASK_APKT_PARSE_ERROR = 1 << 0,
		BIST_TX_NOTIFY_BITMASK_VALIDOWN = 1 << 1,
		BIST_NOTIFY_BITMASK_BER_VAL = 1 << 2,
		BIST_NOTIFY_BITMASK_PER_VAL = 1 << 3,
		BIST_RX_NOTIFY_BITMASK_REMOTE_SLEEP_TO = 1 << 4,
		BIST_RX_NOTIFY_BITMASK_REMOTE_SLEEP_PKT_RCV = 1 << 5
	}

	/// <summary>
	/// Holds a whole AppInfo by value and the complete config and counter frames inline;
	/// UnmanagedType.I1 makes each boolean one byte instead of the four-byte default.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BistPartnerInfo
	{
		public AppInfo pApp;
		public APhyPortEnum aphyPort;
		[MarshalAs(UnmanagedType.I1)]
		public Boolean useCustomTxConfig;
		public BistTxConfigFrame txConfig;
		[MarshalAs(UnmanagedType.I1)]
		public Boolean useCustomRxConfig;
		public BistRxConfigFrame rxConfig;
		public BistTxCounterFrame txFrame;
		public BistRxCountersFrame rxFrame;
		public APhyNofiticationBitmaskEnum notifications;
	}

	/// <summary>
	/// With sequential layout and default packing each field is aligned to its size, so padding
	/// follows the one-byte RclkStep before the ushort and again before the first UInt64. The ten
	/// bucket thresholds are separate fields, not an array.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BistRxConfigFrame
	{
		public byte RclkStep;
		public ushort SampleTimeout;
		public UInt64 PerThreshold;
		public UInt64 BerThreshold;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr0;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr1;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr2;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr3;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr4;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr5;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr6;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr7;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr8;
		[MarshalAs(UnmanagedType.U4)]
		public uint BucketThr9;
		[MarshalAs(UnmanagedType.U4)]
		public uint CrcOkMismtchThr;
	}

	/// <summary>
	/// Raw counts sit next to the PER and BER doubles; latency_counters is inline room for ten
	/// uints, and reading the struct from native memory yields a ten-element array.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BistRxCountersFrame
	{
		[MarshalAs(UnmanagedType.U4)]
		public uint bistBADbitCounter;
		public UInt64 totalPackets;
		public UInt64 badCrcPackets;
		public UInt64 missPackets;
		public double PER;
		public UInt64 totalBits;
		public UInt64 prbsErrBits;
		public double BER;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public uint[] latency_counters;
		[MarshalAs(UnmanagedType.U4)]
		public uint minTimeJitter;
		[MarshalAs(UnmanagedType.U4)]
		public uint maxTimeJitter;
		public UInt64 totalJitter;
		[MarshalAs(UnmanagedType.U4)]
		public uint numElementsInSumDeltaTSReg;
		public double meanJitter;
		[MarshalAs(UnmanagedType.U4)]
		public uint missOrderCnt;
		public UInt64 timeCnt;
	}

	/// <summary>
	/// Values after 0xA1 count up: VA7042 is 0xA2, VA7021 0xA3, VA7044 0xA4; VA7004 restarts at
	/// 0xA8, which makes CHIP_ID_UNKNOWN 0xA9.
	/// </summary>
	public enum ChipFamilyEnum : byte
	{
		CHIP_ID_VA7031 = 0xA1,
		CHIP_ID_VA7042,
		CHIP_ID_VA7021,
		CHIP_ID_VA7044,
		CHIP_ID_VA7004 = 0xA8,
		CHIP_ID_UNKNOWN
	}

	/// <summary>
	/// Carries one local AppInfo and exactly four remote ones inline, so its size is the id plus
	/// five AppInfo blocks and any padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ClusterInfo
	{
		public ushort id;
		public AppInfo local;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public AppInfo[] remote;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CsiConvMap
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public CsiConvRecord[] records;
	}

	// All in MHz
	public enum CsiPhyLaneSpeedMinMaxMhzEnum : UInt16
	{
		VA70XX_CSI_PHY_LANE_SPEED_MIN_80M = 80,
		VA70XX_CSI_PHY_LANE_SPEED_500M = 500,
		VA70XX_CSI_PHY_LANE_MIN_DESKEW_SUPPORTED = 1500,
		VA70XX_CSI_PHY_LANE_SPEED_MAX_2500M = 2500
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CsiPhyParams
	{
		public CsiPhyTypeEnum phyType;
		public CsiIfWidthEnum ifWidth;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public CsiPinMapEnum[] pinMapping;
		/// <summary>
		/// A plain UInt16 in MHz; the type itself does not keep it within the 80 to 2500 range
		/// named in CsiPhyLaneSpeedMinMaxMhzEnum.
		/// </summary>
		public UInt16 laneSpeed;
		public byte numOfLanes;
	}

	/// <summary>
	/// The A2I counter structs use five inline slots per counter and the ALL ones sixteen;
	/// SizeConst fixes these sizes, so changing one changes the layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CsiSnkA2ICounters
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] shortPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] longPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] aphyPackets;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CsiSnkA2IErrCounters
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] badCrcPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] crc32Packets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] badLengthPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] noVcMappingPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] errVcMappingPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] badSepPackets;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CsiSnkAllCounters
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] shortPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] longPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] startOfFrame;
	}

	/// <summary>
	/// Mixes sizes: sixteen message-error slots, five overflow slots, then four single counters.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CsiSnkAllErrCounters
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] messageError;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public uint[] packetsOverflow;
		[MarshalAs(UnmanagedType.U4)]
		public uint badCrc;
		[MarshalAs(UnmanagedType.U4)]
		public uint crc32;
		[MarshalAs(UnmanagedType.U4)]
		public uint crcInSharedMemory;
		[MarshalAs(UnmanagedType.U4)]
		public uint firstFrameDidNotArrive;
	}

	/// <summary>
	/// Bit n matches CsiSnkBlockEnum value n: ALL0 is 1 &lt;&lt; 0 for block 0, A2I_LOCAL is 1
	/// &lt;&lt; 2 for block 2, up to MAX at 1 &lt;&lt; 7 for block 7.
	/// </summary>
	[Flags]
	public enum CsiSnkBlockBitmaskEnum : byte
	{
		CSI_SNK_BLK_BITMASK_ALL0 = 1 << 0,
		CSI_SNK_BLK_BITMASK_ALL1 = 1 << 1,
		CSI_SNK_BLK_BITMASK_A2I_LOCAL = 1 << 2,
		CSI_SNK_BLK_BITMASK_A2I_APHY0 = 1 << 3,
		CSI_SNK_BLK_BITMASK_A2I_APHY1 = 1 << 4,
		CSI_SNK_BLK_BITMASK_A2I_APHY2 = 1 << 5,
		CSI_SNK_BLK_BITMASK_A2I_APHY3 = 1 << 6,
		CSI_SNK_BLK_BITMASK_MAX = 1 << 7
	}

	/// <summary>
	/// CSI_SNK_BLK_AL_MAX is 2, the count of ALL blocks, and A2I_LOCAL is also set to 2, so the A2I
	/// entries run 2 through 6 and CSI_SNK_BLK_MAX is 7.
	/// </summary>
	public enum CsiSnkBlockEnum : byte
	{
		CSI_SNK_BLK_ALL0 = 0,
		CSI_SNK_BLK_ALL1,
		CSI_SNK_BLK_AL_MAX,
		CSI_SNK_BLK_A2I_LOCAL = 2,
		CSI_SNK_BLK_A2I_APHY0,
		CSI_SNK_BLK_A2I_APHY1,
		CSI_SNK_BLK_A2I_APHY2,
		CSI_SNK_BLK_A2I_APHY3,
		CSI_SNK_BLK_MAX
	}

	[Flags]
	public enum CsiSnkNotifyBitmaskEnum : UInt16
	{
		ALL_CURRENT_PKT_CRC32_ERR = 1 << 0,
		STAT1_MC_ERR_DROP = 1 << 1,
		ALL_CURRENT_ERR_UNDERUN = 1 << 2,
		ALL_CURRENT_ERR_OVERRUN_IN = 1 << 3,
		ERR_CRC32IN_ALL_PULSE = 1 << 4,
		ERR_BAD_CRC_ALL = 1 << 5,
		MERONSRC_CSI_INTERRUPT = 1 << 6,
		STAT_CSI_REASON = 1 << 7,
		STAT_A2I_BAD_WC_ERR = 1 << 8,
		PHY_PARITY_ERROR = 1 << 9,
		RIF2APB_INTS = 1 << 10,
		CTRL_INT_PULSE = 1 << 11
	}

	[Flags]
	public enum CsiSnkPhyNotifyBitmaskEnum : byte
	{
		CSI_SNK_PHY_INT_VPG = 1 << 0,
		CSI_SNK_PHY_INT_IDI = 1 << 1,
		CSI_SNK_PHY_INT_PHY = 1 << 3
	}

	/// <summary>
	/// Four per-frame counter arrays of sixteen uints and a four-slot lanePpi array, all inline.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CsiSrcCounters
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] shortPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] longPackets;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] startOfFrame;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public uint[] endOfFrame;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public uint[] lanePpi;
	}

	[Flags]
	public enum CsiSrcNotifyBitmaskEnum : UInt16
	{
		IDIPKT_FIFO_OVF = 1 << 0,
		IDIPKT_FIFO_UNR = 1 << 1,
		IDIIN_FIFO_OVF = 1 << 2,
		IDIIN_FIFO_UNR = 1 << 3,
		ERRHDR_FIFO_OVF = 1 << 4,
		ERRHDR_FIFO_UNR = 1 << 5,
		LENGTH_ERR_CNT_INT = 1 << 6,
		IDI_PARITY_ERR_CNT_INT = 1 << 7,
		CSI_MAX_LONGPKT_ERR = 1 << 8,
		FUSA_ASYNC_MEM_FAIL = 1 << 9,
		APKTGEN_VALIDOWN_INT = 1 << 10,
		HOST_INT = 1 << 11,
		HOST_DIAG_INT = 1 << 12
	}
}
