using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;
using Privito.Regs;

namespace Privito.Discovering.Hif
{
    /// <summary>
    /// Chip- and leaf-level HIF access over the byte-level HifApi: a leaf is sent to the chip's
    /// effective VCP address and filled with the reply body. A Set leaf also takes the reply body,
    /// as LeafTransaction.MatchLeaves does. With retry, an exchange runs up to RetryCount + 1 times
    /// under the API's RetryPolicy.
    /// </summary>
    public static class HifApiExtensions
    {
        #region Leaves

        public static void Get(this HifApi api, IChip target, Leaf leaf, bool retry = false)
        {
            api.Exchange(target, leaf, retry, address => api.Get(address, (uint)leaf.Address, leaf.Size));
        }

        public static void GetP(this HifApi api, IChip target, Leaf leaf, bool retry = false)
        {
            api.Exchange(target, leaf, retry, address => api.GetP(address, (uint)leaf.Address, leaf.Size, leaf.Parameter));
        }

        public static void Set(this HifApi api, IChip target, Leaf leaf, bool retry = false)
        {
            api.Exchange(target, leaf, retry, address => api.Set(address, (uint)leaf.Address, leaf.Data));
        }

        /// <summary>
        /// A leaf that names neither chip nor firmware is bound to the target before its size is
        /// taken, since many leaf sizes depend on the firmware.
        /// </summary>
        private static void Exchange(this HifApi api, IChip target, Leaf leaf, bool retry, Func<VcpAddress, byte[]> exchange)
        {
            if (leaf.Chip == null && leaf.Firmware == null)
            {
                leaf.Chip = target;
            }

            var address = target.GetEffectiveVcpAddress();
            leaf.Data = api.Run(() => exchange(address), retry);
        }

        private static T Run<T>(this HifApi api, Func<T> function, bool retry)
        {
            return retry
                ? api.ExecuteWithRetry(function, DiscoveringOptions.RetryCount + 1 /* + 1 for the first try */, DiscoveringOptions.RetryDelay)
                : function();
        }

        public static TLeaf Get<TLeaf>(this HifApi api, IChip target, bool retry = false) where TLeaf : Leaf, new()
        {
            var leaf = new TLeaf();
            api.Get(target, leaf, retry);
            return leaf;
        }

        public static TLeaf GetP<TLeaf>(this HifApi api, IChip target, params byte[] parameter) where TLeaf : Leaf, new()
        {
            var leaf = new TLeaf { Parameter = parameter };
            api.GetP(target, leaf);
            return leaf;
        }

        public static HifApiFluentStep1<TLeaf> Get<TLeaf>(this HifApi api, Action<TLeaf> init = null) where TLeaf : Leaf, new()
        {
            return api.Step(HifCommandType.Get, init);
        }

        public static HifApiFluentStep1<TLeaf> GetP<TLeaf>(this HifApi api, Action<TLeaf> init) where TLeaf : Leaf, new()
        {
            return api.Step(HifCommandType.GetP, init);
        }

        public static HifApiFluentStep1<TLeaf> GetP<TLeaf>(this HifApi api, params byte[] parameter) where TLeaf : Leaf, new()
        {
            return api.Step<TLeaf>(HifCommandType.GetP, x => x.Parameter = parameter);
        }

        public static HifApiFluentStep1<TLeaf> Set<TLeaf>(this HifApi api, Action<TLeaf> init = null) where TLeaf : Leaf, new()
        {
            return api.Step(HifCommandType.Set, init);
        }

        private static HifApiFluentStep1<TLeaf> Step<TLeaf>(this HifApi api, HifCommandType command, Action<TLeaf> init) where TLeaf : Leaf, new()
        {
            var leaf = new TLeaf();
            init?.Invoke(leaf);
            return new HifApiFluentStep1<TLeaf>(api, command, leaf);
        }

        /// <summary>
        /// All exchanges go to the target in one VCP frame; the leaves take the replies in order.
        /// </summary>
        public static void RunTransaction(this HifApi api, IChip target, LeafTransaction transaction, bool retry = false)
        {
            var address = target.GetEffectiveVcpAddress();
            api.Run(() =>
            {
                api.RunTransaction(address, transaction.HifTransaction);
                return true;
            }, retry);
            transaction.MatchLeaves();
        }

        public static T RunTransaction<T>(this HifApi api, IChip target, bool retry = false) where T : LeafTransaction, new()
        {
            var transaction = new T();
            api.RunTransaction(target, transaction, retry);
            return transaction;
        }

        #endregion

        #region Raw leaves

        public static byte[] Get(this HifApi api, IChip target, uint leaf, ushort size)
        {
            return api.Get(target.GetEffectiveVcpAddress(), leaf, size);
        }

        public static byte[] GetP(this HifApi api, IChip target, uint leaf, ushort size, byte[] parameter)
        {
            return api.GetP(target.GetEffectiveVcpAddress(), leaf, size, parameter);
        }

        public static byte[] Set(this HifApi api, IChip target, uint leaf, byte[] data)
        {
            return api.Set(target.GetEffectiveVcpAddress(), leaf, data);
        }

        #endregion

        #region Chip identity and state

        public static FirmwareInfo GetFirmwareInfo(this HifApi api, IChip target, bool retry = false)
        {
            return api.Get<FirmwareInfoLeaf>(target, retry).ParseFirmware();
        }

        public static IteFirmwareInfo GetIteFirmwareInfo(this HifApi api, IChip target)
        {
            return api.Get<IteFwVersionLeaf>(target).ParseFirmware();
        }

        /// <summary>
        /// The Sil9396 firmware sits in the flash behind the parent's DSC control leaf.
        /// </summary>
        public static SpidermanFirmwareInfo GetSpidermanFirmwareInfo(this HifApi api, IChip parent, bool retry = false)
        {
            var transaction = new SpidermanFirmwareInfoTransaction(parent);
            api.RunTransaction(parent, transaction, retry);
            return transaction.GetFwInfo();
        }

        /// <summary>
        /// Where the firmware has the product number leaf, the chip code comes from it and the sub
        /// code from the sub product type leaf (0 where that is not supported); otherwise the chip
        /// type entity is read.
        /// </summary>
        public static ChipType GetChipType(this HifApi api, IChip target, bool retry = false)
        {
            if (target.Firmware.Supports(LeafAddresses.ProductNumber))
            {
                var code = api.Get<ProductNumberLeaf>(target, retry).ChipCode;
                var subcode = target.Firmware.Supports(LeafAddresses.SubProductType)
                    ? api.Get<SubProductTypeLeaf>(target, retry).ChipSubCode
                    : (byte)0;
                return ProductCodes.ParseChip(code, subcode);
            }

            return api.RunTransaction<ChipTypeEntityTransaction>(target, retry).ChipType;
        }

        public static ChipIdentity GetUniqueChipId(this HifApi api, IChip target, bool retry = false)
        {
            return api.Get<UniqueChipIdLeaf>(target, retry).ChipId;
        }

        /// <summary>
        /// Firmware without the gender leaf reports Standard, as HIF1 does for chips it does not
        /// ask.
        /// </summary>
        public static ChipGender GetGender(this HifApi api, IChip target)
        {
            return target.Firmware.Supports(LeafAddresses.Gender)
                ? api.Get<GenderLeaf>(target).Gender
                : ChipGender.Standard;
        }

        public static VendorId GetVendorId(this HifApi api, IChip target)
        {
            return api.Get<VendorIdLeaf>(target).VendorId;
        }

        public static ProductType GetProductType(this HifApi api, IChip target)
        {
            return api.Get<ProductTypeLeaf>(target).ProductType;
        }

        /// <summary>
        /// An Ayalon chip reached over VCP answers with the shorter Ayalon form of the leaf.
        /// </summary>
        public static string GetDeviceDescriptionString(this HifApi api, IChip target)
        {
            return target.Family == ChipFamily.Ayalon
                ? api.Get<DeviceDescriptionStringOverAyalonLeaf>(target).Value
                : api.Get<DeviceDescriptionStringLeaf>(target).Value;
        }

        public static string GetUserDeviceDescriptionString(this HifApi api, IChip target)
        {
            return target.Family == ChipFamily.Ayalon
                ? api.Get<UserDeviceDescriptionStringOverAyalonLeaf>(target).Value
                : api.Get<UserDeviceDescriptionStringLeaf>(target).Value;
        }

        /// <summary>
        /// Firmware with the wait-for-host status leaf reports the status there; older firmware
        /// reports it in the wait-for-host leaf.
        /// </summary>
        public static bool GetWaitForHost(this HifApi api, IChip target)
        {
            return target.Firmware.Supports(LeafAddresses.WaitForHostStatus)
                ? api.Get<WaitForHostStatusLeaf>(target).IsWaitForHost
                : api.Get<WaitForHostLeaf>(target).IsWaitForHost;
        }

        /// <summary>
        /// A remote Vs3k behind a local DAN is asked with the parameterised form of the leaf.
        /// </summary>
        public static ChipSubsystemsStatus GetChipSubsystemsStatus(this HifApi api, IChip target, IFirmware localFirmware)
        {
            var leaf = new ChipEnabledSubsystemsLeaf();
            if (localFirmware?.Family == ChipFamily.DAN && target.Family == ChipFamily.Vs3k && !target.IsLocal)
            {
                leaf.InitLocalDanRemoteVs3kSpecialCase();
                api.GetP(target, leaf);
            }
            else
            {
                api.Get(target, leaf);
            }

            return leaf.ParseStatus();
        }

        public static bool HasLink(this HifApi api, IChip target)
        {
            return api.Get<LinkLeaf>(target).HasLink;
        }

        /// <summary>
        /// Enabled means the fiber port is not off; it may still have no phase.
        /// </summary>
        public static bool GetFiberEnabled(this HifApi api, IChip target)
        {
            return api.Get<FiberLeaf>(target).Status != FiberPortStatus.OFF;
        }

        public static bool IsHdbtSingleLaneEnabled(this HifApi api, IChip target)
        {
            return api.Get<HdbtSingleLaneEnabledLeaf>(target).IsEnabled;
        }

        public static UsbMode GetUsb2Mode(this HifApi api, IChip target)
        {
            return api.Get<CurrentUsb2ModeLeaf>(target).Mode;
        }

        public static UsbMode GetUsb3Mode(this HifApi api, IChip target)
        {
            return api.Get<CurrentUsb3ModeLeaf>(target).Mode;
        }

        public static RifDbgSelectorMode GetRifDbgSelectorMode(this HifApi api, IChip target, bool retry = false)
        {
            return api.Get<RifDbgSelectorLeaf>(target, retry).Mode;
        }

        public static void SetRifDbgSelectorMode(this HifApi api, IChip target, RifDbgSelectorMode mode)
        {
            api.Set(target, new RifDbgSelectorLeaf(mode));
        }

        /// <summary>
        /// Writes 1 to the reset leaf; the chip restarts after it answers.
        /// </summary>
        public static void StartReset(this HifApi api, IChip target)
        {
            api.Set(target, new Leaf(LeafAddresses.Reset, 1) { Data = new byte[] { 1 } });
        }

        #endregion

        #region Flash

        public static byte GetActiveBank(this HifApi api, IChip target)
        {
            return api.Get<ActiveBankLeaf>(target).ActiveBank;
        }

        public static byte GetActiveUptBank(this HifApi api, IChip target)
        {
            return api.Get<ActiveUptBankLeaf>(target).ActiveBank;
        }

        public static byte GetCurrentBank(this HifApi api, IChip target)
        {
            return api.Get<CurrentBankLeaf>(target).CurrentBank;
        }

        public static byte[] GetBankHeader(this HifApi api, IChip target, byte bank)
        {
            return api.GetP<BankHeaderLeaf>(target, bank).Data;
        }

        /// <summary>
        /// Gen2 chips report four fixed banks (with checksums in the extension leaf where the
        /// firmware has it), Gen3 chips a bank list and the UPT in use. Other families get their
        /// empty layout.
        /// </summary>
        public static FlashInfo GetFlashInfo(this HifApi api, IChip target)
        {
            var flash = FlashInfo.Empty(target.Family);

            if (flash is Gen2FlashInfo)
            {
                var banks = api.Get<BanksInfoFixedLeaf>(target).Banks.ToArray();
                if (target.Firmware.Supports(LeafAddresses.BanksInfoExtension))
                {
                    var extension = api.Get<BanksInfoExtensionLeaf>(target);
                    foreach (var bank in banks.Where(x => x.Type == BankType.Upt || x.Type == BankType.FullHealthy || x.Type == BankType.FullDegraded))
                    {
                        bank.Checksum = extension.GetChecksum(bank.Type);
                    }
                }

                flash.Banks = banks;
                flash.CurrentBank = api.GetCurrentBank(target);
            }
            else if (flash is Gen3FlashInfo)
            {
                flash.Banks = api.Get<BanksInfoDynamicLeaf>(target).Banks.ToArray();
                flash.CurrentBank = api.GetCurrentBank(target);
                flash.CurrentUpt = api.Get<CurrentUptLeaf>(target).BankNumber;
            }

            return flash;
        }

        #endregion

        #region Registers

        public static uint ReadReg(this HifApi api, IChip target, uint address)
        {
            return api.ReadRegs(target, new[] { address })[0].Value;
        }

        /// <summary>
        /// Firmware with the registers leaf reads blocks of RegistersLeaf.BLOCK_SIZE_REGS through
        /// it; other firmware uses the multi-register transaction.
        /// </summary>
        public static Reg[] ReadRegs(this HifApi api, IChip target, uint[] addresses)
        {
            if (!target.Firmware.Supports(LeafAddresses.Registers))
            {
                var transaction = new ReadRegistersTransaction(addresses, target.Firmware);
                api.RunTransaction(target, transaction);
                return transaction.GetRegisters();
            }

            var regs = new List<Reg>();
            foreach (var block in Blocks(addresses))
            {
                var leaf = new RegistersLeaf();
                leaf.InitReadList(target.Firmware, block);
                api.GetP(target, leaf);
                regs.AddRange(leaf.ParseReadRegs());
            }

            return regs.ToArray();
        }

        public static void WriteRegs(this HifApi api, IChip target, Reg[] regs)
        {
            if (!target.Firmware.Supports(LeafAddresses.Registers))
            {
                api.RunTransaction(target, new WriteRegistersTransaction(regs, target.Firmware));
                return;
            }

            foreach (var block in Blocks(regs))
            {
                var leaf = new RegistersLeaf();
                leaf.InitWriteList(target.Firmware, block);
                api.Set(target, leaf);
                leaf.ParseWriteRegs();
            }
        }

        /// <summary>
        /// Reads the 32-bit words covering length bytes from address; each word is big-endian.
        /// </summary>
        public static byte[] ReadRegsData(this HifApi api, IChip target, uint address, uint length)
        {
            var addresses = Enumerable.Range(0, (int)((length + 3) / 4)).Select(i => address + (uint)i * 4).ToArray();
            return api.ReadRegs(target, addresses)
                .SelectMany(x => ByteConverter.GetBytes(x.Value))
                .Take((int)length)
                .ToArray();
        }

        /// <summary>
        /// Writes the data as big-endian 32-bit words from address; a short tail is padded with
        /// zeros.
        /// </summary>
        public static void WriteRegsData(this HifApi api, IChip target, uint address, byte[] data)
        {
            var words = data.Concat(new byte[(4 - data.Length % 4) % 4]).ToArray();
            var regs = Enumerable.Range(0, words.Length / 4)
                .Select(i => new Reg(address + (uint)i * 4, ByteConverter.ToUInt32(words, i * 4)))
                .ToArray();
            api.WriteRegs(target, regs);
        }

        /// <summary>
        /// An Ayalon chip's registers, defined by its family and side, are read and written
        /// through its HDBaseT partner.
        /// </summary>
        public static TReg ReadAyalonRegister<TReg>(this HifApi api, IChip ayalon, IChip partner) where TReg : Reg, new()
        {
            var reg = Regs.RegDefs.CreateReg<TReg>(ayalon);
            reg.Value = api.ReadReg(partner, reg.Address);
            return reg;
        }

        public static Reg[] ReadAyalonRegisters(this HifApi api, IChip ayalon, IChip partner, uint[] addresses) => api.ReadRegs(partner, addresses);

        public static void WriteAyalonRegister2<TReg>(this HifApi api, IChip ayalon, IChip partner, uint value) where TReg : Reg, new()
        {
            var reg = Regs.RegDefs.CreateReg<TReg>(ayalon);
            reg.Value = value;
            api.WriteRegs(partner, new Reg[] { reg });
        }

        private static IEnumerable<T[]> Blocks<T>(T[] items)
        {
            for (var i = 0; i < items.Length; i += RegistersLeaf.BLOCK_SIZE_REGS)
            {
                yield return items.Skip(i).Take(RegistersLeaf.BLOCK_SIZE_REGS).ToArray();
            }
        }

        #endregion

        #region Topology

        /// <summary>
        /// The chain list of the local chip: a Local or Remote entry starts a unit, a Chip entry
        /// joins the unit before it. Every chip is read at its subsystem id.
        /// </summary>
        public static ChainInfo GetChain(this HifApi api, IFirmware localFirmware)
        {
            var leaf = api.Get<ChainLeaf>(x => x.LocalFirmware = localFirmware).OnLocal(localFirmware).Execute();
            var ddm = leaf.ManagerMac == MacAddress.Empty ? null : new VcpNetworkAddress(leaf.ManagerMac, leaf.PortID, 0xFFFF);

            var groups = new List<List<ChainLeafDeviceData>>();
            foreach (var device in leaf.Devices)
            {
                if (device.UnitType != UnitType.Chip || groups.Count == 0)
                {
                    groups.Add(new List<ChainLeafDeviceData>());
                }

                groups.Last().Add(device);
            }

            return api.BuildChain(groups, ddm);
        }

        /// <summary>
        /// The MAC based chain list: entries with the same MAC are the chips of one unit. The
        /// calling device, listed first, is the local unit.
        /// </summary>
        public static ChainInfo GetMacChain(this HifApi api, IFirmware localFirmware, MacAddress ddmMac)
        {
            var leaf = api.Get<MacChainLeaf>().OnLocal(localFirmware).Execute();
            var devices = leaf.GetDevices();
            foreach (var device in devices)
            {
                device.Firmware = localFirmware;
            }

            var groups = devices.GroupBy(x => x.Mac).Select(x => x.ToList()).ToList();
            var ddm = new VcpNetworkAddress(ddmMac, leaf.IsMacBased ? leaf.PortID : (ushort)0, 0xFFFF);
            var chain = api.BuildChain(groups, ddm, isLocalUnit: (group, index) => index == 0);
            chain.DdmMac = ddmMac;
            return chain;
        }

        private static ChainInfo BuildChain(this HifApi api, List<List<ChainLeafDeviceData>> groups, VcpNetworkAddress ddm, Func<List<ChainLeafDeviceData>, int, bool> isLocalUnit = null)
        {
            isLocalUnit = isLocalUnit ?? ((group, index) => group[0].UnitType == UnitType.Local);

            var units = new List<UnitInfo>();
            VcpNetworkAddress local = null;
            for (var index = 0; index < groups.Count; index++)
            {
                var group = groups[index];
                var isLocal = isLocalUnit(group, index);
                var chips = group.Select(device => api.ReadChip(new VcpNetworkAddress(device.Mac ?? MacAddress.Empty, device.TpgId, device.SubsystemId), isLocal, device.TGroups)).ToArray();
                if (isLocal)
                {
                    local = (VcpNetworkAddress)chips[0].Address;
                }

                units.Add(new UnitInfo(chips[0].Address, group[0].UnitType, chips) { ChainNumber = group[0].ChainNumber });
            }

            var unitArray = units.ToArray();
            return new ChainInfo(unitArray, ddm, local) { Links = NetworkLinksResolver.Resolve(unitArray) };
        }

        /// <summary>
        /// Reads firmware, type, identity and gender of a chip at a chain address and gives it
        /// HDBaseT port 0.
        /// </summary>
        private static ChipInfo ReadChip(this HifApi api, VcpNetworkAddress address, bool isLocal, IEnumerable<TGroupInfo> tgroups)
        {
            var chip = new ChipInfo { Address = address, IsLocal = isLocal };
            chip.Firmware = api.GetFirmwareInfo(chip);
            chip.Family = chip.Firmware.Family;
            chip.Side = chip.Firmware.Side;
            chip.Type = api.GetChipType(chip);
            chip.UniqueId = api.GetUniqueChipId(chip);
            chip.Gender = api.GetGender(chip);
            chip.TGroups = tgroups?.ToArray() ?? new TGroupInfo[0];
            return chip.WithHdbtPort(0);
        }

        /// <summary>
        /// Walks the AB network from the local chip through each chip's neighbour list. The local
        /// chip keeps the given type, firmware and identity; a neighbour that cannot be read is
        /// logged and left out. Each chip is one unit, and each neighbour pair one link between
        /// the ports that see each other.
        /// </summary>
        public static ChainInfo GetABNet(this HifApi api, ChipType localType, IFirmware localFirmware, ChipIdentity? localId, IDiscoveryLog log)
        {
            var localLeaf = api.Get<ABNetTopologyLeaf>().OnLocal(localFirmware).Execute();
            var localChip = new ChipInfo
            {
                Address = localLeaf.ChipAddress,
                IsLocal = true,
                Family = localFirmware.Family,
                Type = localType,
                Side = localFirmware.Side,
                Firmware = localFirmware,
                UniqueId = localId,
            };

            var chips = new List<ChipInfo> { localChip };
            var neighbors = new Dictionary<VcpNetworkAddress, List<ABNetTopologyLeaf.NeighborData>> { [localChip.Address as VcpNetworkAddress] = localLeaf.Neighbors };
            var queue = new Queue<VcpNetworkAddress>(new[] { localLeaf.ChipAddress });
            while (queue.Count > 0)
            {
                foreach (var neighbor in neighbors[queue.Dequeue()])
                {
                    if (neighbors.ContainsKey(neighbor.Address))
                    {
                        continue;
                    }

                    try
                    {
                        var chip = new ChipInfo { Address = neighbor.Address };
                        chip.Firmware = api.GetFirmwareInfo(chip);
                        chip.Family = chip.Firmware.Family;
                        chip.Side = chip.Firmware.Side;
                        chip.Type = api.GetChipType(chip);
                        chip.UniqueId = api.GetUniqueChipId(chip);
                        neighbors[neighbor.Address] = api.Get<ABNetTopologyLeaf>(chip).Neighbors;
                        chips.Add(chip);
                        queue.Enqueue(neighbor.Address);
                    }
                    catch (Exception e)
                    {
                        log.Warn(new DiscoveryLogMessage($"Failed to detect AB net chip {neighbor.Address}."), e);
                    }
                }
            }

            var links = new List<LinkInfo>();
            foreach (var chip in chips)
            {
                var address = (VcpNetworkAddress)chip.Address;
                foreach (var neighbor in neighbors[address])
                {
                    chip.WithPort(neighbor.PortID, neighbor.PortType);
                    var back = neighbors.TryGetValue(neighbor.Address, out var list) ? list.FirstOrDefault(x => x.Address == address) : null;
                    if (back != null && !links.Any(x => x.IsBetween(address, neighbor.PortID, neighbor.Address, back.PortID)))
                    {
                        links.Add(new LinkInfo(address, neighbor.PortID, neighbor.Address, back.PortID, neighbor.PortType));
                    }
                }
            }

            var units = chips.Select(x => new UnitInfo(x)).ToArray();
            return new ChainInfo(units, null, (VcpNetworkAddress)localChip.Address) { Links = links.ToArray() };
        }

        #endregion
    }
}
