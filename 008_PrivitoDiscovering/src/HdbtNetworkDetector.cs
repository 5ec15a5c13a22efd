/*
 * Builds the NetworkInfo for an HDBaseT connection by extending the base detector's result with
 * chips reached across the link. Detect starts from base.Detect and the Local chip. It tries a
 * chain read first and, when that yields nothing usable, probes a single remote chip over VCP or
 * HIF1, chosen by the local protocol. The chosen network is then enriched in a fixed order:
 * Sil9396 children, ITE children, then two Vs3k TGroup passes that change chips in place. Each
 * probe catches its own exceptions and logs them through DiscoveryLog, so a failed probe leaves a
 * smaller network rather than an error.
 */
namespace Privito.Discovering
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Privito.Abstractions;
    using Privito.Communication;
    using Privito.Communication.Hif;
    using Privito.Communication.Hif1;
    using Privito.Communication.Vcp;
    using Privito.Discovering.Hif;
    using Privito.Discovering.Hif1;
    using Privito.Leaves;

    public class HdbtNetworkDetector : NetworkDetector
    {
        /// <summary>
        /// DetectRemote uses this to choose between the HIF1 and the VCP remote probe.
        /// </summary>
        public Communication.ProtocolType LocalProtocol
        {
            get { return this.Local.Protocol; }
        }

        public HdbtNetworkDetector(IPortConnection port, IDiscoveryLog log, LocalInfo local)
            : base(port, log, local)
        {
        }

        public override NetworkInfo Detect()
        {
            // The base result is the fallback: it is returned unchanged when there is no local
            // chip or the local firmware is in a wait state, and it stays in place when neither
            // the chain nor the remote probe replaces it.
            var network = base.Detect();

            if (Local == null)
            {
                return network;
            }

            var api = Port.CreateHifApi();
            // The retry policy is attached once here, so every leaf read made through this api
            // below shares it.
            api.RetryPolicy = new RetryPolicy(RetryPolicies.VcpOrHifNotReady);

            var local = this.Local.Chip;
            var localProt = this.Local.Protocol;
            // Applies WithHdbtPort(0) to the local chip before any probing, the same call
            // ResolvePorts makes for chips with an empty port list.
            local.WithHdbtPort(0);

            if (local.Firmware.IsWaitState || local.Firmware.IsWaitForHost)
            {
                // we are still in i2c wait state (no point to detect further)
                return network;
            }

            // detect remote chip if supported
            if (SupportsRemote(localProt))
            {
                // try to detect identical board comunication
                var chain = (ChainInfo)null;
                // Chain reading is attempted only when SupportsChain accepts the firmware:
                // HexagonR from 5.0.0, or any HDBT Gen3 family.
                if (local.Firmware.IsWaitState == false && SupportsChain(local.Firmware))
                {
                    chain = this.DetectChain(api, local);
                    if (chain != null)
                    {
                        this.DetectSimpleDaisyChain(api, chain);
                    }
                }

                // A chain is adopted when every unit was resolved, or unconditionally for AB-net
                // families. Otherwise only HDBT Gen1, Gen2 and Vs3k fall back to a two-chip probe,
                // and other families keep the base network.
                if (chain != null && (chain.IsFullyDetected || local.Family.HasAbNetAddressing()))
                {
                    network = new NetworkInfo(chain) { Protocol = localProt };
                }
                else if (local.Family.IsHdbtGen1() || local.Family.IsHdbtGen2() || local.Family == ChipFamily.Vs3k)
                {
                    // detecting chain failed: only detect chips on both sides of a link
                    var remote = this.DetectRemote(api, local);
                    if (remote != null)
                    {
                        // Ensures both chips have a port before the link below takes Ports[0].Id
                        // from each.
                        this.ResolvePorts(local, remote);

                        // The single link joins the first port of each side and is typed HDBaseT;
                        // the network is built without a chain, from the local address, both chips
                        // and this one link.
                        var link = new LinkInfo(local.Address, local.Ports[0].Id, remote.Address, remote.Ports[0].Id, LinkType.Hdbt);
                        network = new NetworkInfo(null, local.Address, local, remote, new[] { link }) { Protocol = localProt };
                    }
                }
            }

            // These run on whichever network was chosen above, including the base result, and each
            // may replace a unit's chip array; ITE detection therefore also iterates over any
            // Sil9396 chips just added.
            this.DetectSpidermanChips(api, network);
            this.DetectIteChips(api, network);
            // The Vs3k TGroup adjustments come last so they work on the final chip set.
            this.ApplySpecialCases(network);

            return network;
        }

        /// <summary>
        /// Returns the chain, or null on any failure: unsupported firmware, a failed read and
        /// duplicated unit addresses all throw, are caught below and are logged as a warning.
        /// </summary>
        private ChainInfo DetectChain(HifApi api, ChipInfo local)
        {
            ChainInfo chain = null;

            try
            {
                var family = local.Firmware.Family;

                if (family.HasAbNetAddressing())
                {
                    if (!local.Firmware.IsWaitState)
                    {
                        // AB-net families return the GetABNet result straight away, so it does not
                        // pass through the duplicate-address check further down.
                        return api.GetABNet(local.Type, local.Firmware, local.UniqueId, DiscoveryLog);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // The DDM MAC is fetched only when the firmware has that leaf; an empty MAC,
                    // including one returned after a failed read, steers selection to the plain
                    // chain leaf.
                    var mac = LeafAddresses.DdmMac.SupportedIn(local.Firmware)
                        ? DetectDdmMac(api, local.Firmware)
                        : MacAddress.Empty;

                    if (LeafAddresses.MacChain.SupportedIn(local.Firmware) && mac != MacAddress.Empty)
                    {
                        // The MAC chain is preferred when both its leaf and a non-empty MAC are
                        // available.
                        chain = api.GetMacChain(local.Firmware, mac);
                    }
                    else if (LeafAddresses.Chain.SupportedIn(local.Firmware))
                    {
                        chain = api.GetChain(local.Firmware);
                    }
                    else
                    {
                        throw new InvalidOperationException(
                            $"Chain is not supported by " +
                            $"{local.Firmware.Family.GetOfficialName()} {local.Firmware.Version} firmware.");
                    }
                }

                // A chain with zero or one unit cannot hold duplicates and is returned without the
                // check.
                if (chain != null && chain.Units.Length > 1)
                {
                    // chain was found but is it valid?
                    var unitsWithDuplicatedAddresses =
                        from x in chain.Units
                        group x by x.Address into @group
                        where @group.Count() > 1
                        select @group.Key;

                    // Units are grouped by Address and each address seen more than once is
                    // reported. For units at A, B, A the message lists A, and the whole chain is
                    // discarded by the catch.
                    if (unitsWithDuplicatedAddresses.Any())
                    {
                        throw new InvalidOperationException(
                            "Chain contains units with duplicated addresses: " +
                            string.Join(",", unitsWithDuplicatedAddresses.Select(x => x.ToString())) + ".");
                    }
                }
            }
            catch (Exception e)
            {
                DiscoveryLog.Warn(new DiscoveryLogMessage("Discovering chain failed."), e);
                chain = null;
            }

            return chain;
        }

        /// <summary>
        /// Reads the chain manager MAC from the local chip; any failure is logged and
        /// MacAddress.Empty is returned, which DetectChain treats as no MAC.
        /// </summary>
        private MacAddress DetectDdmMac(HifApi api, IFirmware localfw)
        {
            var mac = MacAddress.Empty;

            try
            {
                mac = api.Get<DdmMacLeaf>().OnLocal(localfw).Execute(x => x.MacAddress);
            }
            catch (Exception e)
            {
                DiscoveryLog.Warn(new DiscoveryLogMessage("Failed to get chain manager mac address."), e);
            }

            return mac;
        }

        /// <summary>
        /// HIF1-capable protocols use their own API; all others are probed through the shared
        /// HifApi.
        /// </summary>
        private ChipInfo DetectRemote(HifApi api, ChipInfo local)
        {
            if (LocalProtocol.SupportsHif1())
            {
                return this.DetectRemoteHif1(local);
            }
            else
            {
                return this.DetectRemoteVcp(api, local);
            }
        }

        /// <summary>
        /// Probes the chip at the fixed HIF1 remote address. Returns null when the link is neither
        /// HDBaseT- nor LPPF-active, or when any read throws.
        /// </summary>
        private ChipInfo DetectRemoteHif1(ChipInfo local)
        {
            var api = Port.CreateHif1Api();

            try
            {
                var status = api.GetLinkStatus(local);
                if (status != LinkAyalonStatus.HDBaseTActive && status != LinkAyalonStatus.LPPFActive)
                {
                    return null;
                }

                var remote = new ChipInfo() { Address = Hif1NetworkAddress.Remote };
                remote.Firmware = api.GetFirmwareInfo(remote, false);
                // Family must be set from the firmware before Side because HasSides consults it;
                // families without sides get ChipSide.Center.
                remote.Family = remote.Firmware.Family;
                remote.Side = remote.Family.HasSides() ? remote.Firmware.Side : ChipSide.Center;
                remote.Type = api.GetChipType(remote, false);
                remote.Gender = api.GetGender(remote);

                return remote;
            }
            catch (Exception e)
            {
                DiscoveryLog.Warn(new DiscoveryLogMessage("Discovering remote failed."), e);
            }

            return null;
        }

        /// <summary>
        /// Probes the chip at the fixed VCP remote address. Returns null when HasLink reports no
        /// link or when any read throws, after logging the failure.
        /// </summary>
        private ChipInfo DetectRemoteVcp(HifApi api, ChipInfo local)
        {
            try
            {
                if (!api.HasLink(local))
                {
                    return null;
                }

                var remote = new ChipInfo() { Address = VcpNetworkAddress.Remote };

                // Always use old VCP address for initial FW detection.
                var address = VcpNetworkAddress.Remote;
                remote.Address = address;
                remote.Firmware = api.GetFirmwareInfo(remote, false);
                remote.Family = remote.Firmware.Family;
                remote.Side = remote.Firmware.Side;
                // Ayalon firmware info already carries the chip type, so only other families need
                // the extra GetChipType read; this is why the firmware is read first.
                remote.Type = (remote.Firmware.Family == ChipFamily.Ayalon)
                    ? ((AyalonFirmwareInfo)remote.Firmware).ChipType
                    : api.GetChipType(remote, false);
                remote.UniqueId = api.GetUniqueChipId(remote, false);
                remote.Gender = api.GetGender(remote);

                return remote;
            }
            catch (Exception e)
            {
                DiscoveryLog.Warn(new DiscoveryLogMessage("Discovering remote failed."), e);
            }

            return null;
        }

        /// <summary>
        /// Marks units as SDCUnit_a only in a two-unit chain where at least one unit has a single
        /// chip: units with 1 and 2 chips qualify, units with 2 and 2 do not.
        /// </summary>
        private void DetectSimpleDaisyChain(HifApi api, ChainInfo chain)
        {
            if (chain.Units.Length == 2)
            {
                if (chain.Units.Any(x => x.Chips.Length == 1))
                {
                    foreach (var unit in chain.Units)
                    {
                        if (LeafAddresses.SimpleDaisyChain.SupportedIn(unit.Firmware))
                        {
                            SimpleChainLeaf simpleDaisyChain = null;
                            try
                            {
                                // A failed read leaves simpleDaisyChain null, so this unit keeps
                                // its type and the other unit is still checked.
                                simpleDaisyChain = api.Get<SimpleChainLeaf>(unit);
                            }
                            catch (Exception e)
                            {
                                DiscoveryLog.Warn(new DiscoveryLogMessage("Failed to detect Simple Daisy-Chain."), e);
                            }

                            if (simpleDaisyChain != null && simpleDaisyChain.IsSimpleDaisyChainDevice)
                            {
                                unit.Type = UnitType.SDCUnit_a;
                            }
                        }
                    }
                }
            }
        }

        private void ResolvePorts(ChipInfo local, ChipInfo remote)
        {
            var networks = new[] { local, remote };

            foreach (var net in networks)
            {
                // Chips that already have ports keep them unchanged.
                if (net.Ports.Length == 0)
                {
                    net.WithHdbtPort(0);
                }
            }
        }

        /// <summary>
        /// Adds Sil9396 children to units made only of HexagonR chips on firmware 7.0.2 or later,
        /// and only when SupportsSpiderman accepts the network.
        /// </summary>
        private void DetectSpidermanChips(HifApi api, NetworkInfo network)
        {
            if (!SupportsSpiderman(network))
            {
                return;
            }

            foreach (var unit in network.Units)
            {
                if (unit.Chips.All(x => x.Family == ChipFamily.HexagonR && x.Firmware.Version >= FirmwareVersion.FW_7_0_2))
                {
                    // The first chip becomes the parent; its side and address are copied to each
                    // Sil9396 child.
                    var parent = unit.Chips.First();

                    var sil9396 = new List<ChipInfo>();
                    try
                    {
                        // A disabled DSC mode skips the unit without adding children; a failed DSC
                        // read is caught by the outer handler with the same result.
                        if (api.Get<DscModeLeaf>(parent, false).Mode.IsDisabled())
                        {
                            continue;
                        }

                        // A failed firmware read still adds the TR child, with FirmwareInfo.Empty
                        // as its firmware.
                        var fw = FirmwareInfo.Empty;
                        try
                        {
                            fw = api.GetSpidermanFirmwareInfo(parent, true);
                        }
                        catch (Exception ex)
                        {
                            DiscoveryLog.Warn(new DiscoveryLogMessage("Failed to get Sil9396 FW Info."), ex);
                        }

                        var spidermanTR = new ChipInfo
                        {
                            Family = ChipFamily.Sil9396,
                            Side = parent.Side,
                            Type = ChipType.Sil9396TR,
                            Address = parent.Address,
                            Firmware = fw,
                            Parent = parent,
                        };
                        sil9396.Add(spidermanTR);
                        // Only a Left-side parent gets the second, EQ child, whose firmware is
                        // always empty; parents on other sides get the TR child alone.
                        if (parent.Side == ChipSide.Left)
                        {
                            var spidermanEQ = new ChipInfo
                            {
                                Family = ChipFamily.Sil9396,
                                Side = parent.Side,
                                Type = ChipType.Sil9396EQ,
                                Address = parent.Address,
                                Firmware = FirmwareInfo.Empty,
                                Parent = parent,
                            };
                            sil9396.Add(spidermanEQ);
                        }
                    }
                    catch (Exception ex)
                    {
                        DiscoveryLog.Warn(new DiscoveryLogMessage("Discovering Sil chip failed."), ex);
                    }

                    if (sil9396.Any())
                    {
                        var chips = new List<ChipInfo>();
                        chips.Add(parent);
                        chips.AddRange(sil9396);

                        // The unit's chips become the parent followed by its Sil9396 children, so
                        // a Left parent yields three chips.
                        unit.Chips = chips.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// When the ITE option is on, inserts an IT6670 child directly after each Master chip whose
        /// firmware supports the ITE version leaf. The child shares that chip's address and IsLocal
        /// flag.
        /// </summary>
        private void DetectIteChips(HifApi api, NetworkInfo network)
        {
            if (!DiscoveringOptions.IteDiscoveryEnabled)
            {
                return;
            }

            foreach (var unit in network.Units)
            {
                var chips = new List<ChipInfo>();
                foreach (var chip in unit.Chips)
                {
                    chips.Add(chip);
                    if (chip.Gender == ChipGender.Master && LeafAddresses.IteFwVersion.SupportedIn(chip.Firmware))
                    {
                        var fwVersionLeaf = (IteFwVersionLeaf)null;
                        try
                        {
                            fwVersionLeaf = api.Get<IteFwVersionLeaf>(chip);
                        }
                        catch (Exception ex)
                        {
                            DiscoveryLog.Warn(new DiscoveryLogMessage("Failed to read ITE FW version."), ex);
                            // A failed read skips only the ITE child; the Master chip itself was
                            // already added to the list.
                            continue;
                        }

                        // Falls back to IteFirmwareInfo(0) when parsing fails, so the child is
                        // still added.
                        var fw = new IteFirmwareInfo(0);
                        try
                        {
                            fw = fwVersionLeaf.ParseFirmware();
                        }
                        catch (Exception ex)
                        {
                            DiscoveryLog.Warn(new DiscoveryLogMessage("Failed to parse ITE FW version."), ex);
                        }

                        chips.Add(new ChipInfo
                        {
                            Family = ChipFamily.IteHdbt,
                            Type = ChipType.IT6670,
                            Address = chip.Address,
                            IsLocal = chip.IsLocal,
                            Firmware = fw,
                            Parent = chip,
                        });
                    }
                }

                // The array is reassigned only when children were added; for [Master M, Slave S]
                // the result is [M, ITE of M, S].
                if (unit.Chips.Length != chips.Count)
                {
                    unit.Chips = chips.ToArray();
                }
            }
        }

        /// <summary>
        /// Sil9396 discovery needs one of three protocols and single-chip units. In a daisy chain
        /// only the first unit is checked, and in tunneling every unit must have exactly one chip;
        /// other topologies return false.
        /// </summary>
        private static bool SupportsSpiderman(NetworkInfo network)
        {
            if (network == null)
            {
                return false;
            }

            if(network.Protocol != ProtocolType.VCPSdiMaxSpi &&
                network.Protocol != ProtocolType.VCPArgonSpi &&
                network.Protocol != ProtocolType.VCPSdiMaxUsbCtrl)
            {
                return false;
            }

            if (network.Topology == TopologyType.DaisyChain && network.Units[0].Chips.Length == 1)
            {
                return true;
            }
            else if (network.Topology == TopologyType.Tunneling && network.Units.All(x => x.Chips.Length == 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// HIF1 protocols always allow remote probing, VCP protocols allow it for all but NRC1, and
        /// any other protocol does not.
        /// </summary>
        private static bool SupportsRemote(ProtocolType type)
        {
            if (type.SupportsHif1())
            {
                return true;
            }

            if (type.SupportsVcp())
            {
                return type != ProtocolType.NRC1;
            }

            return false;
        }

        private static bool SupportsChain(IFirmware firmware)
        {
            if (firmware.Family == ChipFamily.HexagonR)
            {
                return firmware.Version >= FirmwareVersion.FW_5_0_0;
            }
            else
            {
                return firmware.Family.IsHdbtGen3();
            }
        }

        /// <summary>
        /// The proxy pass reads the Vs3k TGroups after the adaptor pass has trimmed them, so the
        /// two calls must keep this order.
        /// </summary>
        private void ApplySpecialCases(NetworkInfo network)
        {
            this.ApplyVs3kHdmiTAdaptorsSpecialCase(network);
            this.ApplyVs3kProxyTGroupsSpecialCase(network);
        }

        /// <summary>
        /// For tunneling networks, edits the TAdaptor bitmaps of each Vs3k chip that has an HDBaseT
        /// port, then drops TGroups left with an empty bitmap.
        /// </summary>
        private void ApplyVs3kHdmiTAdaptorsSpecialCase(NetworkInfo network)
        {
            if (network.Topology != TopologyType.Tunneling)
            {
                return;
            }

            var chips = network.Chips;
            // Computed once from the whole chip set before the loop; when true, each Vs3k chip
            // ends with only its HDBaseT-port TGroups.
            var onlyVs3k = chips.All(x => x.Family == ChipFamily.Vs3k);

            // Check all VoyagerIC and disable TG that is not Remote HDMI adaptor
            foreach (var vs3kChip in chips.Where(x => x.Family == ChipFamily.Vs3k))
            {
                var vs3kRemotePort = vs3kChip.Ports.FirstOrDefault(x => x.Type == LinkType.HDBaseT);
                // A Vs3k chip without an HDBaseT port is left entirely unchanged, including any
                // TGroups with empty bitmaps.
                if (vs3kRemotePort == null)
                {
                    continue;
                }

                foreach (var tgroup in vs3kChip.TGroups.Where(x => x.PortId == vs3kRemotePort.Id))
                {
                    // Example: a TGroup on the HDBaseT port, in neither HDMI id set, whose bitmap
                    // holds only HdmiRx becomes empty here and is removed by the filter after the
                    // loop.
                    if (!TGroupIds.Vs3kHdmiIns.Contains(tgroup.Id) && !TGroupIds.Vs3kHdmiOuts.Contains(tgroup.Id))
                    {
                        if (tgroup.TAdaptorBitmap.ContainsType(TAdaptorType.HdmiRx))
                        {
                            tgroup.TAdaptorBitmap = tgroup.TAdaptorBitmap.RemoveType(TAdaptorType.HdmiRx);
                        }
                    }

                    if (TGroupIds.Vs3kHdmiOuts.Contains(tgroup.Id))
                    {
                        // An empty HDMI-out TGroup gains HdmiRx when local monitoring is enabled,
                        // so it survives the empty-bitmap filter.
                        if (tgroup.TAdaptorBitmap.IsEmpty && vs3kChip.LocalMonitoringEnabled)
                        {
                            tgroup.TAdaptorBitmap = tgroup.TAdaptorBitmap.AddType(TAdaptorType.HdmiRx);
                        }
                    }
                }

                // This filter covers every port of the chip, not only the HDBaseT one.
                vs3kChip.TGroups = vs3kChip.TGroups.Where(x => !x.TAdaptorBitmap.IsEmpty).ToArray();

                // Filter TGroups to include only those on remote port of VoyagerIC if there's no other type of chip in network
                if (onlyVs3k)
                {
                    vs3kChip.TGroups = vs3kChip.TGroups.Where(x => x.PortId == vs3kRemotePort.Id).ToArray();
                }
            }
        }

        /// <summary>
        /// For tunneling networks holding both a Vs3k chip and a chip of another family (the first
        /// of each), keeps only the Vs3k TGroups on its HDBaseT port. For an Ayalon proxy it also
        /// moves the Vs3k TGroups on the Ayalon's port to the Ayalon.
        /// </summary>
        private void ApplyVs3kProxyTGroupsSpecialCase(NetworkInfo network)
        {
            if (network.Topology != TopologyType.Tunneling)
            {
                return;
            }

            var vs3k = network.Chips.FirstOrDefault(x => x.Family == ChipFamily.Vs3k);
            var proxy = network.Chips.FirstOrDefault(x => x.Family != ChipFamily.Vs3k);

            if (vs3k != null && proxy != null)
            {
                // The unfiltered list is kept so the Ayalon step can still take TGroups that are
                // removed from the Vs3k below.
                var vsTGroups = vs3k.TGroups;
                // SingleOrDefault throws if the Vs3k has more than one HDBaseT port.
                var vs3kPort = vs3k.Ports.SingleOrDefault(x => x.Type == LinkType.HDBaseT);

                // Remove proxy TGroups from VS3k TGroups
                vs3k.TGroups = vsTGroups.Where(x => x.PortId == vs3kPort?.Id).ToArray();

                // Add Ayalon Port TGroups of the opposite Proxy side,
                // in case Proxy is Ayalon (Handle also GCR+IS+GCN case where IS tgroup is ignored)
                if (proxy.Family == ChipFamily.Ayalon)
                {
                    // Single throws unless the Ayalon has exactly one HDBaseT port.
                    var ayalonPort = proxy.Ports.Single(x => x.Type == LinkType.HDBaseT);
                    var ayalonTGroups = proxy.TGroups.ToList();

                    // The one Vs3k TGroup id left out of the move depends on the proxy side: 32841
                    // for Left, 32842 for any other side.
                    var ayalonIgnoredTGroup = proxy.Side == ChipSide.Left ? (ushort)32841 : (ushort)32842;

                    ayalonTGroups.AddRange(
                        vsTGroups.Where(x => x.PortId == ayalonPort.Id && x.Id != ayalonIgnoredTGroup));

                    // The Ayalon keeps its own TGroups, with the moved ones appended after them.
                    proxy.TGroups = ayalonTGroups.ToArray();
                }
            }
        }
    }
}
