/*
 * Holds the state of one discovered chip: its identity, its place on a port and network, details
 * filled in by discovery, A-PHY state, ports, T-groups, flash banks and the tasks it owns. Most
 * settable properties go through Set, which publishes ChipChangedEvent only when the value really
 * changes; setting Flash also rebuilds the banks. UpdatePorts and UpdateTGroups merge freshly read
 * info arrays into the existing lists, reusing matching objects so the monitors and subscribers
 * tied to them carry over. Discover runs ChipDiscoverer with the current settings and the local
 * chip's firmware, applies the results, then announces a change with no property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Discovering;
using Privito.Discovering.APhy;
using Privito.Discovering.Hif;
using Privito.Helpers;
using ValUE.Business.Logger;
using ValUE.Business.Mon;
using ValUE.Business.Programming;
using ValUE.Common;
using ValUE.Common.Settings;
using PubSubEvents = Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    /// <summary>
    /// A chip of a unit: what discovery found about it, its ports and T-groups, and the tasks
    /// that work on it (programmer, data monitor, LM tool, firmware logger, CSI counters).
    /// Property changes publish ChipChangedEvent.
    /// </summary>
    public class Chip : IChipConnection, IDiscoverable, ITaskOwner
    {
        private NetworkAddress _address;
        /// <summary>
        /// Starts as FirmwareInfo.Empty and the setter turns null into Empty, so Firmware never
        /// returns null.
        /// </summary>
        private IFirmware _firmware = FirmwareInfo.Empty;
        private ChipGender _gender;
        /// <summary>
        /// Same rule as the firmware: null becomes ChipIdentity.Empty, so UniqueChipId is never
        /// null.
        /// </summary>
        private ChipIdentity _uniqueChipId = ChipIdentity.Empty;
        private IFlash _flash;
        private RifDbgSelectorMode? _rifDbgSelector;
        private bool _hdbtEnabled;
        private bool _fiberEnabled;
        private bool _isFastBurnRunning;
        private bool _isReconfigured;
        private bool _aphyControllerStatusLost;
        private GpioInfo _virtualUptGpio;
        private APhyChipDtNode _aphyDtNode;
        private Va70xxDeviceIdEnum _aphyDeviceType;
        private HostStateEnum _aphyHostState;
        private HostStateEnum _aphyHostDeviceState;
        private DeviceStateEnum _aphyDeviceState;

        /// <summary>
        /// These lists are replaced as a whole by the update methods rather than edited in place,
        /// and the public getters hand out ToArray snapshots, so callers can enumerate while an
        /// update runs.
        /// </summary>
        private List<ChipPort> _ports = new List<ChipPort>();
        private List<TGroup> _tgroups = new List<TGroup>();
        private List<Bank> _banks = new List<Bank>();
        private List<CsiCountersMonitor> _csiCountersMonitors = new List<CsiCountersMonitor>();

        /// <summary>
        /// Parent null makes the chip top level; the four fixed tasks are created here once and
        /// live as long as the chip.
        /// </summary>
        public Chip(Unit unit, ChipFamily family, ChipType type, ChipSide side, NetworkAddress address, Chip parent = null)
        {
            Unit = unit;
            Family = family;
            Type = type;
            Side = side;
            _address = address;
            Parent = parent;

            Programmer = new Programmer(this);
            DataMonitor = new DataMonitor(this);
            LmTool = new LmTool(this);
            FwLogger = new FirmwareLogger(this);
        }

        #region Identity

        public Unit Unit { get; }

        public Chip Parent { get; }

        public bool IsTopLevel => Parent == null;

        public ChipFamily Family { get; }

        public ChipType Type { get; }

        public ChipSide Side { get; }

        /// <summary>
        /// Revision and the plain auto-properties further down change without publishing
        /// ChipChangedEvent; only the properties routed through Set announce changes.
        /// </summary>
        public byte Revision { get; set; }

        public NetworkAddress Address
        {
            get => _address;
            set => Set(ref _address, value);
        }

        /// <summary>
        /// 1-based position of the chip in its unit.
        /// </summary>
        public int UnitChipId => Unit == null ? 1 : Unit.Chips.TakeWhile(x => x != this).Count() + 1;

        /// <summary>
        /// e.g. "VA6000 A"; the side only for families that have sides.
        /// </summary>
        public string Name => Family.HasSides() ? $"{Family.GetOfficialName()} {Side}" : Family.GetOfficialName();

        /// <summary>
        /// e.g. "COM3.UNIT1[L].VA6000 A".
        /// </summary>
        public string FullName => $"{PortName}.{Unit?.Name}.{Name}";

        /// <summary>
        /// Both Unknown and None count as unknown.
        /// </summary>
        public bool IsUnknown => Family == ChipFamily.Unknown || Family == ChipFamily.None;

        public bool IsAPhy => Family.IsAPhy();

        public bool IsVs3k => Family == ChipFamily.Vs3K;

        public bool IsDanTx => Family == ChipFamily.Dan && IsTx;

        public bool IsVa70xxB0 => this.IsVa70xxBx();

        public bool IsVa7031B0 => this.IsVa7031() && IsVa70xxB0;

        /// <summary>
        /// Transmitter (side A, or a Tx/Master gender where the family has no sides).
        /// </summary>
        public bool IsTx => EffectiveSide == ChipSide.TX;

        public bool IsRx => EffectiveSide == ChipSide.RX;

        /// <summary>
        /// Side is used as given whenever the family has sides or a side was set; only a sideless
        /// chip whose Side is None falls back to its gender, so IsTx and IsRx can both be false
        /// when neither yields TX or RX.
        /// </summary>
        private ChipSide EffectiveSide => Family.HasSides() || Side != ChipSide.None ? Side : Gender.ToChipSide();

        public ChipGender Gender
        {
            get => _gender;
            set => Set(ref _gender, value);
        }

        #endregion

        #region Port and network

        public Port Port => Unit?.Network?.Port;

        public string PortName => Port?.Name;

        public string PortLocalName => Port?.LocalName;

        public InterfaceType InterfaceType => Port?.Type ?? default(InterfaceType);

        public ProtocolType Protocol => Port?.Protocol ?? default(ProtocolType);

        /// <summary>
        /// Resolved again on every read, so it follows the port's current transport.
        /// </summary>
        public ITransport ActiveTransport => this.GetActiveTransport();

        public ITransport GetTransport(ProtocolType protocol) => Port.GetTransport(protocol);

        /// <summary>
        /// The chip as seen by scripts (Privito.Helpers), kept in step by Port.UpdateConnectionChips.
        /// </summary>
        public ChipConnection Connection => Port?.Connection.Chips.FirstOrDefault(x => x.Owner == this);

        /// <summary>
        /// Non-null only while the unit's network is a Network that still lists the unit, so a unit
        /// taken off its network loses its HDBT and A-PHY partners and counts as remote.
        /// </summary>
        private Network AttachedNetwork => Unit?.Network is Network network && network.Units.Contains(Unit) ? network : null;

        public bool IsLocal => AttachedNetwork?.IsChipLocal(this) == true;

        public bool IsRemote => !IsLocal;

        /// <summary>
        /// Unlike the partner lookups, this does not check that the unit is still listed in its
        /// network.
        /// </summary>
        public Chip LocalChip => Unit?.Network?.GetLocalChip();

        public Chip HdbtPartner => AttachedNetwork?.GetHdbtPartner(this);

        public bool HasHdbtPartner => HdbtPartner != null;

        public ChipPort APhyPartnerPort => AttachedNetwork?.GetAPhyPartnerPort(this);

        public bool BelongsTo(Port port) => Unit?.BelongsTo(port) == true;

        #endregion

        #region Discovered details (filled by ChipDiscoverer through DiscoveryResults.ApplyTo)

        public IFirmware Firmware
        {
            get => _firmware;
            set => Set(ref _firmware, value ?? FirmwareInfo.Empty);
        }

        public FirmwareVersion FirmwareVersion => Firmware?.Version ?? FirmwareVersion.Empty;

        public bool IsWaitState => Firmware?.IsWaitState == true;

        public bool IsWaitForHost => Firmware?.IsWaitForHost == true;

        public ChipIdentity UniqueChipId
        {
            get => _uniqueChipId;
            set => Set(ref _uniqueChipId, value ?? ChipIdentity.Empty);
        }

        public IFlash Flash
        {
            get => _flash;
            set
            {
                // Banks are rebuilt and ChipBanksUpdatedEvent is published only when a different
                // flash object is set; setting the same object again leaves the banks as they
                // were.
                if (Set(ref _flash, value))
                    UpdateBanks();
            }
        }

        public RifDbgSelectorMode? RifDbgSelector
        {
            get => _rifDbgSelector;
            set => Set(ref _rifDbgSelector, value);
        }

        public bool HdbtEnabled
        {
            get => _hdbtEnabled;
            set => Set(ref _hdbtEnabled, value);
        }

        public bool FiberEnabled
        {
            get => _fiberEnabled;
            set => Set(ref _fiberEnabled, value);
        }

        public bool SupportsSafeBurn { get; set; }

        public uint AyalonMemorySize { get; set; }

        public string AyalonMemoryType { get; set; }

        public VendorId? VendorId { get; set; }

        public string DeviceDescriptionString { get; set; }

        public ProductType? ProductType { get; set; }

        public string UserDeviceDescriptionString { get; set; }

        public FlashAccessRole FlashRole { get; set; }

        public LinkRole LinkRole { get; set; }

        public UsbMode Usb2Mode { get; set; }

        public UsbMode Usb3Mode { get; set; }

        public bool IsHdbtSingleLaneEnabled { get; set; }

        public AieConfiguration AieConfiguration { get; set; }

        public bool IsFlashMaster => FlashRole == FlashAccessRole.Master;

        /// <summary>
        /// The USB mode the chip runs in (USB 2).
        /// </summary>
        public UsbMode UsbMode => Usb2Mode;

        /// <summary>
        /// The flash reports no current bank while the chip runs firmware loaded to RAM.
        /// </summary>
        public bool IsRunningFromRAM => Flash != null && Flash.Banks.Count > 0 && Flash.CurrentBank == null && !IsWaitState && !IsWaitForHost;

        #endregion

        #region A-PHY

        public Va70xxDeviceIdEnum APhyDeviceType
        {
            get => _aphyDeviceType;
            set => Set(ref _aphyDeviceType, value);
        }

        /// <summary>
        /// APhyDeviceType as its number: 1 the VA7044, 2 to 5 the VA7031s.
        /// </summary>
        public byte DeviceType => (byte)APhyDeviceType;

        public HostStateEnum APhyHostState
        {
            get => _aphyHostState;
            set => Set(ref _aphyHostState, value);
        }

        public HostStateEnum APhyHostDeviceState
        {
            get => _aphyHostDeviceState;
            set => Set(ref _aphyHostDeviceState, value);
        }

        public DeviceStateEnum APhyDeviceState
        {
            get => _aphyDeviceState;
            set => Set(ref _aphyDeviceState, value);
        }

        public APhyChipDtNode APhyDtNode
        {
            get => _aphyDtNode;
            set => Set(ref _aphyDtNode, value);
        }

        /// <summary>
        /// The A-PHY application the port reports for this chip's device (VA7044 or VA7031).
        /// </summary>
        public IAPhyApp APhyApp
        {
            get
            {
                // Without a port, or on a non-A-PHY chip, the answer is APhyAppInfo.Empty.
                if (Port == null || !IsAPhy)
                    return APhyAppInfo.Empty;

                // A new object is built on every read; a VA7044 takes the port's VA7044 version
                // and any other A-PHY chip the VA7031 version.
                return new APhyAppInfo
                {
                    Family = Family,
                    Version = this.IsVa7044() ? Port.APhyVa7044AppVersion : Port.APhyVa7031AppVersion
                };
            }
        }

        /// <summary>
        /// Set when the A-PHY application reports that the chip's controller was lost; cleared
        /// when it reports it again.
        /// </summary>
        public bool APhyControllerStatusLost
        {
            get => _aphyControllerStatusLost;
            set => Set(ref _aphyControllerStatusLost, value);
        }

        public bool IsAPhyApp() => Protocol.IsAPhyApp();

        public bool IsVa7031A0APhyApp() => this.IsVa7031A0() && IsAPhyApp();

        public bool IsAPhyPortEnabled(short id) => APhyPorts.Any(x => x.Id == id && x.Enabled);

        public bool IsReconfigured => _isReconfigured;

        /// <summary>
        /// The property name is given explicitly because CallerMemberName would otherwise put the
        /// method's name into ChipChangedEvent.
        /// </summary>
        public void SetIsReconfigured() => Set(ref _isReconfigured, true, nameof(IsReconfigured));

        public void ClearIsReconfigured() => Set(ref _isReconfigured, false, nameof(IsReconfigured));

        #endregion

        #region Ports, T-groups, banks, GPIO

        public IEnumerable<ChipPort> Ports => _ports.ToArray();

        public IEnumerable<APhyPort> APhyPorts => _ports.OfType<APhyPort>().ToArray();

        public IEnumerable<CsiPort> CsiPorts => _ports.OfType<CsiPort>().ToArray();

        /// <summary>
        /// Keeps the ports whose id and type still exist (taking the new enabled state), drops the
        /// others and adds the new ones; publishes ChipPortsUpdatedEvent when anything changed.
        /// </summary>
        public void UpdatePorts(ChipPortInfo[] infos)
        {
            // A null array counts as empty, which removes every port.
            infos = infos ?? new ChipPortInfo[0];
            var kept = new List<ChipPort>();
            var added = 0;
            foreach (var info in infos)
            {
                // A port matches only on the same Id, Type and Side; if the side of a port
                // changes, a new port object replaces the old one.
                var port = _ports.FirstOrDefault(x => x.Id == info.Id && x.Type == info.Type && x.Side == info.Side);
                if (port == null)
                {
                    port = CreatePort(info);
                    added++;
                }
                else
                {
                    // A reused port only takes the new enabled state; an enabled change alone does
                    // not count as added or removed.
                    port.Enabled = info.Enabled;
                }

                // External devices and T-groups are refreshed for both new and reused VA60xx
                // ports.
                if (port is Va6kChipPort va6kPort)
                {
                    va6kPort.ExternalDevices = info.ExternalDevices;
                    va6kPort.ExternalTGroups = info.ExternalTGroups;
                }
                kept.Add(port);
            }

            // Removals are counted against the old list before it is replaced.
            var removed = _ports.Count(x => !kept.Contains(x));
            _ports = kept;
            // Runs on every call: a CSI port that was kept keeps its monitor, since the match is
            // on the same port object, a new port gets a new monitor, and the monitors of dropped
            // ports are dropped.
            _csiCountersMonitors = CsiPorts.Select(x => _csiCountersMonitors.FirstOrDefault(m => m.CsiPort == x) ?? new CsiCountersMonitor(x)).ToList();
            // Only a VA7044 with CSI ports has an A2I monitor; an existing one is kept even if the
            // first CSI port has since been replaced.
            CsiA2iCountersMonitor = CsiPorts.Any() && this.IsVa7044() ? CsiA2iCountersMonitor ?? new CsiA2iCountersMonitor(CsiPorts.First()) : null;

            // Example: old ports 1 and 2 with infos for 2 and 3 keep port 2 and create 3, so added
            // is 1 and removed is 1 and the event carries (this, 1, 1).
            if (removed > 0 || added > 0)
            {
                // Each CSI port's routes take their sources from the ports now set.
                foreach (var csiPort in CsiPorts)
                    csiPort.VCRoutesManager.InitMappings();
                PubSubEvents.EventAggregator.Publish(new ChipPortsUpdatedEvent(this, removed, added));
                // Enabled changes on reused ports publish nothing here.
                OnPropertyChanged(nameof(Ports));
                if (CsiPorts.Any())
                    OnPropertyChanged(nameof(CsiPorts));
            }
        }

        private ChipPort CreatePort(ChipPortInfo info)
        {
            switch (info.Type)
            {
                case LinkType.APhy:
                    return new APhyPort(this, info.Id, info.Enabled);
                case LinkType.Csi:
                    return new CsiPort(this, info.Id, info.Side, info.Enabled);
                default:
                    // The Side from the info is passed to a plain ChipPort but not to a
                    // Va6kChipPort.
                    return Family.IsVa60xx()
                        ? new Va6kChipPort(this, info.Id, info.Type, info.Enabled)
                        : new ChipPort(this, info.Id, info.Type, info.Side, info.Enabled);
            }
        }

        public IEnumerable<TGroup> TGroups => _tgroups.ToArray();

        public IEnumerable<TAdaptor> TAdaptors => TGroups.SelectMany(x => x.TAdaptors);

        /// <summary>
        /// Keeps the T-groups whose id still exists (taking the new adaptor bitmap), drops and adds
        /// the others; marks the diff and publishes ChipTGroupsUpdatedEvent when anything changed.
        /// </summary>
        public void UpdateTGroups(TGroupInfo[] infos, NetworkDiff diff)
        {
            infos = infos ?? new TGroupInfo[0];
            // Starting from a count mismatch catches pure removals: old groups 1 and 2 with infos
            // for only 1 create nothing in the loop, yet changed is already true.
            var changed = infos.Length != _tgroups.Count;
            var groups = new List<TGroup>();
            foreach (var info in infos)
            {
                // A group matches on both its Id and its partner's id; a new partner id makes a
                // new TGroup.
                var group = _tgroups.FirstOrDefault(x => x.Id == info.Id && x.PartnerTGroupId == info.PartnerTGroupId);
                if (group == null)
                {
                    group = new TGroup(this, info);
                    changed = true;
                }
                else if (group.TAdaptorBitmap.Value != info.TAdaptorBitmap.Value)
                {
                    // The bitmaps are compared by Value, and a reused group is updated in place.
                    group.TAdaptorBitmap = info.TAdaptorBitmap;
                    changed = true;
                }
                groups.Add(group);
            }
            _tgroups = groups;

            if (changed)
            {
                // The diff is optional; the event is published whether or not one is given.
                if (diff != null)
                    diff.TGroupsChanged = true;
                PubSubEvents.EventAggregator.Publish(new ChipTGroupsUpdatedEvent(this));
            }
        }

        public IEnumerable<Bank> Banks => _banks.ToArray();

        private void UpdateBanks()
        {
            // A null flash gives an empty list; the event is published on every rebuild, including
            // an empty one.
            _banks = Flash?.Banks.Select(x => new Bank(this, x)).ToList() ?? new List<Bank>();
            PubSubEvents.EventAggregator.Publish(new ChipBanksUpdatedEvent(this));
        }

        /// <summary>
        /// The GPIO flags read by ReadGpioOperation; null when not read or not available.
        /// </summary>
        public GpioInfo VirtualUptGpio
        {
            get => _virtualUptGpio;
            set => Set(ref _virtualUptGpio, value);
        }

        /// <summary>
        /// GPIO and I2C control through the A-PHY application; null for other chips.
        /// </summary>
        public GpioManager GpioManager { get; private set; }

        public void UpdateGpios()
        {
            // Created once and kept while the chip is A-PHY over the A-PHY application protocol,
            // otherwise cleared; it only appears after UpdateGpios is called.
            GpioManager = IsAPhy && Protocol.IsAPhyApp() ? GpioManager ?? new GpioManager(this) : null;
        }

        #endregion

        #region Capabilities

        public bool SupportsFastBurn => Protocol.SupportsHif1();

        public bool SupportsRemoteLog => LeafAddresses.RemoteLog.SupportedIn(Firmware);

        /// <summary>
        /// PER computed on the host from the packet counters of a VCP chip.
        /// </summary>
        public bool SupportsPerOnHostCalculation() => Protocol.SupportsVcp() && Family.IsVa60xx();

        /// <summary>
        /// BER computed on the host from the BIST counters of a VCP chip.
        /// </summary>
        public bool SupportsBerOnHostCalculation() => Protocol.SupportsVcp() && Family.IsVa60xx();

        public bool IsFastBurnRunning
        {
            get => _isFastBurnRunning;
            set => Set(ref _isFastBurnRunning, value);
        }

        /// <summary>
        /// A fast burn is running on some chip of this chip's port.
        /// </summary>
        public bool IsFastBurnInLink() => Port?.HasFastBurningChips == true;

        #endregion

        #region Tasks

        public Programmer Programmer { get; }

        public DataMonitor DataMonitor { get; }

        public LmTool LmTool { get; }

        public FirmwareLogger FwLogger { get; }

        public IEnumerable<CsiCountersMonitor> CsiCountersMonitors => _csiCountersMonitors.ToArray();

        public CsiA2iCountersMonitor CsiA2iCountersMonitor { get; private set; }

        /// <summary>
        /// An iterator, so each enumeration reads the current monitor lists: the four fixed tasks
        /// first, then one per CSI port, then the A2I monitor if there is one.
        /// </summary>
        public IEnumerable<ITask> Tasks
        {
            get
            {
                yield return Programmer;
                yield return DataMonitor;
                yield return LmTool;
                yield return FwLogger;
                foreach (var monitor in _csiCountersMonitors)
                    yield return monitor;
                if (CsiA2iCountersMonitor != null)
                    yield return CsiA2iCountersMonitor;
            }
        }

        IEnumerable<ITaskOwner> ITaskOwner.Children => Enumerable.Empty<ITaskOwner>();

        /// <summary>
        /// Stops the running tasks; on shutdown the data monitor's polling stops too.
        /// </summary>
        public void StopTasks(bool shutdown = false)
        {
            // On shutdown the data monitor's polling stops first, even if its task is not running.
            if (shutdown)
                DataMonitor.StopPolling();

            // Only tasks that report IsRunning are asked to stop.
            foreach (var task in Tasks.Where(x => x.IsRunning))
                task.Stop();
        }

        #endregion

        #region IChipConnection / IDiscoverable

        IPortConnection IChipConnection.PortConnection => Port;

        IntPtr IChipConnection.TransportHandle => this.GetTransportHandle();

        ChipIdentity IChip.UniqueId => UniqueChipId;

        IChip IChip.HdbtPartner => HdbtPartner;

        IChip IChip.APhyPartner => APhyPartnerPort?.Chip;

        ushort? IChip.APhyPartnerPortId => APhyPartnerPort?.Id;

        string IDiscoverable.PortName => PortName;

        string IDiscoverable.Name => $"Chip {FullName}";

        IEnumerable<IDiscoverable> IDiscoverable.Children => Enumerable.Empty<IDiscoverable>();

        /// <summary>
        /// Discovery is held back while the programmer runs.
        /// </summary>
        bool IDiscoverable.CanDiscover => !Programmer.IsRunning;

        /// <summary>
        /// Reads the chip's details (firmware, flash, ids, modes) and applies them to this chip.
        /// </summary>
        public void Discover()
        {
            // The local chip's firmware goes in as context; it is null when the network has no
            // local chip.
            new ChipDiscoverer(this, LocalChip?.Firmware)
            {
                ShowDeviceDescriptionString = ValUESettings.ShowDeviceDescriptionString,
                ShowProductType = ValUESettings.ShowProductType,
                ShowUserDeviceDescriptionString = ValUESettings.ShowUserDeviceDescriptionString,
                IsAdminMode = ValUEEnv.IsAdminMode,
            }.Discover().ApplyTo(this);

            // One ChipChangedEvent with a null property name tells listeners that any property may
            // have changed.
            OnPropertyChanged(null);
        }

        #endregion

        public override string ToString() => FullName;

        /// <summary>
        /// Compares with the default equality comparer, stores and publishes only on a difference,
        /// and returns whether it did, which the Flash setter uses to decide on the bank rebuild.
        /// </summary>
        private bool Set<T>(ref T storage, T value, [CallerMemberName] string property = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(property);
            return true;
        }

        private void OnPropertyChanged(string property)
        {
            PubSubEvents.EventAggregator.Publish(new ChipChangedEvent(this, property));
        }
    }
}
