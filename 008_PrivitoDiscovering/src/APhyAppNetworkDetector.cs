/*
 * Builds a network description for an A-PHY setup driven through host applications. The local
 * VA7044 chip becomes the first unit. Each running VA7031 application reached over a locked link
 * is probed and added as a further unit. Device-tree data then fills in the VA7031 ports, and
 * links are derived by matching phandles. Application and driver versions are read last and
 * attached to the result, even when no local chip is known.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Discovering.APhy;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Regs;
using System.Linq;

namespace Privito.Discovering
{
    public class APhyAppNetworkDetector : NetworkDetector
    {
        protected IAPhyAppTopology Topology { get; }
        protected APhyDeviceTree DeviceTree { get; }

        public APhyAppNetworkDetector(IPortConnection port, LocalInfo local, APhyDeviceTree dt, IAPhyAppTopology topology)
            : base(port, local)
        {
            DeviceTree = dt;
            Topology = topology;
        }

        /// <summary>
        /// When Local has no chip, the base result is returned unchanged apart from the version
        /// fields that DetectVersions fills in.
        /// </summary>
        public override NetworkInfo Detect()
        {
            var result = base.Detect();

            var chip = Local?.Chip;
            var proto = Local?.Protocol ?? ProtocolType.None;

            if (chip != null)
            {
                // Only a VA7044 host is accepted here. Any other family aborts detection before
                // anything is sent to attached devices.
                if (chip.Family != ChipFamily.Va7044)
                {
                    throw new Exception(string.Format("Expected {0} chip. Actual: {1}.", ChipFamily.Va7044, chip.Family));
                }

                var aphyApi = Port.CreateAPhyApi();
                var regApi = new RegApi(aphyApi);

                // The host chip always goes first, so the list is never empty when ResolveLinks
                // runs.
                var units = new List<UnitInfo>
                {
                    new UnitInfo(chip),
                };

                // Do not try to discover attached devices for SW protocol
                if (!chip.Firmware.IsSwProtocol)
                {
                    var runningProcesses = Topology.GetRunningProcesses();

                    foreach (var process in new[] {
                        CyletraProcIdEnum.CyletraProcId_va7031App0,
                        CyletraProcIdEnum.CyletraProcId_va7031App1,
                        CyletraProcIdEnum.CyletraProcId_va7031App2,
                        CyletraProcIdEnum.CyletraProcId_va7031App3,
                    })
                    {
                        // Applications the topology does not report as running are logged and
                        // skipped. They add no unit, so they also get no link.
                        if (!runningProcesses.Contains(process))
                        {
                            Logs.Get(Port.Interface.Name)
                                .Info(DiscoveryLogMessage.New($"Detecting {process} skipped because app is not running."));
                            continue;
                        }

                        var address = Topology.ResolveAddress(process);
                        var vaChip = new ChipInfo
                        {
                            Address = address,
                            APhyDeviceType = process.MapToDevice(),
                        };

                        // A VA7031 is probed only if the device tree maps it to a VA7044 port and
                        // that port's link is not in loss of lock. If either check fails, the chip
                        // is dropped silently, with no log entry.
                        if (
                            DeviceTree.TryGetVa7044PortIdByVa7031(vaChip.APhyDeviceType, out byte portId)
                            && aphyApi.GetLinkQuality(chip.Address, (APhyPortEnum)portId) != LinkQualityLevelEnum.PhyLinkLossOfLock)
                        {
                            try
                            {
                                // A partly filled chip is never added. Any exception from these
                                // reads skips units.Add, and only a warning is logged.
                                vaChip.Family = aphyApi.ReadReg<BndCfgReg>(vaChip).ChipFamily;
                                vaChip.Type = aphyApi.ReadReg<EfuseReg>(vaChip).ChipType;
                                vaChip.Firmware = regApi.ReadAPhyFirmwareInfo(vaChip);
                                (var hostState, var hostDeviceState, var deviceState) = aphyApi.Run<GetStatesCommand>().On(vaChip).Execute().States;
                                vaChip.APhyHostState = hostState;
                                vaChip.APhyHostDeviceState = hostDeviceState;
                                vaChip.APhyDeviceState = deviceState;
                                units.Add(new UnitInfo(vaChip));
                            }
                            catch (Exception e)
                            {
                                Logs.Get(Port.Interface.Name)
                                    .Warn(DiscoveryLogMessage.New($"Failed to detect {address.Device} device."), e);
                            }
                        }
                    }
                }

                // ResolveLinks reads each VA7031 chip's Ports, so the ports have to be filled in
                // from the device tree first.
                ResolveVa7031Ports(DeviceTree, units);

                var links = ResolveLinks(units);

                // Replaces the base result entirely. The network's own address is the host chip's
                // address.
                result = new NetworkInfo(null, chip.Address, units.ToArray(), links.ToArray()) { Protocol = proto };
            }

            DetectVersions(result);

            return result;
        }


        /// <summary>
        /// Changes the VA7031 chips in place by adding every A-PHY and CSI port that their
        /// device-tree node lists. Units of other families are left as they are.
        /// </summary>
        public static void ResolveVa7031Ports(APhyDeviceTree dt, List<UnitInfo> units)
        {
            var chips = units.SelectMany(x => x.Chips).Where(x => x.Family == ChipFamily.Va7031);

            foreach (var chip in chips)
            {
                var dtNode = dt.GetChipNode(chip.APhyDeviceType);

                foreach (var x in dtNode.APhyPorts)
                {
                    chip.WithAPhyPort(x.Id, x.Enabled, x.Phandle, x.PartnerPhandle);
                }

                foreach (var x in dtNode.CsiPorts)
                {
                    chip.WithCsiPort(x.Id, x.PortSide);
                }
            }
        }

        /// <summary>
        /// Creates one HSSL link for each pair of an enabled host HSSL port and an enabled VA7031
        /// port whose PartnerPhandle equals that host port's Phandle. Example: host port 2 has
        /// Phandle 10, and a slave's enabled port 0 has PartnerPhandle 10. That pair yields a link
        /// from the slave at port 0 to the host at port 2.
        /// </summary>
        public static LinkInfo[] ResolveLinks(IEnumerable<UnitInfo> units)
        {
            var result = new List<LinkInfo>();

            // Single throws unless exactly one VA7044 chip is present among the units.
            var HostChip = units.SelectMany(x => x.Chips).Single(x => x.Family == ChipFamily.Va7044);

            var HostEnabledPorts = HostChip.Ports.Where(x => x.Type == LinkType.Hssl && x.Enabled);

            foreach (var HostEnabledPort in HostEnabledPorts)
            {
                var Slaves = units.SelectMany(x => x.Chips).Where(x => x.Family == ChipFamily.Va7031);

                foreach (var Slave in Slaves)
                {
                    // SingleOrDefault throws if one slave has two enabled ports pointing at the
                    // same host port. A slave with no such port just gives no link for this host
                    // port.
                    var SlavePort = Slave.Ports.SingleOrDefault(x => x.Enabled && (x.PartnerPhandle == HostEnabledPort.Phandle));

                    if (SlavePort != null)
                    {
                        result.Add(new LinkInfo(Slave.Address, SlavePort.Id, HostChip.Address, HostEnabledPort.Id, LinkType.Hssl));
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Only the first running VA7044 process and the first running VA7031 process are queried.
        /// The VA7031 versions therefore stand for every VA7031 application.
        /// </summary>
        private void DetectVersions(NetworkInfo network)
        {
            var aphyApi = Port.CreateAPhyApi();

            CyletraProcIdEnum? vaProc = null;
            CyletraProcIdEnum? apphyProc = null;

            foreach (var process in Topology.GetRunningProcesses())
            {
                if (process.IsVa7044() && !vaProc.HasValue)
                {
                    vaProc = process;
                }
                else if (process.IsVa7031() && !apphyProc.HasValue)
                {
                    apphyProc = process;
                }
            }

            if (vaProc != null)
            {
                var vaProcAddress = Topology.ResolveAddress(vaProc.Value);

                network.APhyVa7044AppVersion = ReadAppVersion(aphyApi, vaProcAddress);
                network.APhyVa7044DriverLibVersion = ReadDriverLibVersion(aphyApi, vaProcAddress);
                network.APhyVa7044DriverVersion = ReadDriverVersion(aphyApi, vaProcAddress);
            }

            if (apphyProc != null)
            {
                var apphyProcAddress = Topology.ResolveAddress(apphyProc.Value);

                network.APhyVa7031AppVersion = ReadAppVersion(aphyApi, apphyProcAddress);
                network.APhyVa7031DriverLibVersion = ReadDriverLibVersion(aphyApi, apphyProcAddress);
                network.APhyVa7031DriverVersion = ReadDriverVersion(aphyApi, apphyProcAddress);
            }
        }

        /// <summary>
        /// Each of the three version readers turns any failure into a warning plus an empty value,
        /// so one unreachable application never aborts discovery.
        /// </summary>
        private APhyAppVersion ReadAppVersion(APhyAppApi api, APhyNetworkAddress address)
        {
            try
            {
                return new APhyAppVersion(api.Run<ReadAppVersionCommand>().On(address).Execute(x => x.VersionString));
            }
            catch (Exception e)
            {
                Logs.Get(Port.Interface.Name)
                    .Warn(DiscoveryLogMessage.New("Failed to read App version."), e);
                return APhyAppVersion.Empty;
            }
        }

        private string ReadDriverLibVersion(APhyAppApi api, APhyNetworkAddress address)
        {
            try
            {
                return api.Run<ReadDriverLibVersionCommand>().On(address).Execute(x => x.VersionString);
            }
            catch (Exception e)
            {
                Logs.Get(Port.Interface.Name)
                    .Warn(DiscoveryLogMessage.New("Failed to read Driver Lib version."), e);
                return string.Empty;
            }
        }

        private string ReadDriverVersion(APhyAppApi api, APhyNetworkAddress address)
        {
            try
            {
                return api.Run<ReadDriverVersionCommand>().On(address).Execute(x => x.VersionString);
            }
            catch (Exception e)
            {
                Logs.Get(Port.Interface.Name)
                    .Warn(DiscoveryLogMessage.New("Failed to read Driver version."), e);
                return string.Empty;
            }
        }
    }

    public static class IAPhyAppTopologyExtensions
    {
        /// <summary>
        /// Pairs the process with the device id that the topology currently assigns to it, not with
        /// the static device id.
        /// </summary>
        public static APhyNetworkAddress ResolveAddress(this IAPhyAppTopology topology, CyletraProcIdEnum process)
        {
            var device = topology.GetDeviceId(process);
            return new APhyNetworkAddress(process, device);
        }
    }
}
