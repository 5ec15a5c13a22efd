/*
 * Identifies the local ACMP chip by running four probes in a fixed order over a register API built
 * on the port's ACMP transport, and keeps the first chip description that matches. Three of the
 * probes go through TryDetectChip. It reads the bonding configuration through a cache that lives
 * for one detection, so probes at an equal address don't repeat that read, and then fills in type,
 * revision, firmware and device state from further registers. When every probe yields null, the
 * thrown exception is turned into a No trigger by LocalDetectingState.Detect.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Acmp;
using Privito.Communication.APhy;
using Privito.Discovering.APhy;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Discovering
{
    public class AcmpDetectingState : LocalDetectingState
    {
        public AcmpDetectingState(LocalDetector detector) : base(detector)
        {
        }

        protected override LocalDetectorFsmTrigger DetectInternal()
        {
            var api = new RegApi(new AcmpApi(Detector.Port.GetTransport(ProtocolType.Acmp)));
            // Created fresh for each detection, so bonding results never carry over between
            // attempts; the three bonding-based probes below share it.
            var cache = new Dictionary<NetworkAddress, BndCfgReg>();

            // The ?? chain stops at the first non-null result, so the order sets priority: the
            // 16-bit-address probe (only when its option is on), then VA7044, VA7031 and VA7031
            // IP. If all of them return null, the throw happens before the assignment, so
            // Detector.Chip keeps its previous value.
            Detector.Chip = DetectVa7031Ip16BitsAddress(api) ?? DetectVa7044(api, cache) ??
                DetectVa7031(api, cache) ?? DetectVa7031Ip(api, cache) ??
                throw new Exception("Detecting local ACMP chip failed.");

            return LocalDetectorFsmTrigger.Yes;
        }

        private ChipInfo? DetectVa7031Ip16BitsAddress(RegApi api)
        {
            // When this option is off, the probe yields null and the chain moves on to the next
            // probe.
            if (!DiscoveringOptions.AcmpVa7031Ip16BitsAddressModeEnabled)
            {
                return null;
            }

            var node = Detector.DeviceTree.Va7044_Node;

            var chip = new ChipInfo
            {
                Address = new AcmpNetworkAddress(node.LogicalAddress, node.PhysicalAddress),
                Family = ChipFamily.Va7031Ip,
                Type = ChipFamily.Va7031Ip.DefaultChipType(),
                APhyDeviceType = Va70xxDeviceIdEnum.Va70xxDeviceIdVa7044,
                APhyDeviceState = DeviceStateEnum.DsStopped
            };
            
            try
            {
                // Register 0 must equal the constant below exactly; any other value gives null,
                // and a read failure is logged as a warning and also gives null. The bonding cache
                // is neither consulted nor filled here.
                var value = api.ReadReg(chip, 0);
                if (value != 0x00c20000)
                {
                    return null;                    
                }
                return chip;
            }
            catch (Exception exception)
            {
                Detector.DiscoveryLog.Warn(
                    new DiscoveryLogMessage($"Failed to detect local ACMP chip."), exception);
                return null;
            }
        }

        private ChipInfo? DetectVa7044(RegApi api, Dictionary<NetworkAddress, BndCfgReg> cache)
        {
            var chip = Detector.DeviceTree.Va7044_Node.ToAcmpChipInfo(true);
            return TryDetectChip(api, chip, cache) ? chip : null;
        }

        private ChipInfo? DetectVa7031(RegApi api, Dictionary<NetworkAddress, BndCfgReg> cache)
        {
            var node = Detector.DeviceTree.Va7044_Node;

            var chip = new ChipInfo
            {
                Address = new AcmpNetworkAddress(node.LogicalAddress, node.PhysicalAddress),
                Family = ChipFamily.Va7031,
                Type = ChipFamily.Va7031.DefaultChipType(),
                APhyDeviceType = Va70xxDeviceIdEnum.Va70xxDeviceIdVa7044
            };

            if (TryDetectChip(api, chip, cache))
            {
                // The port layout is attached only for the VA7031 family, and only after detection
                // has succeeded.
                chip.Ports = new[] { new ChipPortInfo(0, LinkType.Vlink0), new ChipPortInfo(0, LinkType.Vlink3, PortSide.Device) };
                return chip;
            }
            return null;
        }

        private ChipInfo? DetectVa7031Ip(RegApi api, Dictionary<NetworkAddress, BndCfgReg> cache)
        {
            var node = Detector.DeviceTree.Va7044_Node;

            var chip = new ChipInfo
            {
                Address = new AcmpNetworkAddress(node.LogicalAddress, node.PhysicalAddress),
                Family = ChipFamily.Va7031Ip,
                Type = ChipFamily.Va7031Ip.DefaultChipType(),
                APhyDeviceType = Va70xxDeviceIdEnum.Va70xxDeviceIdVa7044,
                APhyDeviceState = DeviceStateEnum.DsStopped
            };

            return TryDetectChip(api, chip, cache) ? chip : null;
        }

        private bool TryDetectChip(RegApi api, ChipInfo chip, Dictionary<NetworkAddress, BndCfgReg> cache)
        {
            try
            {
                var bonding = ReadBonding(api, chip, cache);
                // A null bonding, such as one cached after an earlier failed read at this address,
                // also fails this test, so the probe returns false without reading again.
                if (bonding?.ChipFamily != chip.Family)
                {
                    return false;
                }
                chip.Family = bonding.ChipFamily;

                // VA7031 IP chips stop here: type and device state keep the values the caller set,
                // and no efuse or firmware read is made.
                if (chip.Family == ChipFamily.Va7031Ip)
                {
                    return true;
                }

                var efuse = api.ReadReg<EfuseReg>(chip);
                chip.Type = efuse.ChipType;
                chip.Revision = efuse.Revision;
                chip.Firmware = api.ReadAPhyFirmwareInfo(chip);
                // The device state is the raw value of a software register cast to the enum, with
                // no range check.
                chip.APhyDeviceState = (DeviceStateEnum)api.ReadReg(chip, (uint)RegAddresses.SOFTWARE_REG_0_VA70XX);
            }
            catch (Exception exception)
            {
                // Failures after the bonding match also land here, so a chip whose bonding matches
                // but whose efuse or firmware read fails is reported as not detected.
                Detector.DiscoveryLog.Warn(new DiscoveryLogMessage($"Failed to detect local ACMP chip."), exception);
                return false;
            }

            return true;
        }

        private BndCfgReg? ReadBonding(RegApi api, ChipInfo chip, Dictionary<NetworkAddress, BndCfgReg> cache)
        {
            // Example: if DetectVa7031 reads the bonding at an address and it reports another
            // family, DetectVa7031Ip at an equal address gets the same cached value back instead
            // of reading again.
            if (cache.TryGetValue(chip.Address, out var value))
            {
                return value;
            }

            try
            {
                value = api.ReadReg<BndCfgReg>(chip);
            }
            catch
            {
                // A failed read stores null before rethrowing, so the caller logs the failure
                // once, and later lookups at that address return null instead of retrying.
                cache.Add(chip.Address, null);
                throw;
            }

            cache.Add(chip.Address, value);

            return value;
        }
    }
}
