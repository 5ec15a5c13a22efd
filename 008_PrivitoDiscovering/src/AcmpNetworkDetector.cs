/*
 * Adds to the base detection when the local chip is a VA7044. The remote chip behind each enabled
 * port is read over the ACMP API, VA7031 chips get their ports from the device tree, and matching
 * port handles become links. For any other chip the base result is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Acmp;
using Privito.Communication.APhy;
using Privito.Discovering.Acmp;
using Privito.Discovering.APhy;
using Privito.Discovering.Regs;

namespace Privito.Discovering
{
    public class AcmpNetworkDetector : NetworkDetector
    {
        protected APhyDeviceTree DeviceTree { get; }

        public AcmpNetworkDetector(IPortConnection port, IDiscoveryLog log, LocalInfo local, APhyDeviceTree dt)
            : base(port, log, local)
        {
            DeviceTree = dt;
        }

        public override NetworkInfo Detect()
        {
            var network = base.Detect();
            var chip = Local?.Chip;
            var protocol = Local?.Protocol ?? default;
            if (chip?.Family == ChipFamily.VA7044)
            {
                var api = Port.CreateAcmpApi();
                var regApi = new RegApi(api);
                // The local chip is always the first unit, and remote units follow in ascending
                // port Id order.
                var units = new List<UnitInfo>() { new UnitInfo(chip) };
                foreach (var port in Local.Chip.Ports.Where(x => x.Enabled).OrderBy(x => x.Id))
                {
                    // Ports with an empty address table are skipped, and only the first entry of
                    // the table is used to reach the remote chip.
                    if (port.AcmpAddressTable.Any())
                    {
                        var address = port.AcmpAddressTable[0];
                        var remoteChip = new ChipInfo
                        {
                            Address = new AcmpNetworkAddress(address.Logical, address.Physical)
                        };
                        remoteChip.APhyDeviceType = DeviceTree.GetVa7031DeviceTypeByPortHandle(port.PartnerPhandle);
                        // If any read below fails, the whole remote chip is dropped, including
                        // fields already set, and the failure is only logged as a warning.
                        // Detection then goes on with the next port.
                        try
                        {
                            var bndReg = api.ReadReg<BndCfgReg>(remoteChip);
                            remoteChip.Family = bndReg.ChipFamily;
                            var efuse = api.ReadReg<EfuseReg>(remoteChip);
                            remoteChip.Type = efuse.ChipType;
                            remoteChip.Revision = efuse.Revision;
                            remoteChip.Firmware = regApi.ReadAPhyFirmwareInfo(remoteChip);
                            // Only the low byte of software register 0 is kept and cast to the
                            // device state.
                            remoteChip.APhyDeviceState = (DeviceStateEnum)(byte)api.ReadReg(remoteChip, (uint)RegAddresses.SOFTWARE_REG_0_VA70XX);
                            units.Add(new UnitInfo(remoteChip));
                        }
                        catch (Exception e)
                        {
                            DiscoveryLog.Warn(new DiscoveryLogMessage($"Failed to detect remote {remoteChip.Address} device."), e);
                        }
                    }
                }

                // Ports must be filled before ResolveLinks runs, because links are found by
                // matching VA7031 port partner handles.
                ResolveVa7031Ports(DeviceTree, units);
                var links = ResolveLinks(units);
                // This replaces the base result: the network takes the local chip's address and a
                // null ddm.
                network = new NetworkInfo(ddm: null, chip.Address, units.ToArray(), links.ToArray()) { Protocol = protocol };
            }
            return network;
        }

        /// <summary>
        /// Finds the device-tree node of each VA7031 chip by its APhy device type and copies that
        /// node's APhy and CSI port definitions onto the chip. Chips of other families are left
        /// untouched.
        /// </summary>
        public static void ResolveVa7031Ports(APhyDeviceTree dt, List<UnitInfo> units)
        {
            foreach (var va7031Chip in units.SelectMany(x => x.Chips).Where(x => x.Family == ChipFamily.VA7031))
            {
                var chipDtNode = dt.GetChipNode(va7031Chip.APhyDeviceType);
                foreach (var port in chipDtNode.APhyPorts)
                {
                    va7031Chip.WithAPhyPort(port.Id, port.Enabled, port.Phandle, port.PartnerPhandle);
                }
                foreach (var port in chipDtNode.CsiPorts)
                {
                    va7031Chip.WithCsiPort(port.Id, port.PortSide);
                }
            }
        }

        public static LinkInfo[] ResolveLinks(IEnumerable<UnitInfo> units)
        {
            var links = new List<LinkInfo>();
            // Single throws unless the units hold exactly one VA7044 chip.
            var va7044Chip = units.SelectMany(x => x.Chips).Single(x => x.Family == ChipFamily.VA7044);
            foreach (var va7044Port in va7044Chip.Ports.Where(x => x.Type == LinkType.Virtual && x.Enabled))
            {
                foreach (var va7031Chip in units.SelectMany(x => x.Chips).Where(x => x.Family == ChipFamily.VA7031))
                {
                    // A VA7031 port links to this virtual port when it is enabled and its partner
                    // handle equals the port's handle. SingleOrDefault throws if one chip has two
                    // such ports.
                    var va7031Port = va7031Chip.Ports.SingleOrDefault(x => x.Enabled && x.PartnerPhandle == va7044Port.Phandle);
                    if (va7031Port != null)
                    {
                        links.Add(new LinkInfo(
                            va7031Chip.Address, va7031Port.Id,
                            va7044Chip.Address, va7044Port.Id,
                            LinkType.Virtual));
                    }
                }
            }
            return links.ToArray();
        }
    }
}
