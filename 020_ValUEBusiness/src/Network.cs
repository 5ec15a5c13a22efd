/*
 * Keeps the units, links and sessions discovered on one port and brings them in line with each new
 * NetworkInfo snapshot. Update takes a guard and, if topology or addressing changed, re-addresses
 * the old local unit. It then builds a NetworkDiff (either a full replacement or a per-unit and
 * per-link match through the old NetworkState) and applies it to units, A-PHY device-tree nodes
 * and links. After that it stops tasks on removed chips and publishes events. Lookup helpers call
 * ValidateUnit first, and session, AIE and Va70xx reconfiguration discovery run separately, the
 * last two on background tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Business.Programming;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Common.PubSubEvents;
using ValUE.Common.Settings;
using Privito.Regs;
using Privito.Regs.Processing;
using ValUE.Business.Topology;
using ValUE.Common.Resources;
using ValUE.Common.Logging;
using Privito.Helpers;

using Privito.Communication.APhy;

using Privito.Common.Threading;

namespace ValUE.Business
{
    public class Network
    {
        /// <summary>
        /// Update takes this with TryLock, so a second concurrent Update throws instead of waiting;
        /// IsUpdating reports it.
        /// </summary>
        readonly ThreadSafeGuard _updatingGuard = new ThreadSafeGuard();
        /// <summary>
        /// Only UpdateLinks, UpdateUnits and DiscoverSessions change these lists; Links and Units
        /// hand out ToArray snapshots, while Sessions returns the list object itself.
        /// </summary>
        List<Link> _links = new List<Link>();
        List<Unit> _units = new List<Unit>();
        List<Session> _sessions = new List<Session>();

        public Network(Port port)
        {
            Port = port;
            ResetManager = new ResetManager(this);
            SessionManager = new SessionManager(this);
            RclkManager = new RclkManager(this);
        }

        public Port Port { get; }
        /// <summary>
        /// Null until the first Update, so Topology and Addressing fall back to Line and Automatic,
        /// and GetUnitNumber and IsChipLocal return 0 and false.
        /// </summary>
        public NetworkState State { get; private set; }
        public TopologyType Topology => State?.Topology ?? TopologyType.Line;
        public AddressingType Addressing => State?.Addressing ?? AddressingType.Automatic;
        public VcpNetworkAddress DdmAddress { get; set; }
        public MacAddress DdmMac { get; set; }
        public NetworkAddress LocalAddress { get; set; }
        public IEnumerable<Link> Links => _links.ToArray();
        public Link[] HdbtLinks => Links.Where(x => x.Type == LinkType.Hdbt).ToArray();
        public Link[] HdiLinks => Links.Where(x => x.Type == LinkType.Hdi).ToArray();
        public IEnumerable<Link> APhyLinks => Links.Where(x => x.Type == LinkType.APhy);

        public bool IsEmpty => _units.Count == 0;

        /// <summary>
        /// True only with exactly two units, both single-chip, where the local chip is a Max96706A
        /// receiver on firmware major 6 and the other chip is a Max96706A transmitter on firmware
        /// major 7.
        /// </summary>
        public bool IsLocalRx6RemoteTx7SpecialCase
        {
            get
            {
                if (Units.Count() == 2)
                {
                    if (Units.All(x => x.IsSingleChip))
                    {
                        var local = Units.SelectMany(x => x.Chips).FirstOrDefault(x => x.IsLocal);
                        var c = Units.SelectMany(x => x.Chips).FirstOrDefault(x => x != local);

                        if (local.Family == ChipFamily.Max96706A
                            && local.IsRx && local.Firmware.Version.Major == 6 && c.Family == ChipFamily.Max96706A
                            && c.IsTx && c.Firmware.Version.Major == 7)
                            return true;

                    }
                }

                return false;
            }
        }

        public bool IsUpdating => _updatingGuard.IsLocked;

        /// <summary>
        /// True as soon as any chip's family supports AIE and its protocol supports VCP.
        /// </summary>
        public bool AIEEnabled => Chips.Any(x => x.Family.SupportsAie() && x.Protocol.SupportsVcp());

        public ResetManager ResetManager { get; }
        public IEnumerable<Unit> Units => _units.ToArray();
        public IEnumerable<Chip> Chips => _units.SelectMany(x => x.Chips);
        public IEnumerable<ChipPort> Ports => _units.SelectMany(x => x.Chips).SelectMany(x => x.Ports);
        public IEnumerable<Session> Sessions => _sessions;
        public SessionManager SessionManager { get; }
        public RclkManager RclkManager { get; }

        public int GetUnitNumber(Unit unit)
        {
            ValidateUnit(unit);
            if (State == null)
                return 0;
            return State.GetUnitNumber(unit);
        }

        public bool IsChipLocal(Chip chip)
        {
            ValidateUnit(chip.Unit);
            return State != null && State.IsChipLocal(chip);
        }

        /// <summary>
        /// SingleOrDefault returns null when no chip is local and throws when more than one reports
        /// IsLocal.
        /// </summary>
        public Chip GetLocalChip()
        {
            return Units.SelectMany(u => u.Chips).SingleOrDefault(c => c.IsLocal);
        }

        /// <summary>
        /// SingleOrDefault throws if the chip sits on two HDBT links; otherwise returns whichever
        /// end of its link is not this chip.
        /// </summary>
        public Chip GetHdbtPartner(Chip chip)
        {
            ValidateUnit(chip.Unit);
            var link = HdbtLinks.SingleOrDefault(x => x.From.Chip == chip || x.To.Chip == chip);
            if (link == null)
                return null;

            if (link.From.Chip == chip)
                return link.To.Chip;
            return link.From.Chip;
        }

        /// <summary>
        /// Unlike GetHdbtPartner, this returns the partner's port rather than its chip, and it
        /// reports several A-PHY links with its own message before SingleOrDefault would throw.
        /// </summary>
        public ChipPort GetAPhyPartnerPort(Chip chip)
        {
            ValidateUnit(chip.Unit);
            var linkCandidates = APhyLinks.Where(x => x.From.Chip == chip || x.To.Chip == chip);
            if (linkCandidates.Count() > 1)
                throw new Exception("Chip has more than one A-PHY partner.");
            var link = linkCandidates.SingleOrDefault();

            if (link == null)
                return null;

            if (link.From.Chip == chip)
                return link.To;
            return link.From;
        }

        /// <summary>
        /// Does not call ValidateUnit; returns null when the port is on no A-PHY link.
        /// </summary>
        public Link GetAPhyLink(ChipPort port)
        {
            return APhyLinks.SingleOrDefault(x => x.To == port || x.From == port);
        }

        /// <summary>
        /// Any exception from SessionManager leaves an empty session list and a warning. The event
        /// is published in finally, so subscribers hear about every attempt, failed or not.
        /// </summary>
        public void DiscoverSessions()
        {
            try
            {
                _sessions = SessionManager.SessionsSupported() ? SessionManager.GetSessions() : new List<Session>();
            }
            catch (Exception e)
            {
                _sessions = new List<Session>();
                Logs.Default.Warn("Failed to Discover session: " + e.Message);
            }
            finally
            {
                EventAggregator.Publish(new SessionsDiscoveredEvent(this));
            }
        }

        public void DiscoverAie(Chip chip)
        {
            if (chip.Family.SupportsAie())
            {
                var discoverer = new AieConfigDiscoverer(chip);
                discoverer.Discover();
            }
        }

        /// <summary>
        /// Fire-and-forget: the chip list is copied before the loop, and AieDiscoveredEvent is
        /// published only after every chip is processed, so an exception in one discoverer ends the
        /// task without the event.
        /// </summary>
        public void DiscoverAie()
        {
            System.Threading.Tasks.Task.Factory.StartNew(
                () =>
                    {
                        foreach (var chip in Units.SelectMany(x => x.Chips).ToArray())
                        {
                            DiscoverAie(chip);
                        }

                        EventAggregator.Publish(new AieDiscoveredEvent(this));
                    });
        }

        /// <summary>
        /// Does nothing unless the port protocol is an A-PHY application; otherwise the work runs
        /// on a background task and the method returns at once.
        /// </summary>
        public void ReadVa70xxChipPortsConfigurations()
        {
            if (Port.Protocol.IsAPhyApp())
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    List<Chip> chips = Units.SelectMany(u => u.Chips).Where(c => c.IsAPhy).ToList();

                    /* first, clear all reconfigured flags */
                    foreach (Chip chip in chips)
                    {
                        // Clearing first makes chips that no longer meet any condition below lose
                        // an earlier flag.
                        chip.ClearIsReconfigured();
                    }

                    var apackuaAll = new APackua(Port);

                    /* then, update reconfigured flags */
                    IEnumerable<Chip> chipsEnabled = chips.
                        SelectMany(x => x.APhyPorts).
                        Where(x => x.Enabled && x.Chip.IsVa70xxB0).
                        Select(x => x.Chip);
                    foreach (Chip chip in chipsEnabled)
                    {
                        bool reconfigured = chip.DeviceType == 2 || chip.DeviceType == 3; /* CH15 or CH16 */

                        if (!reconfigured && chip.DeviceType == 4) /* CH17 */
                        {
                            // The mask is two bits: the chip's own Packua device type and
                            // CH19_COMMON. If those values were 3 and 5, it would be (1<<3)|(1<<5)
                            // = 0x28, since << binds tighter than |.
                            APackua apackua = new APackua(Port, (ushort)(1 << (byte)apackuaAll.GetPackuaDeviceType(chip) | 1 << (byte)APackua.PackuaDeviceType.CH19_COMMON));
                            var descriptor = apackua.GetPortMappingDescriptor();
                            // The flag stays false only when a descriptor comes back and reports
                            // both IsOperationStatusSuccess and IsOperationStatusNotNeeded; a
                            // missing descriptor counts as reconfigured.
                            reconfigured = descriptor == null || !descriptor.IsOperationStatusSuccess() || !descriptor.IsOperationStatusNotNeeded();
                        }

                        if (reconfigured)
                        {
                            chip.SetIsReconfigured();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// If DdmAddress matches one of the chips and that chip is a Max96706A, only that chip is
        /// returned. Otherwise all chips come back with local ones last; OrderBy is stable, so
        /// [localA, B, C] becomes [B, C, localA].
        /// </summary>
        public virtual Chip[] GetDelayedResetOrder(Chip[] chips)
        {
            foreach (var chip in chips)
                ValidateUnit(chip.Unit);

            if (DdmAddress != null)
            {
                var ddmChip = chips.SingleOrDefault(x => x.Address == DdmAddress);
                if (ddmChip != null && ddmChip.Family == ChipFamily.Max96706A)
                    return new[] { ddmChip };
            }

            return chips.OrderBy(x => x.IsLocal ? 1 : 0).ToArray();
        }

        /// <summary>
        /// Both empty means not replaced, and exactly one empty (the XOR) means replaced. Otherwise
        /// the chip families of old and new are pooled. One family, or families all within one
        /// compatibility class, counts as the same topology: Max96706 with Max9295A gives false,
        /// Max96706 with Max96707 gives true.
        /// </summary>
        bool IsTopologyReplaced(NetworkInfo info)
        {
            if (IsEmpty && info.IsEmpty)
                return false;

            if (IsEmpty ^ info.IsEmpty)
                return true;

            var actualCompatClasses = info.Units.SelectMany(x => x.Chips).Select(x => x.Family).Union(Units.SelectMany(x => x.Chips).Select(x => x.Family));
            if (actualCompatClasses.Count() == 1)
                return false;

            var compatClasses = new List<List<ChipFamily>>
            {
                new List<ChipFamily> {ChipFamily.Max96706, ChipFamily.Max96706A, ChipFamily.Max96706B, ChipFamily.Max9295A},
                new List<ChipFamily> {ChipFamily.Max96707, ChipFamily.Max96705, ChipFamily.Max9296A},
                new List<ChipFamily> {ChipFamily.Max9288, ChipFamily.Max96724}
            };

            foreach (var compat in compatClasses)
            {
                if (actualCompatClasses.All(x => compat.Contains(x)))
                    return false;
            }
            return true;

        }

        /// <summary>
        /// Order matters. SwapLocal runs before the diff so matching sees new addresses, and the
        /// diff is taken before Port.Protocol and State are replaced because ProtocolChanged and
        /// IsMatch use the old values. Units are updated before links, since links resolve their
        /// ports from current units.
        /// </summary>
        public NetworkDiff Update(NetworkInfo info)
        {
            if (_updatingGuard.TryLock())
            {
                NetworkDiff diff = null;

                // Captured before the update because afterwards the port may no longer be allowed
                // a logger port, and its beacon MAC is then cleared below.
                var externalLoggerPort = Port.FindExternalLoggerPort();
                try
                {
                    SwapLocal(info);
                    diff = GetNetworkDiff(info);
                    Port.Protocol = info.Protocol;
                    State = new NetworkState(this, info.Addresses, info.Topology, info.Addressing);
                    DdmAddress = info.DdmAddress;
                    DdmMac = info.DdmMac;
                    LocalAddress = info.LocalAddress;

                    if (Port.Type.IsAPhyApp())
                    {
                        Port.APhyVa7044AppVersion = info.APhyVa7044AppVersion;
                        Port.APhyVa7044DriverLibVersion = info.APhyVa7044DriverLibVersion;
                        Port.APhyVa7044DriverVersion = info.APhyVa7044DriverVersion;
                        Port.APhyVa7031AppVersion = info.APhyVa7031AppVersion;
                        Port.APhyVa7031DriverLibVersion = info.APhyVa7031DriverLibVersion;
                        Port.APhyVa7031DriverVersion = info.APhyVa7031DriverVersion;
                    }

                    UpdateUnits(diff);
                    UpdateDtNodes();
                    UpdateLinks(diff);
                    Port.UpdateConnectionChips();
                }
                finally
                {
                    // Released even when a step throws; the exception then propagates and the task
                    // stopping and events below are skipped.
                    _updatingGuard.Unlock();
                }

                // Runs outside the guard: chips of removed units are shut down before listeners
                // hear of the change.
                StopTasks(diff.UnitRemovals.Select(x => x.Unit).SelectMany(x => x.Chips));
                NotifyNetworkChanged(diff);

                if (externalLoggerPort != null && !Port.CanHaveExternalLoggerPort)
                    externalLoggerPort.LoggerBeaconMac = null;

                return diff;
            }

            throw new InvalidOperationException("Network Topology is currently updating.");
        }

        /// <summary>
        /// Acts only when topology or addressing changes and no unit already owns the new local
        /// address. It finds the top-level chip still holding the old LocalAddress. If that chip's
        /// unit has exactly one top-level chip, the unit and all its chips take the new local
        /// address, so the diff compares the unit under that address.
        /// </summary>
        void SwapLocal(NetworkInfo info)
        {
            if (State != null && (State.Topology != info.Topology || State.Addressing != info.Addressing))
            {
                var actualUnit = Units.Any(x => x.Address == info.LocalAddress); // Cannot be local from before topology change
                if (actualUnit)
                    return;

                var partner = Units.SelectMany(x => x.Chips).SingleOrDefault(x => x.Address == LocalAddress && x.Parent == null); // But the original address may still be a chip address.

                if (partner != null)
                {
                    var localInNewTopology = partner.Unit.Chips.Count(c => c.IsTopLevel) == 1;

                    if (localInNewTopology)
                    {
                        partner.Unit.Address = info.LocalAddress;
                        partner.Address = info.LocalAddress;

                        foreach (var chip in partner.Unit.Chips)
                            chip.Address = info.LocalAddress;
                    }
                }
            }
        }

        /// <summary>
        /// A replaced topology removes every current unit and link and adds every reported one.
        /// Otherwise State.IsMatch pairs old and new: unmatched old items are removals, unmatched
        /// new items are additions, and matched units become updates. Matched links produce no
        /// entry, and SingleOrDefault throws if one item matches several.
        /// </summary>
        NetworkDiff GetNetworkDiff(NetworkInfo network)
        {
            var diff = new NetworkDiff()
            {
                ProtocolChanged = Port.Protocol != network.Protocol,
                TopologyReplaced = IsTopologyReplaced(network)
            };

            if (diff.TopologyReplaced)
            {
                foreach (var unit in Units)
                    diff.UnitRemovals.Add(new NetworkDiff.UnitRemoval(unit));

                foreach (var link in Links)
                    diff.LinkRemovals.Add(new NetworkDiff.LinkRemoval(link));

                foreach (var info in network.Units)
                    diff.UnitAdditions.Add(new NetworkDiff.UnitAddition(info));

                foreach (var info in network.Links)
                    diff.LinkAdditions.Add(new NetworkDiff.LinkAddition(info));
            }
            else
            {
                foreach (var unit in Units)
                {
                    var info = network.Units.SingleOrDefault(x => State.IsMatch(unit, x));

                    if (info == null)
                        diff.UnitRemovals.Add(new NetworkDiff.UnitRemoval(unit));
                }

                foreach (var link in Links)
                {
                    var info = network.Links.SingleOrDefault(x => State.IsMatch(link, x));

                    if (info == null)
                        diff.LinkRemovals.Add(new NetworkDiff.LinkRemoval(link));
                }

                foreach (var info in network.Units)
                {
                    var unit = Units.SingleOrDefault(x => State.IsMatch(x, info));

                    if (unit == null)
                        diff.UnitAdditions.Add(new NetworkDiff.UnitAddition(info));
                    else
                        diff.UnitUpdates.Add(new NetworkDiff.UnitUpdate()
                        {
                            UnitInfo = info,
                            Unit = unit
                        });
                }

                foreach (var info in network.Links)
                {
                    var link = Links.SingleOrDefault(x => State.IsMatch(x, info));

                    if (link == null)
                        diff.LinkAdditions.Add(new NetworkDiff.LinkAddition(info));
                }
            }
            return diff;

        }

        /// <summary>
        /// A removed unit's Network is cleared before it leaves the list, so ValidateUnit rejects
        /// it afterwards. New units are built and updated from their info before being attached and
        /// added; matched units are updated in place.
        /// </summary>
        void UpdateUnits(NetworkDiff dif)
        {
            foreach (var removal in dif.UnitRemovals)
            {
                removal.Unit.Network = null;

                _units.Remove(removal.Unit);
            }

            foreach (var addition in dif.UnitAdditions)
            {
                addition.Unit = new Unit(addition.UnitInfo.Address, addition.UnitInfo.Type, addition.UnitInfo.Chips);
                addition.Unit.Update(addition.UnitInfo, dif);
                addition.Unit.Network = this;

                _units.Add(addition.Unit);
            }

            foreach (var update in dif.UnitUpdates)
            {
                update.Unit.Update(update.UnitInfo, dif);
            }
        }

        /// <summary>
        /// Skipped unless the interface is A-PHY app or ACMP and chips exist. Each Va70xx device
        /// type may appear at most once, or SingleOrDefault throws. Every device-tree A-PHY port
        /// must then have an A-PHY chip port with the same Id, or Single throws.
        /// </summary>
        void UpdateDtNodes()
        {
            if (!Port.Interface.Type.IsAPhyAppOrAcmp() || !Chips.Any())
                return;

            var va7044 = Chips.SingleOrDefault(x => x.APhyDeviceType == Va70xxDeviceIdEnum.VA7044_Device);
            var va7031_0 = Chips.SingleOrDefault(x => x.APhyDeviceType == Va70xxDeviceIdEnum.VA7031_0_Device);
            var va7031_1 = Chips.SingleOrDefault(x => x.APhyDeviceType == Va70xxDeviceIdEnum.VA7031_1_Device);
            var va7031_2 = Chips.SingleOrDefault(x => x.APhyDeviceType == Va70xxDeviceIdEnum.VA7031_2_Device);
            var va7031_3 = Chips.SingleOrDefault(x => x.APhyDeviceType == Va70xxDeviceIdEnum.VA7031_3_Device);

            if (va7044 != null)
                va7044.APhyDtNode = Port.APhyDeviceTree.Va7044_Node;

            if (va7031_0 != null)
                va7031_0.APhyDtNode = Port.APhyDeviceTree.Va7031_0_Node;

            if (va7031_1 != null)
                va7031_1.APhyDtNode = Port.APhyDeviceTree.Va7031_1_Node;

            if (va7031_2 != null)
                va7031_2.APhyDtNode = Port.APhyDeviceTree.Va7031_2_Node;

            if (va7031_3 != null)
                va7031_3.APhyDtNode = Port.APhyDeviceTree.Va7031_3_Node;

            var apyChips = Chips.Where(x => x.APhyDtNode != null);

            foreach (var apyChip in apyChips)
            {
                foreach (var portDtNode in apyChip.APhyDtNode.APhyPorts)
                {
                    var portId = portDtNode.Id;
                    var port = apyChip.Ports.Single(x => x.Type == LinkType.APhy && x.Id == portId);
                    port.DtNode = portDtNode;
                }
            }
        }

        /// <summary>
        /// Endpoints are found by chip address, port id and link type among ports of the current
        /// units, so UpdateUnits must already have added new chips; Single throws if an endpoint is
        /// missing or ambiguous.
        /// </summary>
        void UpdateLinks(NetworkDiff diff)
        {
            foreach (var removal in diff.LinkRemovals)
                _links.Remove(removal.Link);

            foreach (var addition in diff.LinkAdditions)
            {
                var linkInfo = addition.LinkInfo;
                var from = Ports.Single(x => x.Chip.Address == linkInfo.From && x.Id == linkInfo.FromPortID && x.Type == linkInfo.Type);
                var to = Ports.Single(x => x.Chip.Address == linkInfo.To && x.Id == linkInfo.ToPortID && x.Type == linkInfo.Type);

                addition.Link = new Link(from, to);
                _links.Add(addition.Link);
            }
        }

        void StopTasks(IEnumerable<Chip> chips)
        {
            foreach (var chip in chips)
                chip.StopTasks(shutdown: true);
        }

        /// <summary>
        /// Events go out in a fixed order: unit removals, unit additions, link removals, link
        /// additions, then one completion event carrying the whole diff. Unit updates raise no
        /// event here.
        /// </summary>
        void NotifyNetworkChanged(NetworkDiff diff)
        {
            foreach (var removal in diff.UnitRemovals)
            {
                EventAggregator.Publish(new UnitRemovedEvent(removal.Unit));
                Logs.Get(Port.Name).Info(string.Format(CommonStrings.Log_DeviceDeleted, removal.Name));
            }

            foreach (var addition in diff.UnitAdditions)
            {
                EventAggregator.Publish(new UnitAddedEvent(addition.Unit));
                Logs.Get(Port.Name).Info(string.Format(CommonStrings.Log_DeviceAdded, addition.Unit.Name));
            }

            foreach (var removal in diff.LinkRemovals)
                EventAggregator.Publish(new LinkRemovedEvent(removal.Link));

            foreach (var addition in diff.LinkAdditions)
                EventAggregator.Publish(new LinkAddedEvent(addition.Link));

            EventAggregator.Publish(new NetworkDiscoveryCompletedEvent(this, diff));
        }

        /// <summary>
        /// Both checks are needed: the unit must point back to this network and also still be in
        /// the unit list.
        /// </summary>
        void ValidateUnit(Unit unit)
        {
            if (unit.Network != this)
                throw new InvalidOperationException("Unit.Network is not this instance");
            if (!Units.Contains(unit))
                throw new InvalidOperationException("Unit is not in Network.Units list");
        }
    }
}
