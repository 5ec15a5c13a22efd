/*
 * Extension methods on Hif1Api that turn chip queries into HIF1 commands and transactions and run
 * them on the port. Single commands go through RunCommand, which packs code plus argument and
 * stores the reply in the command's Data. Transactions concatenate every command's packed bytes
 * into one exchange and store the raw reply on the transaction. Register, HDCD-entity and EPROM
 * helpers build on those two paths, choosing local or remote command codes by comparing the target
 * address with the local network address. Higher-level queries pick a path per chip family and
 * firmware version, and some fall back to defaults when a query fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Common.Converters;
using Privito.Communication;
using Privito.Communication.Hif1;
using Privito.Communication.Utils;
using Privito.Discovering.Hif;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace Privito.Discovering.Hif1
{
    public static class Hif1ApiExtensions
    {
        /// <summary>
        /// Creates the command and marks it local when the target sits at the local network
        /// address, so Pack uses the local code. It then runs the command and returns it with its
        /// reply in Data.
        /// </summary>
        public static T RunCommand<T>(this Hif1Api api, IChip target, bool retry = false)
            where T : Hif1Command, new()
        {
            var command = new T();
            command.IsLocal = target.Address == (NetworkAddress)Hif1NetworkAddress.Local;
            api.RunCommand(command, retry);
            return command;
        }

        /// <summary>
        /// The callback can set argument fields after IsLocal is set and before packing; the
        /// command is not returned, so its reply is only reachable if init keeps a reference to it.
        /// </summary>
        public static void RunCommand<T>(this Hif1Api api, IChip target, Action<T> init, bool retry = false)
            where T : Hif1Command, new()
        {
            var command = new T();
            command.IsLocal = target.Address == (NetworkAddress)Hif1NetworkAddress.Local;
            init?.Invoke(command);
            api.RunCommand(command, retry);
        }

        /// <summary>
        /// parameter must match the command's ArgLength exactly, or the Argument setter throws
        /// before anything is sent.
        /// </summary>
        public static void RunCommand<T>(this Hif1Api api, IChip target, byte[] parameter, bool retry = false)
            where T : Hif1Command, new()
        {
            var command = new T();
            command.IsLocal = target.Address == (NetworkAddress)Hif1NetworkAddress.Local;
            command.Argument = parameter;
            api.RunCommand(command, retry);
        }

        public static void RunCommand(this Hif1Api api, Hif1Command command, bool retry = false)
        {
            try
            {
                Logs.Get(api.PortName).Debug($"Running Ayalon command: {command.Type} retry={retry}");
                
                if (retry)
                {
                    api.ExecuteWithRetry(() =>
                    {
                        // Pack runs inside the lambda, so every attempt re-packs the command with
                        // its current IsLocal and Argument.
                        command.Data = api.RunCommand(command.Pack(), command.Info.DataLength, command.Info.HasRetCode);
                    }, DiscoveringOptions.RetryCount + 1 /* + 1 for the first try */, DiscoveringOptions.RetryDelay);
                }
                else
                {
                    command.Data = api.RunCommand(command.Pack(), command.Info.DataLength, command.Info.HasRetCode);
                }
            }
            catch (Exception e)
            {
                // Any failure, including the last one after retries, is wrapped with the command
                // type and hex code; the original exception stays as InnerException.
                throw new Exception($"Failed to run command {command.Type} ({command.Code.ToHexString()}).", e);
            }
        }

        /// <summary>
        /// Typed subclasses queue their commands in their constructors, so a default-constructed T
        /// is ready to run; it is returned so its typed properties can decode Data.
        /// </summary>
        public static T RunTransaction<T>(this Hif1Api api, IChip target, bool retry = false)
            where T : Hif1Transaction, new()
        {
            var transaction = new T();
            api.RunTransaction(target, transaction, retry);
            return transaction;
        }

        public static void RunTransaction(this Hif1Api api, IChip target, Hif1Transaction transaction, bool retry = false)
        {
            if (retry)
            {
                api.ExecuteWithRetry(() =>
                {
                    // The two-argument call binds to the private overload below, because C#
                    // prefers the candidate that needs no default for retry; passing retry here
                    // would recurse instead.
                    transaction.Data = api.RunTransaction(target, transaction);
                }, DiscoveringOptions.RetryCount + 1 /* + 1 for the first try */, DiscoveringOptions.RetryDelay);
            }
            else
            {
                transaction.Data = api.RunTransaction(target, transaction);
            }
        }

        /// <summary>
        /// Packs every command back to back into one packet and sends it as a single exchange. The
        /// reply is returned whole, not split per command, so callers decode offsets themselves. A
        /// null or empty transaction throws ArgumentException before anything is sent.
        /// </summary>
        private static byte[] RunTransaction(this Hif1Api api, IChip target, Hif1Transaction transaction)
        {
            if (transaction == null || transaction.Commands.Count() == 0)
                throw new ArgumentException();

            var packet = new List<byte>();
            var log = new StringBuilder();
            foreach (var command in transaction.Commands)
            {
                log.Append($" {command.Type},");
                // IsLocal is set here from the target, so a transaction can be built before its
                // target is known.
                command.IsLocal = target.Address == (NetworkAddress)Hif1NetworkAddress.Local;
                packet.AddRange(command.Pack());
            }

            Logs.Get(api.PortName).Debug($"Starting Ayalon transaction ({transaction.Commands.Count()} commands): {log}");
            try
            {
                var response = api.RunExchange(packet.ToArray());
                Logs.Get(api.PortName).Debug($"Finished Ayalon transaction ({transaction.Commands.Count()} commands): {log}. Got response {response.Length} bytes.");
                return response;
            }
            catch (Exception)
            {
                Logs.Get(api.PortName).Debug($"Failed Ayalon transaction ({transaction.Commands.Count()} commands): {log}. Exception occured.");
                // Only logs, then rethrows the original exception unchanged.
                throw;
            }
        }

        public static T ReadReg<T>(this Hif1Api api, IChip target, ChipSide? side = null, bool retry = false)
            where T : Reg, new()
        {
            // side falls back to the chip's own side; the register definition is chosen by family
            // and side, and its address is then read as one 32-bit value.
            var reg = RegDefs.CreateReg<T>(target.Family, side ?? target.Side, 0);
            reg.Value = api.ReadReg(target, reg.Address, retry);
            return reg;
        }
            
        public static uint ReadReg(this Hif1Api api, IChip target, RegDefinition def, bool retry = false)
            => api.ReadReg(target, def.Address, retry);

        public static uint ReadReg(this Hif1Api api, IChip target, uint address, bool retry = false)
        {
            var transaction = new Hif1Transaction();

            // Local targets need one read command carrying the address. Remote targets need two, a
            // set-address command and then the read, and on reduced next-gen chips the address is
            // remapped first.
            if (target.Address == (NetworkAddress)Hif1NetworkAddress.Local)
            {
                transaction.AddCommand(new ReadRegLocalCommand() { Address = address });
            }
            else
            {
                var setAddress = new ReadRegRemoteSetAddressCommand();
                var protocol = api.Transport.Protocol;
                if (target.IsReducedNextGenChip(protocol))
                {
                    setAddress.Address = PrepareRegAddressForNextGen(address, target.Family);
                }
                else
                {
                    setAddress.Address = address;
                }
                
                transaction.AddCommand(setAddress);
                transaction.AddCommand(new ReadRegRemoteCommand());
            }

            api.RunTransaction(target, transaction, retry);
            // The register value is the first four bytes of the whole transaction reply, as
            // decoded by Packer.
            return Packer.GetUInt32(transaction.Data, 0);
        }

        /// <summary>
        /// Always runs without retry.
        /// </summary>
        public static void WriteReg<T>(this Hif1Api api, IChip target, uint value)
            where T : Reg, new()
        {
            var reg = RegDefs.CreateReg<T>(target);
            reg.Value = value;
            api.WriteReg(target, reg.Address, reg.Value);
        }

        /// <summary>
        /// Local and remote targets share one path: a set-address command and then WriteRegCommand,
        /// whose Address field carries the value to write, in a single transaction.
        /// </summary>
        public static void WriteReg(this Hif1Api api, IChip target, uint address, uint value, bool retry = false)
        {
            var setAddress = new WriteRegSetAddressCommand();
            var protocol = api.Transport.Protocol;
            if (target.IsReducedNextGenChip(protocol))
            {
                setAddress.Address = PrepareRegAddressForNextGen(address, target.Family);
            }
            else
            {
                setAddress.Address = address;
            }
            
            var transaction = new Hif1Transaction(setAddress, new WriteRegCommand { Address = value });
            api.RunTransaction(target, transaction, retry);
        }

        /// <summary>
        /// VS3000 flips the top two bits, so 0x00001234 becomes 0xC0001234 and back. For DAN on a
        /// little-endian host, 0x11223344 splits into bytes 44 33 22 11; the third byte is dropped,
        /// the top byte moves down and 0xBF fills the top, giving 0xBF113344. Other families pass
        /// through unchanged.
        /// </summary>
        private static uint PrepareRegAddressForNextGen(uint address, ChipFamily family)
        {
            if (family == ChipFamily.VS3000)
            {
                return address ^ 0xC0000000;
            }
            else if (family == ChipFamily.DAN)
            {
                byte[] addrParts = BitConverter.GetBytes(address);
                byte[] addrReversedParts = new[] { addrParts[0], addrParts[1], addrParts[3], (byte)0xBF };
                return BitConverter.ToUInt32(addrReversedParts, 0);
            }
            else
            {
                return address;
            }
        }

        /// <summary>
        /// True only for remote DAN or VS3000 targets reached over RawEthernet or RawUSB; ReadReg
        /// and WriteReg remap addresses only in that case.
        /// </summary>
        private static bool IsReducedNextGenChip(this IChip target, ProtocolType protocol)
        {
            var ch = target;
            return ((protocol == ProtocolType.RawEthernet || protocol == ProtocolType.RawUSB) &&
                    !ch.IsLocal && (new[] { ChipFamily.DAN, ChipFamily.VS3000 }).Contains(ch.Family));
        }

        /// <summary>
        /// ReadHdcdTransaction rounds size down to whole 4-byte words, so a size of 6 reads one
        /// word; the raw exchange reply is returned as is.
        /// </summary>
        public static byte[] ReadHdcdEntity(this Hif1Api api, IChip target, ushort entityId, byte size, bool retry = false)
        {
            var transaction = new ReadHdcdTransaction(entityId, size);
            api.RunTransaction(target, transaction, retry);
            return transaction.Data;
        }

        public static LinkAyalonStatus GetLinkStatus(this Hif1Api api, IChip target)
            => api.RunCommand<GetLinkCommand>(target).Status;

        public static OperationMode GetOperationMode(this Hif1Api api, IChip target)
            => api.RunCommand<GetOperationModeCommand>(target).Mode;

        public static byte GetActiveBank(this Hif1Api api, IChip target)
            => api.RunCommand<GetActiveBankCommand>(target).AyalonActiveBank;

        public static FirmwareInfo GetFirmwareInfo(this Hif1Api api, IChip target, bool retry = false)
        {
            var command = api.RunCommand<GetFirmwareInfoCommand>(target, retry);
            
            // The family test uses the family the command reports, not target.Family. For DAN or
            // VS3000 at the remote address, the firmware is read again from the 8-byte HDCD
            // version entity at the cost of a second exchange.
            if (command.Firmware.Family.In(ChipFamily.DAN, ChipFamily.VS3000) && target.Address == (NetworkAddress)Hif1NetworkAddress.Remote)
                return api.GetFirmwareInfoExtended(target);

            return command.Firmware;
        }

        public static FirmwareInfo GetFirmwareInfoExtended(this Hif1Api api, IChip target)
        {
            var transaction = api.RunTransaction<FirmwareInfoHdcdTransaction>(target);
            return transaction.FwVersion;
        }

        /// <summary>
        /// Ayalon firmware already marked AYLCTAPRD answers without touching the chip; other Ayalon
        /// chips read BndCfgReg. VS3000 combines the fixed chip ID 13 with a sub code that stays 0
        /// unless the firmware supports the SubProductType leaf. Every other family reads EfuseReg.
        /// </summary>
        public static ChipType GetChipType(this Hif1Api api, IChip target, bool retry = false)
        {
            if (target.Family is ChipFamily.Ayalon)
                if (target.Firmware is AyalonFirmwareInfo fw && fw.ChipType == ChipType.AYLCTAPRD)
                    return ChipType.AYLCTAPRD;
                else
                    return api.ReadReg<BndCfgReg>(target).ChipTypeAyalon;

            else if (target.Family is ChipFamily.VS3000)
            {
                byte chipID = 13;
                byte subChipID = 0;
                if (LeafAddresses.SubProductType.SupportedIn(target.Firmware))
                    subChipID = api.ReadReg<SubProductTypeReg>(target).SubCode;

                return ProductCodes.ParseChip(chipID, subChipID);
            }
            else
                return api.ReadReg<EfuseReg>(target).ChipType;
        }

        public static VendorId GetVendorId(this Hif1Api api, IChip target, bool retry = false)
        {
            var transaction = api.RunTransaction<VendorIdHdcdTransaction>(target);

            return transaction.VendorId;
        }

        public static ProductType GetProductType(this Hif1Api api, IChip target)
        {
            // Ayalon reads the DMXV product type entity and other families read the generic one;
            // both decode the first two reply bytes.
            if (target.Family is ChipFamily.Ayalon)
                return api.RunTransaction<ProductTypeAyalonHdcdTransaction>(target).Type;
            return api.RunTransaction<ProductTypeHdcdTransaction>(target).Type;
        }

        public static string GetDeviceDescriptionString(this Hif1Api api, IChip target, bool retry = false)
        {
            if (target.Family == ChipFamily.Ayalon)
            {
                // Firmware older than FW_30_9_0 yields null rather than a string, so callers must
                // handle null.
                if (target.Firmware.Version < FirmwareVersion.FW_30_9_0)
                    return null;

                List<byte> deviceDescBytes = new List<byte>();
                // AYALON_DEVICE_DESCRIPTION register size is fixed
                byte termChar = 0;
                // Reads at most 64 consecutive 32-bit registers 4 bytes apart, 256 bytes in all,
                // and stops at the first zero byte; with no zero byte the full 256 bytes are
                // decoded.
                for (uint regOffset = 0; regOffset < 4 * 64 /* register count */; regOffset += 4)
                {
                    // BitConverter uses host byte order, so on a little-endian host each
                    // register's low byte comes first in the string.
                    byte[] data = BitConverter.GetBytes(api.ReadReg(target, (uint)RegDefs.REG_AYALON_DEVICE_DESCRIPTION.Address + regOffset, retry));
                    foreach (byte value in data)
                    {
                        if (value != termChar)
                        {
                            deviceDescBytes.Add(value);
                        }
                        else
                        {
                            return Encoding.ASCII.GetString(deviceDescBytes.ToArray());
                        }
                    }
                }

                return Encoding.ASCII.GetString(deviceDescBytes.ToArray());
            }

            // Other families read the 255-byte HDCD entity, which becomes 63 word reads; the whole
            // reply is decoded with no zero-byte scan.
            return api.RunTransaction<DeviceDescriptionStringHdcdTransaction>(target).Description;
        }

        public static string GetUserDeviceDescriptionString(this Hif1Api api, IChip target, bool retry = false)
        {
            var transaction = api.RunTransaction<UserDeviceDescriptionStringHdcdTransaction>(target);

            return transaction.Description;
        }

        public static string GetMemoryType(this Hif1Api api, IChip target, bool retry = false)
        {
           return api.ReadReg<ConfigBusReg>(target).EpromType.ToString();
        }

        public static Channels<int> GetMaxError(this Hif1Api api, IChip target, bool retry = false)
            => api.RunCommand<GetMaxErrorCommand>(target, retry).MaxError
                .Convert(x => x.Value);

        public static void ClearMaxError(this Hif1Api api, IChip target)
            => api.RunCommand<ClearMaxErrorCommand>(target);

        /// <summary>
        /// Only VS3000 firmware at or above FW_3_4_50 is asked; every other chip is taken as
        /// Standard without any exchange.
        /// </summary>
        public static ChipGender GetGender(this Hif1Api api, IChip target)
            => target.Family == ChipFamily.VS3000 && target.Firmware.Version >= FirmwareVersion.FW_3_4_50
                ? api.RunCommand<GetGenderCommand>(target).Gender
                : ChipGender.Standard;


        public static bool SafeBurnSupported(this Hif1Api api, IChip target)
        {
            // Any exception from either branch makes the answer false, so a device that fails to
            // answer reads as unsupported.
            try
            {
                if (target.IsLocal)
                {
                    var fw = api.GetFirmwareInfo(target);
                    // Integer division lets any EPROM size from 262144 to 263167 bytes count as
                    // 256 KiB.
                    return api.GetEpromSize(target) / 1024 == 256 &&
                           fw.Version >= FirmwareVersion.FW_30_7_1;
                }
                else
                {
                    return api.RunCommand<SafeBurnSupportCommand>(target).IsSupported;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the active bank when safe burn is supported and GetActiveBank succeeds. If
        /// GetActiveBank throws, it returns 1 when the validity bytes are present and 0 otherwise.
        /// Without safe burn the result is always 0.
        /// </summary>
        public static byte GetCurrentBankIfSupported(this Hif1Api api, IChip target)
        {
            if (api.SafeBurnSupported(target))
            {
                try
                {
                    return api.GetActiveBank(target);
                }
                catch (Exception e)
                {
                    Logs.Get(api.PortName).Debug($"Could not get active bank. {e.Message}");
                }

                if (api.IsValidBytesExist(target)) return 1;
            }
            return 0;
        }

        /// <summary>
        /// True only when the four bytes at the validity address are all 0x55; a read error gives
        /// false.
        /// </summary>
        public static bool IsValidBytesExist(this Hif1Api api, IChip target)
        {
            try
            {
                byte[] activeBankBytes = new byte[4];
                api.ReadEpromBlock(target, AyalonSBHeaderParams.FW_VALIDITY_BYTES_ADDRESS, ref activeBankBytes);
                return activeBankBytes.SequenceEqual(
                    new byte[] { 0x55, 0x55, 0x55, 0x55 });
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Sends one set-address command, then one EpromReadCommand per 4-byte word, then a stop
        /// command. The buffer is filled in place and its length sets how many words are read, so 8
        /// bytes means two reads. A length that is not a multiple of 4 makes the last BlockCopy
        /// throw.
        /// </summary>
        public static void ReadEpromBlock(this Hif1Api api, IChip target, uint startAddress, ref byte[] epromBlock)
        {
            api.RunCommand<EpromReadSetAddressCommand>(target, c => c.Address = startAddress);
            for (int i = 0; i < epromBlock.Length; i += 4)
                Buffer.BlockCopy(api.RunCommand<EpromReadCommand>(target).Data, 0, epromBlock, i, 4);
            
            api.RunCommand<EpromReadStopCommand>(target);
        }

        /// <summary>
        /// Reads the flash header from address 0, or from 0x40000 when the first word at 0 is
        /// 0x08000009. No banks are returned unless the format word at the chosen start equals
        /// 0xBADDC0DE.
        /// </summary>
        public static IEnumerable<BankInfo> GetVS3kFlashInfo(this Hif1Api api, IChip target)
        {
            // Safe burn bank 0
            byte[] buff = new byte[4];
            uint startOfRecordsAddress = 0;
            api.ReadEpromBlock(target, startOfRecordsAddress, ref buff);
            uint formatDescriptor = buff.ToUInt32();
            // Safe burn bank 1
            if (formatDescriptor == 0x08000009)
            {
                startOfRecordsAddress = 0x40000;
                api.ReadEpromBlock(target, startOfRecordsAddress, ref buff);
                formatDescriptor = buff.ToUInt32();
            }
            
            const uint headerLenAddressOffset = 2 * 4; // Header length address offset
            const uint safeBurnEnableFlagOffset = 4; // SafeBurn flag offset

            if (formatDescriptor != 0xBADDC0DE)
                return Enumerable.Empty<BankInfo>();

            // The header length word sits at start + 8; the full header is then read again from
            // start into a buffer of that length, and a length that is not a multiple of 4 throws
            // in ReadEpromBlock.
            api.ReadEpromBlock(target, startOfRecordsAddress + headerLenAddressOffset, ref buff);
            buff = new byte[(int)ByteConverter.ToUInt32(buff)];
            api.ReadEpromBlock(target, startOfRecordsAddress, ref buff);

            var banksInfo = BankInfo.ParseFlashHeader(buff);

            foreach (var bank in banksInfo)
            {
                // The offset constant serves as a 4-byte word stride. Non-SW banks give 8 firmware
                // bytes at start + 12 and a 4-byte checksum at start + 96.
                if (bank.Type != BankType.SW)
                {
                    buff = new byte[8];
                    api.ReadEpromBlock(target, bank.StartAddress + 3 * safeBurnEnableFlagOffset, ref buff);
                    var fwInfo = FirmwareInfo.Parse(buff);
                    bank.Firmware = fwInfo;
                    
                    buff = new byte[4];
                    // Checksum follow after the last section
                    api.ReadEpromBlock(target, bank.StartAddress + 96, ref buff);
                    bank.Checksum = new Checksum(buff);
                }
                else
                {
                    buff = new byte[4];
                    var buff1 = new byte[4];
                    // For SW banks, the words at start + 20 and start + 24 are joined with the +24
                    // word first to form the 8-byte firmware record; the checksum is the last byte
                    // of the word at start + 28.
                    api.ReadEpromBlock(target, bank.StartAddress + 5 * safeBurnEnableFlagOffset, ref buff);
                    api.ReadEpromBlock(target, bank.StartAddress + 6 * safeBurnEnableFlagOffset, ref buff1);
                    var fwInfo = FirmwareInfo.Parse(buff1.Concat(buff).ToArray());
                    bank.Firmware = fwInfo;
                    
                    api.ReadEpromBlock(target, bank.StartAddress + 7 * safeBurnEnableFlagOffset, ref buff);
                    var checksum = buff.Skip(3).ToArray();
                    bank.Checksum = new Checksum(checksum);
                }
            }

            return banksInfo;
        }

        /// <summary>
        /// Adapts ReadEpromBlock to the start-and-size delegate that AyalonFlashGeneric takes; size
        /// must be a multiple of 4.
        /// </summary>
        private static byte[] AyalonHIFReadEeprom(this Hif1Api api, IChip target, uint startAddress, uint size)
        {
            byte[] epromBlock = new byte[size];
            api.ReadEpromBlock(target, startAddress, ref epromBlock);
            return epromBlock;
        }

        /// <summary>
        /// The banks of an Ayalon EPROM; the current bank is the one GetCurrentBankIfSupported
        /// reports.
        /// </summary>
        public static AyalonFlashInfo GetAyalonFlashInfo(this Hif1Api api, IChip target)
            => AyalonFlashGeneric.ReadFlashInfo(target, api.GetCurrentBankIfSupported(target), api.AyalonHIFReadEeprom);

        /// <summary>
        /// EPROM size in bytes, from the bank 0 header.
        /// </summary>
        public static uint GetEpromSize(this Hif1Api api, IChip target)
            => AyalonFlashGeneric.ReadBankSize(target, 0, api.AyalonHIFReadEeprom);

        /// <summary>
        /// Get current EB Safe Burn bank (from chip).
        /// </summary>
        public static uint GetDanActiveBank(this Hif1Api api, IChip target)
            => api.RunCommand<GetActiveBankCommand>(target).DanActiveBank;

        /// <summary>
        /// Reads the TMDS speed register for the given side and decodes it by family. mode matters
        /// only for Ayalon, and any family outside the three listed throws.
        /// </summary>
        public static uint GetTmdsSpeed(this Hif1Api api, IChip target, ChipSide side, OperationMode mode)
        {
            var reg = api.ReadReg<TmdsSpeedReg>(target, side);
            return target.Family switch
            {
                ChipFamily.Ayalon => reg.GetAyalonTmdsSpeed(side, mode),
                ChipFamily.DAN => reg.GetDanTmdsSpeed(side),
                ChipFamily.VS3000 => reg.GetVs3kTmdsSpeed(side),
                _ => throw new Exception($"Unsupported family: {target.Family}")
            };
        }
    }
}
