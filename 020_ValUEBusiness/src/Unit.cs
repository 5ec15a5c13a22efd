/*
 * Models a discovered device: its chips, built once from ChipInfo records, plus values read
 * through the Network it is attached to. Several properties cache a value and refresh it only when
 * a network is attached and not updating, so during an update they return the last value seen.
 * UpdateChips copies fresh ChipInfo data onto the existing chip objects, and changes to Address
 * are published as UnitChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PubSubEvents = Privito.Common.PubSubEvents;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using ValUE.Common.Settings; // ValUESettings

namespace ValUE.Business
{
    /// <summary>
    /// Represents device e.g. board.
    /// </summary>
    public class Unit : IDiscoverable
    {
        private TopologyType _topology;
        private ProtocolType _protocol;
        private int _number;

        private Chip _dm;

        private readonly List<Chip> _chips = new List<Chip>();

        public Unit(NetworkAddress address, UnitType type, ChipInfo[] chipInfos)
        {
            Address = address;
            Type = type;
            // Top-level chips are built first so each child chip in the next loop can find its
            // parent by address among the chips already created; if none matches, the parent
            // passed in is null.
            foreach (var x in chipInfos.Where(x => x.Parent == null))
            {
                var chip = new Chip(this, x.Family, x.Type, x.Side, x.Address);
                _chips.Add(chip);
            }

            foreach (var chipInfo in chipInfos.Where(x => x.Parent != null))
            {
                var chip = new Chip(this, chipInfo.Family, chipInfo.Type, chipInfo.Side, chipInfo.Address,
                    Chips.FirstOrDefault(x => x.Address == chipInfo.Parent.Address));
                _chips.Add(chip);
            }

            // Throws unless exactly one top-level chip has the unit's own address; that chip
            // becomes the Dm.
            _dm = _chips.Single(x => x.IsTopLevel && x.Address == Address);
        }

        public UnitType Type { get; }

        public Network Network { get; set; }

        public string PortName => Network?.Port?.Name;

        public InterfaceType InterfaceType => Network?.Port?.Type ?? default(InterfaceType);

        public TopologyType Topology
        {
            get
            {
                if (Network is Network net && !net.IsUpdating)
                {
                    // Falls back to None when the network has no state.
                    _topology = net.State?.Topology ?? TopologyType.None;
                }
                return _topology;
            }
        }

        public ProtocolType Protocol
        {
            get
            {
                if (Network is Network net && !net.IsUpdating)
                {
                    _protocol = net.Port.Protocol;
                }
                return _protocol;
            }
        }

        public ITransport ActiveTransport => Network?.Port?.GetActiveTransport();

        public int Number
        {
            get
            {
                if (Network is Network net && !net.IsUpdating)
                {
                    _number = net.GetUnitNumber(this);
                }
                return _number;
            }
        }

        private string _name = string.Empty;

        public string Name
        {
            get
            {
                if (Network is Network net && !net.IsUpdating)
                {
                    var hasDisplayString = ValUESettings.ShowUserDeviceDescriptionString && ValUESettings.ShowUserDeviceDescriptionStringAsDeviceName;
                    var unitName = hasDisplayString && !string.IsNullOrWhiteSpace(UserDeviceDescriptionString)
                        ? UserDeviceDescriptionString
                        : $"UNIT{Number}";

                    string local = IsLocal ? "[L]" : "[R]";
                    string sdcd = Type == UnitType.SingleDeviceConfigurationDevice ? "[SDCD]" : string.Empty;
                    // Example: a remote unit 3 of type SDCD is named UNIT3[R][SDCD]; [L] is used
                    // instead when any chip is local.
                    _name = unitName + local + sdcd;

                    // APhy devices drop the markers and keep only the bare unit name.
                    if (Dm.Family.IsAPhy())
                        _name = unitName ?? "";
                }

                return _name;
            }
        }

        public bool IsUnknown => Chips.Any(x => x.IsUnknown);

        /// <summary>
        /// Throws when the unit has other than exactly one top-level chip; IsSingleChip tells which
        /// case applies.
        /// </summary>
        public Chip Chip => Chips.Single(c => c.IsTopLevel);

        public bool IsSingleChip => Chips.Count(x => x.IsTopLevel) == 1;

        public Chip Dm
        {
            get
            {
                if (Network is Network net && !net.IsUpdating)
                {
                    _dm = Chips.Single(x => x.IsTopLevel && x.Address == Address);
                }
                return _dm;
            }
        }

        public IEnumerable<Chip> Chips => _chips;

        public bool HasProgrammingChips => Chips.Any(x => x.Programmer.IsRunning);

        public bool HasFastBurningChips => Chips.Any(x => x.Programmer.IsRunning && x.IsFastBurnRunning);

        public bool HasRunningMonitoring => Chips.Any(x => x.DataMonitor.IsRunning || x.LmTool.IsRunning);

        /// <summary>
        /// ToArray takes a snapshot, so later changes to chip ports do not alter a result already
        /// obtained.
        /// </summary>
        public IEnumerable<ChipPort> Ports => Chips.SelectMany(x => x.Ports).ToArray();

        /// <summary>
        /// Always Empty; session MACs are resolved by TAdaptor from the network address instead.
        /// </summary>
        public MacAddress Mac => MacAddress.Empty;

        public VendorId? VendorId => Chips.SingleOrDefault(x => x.IsTopLevel && x.Address == Address)?.VendorId;

        public ProductType? ProductType => Chips.SingleOrDefault(x => x.IsTopLevel && x.Address == Address)?.ProductType;

        public string DeviceDescriptionString => Chips.SingleOrDefault(x => x.IsTopLevel && x.Address == Address)?.DeviceDescriptionString;

        public string UserDeviceDescriptionString => Chips.SingleOrDefault(x => x.IsTopLevel && x.Address == Address)?.UserDeviceDescriptionString;

        public bool IsLocal => Chips.Any(x => x.IsLocal);

        public IEnumerable<TGroup> TGroups => Chips.SelectMany(x => x.TGroups);

        public IEnumerable<Session> Sessions
        {
            get
            {
                // Keeps sessions whose partner names start with UNIT{Number}, the prefix TAdaptor
                // names use when no user description is shown; with no network the list is empty.
                var unitName = $"UNIT{Number}";
                return (Network?.Sessions ?? Enumerable.Empty<Session>()).Where(x => x.PartnerName1.StartsWith(unitName) || x.PartnerName2.StartsWith(unitName)).ToList();
            }
        }

        private NetworkAddress _address;

        public NetworkAddress Address
        {
            get { return _address; }
            // Publishes UnitChangedEvent for Address only on a real change, and that includes the
            // assignment made in the constructor.
            set { Set(ref _address, value); }
        }

        public bool BelongsTo(Port port)
        {
            if (port == null)
            {
                return false;
            }
            if (Network == null)
            {
                return false;
            }
            // Returns false without a port or network; otherwise it compares the network's port
            // with the given one.
            return Network.Port == port;
        }

        public void Update(UnitInfo info, NetworkDiff dif)
        {
            UpdateChips(info.Chips, dif);
        }

        private void UpdateChips(ChipInfo[] chipsInfo, NetworkDiff dif)
        {
            foreach (var info in chipsInfo)
            {
                // SystemControl entries only update the firmware of the S5_0X10001000 chip, which
                // must exist exactly once; other SystemControl types are ignored.
                if (info.Family == ChipFamily.SystemControl)
                {
                    if (info.Type == ChipType.S5_0X10001000)
                    {
                        var chip = Chips.Single(t => t.Type == ChipType.S5_0X10001000);
                        chip.Firmware = info.Firmware;
                    }
                }
                else
                {
                    // Other entries must match a top-level chip by address, or the update throws;
                    // that chip's state, ports, groups (with the diff) and gpios are then
                    // refreshed in that order.
                    var parentChip = Chips.Where(t => t.Parent == null).SingleOrDefault(x => x.Address == info.Address);
                    if (parentChip == null)
                        throw new Exception($"Chip with address {info.Address} is missed");

                    parentChip.Firmware = info.Firmware;
                    parentChip.UniqueChipId = info.UniqueId;
                    parentChip.Gender = info.Gender;
                    parentChip.APhyDeviceType = info.APhyDeviceType;
                    parentChip.APhyHostState = info.APhyHostState;
                    parentChip.APhyHostDeviceState = info.APhyHostDeviceState;
                    parentChip.APhyDeviceState = info.APhyDeviceState;
                    parentChip.UpdatePorts(info.Ports);

                    parentChip.UpdateTGroups(info.TGroups, dif);

                    parentChip.UpdateGpios();
                }
            }
        }

        private bool Set<T>(ref T storage, T value, [CallerMemberName] string property = null)
        {
            // Two nulls count as unchanged; otherwise the default equality comparer decides, and
            // OnPropertyChanged fires only when the value really changes.
            if (storage == null && value == null)
                return false;
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(property);
            return true;
        }

        private void OnPropertyChanged(string property)
        {
            PubSubEvents.EventAggregator.Publish(new UnitChangedEvent(this, property));
        }

        #region IDiscoverable implementation

        string IDiscoverable.PortName => Network?.Port?.Name;

        string IDiscoverable.Name
        {
            get
            {
                var unit = Network;
                // The discovery name is Unit, the port name, a dot and Name, or null when there is
                // no network.
                return unit == null ? null : $"Unit {unit.Port.Name}.{Name}";
            }
        }

        public IEnumerable<IDiscoverable> Children => Chips.ToArray();

        bool IDiscoverable.CanDiscover => true;

        /// <summary>
        /// Left empty: chips are built in the constructor and listed through Children.
        /// </summary>
        void IDiscoverable.Discover()
        {
        }

        #endregion
    }
}
