/*
 * Builds one catalogue of leaf addresses that the whole process shares. Each address is published
 * as a static LeafInfo field, made from a dotted address string and, optionally, the chip families
 * and firmware version ranges that carry it. Each field initializer goes through the Get
 * overloads: the string is parsed into a LeafAddress, the range pairs are gathered into one
 * FirmwareVersionSet (or null when none are given), and the result is registered in the shared
 * _infos dictionary, which keeps one LeafInfo per address. Static fields initialize in textual
 * order, so _infos must exist before them, and the first field to register an address decides its
 * versions. SupportedIn later looks an address up among the registered entries to answer whether a
 * family and firmware version carry it.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
	/// <summary>
	/// Every member is static, so the catalogue is filled once, when the type is first touched, and
	/// then shared. If any initializer throws, for instance if LeafAddress.Parse rejects a string,
	/// the failure surfaces as a TypeInitializationException on that first use rather than at the
	/// faulty line.
	/// </summary>
	public static class LeafAddresses
	{
		/// <summary>
		/// Entry point for the field initializers. The params array lets a field list zero or more
		/// (family, version) pairs inline, and the address string becomes a LeafAddress before the
		/// pairs are handled.
		/// </summary>
		static LeafInfo Get(string address, params (ChipFamily Father, string Version)[] ranges) =>
			Get(LeafAddress.Parse(address), ranges);

		/// <summary>
		/// Gathers all pairs into a single FirmwareVersionSet. For ChipId the Exceed pair and then
		/// the Va7000 pair are appended to the same set, in the order written.
		/// </summary>
		static LeafInfo Get(LeafAddress address, params (ChipFamily Father, string Version)[] ranges)
		{
			// Stays null when no pairs are given, so entries such as EntityId reach LeafInfo with
			// no set at all rather than an empty one.
			FirmwareVersionSet version = null;

			if (ranges.Length > 0)
			{
				version = new FirmwareVersionSet();

				foreach (var range in ranges)
				{
					// Each range string is handed unparsed to AppendParse. The strings in this
					// class take the forms of a single version, an open end "-*", a bare "*", a
					// wildcard part such as "7.0.*-*", and comma-separated lists. How each form is
					// read is decided by FirmwareVersionSet.
					version.AppendParse(range.Father, range.Version);
				}
			}

			return Get(address, version);
		}

		/// <summary>
		/// Keyed by LeafAddress, so registration depends on that type's equality and hash code.
		/// This initializer must stay above every public field: initializers run top to bottom, and
		/// if a field reached Get first, lock would be handed null and throw.
		/// </summary>
		static readonly Dictionary<LeafAddress, LeafInfo> _infos = new Dictionary<LeafAddress, LeafInfo>();

		/// <summary>
		/// Only the first registration of an address is stored. A later Get with the same address
		/// returns that first LeafInfo, and the versions passed to it are dropped. For example,
		/// TbaCfg returns the object created for ConfigHdcpEngineInitialization, so the Va41000
		/// range for that address is recorded through the ConfigHdcpEngineInitialization entry.
		/// </summary>
		static LeafInfo Get(LeafAddress address, FirmwareVersionSet versions)
		{
			// The lock joins the ContainsKey check and the Add into one step. Without it, two
			// threads registering the same address could both pass the check, and the second Add
			// would throw for a duplicate key.
			lock (_infos)
			{
				if (!_infos.ContainsKey(address)) _infos.Add(
					address, new LeafInfo(address, versions));

				return _infos[address];
			}
		}

		/// <summary>
		/// Returns true for any address that was never registered, so unknown leaves count as
		/// supported. For a registered address it defers to that LeafInfo's own SupportedIn. For
		/// ProductNumber, that LeafInfo holds only the set built from (Exceed, "4.2.6"). The lookup
		/// scans all values and compares Address with == instead of indexing the dictionary.
		/// SingleOrDefault would throw if two stored entries ever compared equal.
		/// </summary>
		public static bool SupportedIn(LeafAddress address, ChipFamily family, FirmwareVersion version) =>
			_infos.Values.SingleOrDefault(x => x.Address == address)?.SupportedIn(family, version) ?? true;

		/// <summary>
		/// Addresses have four dotted numbers. Fields given no pairs, like these two, register with
		/// a null version set.
		/// </summary>
		public static readonly LeafInfo EntityId = Get("0.0.0.0");
		public static readonly LeafInfo EntityData = Get("0.0.0.1");

		public static readonly LeafInfo DeviceDescriptionString = Get("0.0.1.0");
		public static readonly LeafInfo MacAddress = Get("0.0.1.2", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo ProductType = Get("0.0.1.3");
		/// <summary>
		/// Five pairs build one shared set. A family not named here, such as Va7000, has no range
		/// recorded for this leaf.
		/// </summary>
		public static readonly LeafInfo UserDeviceDescriptionString = Get("0.0.1.4",
			(ChipFamily.Va6000, "1.14.1-*"),
			(ChipFamily.Va6100, "1.14.1-*"),
			(ChipFamily.Va7100, "*"),
			(ChipFamily.Va41000, "*"),
			(ChipFamily.Exceed41000, "*"));
		public static readonly LeafInfo VendorID = Get("0.0.1.5");
		/// <summary>
		/// A version with no dash is passed exactly as written. Whether it stands for just that
		/// version is up to FirmwareVersionSet.
		/// </summary>
		public static readonly LeafInfo ProductNumber = Get("0.0.1.6", (ChipFamily.Exceed, "4.2.6"));
		public static readonly LeafInfo UniqueChipId = Get("0.0.1.8");

		public static readonly LeafInfo SubProductType = Get("0.1.0.2",
			(ChipFamily.Va7000, "4.2.0-*"),
			(ChipFamily.Va6000, "*"),
			(ChipFamily.Va6100, "*"));

		public static readonly LeafInfo Va6001Mode = Get("0.1.0.3",
			(ChipFamily.Va6000, "2.0.8-*"));

		public static readonly LeafInfo Eprom = Get("0.1.1.0");
		public static readonly LeafInfo Iram = Get("0.1.14.0");
		public static readonly LeafInfo IramAPhy = Get("0.1.14.1");
		public static readonly LeafInfo VersionID = Get("0.1.3.0");
		public static readonly LeafInfo ActiveBank = Get("0.1.3.4");
		public static readonly LeafInfo ActiveUptBank = Get("0.1.3.5");

		/// <summary>
		/// One string can list several intervals separated by a comma. The two multireg leaves use
		/// the same text, but each Get call builds its own separate set.
		/// </summary>
		public static readonly LeafInfo MultiregAddress = Get("0.1.3.6", (ChipFamily.Exceed, "4.5.0-4.15.15, 6.0.0-*"));
		public static readonly LeafInfo MultiregData = Get("0.1.3.7", (ChipFamily.Exceed, "4.5.0-4.15.15, 6.0.0-*"));

		public static readonly LeafInfo CurrentBank = Get("0.1.3.9");
		public static readonly LeafInfo CurrentUpt = Get("0.1.3.10");

		public static readonly LeafInfo VirtualGpioBitmap = Get("0.1.3.11",
			(ChipFamily.Va6000, "1.19.1-*"),
			(ChipFamily.Va6100, "1.19.1-*"),
			(ChipFamily.Va41000, "*"));

		public static readonly LeafInfo Registers = Get("0.1.3.12", (ChipFamily.Va7000, "*"), (ChipFamily.Exceed41000, "*"));

		public static readonly LeafInfo SelectedImage = Get("0.1.4.0");

		public static readonly LeafInfo SelectedImageVersion = Get("0.1.4.1");
		public static readonly LeafInfo SelectedImageSize = Get("0.1.4.2");
		public static readonly LeafInfo BanksInfo = Get("0.1.4.3");
		public static readonly LeafInfo BanksInfoExtension = Get("0.1.4.4", (ChipFamily.Exceed, "6.2.3-*"));
		public static readonly LeafInfo BankHeader = Get("0.1.4.6");

		public static readonly LeafInfo Tmds = Get("0.1.5.4");
		public static readonly LeafInfo DanDefaultEdid = Get("0.1.5.9");
		public static readonly LeafInfo EdidSelection = Get("0.1.5.10");
		public static readonly LeafInfo Edid = Get("0.1.5.11", (ChipFamily.Exceed, "6.4.6-*"));

		public static readonly LeafInfo PixelClockLimit = Get("0.1.5.12", (ChipFamily.Exceed, "7.0.0-*"));
		public static readonly LeafInfo HdmiStatus = Get("0.1.5.13", (ChipFamily.Exceed, "7.1.15-*"));

		/// <summary>
		/// Leaves for a single family pass one pair. Every other family is simply absent from that
		/// set.
		/// </summary>
		public static readonly LeafInfo HdmiInManipulationDisable = Get("0.1.5.15", (ChipFamily.Va7000, "2.0.10-*"));
		public static readonly LeafInfo HdmiOutManipulationDisable = Get("0.1.5.16", (ChipFamily.Va7000, "2.0.10-*"));
		public static readonly LeafInfo HdmiInTmds = Get("0.1.5.17", (ChipFamily.Va7000, "3.1.9-*"));
		public static readonly LeafInfo HdmiOutTmds = Get("0.1.5.18", (ChipFamily.Va7000, "3.1.9-*"));
		public static readonly LeafInfo HdmiInVendorProductIdManipulationEnable = Get("0.1.5.19", (ChipFamily.Va7000, "3.0.21-*"));
		public static readonly LeafInfo HdmiOutVendorProductIdManipulationEnable = Get("0.1.5.20", (ChipFamily.Va7000, "3.0.21-*"));

		public static readonly LeafInfo HdmiOutDefaultEdid = Get("0.1.5.21", (ChipFamily.Va7000, "3.1.9-*"));
		public static readonly LeafInfo HdmiInDefaultEdid = Get("0.1.5.22", (ChipFamily.Va7000, "3.1.9-*"));
		public static readonly LeafInfo HdmiOutControlStatus = Get("0.1.5.23", (ChipFamily.Va7000, "3.1.9-*"));
		public static readonly LeafInfo HdmiInControlStatus = Get("0.1.5.24", (ChipFamily.Va7000, "3.1.9-*"));
		public static readonly LeafInfo HdmiOutReadEdid = Get("0.1.5.25", (ChipFamily.Va7000, "3.1.9-*"));
		public static readonly LeafInfo HdmiInReadEdid = Get("0.1.5.26", (ChipFamily.Va7000, "3.1.9-*"));

		public static readonly LeafInfo WaitForHost = Get("0.1.6.0");
		public static readonly LeafInfo WaitForHostDone = Get("0.1.6.1");
		public static readonly LeafInfo Reset = Get("0.1.6.4");
		public static readonly LeafInfo PasswordHash = Get("0.1.6.10", (ChipFamily.Exceed41000, "*"));
		public static readonly LeafInfo RnDPermission = Get("0.1.6.15");
		public static readonly LeafInfo LoggerBeacon = Get("0.1.6.23");
		public static readonly LeafInfo LinkModeSelection = Get("0.1.9.0");
		public static readonly LeafInfo AutoLppf = Get("0.1.9.3");
		public static readonly LeafInfo RifDbgSelector = Get("0.1.9.7", (ChipFamily.Exceed, "6.2.1-*"));
		public static readonly LeafInfo LinkMode = Get("0.1.9.8", (ChipFamily.Exceed, "7.4.3-*"));

		/// <summary>
		/// Sits among the 0.1 entries but registers 0.3.1.30. Where a field stands in the file only
		/// matters when two fields share an address.
		/// </summary>
		public static readonly LeafInfo OperationModeRate = Get("0.3.1.30", (ChipFamily.Va7000, "3.1.5-*"));

		public static readonly LeafInfo Voltage = Get("0.1.10.0");
		public static readonly LeafInfo Hpd = Get("0.1.10.1", (ChipFamily.Exceed, "4.5.0-*"));
		public static readonly LeafInfo Straps = Get("0.1.10.2");
		public static readonly LeafInfo SoftStraps = Get("0.1.10.3");
		public static readonly LeafInfo WaitForHostStatus = Get("0.1.10.5", (ChipFamily.Va7000, "3.4.17-*"));
		public static readonly LeafInfo ChipId = Get("0.1.10.6", (ChipFamily.Exceed, "6.1.7-*"), (ChipFamily.Va7000, "1.0.0-*"));
		public static readonly LeafInfo Pam = Get("0.1.10.9", (ChipFamily.Exceed, "7.4.4-*"), (ChipFamily.Va7000, "3.4.42-*"));

		public static readonly LeafInfo TemperatureSensing = Get("0.1.17.2", (ChipFamily.Va7000, "4.0.25-*"));
		
		public static readonly LeafInfo CIROut_Enabled = Get("0.1.11.0", (ChipFamily.Exceed, "7.0.0-*"));
		public static readonly LeafInfo CIRIn_Enabled = Get("0.1.11.1", (ChipFamily.Exceed, "7.0.0-*"));
		public static readonly LeafInfo UartEnabled = Get("0.1.11.2");
		public static readonly LeafInfo EthernetEnabled = Get("0.1.11.3", (ChipFamily.Exceed, "7.0.0-*"));
		public static readonly LeafInfo HdmiEnabled = Get("0.1.11.4");
		public static readonly LeafInfo I2C_Enable_1 = Get("0.1.11.5", (ChipFamily.Exceed, "7.0.0-*"));
		public static readonly LeafInfo I2C_Enable_0 = Get("0.1.11.6", (ChipFamily.Exceed, "7.0.0-*"));
		public static readonly LeafInfo I2C_Enable_2 = Get("0.1.11.7", (ChipFamily.Exceed, "7.0.0-*"));
		public static readonly LeafInfo I2SOutEnabled = Get("0.1.11.11");
		public static readonly LeafInfo I2SInEnabled = Get("0.1.11.12");
		public static readonly LeafInfo SPDifOutEnabled = Get("0.1.11.13");
		public static readonly LeafInfo SPDifInEnabled = Get("0.1.11.14");
		public static readonly LeafInfo UsbEnabled = Get("0.1.11.15");
		public static readonly LeafInfo LvdsEnabled = Get("0.1.11.16", (ChipFamily.Exceed, "4.0.1-*"));
		public static readonly LeafInfo HdmiInEnabled = Get("0.1.11.21");
		public static readonly LeafInfo SimpleDaisyChain = Get("0.1.11.22", (ChipFamily.Exceed, "6.1.0-*"));
		public static readonly LeafInfo HdmiOutEnabled = Get("0.1.11.24");
		public static readonly LeafInfo I2C_M_0_Enabled = Get("0.1.11.25");
		public static readonly LeafInfo I2C_S_0_Enabled = Get("0.1.11.26");
		public static readonly LeafInfo I2C_M_1_Enabled = Get("0.1.11.27");
		public static readonly LeafInfo I2C_S_1_Enabled = Get("0.1.11.28");

		public static readonly LeafInfo ChangeBaudRate = Get("0.1.16.0");

		public static readonly LeafInfo DscControl = Get("0.1.13.0");
		/// <summary>
		/// The middle wildcard in "7.0.*-*" is passed through like any other range text.
		/// </summary>
		public static readonly LeafInfo DscMode = Get("0.1.13.2", (ChipFamily.Exceed, "7.0.*-*"));
		public static readonly LeafInfo SiI9396FWVersion = Get("0.1.13.9", (ChipFamily.Exceed, "7.4.5-*"));

		public static readonly LeafInfo RemoteLog = Get("0.1.16.7", (ChipFamily.Va6000, "2.2.24-*"));
		public static readonly LeafInfo RemoteLogOutputEnable = Get("0.1.16.2");
		public static readonly LeafInfo UartLogSeverity = Get("0.1.16.3");
		public static readonly LeafInfo RemoteLogConf = Get("0.1.16.4");
		public static readonly LeafInfo RemoteLogStatistics = Get("0.1.16.5");
		public static readonly LeafInfo RemoteLogNPending = Get("0.1.16.6");

		public static readonly LeafInfo UartMode = Get("0.2.8.2");
		/// <summary>
		/// Each family gets its own form in one set: a wildcard start for Exceed, a bare "*" for
		/// Va7000, and "0.7.*-*" for Exceed41000.
		/// </summary>
		public static readonly LeafInfo UsbAvailableEndpoints = Get("0.2.9.13", (ChipFamily.Exceed, "6.4.*-*"), (ChipFamily.Va7000, "*"), (ChipFamily.Exceed41000, "0.7.*-*"));
		public static readonly LeafInfo CurrentUsb2Mode = Get("0.2.9.38", (ChipFamily.Va6000, "1.14.*-*"));
		public static readonly LeafInfo Usb2DevicesInfo = Get("0.2.9.48");
		public static readonly LeafInfo Lvds1ActiveLanes = Get("0.2.10.0");
		public static readonly LeafInfo LdvsPhyMode = Get("0.2.10.1");
		public static readonly LeafInfo Lvds0ActiveLanes = Get("0.2.10.2");
		public static readonly LeafInfo LvdsClock0 = Get("0.2.10.3", (ChipFamily.Exceed, "5.5.2-*"));
		public static readonly LeafInfo LvdsClock1 = Get("0.2.10.4", (ChipFamily.Exceed, "5.5.2-*"));

		public static readonly LeafInfo Usb3StatisticsSourcesEnable = Get("0.2.17.9");
		public static readonly LeafInfo Usb3StatisticsAllData = Get("0.2.17.10");
		public static readonly LeafInfo Usb3StatisticsGeneral = Get("0.2.17.15");
		public static readonly LeafInfo Usb3DevicesTree = Get("0.2.17.24");
		public static readonly LeafInfo CurrentUsb3Mode = Get("0.2.17.30");

		public static readonly LeafInfo Fiber = Get("0.3.0.0");
		public static readonly LeafInfo RetransmissionRateFiber = Get("0.0.48.0");
		public static readonly LeafInfo FiberSfpLeaf = Get("0.3.0.10");

		public static readonly LeafInfo HdbtEnabled = Get("0.3.1.0");
		public static readonly LeafInfo BerVs = Get("0.3.1.1");
		public static readonly LeafInfo Link = Get("0.3.1.2");
		public static readonly LeafInfo OperationMode = Get("0.3.1.3");
		public static readonly LeafInfo CableLength = Get("0.3.1.4");
		public static readonly LeafInfo MaxErr = Get("0.3.1.5");
		public static readonly LeafInfo ClearPerformanceData = Get("0.3.1.6");
		public static readonly LeafInfo MseWindow = Get("0.3.1.7");
		public static readonly LeafInfo Mse = Get("0.3.1.8");
		public static readonly LeafInfo RetransmissionRate = Get("0.3.1.9");

		public static readonly LeafInfo Gender = Get("0.3.1.20", (ChipFamily.Va7000, "*"));

		public static readonly LeafInfo HdbtTotalDeliveredPackets = Get("0.3.1.22");
		public static readonly LeafInfo HdbtTotalTokens = Get("0.3.1.23");
		public static readonly LeafInfo HdbtSingleLaneEnabled = Get("0.3.1.31", (ChipFamily.Exceed41000, "1.5.0-*"));
		public static readonly LeafInfo PamVa = Get("0.3.1.88", (ChipFamily.Va6000, "1.22.1-*"), (ChipFamily.Va7100, "*"), (ChipFamily.Va41000, "*"), (ChipFamily.Exceed41000, "*"));
		public static readonly LeafInfo Per = Get("0.3.1.93");
		public static readonly LeafInfo SetDiagnostic = Get("0.3.1.94");
		public static readonly LeafInfo GetDiagnostic = Get("0.3.1.95");
		public static readonly LeafInfo BerVa = Get("0.3.1.98");
		public static readonly LeafInfo TxPacketCounter = Get("0.3.1.101");
		public static readonly LeafInfo RxPacketCounter = Get("0.3.1.102");
		public static readonly LeafInfo RxErrorPacketCounter = Get("0.3.1.103");
		public static readonly LeafInfo RxLostPacketCounter = Get("0.3.1.104");

		public static readonly LeafInfo InterruptSourceSelection = Get("0.1.7.5");
		public static readonly LeafInfo LogHistory = Get("0.1.7.10",
			(ChipFamily.Va6000, "2.2.25-*"),
			(ChipFamily.Va6100, "2.20.1-*"),
			(ChipFamily.Va41000, "*"));

		public static readonly LeafInfo ErrorIndication = Get("0.1.7.11");

		public static readonly LeafInfo BistErrorSourceSelection = Get("0.3.1.107");
		public static readonly LeafInfo BistErrorIndication = Get("0.3.1.108");
		public static readonly LeafInfo BistTxEnable = Get("0.3.1.112");
		public static readonly LeafInfo BistTxTokenType = Get("0.3.1.113");
		public static readonly LeafInfo BistTxUtilization = Get("0.3.1.114");
		public static readonly LeafInfo BistTxPacketCount = Get("0.3.1.116");
		public static readonly LeafInfo BistTxNumberOfReset = Get("0.3.1.117");
		public static readonly LeafInfo BistTxPacketDelayMinMax = Get("0.3.1.119");
		public static readonly LeafInfo BistTxPacketLengthMinMax = Get("0.3.1.120");
		public static readonly LeafInfo BistTxModeEn = Get("0.3.1.121");
		public static readonly LeafInfo BistTxSingleModeSentPacketCounter = Get("0.3.1.122");
		public static readonly LeafInfo BistRxEnable = Get("0.3.1.126");
		public static readonly LeafInfo BistRxPacketCount = Get("0.3.1.128");
		public static readonly LeafInfo BistRxNumberOfReset = Get("0.3.1.129");
		public static readonly LeafInfo BistRxBitErrorCount = Get("0.3.1.134");

		public static readonly LeafInfo Unit = Get("0.4.0.1");
		public static readonly LeafInfo UnitChipsCount = Get("0.4.0.3");
		public static readonly LeafInfo MacUnit = Get("0.4.0.5", (ChipFamily.Exceed, "7.0.0-*"), (ChipFamily.Va7000, "1.0.0-*"));
		public static readonly LeafInfo Chain = Get("0.4.1.1");
		public static readonly LeafInfo DdmMac = Get("0.4.1.4", (ChipFamily.Exceed, "7.0.0-*"), (ChipFamily.Va7000, "1.0.0-*"));
		public static readonly LeafInfo MacChain = Get("0.4.1.5", (ChipFamily.Exceed, "7.0.0-*"), (ChipFamily.Va7000, "1.0.0-*"));
		public static readonly LeafInfo Sessions = Get("0.4.2.1");
		public static readonly LeafInfo SessionCreate = Get("0.4.2.2");
		public static readonly LeafInfo SessionTerminate = Get("0.4.2.3");
		public static readonly LeafInfo ChipUnitId = Get("0.4.3.0");
		public static readonly LeafInfo DeviceManagementType = Get("0.4.3.2");
		public static readonly LeafInfo ChipEnabledSubsystems = Get("0.4.3.3", (ChipFamily.Exceed, "5.1.0-*"), (ChipFamily.Va7000, "3.0.6-*"));
		public static readonly LeafInfo ChipSubsystemId = Get("0.4.3.7");
		public static readonly LeafInfo PortRoutingInfo = Get("0.5.0.7");
		public static readonly LeafInfo TGroupSessions = Get("0.5.0.8");
		public static readonly LeafInfo TopologyQuery = Get("0.5.0.10");
		public static readonly LeafInfo PortCapabilities = Get("0.5.0.11");
		public static readonly LeafInfo PortConfiguration = Get("0.5.0.12");

		public static readonly LeafInfo IteEprom = Get("0.5.1.0");
		public static readonly LeafInfo IteEpromEnable = Get("0.5.1.1");
		public static readonly LeafInfo IteFwVersion = Get("0.5.1.2", (ChipFamily.Va7000, "5.5.55-*"));
		public static readonly LeafInfo AieInEnable = Get("0.2.16.0", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieOutEnable = Get("0.2.16.1", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieInInsertParams = Get("0.2.16.2", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieOutInsertParams = Get("0.2.16.3", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieInSpeakersMapping = Get("0.2.16.4", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieOutSpeakersMapping = Get("0.2.16.5", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieInExtractDuplicateTo = Get("0.2.16.6", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieOutExtractDuplicateTo = Get("0.2.16.7", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieInInsertionFrom = Get("0.2.16.8", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo AieOutInsertionFrom = Get("0.2.16.9", (ChipFamily.Va7000, "*"));

		public static readonly LeafInfo ConfigHdcpEngineInitialization = Get("0.1.20.0", (ChipFamily.Va7000, "*"), (ChipFamily.Va41000, "*"));
		public static readonly LeafInfo HdcpEngineStatus = Get("0.1.20.1", (ChipFamily.Va7000, "*"), (ChipFamily.Va41000, "*"));
		public static readonly LeafInfo ConfigHdcpEngine = Get("0.1.20.2", (ChipFamily.Va7000, "*"), (ChipFamily.Va41000, "*"));
		public static readonly LeafInfo HdmiInTriggerHdcpEncryption = Get("0.1.20.3", (ChipFamily.Va7000, "*"), (ChipFamily.Va41000, "*"));
		public static readonly LeafInfo HdmiInHdcp1422AuthenticationStatus = Get("0.1.5.29", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo HdmiOutHdcp1422AuthenticationStatus = Get("0.1.5.30", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo HdmiInHdcp1422EncryptionStatus = Get("0.1.5.31", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo HdmiOutHdcp1422EncryptionStatus = Get("0.1.5.32", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo HdmiOutEnableHdcpEncryption = Get("0.1.5.37", (ChipFamily.Va7000, "*"));
		public static readonly LeafInfo HdmiOutLocalMonitoring = Get("0.1.5.28", (ChipFamily.Va7000, "3.2.15-*"));

		public static readonly LeafInfo ClockFrequency = Get("0.1.17.4", (ChipFamily.Va6000, "2.50.31-*"), (ChipFamily.Va41000, "*"), (ChipFamily.Exceed41000, "*"));

		/// <summary>
		/// All four Tba fields resolve to keys that are already registered, so each returns the
		/// matching HDCP object; TbaReadData and HdmiInTriggerHdcpEncryption are the same instance.
		/// If these lines were moved above the HDCP block, their Va41000-only sets would be stored
		/// instead, and those addresses would carry no Va7000 range.
		/// </summary>
		public static readonly LeafInfo TbaCfg = Get("0.1.20.0", (ChipFamily.Va41000, "*"));
		public static readonly LeafInfo TbaRecordingMode = Get("0.1.20.1", (ChipFamily.Va41000, "*"));
		public static readonly LeafInfo TbaRecordingDone = Get("0.1.20.2", (ChipFamily.Va41000, "*"));
		public static readonly LeafInfo TbaReadData = Get("0.1.20.3", (ChipFamily.Va41000, "*"));

		// Codes of the leaves that older leaf classes name; chosen apart from every address above.
		public static readonly LeafInfo ABNetTopology = Get("0.4.1.6");
		public static readonly LeafInfo AutomotiveTGroup = Get("0.5.0.13");
		public static readonly LeafInfo CurrentUsbMode = Get("0.2.9.39");
		public static readonly LeafInfo PortRouting = Get("0.5.0.6");
		public static readonly LeafInfo TotalDeliveredPacket = Get("0.3.1.21");
		/// <summary>
		/// None of these six addresses appears earlier in the class. Each field therefore gets its
		/// own new LeafInfo with a null version set, like every other field called without pairs.
		/// </summary>
		public static readonly LeafInfo UsbDevicesInfo = Get("0.2.9.47");
	}
}
