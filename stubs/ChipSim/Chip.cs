// Stands in for a chip on a serial line: the state and firmware answers of one VS6320 (see Program.cs
// for the leaves, registers and flash it models). Every answer is computed from this state.
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Common.Ihex;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Communication.Hif1;
using Privito.Communication.Vcp;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Images;
using Privito.Leaves;

namespace ChipSim
{
    /// <summary>
    /// A HIF request the chip refuses, with the return code it answers.
    /// </summary>
    sealed class Refused(HifReturnCode code) : Exception(code.ToString())
    {
        public HifReturnCode Code { get; } = code;
    }

    sealed class Chip
    {
        public const ChipType Type = ChipType.VS6320;
        public static readonly ChipFamily Family = Type.GetFamily();
        const int FlashSize = 0x200000;   // what AcmpProgrammingApi.DumpFull reads of a flash
        const int DscFlashSize = 0x1000000; // DscControlLeaf addresses a DSC flash with 24 bits
        const int HistoryLimit = 512;

        readonly Dictionary<uint, Func<HifPacket, byte[]>> _leaves;
        readonly Dictionary<uint, byte[]> _memory = new Dictionary<uint, byte[]>();
        readonly Dictionary<uint, uint> _registers = new Dictionary<uint, uint>();
        readonly Dictionary<byte, DscFlash> _dsc = new Dictionary<byte, DscFlash>();
        readonly byte[] _flash = Enumerable.Repeat((byte)0xFF, FlashSize).ToArray();
        readonly uint _sectorSize = new Gen3FlashInfo(Family).SectorSize;
        readonly List<string> _history = new List<string>();
        readonly ChipSide _side;
        readonly byte[] _id;
        readonly FirmwareVersion _romVersion;
        FirmwareVersion _version;
        byte _bank;
        ushort _entity;
        uint[] _multireg = Array.Empty<uint>();
        byte _selected;
        uint _burnCursor, _verifyCursor;
        int _remoteLogRead;

        public Chip(ChipSide side, byte[] id, FirmwareVersion romVersion, ImageStorage flash)
        {
            _side = side;
            _id = id;
            _romVersion = romVersion;
            Mac = new MacAddress(new byte[] { 0x02 }.Concat(id.Skip(1)).ToArray());
            foreach (var block in (flash?.GetBlocks() ?? Enumerable.Empty<DataBlock>()).Where(x => x.Address < FlashSize))
            {
                Array.Copy(block.Data, 0, _flash, block.Address, Math.Min(block.Data.Length, FlashSize - block.Address));
            }

            _leaves = new Dictionary<uint, Func<HifPacket, byte[]>>
            {
                [LeafAddresses.VersionID] = p => Read(p, FirmwareBytes(_version, _bank, _bank == 0)),
                [LeafAddresses.UniqueChipId] = p => Read(p, _id),
                [LeafAddresses.ChipId] = p => Read(p, _id),
                [LeafAddresses.MacAddress] = p => Read(p, Mac.Bytes),
                [LeafAddresses.Gender] = p => Read(p, new[] { (byte)(_side == ChipSide.TX ? 1 : 0) }),
                [LeafAddresses.EntityId] = p => IsSet(p) ? Keep(() => _entity = (ushort)p.LeafData.Aggregate(0, (a, b) => a << 8 | b)) : Read(p, ByteConverter.GetBytes(_entity)),
                [LeafAddresses.EntityData] = p => Read(p, EntityData()),
                [LeafAddresses.Eprom] = Eprom,
                [LeafAddresses.BankHeader] = p => Read(p, BankHeader(p.ParameterData.FirstOrDefault()), dynamic: true),
                [LeafAddresses.BanksInfo] = p => Read(p, BanksInfo(), dynamic: true),
                [LeafAddresses.ActiveBank] = p => Read(p, new[] { _bank }),
                [LeafAddresses.CurrentBank] = p => Read(p, new[] { _bank }),
                [LeafAddresses.ActiveUptBank] = p => Read(p, new[] { ActiveUpt() }),
                [LeafAddresses.CurrentUpt] = p => Read(p, ActiveUpt() == 0 ? new byte[2] : new[] { (byte)UptInUse.Active, ActiveUpt() }),
                [LeafAddresses.SelectedImage] = p => IsSet(p) ? Keep(() => _selected = p.LeafData.FirstOrDefault()) : Read(p, new[] { _selected }),
                [LeafAddresses.SelectedImageVersion] = p => Read(p, BankFirmware(Bank(_selected)) is { } fw ? FirmwareBytes(fw.Version, _selected, false) : new byte[8]),
                [LeafAddresses.SelectedImageSize] = p => Read(p, ByteConverter.GetBytes(BankImage(Bank(_selected)) == null ? 0u : Bank(_selected).SizeB)),
                [LeafAddresses.Reset] = p => IsSet(p) ? Keep(() => { Log("Reset requested over HIF."); Boot(); }) : throw new Refused(HifReturnCode.CommandNotSupported),
                [LeafAddresses.Registers] = Registers,
                [LeafAddresses.MultiregAddress] = p => IsSet(p) ? Keep(() => _multireg = ByteConverter.ToUInt32Array(p.LeafData)) : Read(p, _multireg.SelectMany(x => ByteConverter.GetBytes(x)).ToArray()),
                [LeafAddresses.MultiregData] = Multireg,
                [LeafAddresses.LogHistory] = p => Read(p, LogHistory(p.LeafSize), dynamic: true),
                [LeafAddresses.RemoteLog] = p => IsSet(p) ? throw new Refused(HifReturnCode.CommandNotSupported) : RemoteLog(p.LeafSize),
                [LeafAddresses.DscControl] = Dsc,
            };
            Boot();
        }

        public MacAddress Mac { get; }

        /// <summary>
        /// Log lines not yet sent to the host as RIF log frames.
        /// </summary>
        public Queue<string> PendingLogs { get; } = new Queue<string>();

        public void Log(string line)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {line}");
            PendingLogs.Enqueue(line);
            while (PendingLogs.Count > HistoryLimit)
            {
                PendingLogs.Dequeue();
            }

            _history.Add(line);
            if (_history.Count > HistoryLimit)
            {
                _history.RemoveAt(0);
                _remoteLogRead = Math.Max(0, _remoteLogRead - 1);
            }
        }

        /// <summary>
        /// The reply to a VCP frame, or null when the frame is not for this chip (nothing answers).
        /// </summary>
        public byte[] HandleVcp(byte[] bytes)
        {
            VcpFrameHeader header;
            try
            {
                header = VcpFrameHeader.Parse(bytes);
            }
            catch (VcpParseException)
            {
                Log($"Dropped {bytes.Length} bytes that are no VCP frame.");
                return null;
            }

            var mac = header.Address.Mac ?? MacAddress.Empty;
            if (mac != MacAddress.Empty && mac != Mac)
            {
                return null;
            }

            var code = header.SubType != VcpFrameHeader.DefaultSubType ? VcpReturnCode.InvalidVcpSubType
                : header.PayloadType != VcpType.HostIf ? VcpReturnCode.InvalidVcpType
                : VcpFrame.GetLength(bytes) != bytes.Length ? VcpReturnCode.InvalidFrameLength
                : VcpReturnCode.Acknowledgement;
            var replies = new List<VcpTlv>();
            if (code == VcpReturnCode.Acknowledgement)
            {
                try
                {
                    replies.AddRange(new VcpFrame(bytes).Tlvs.Select(Answer));
                }
                catch (VcpParseException)
                {
                    code = VcpReturnCode.ChecksumError;
                }
            }

            return new VcpFrame(new VcpFrameHeader { Address = header.Address, Options = header.Options, RetCode = code }, replies.ToArray()).Bytes;
        }

        HifPacket Answer(VcpTlv tlv)
        {
            HifPacket request;
            try
            {
                request = new HifPacket(tlv.Bytes);
            }
            catch (VcpParseException)
            {
                return HifPacket.Create((HifCommandType)tlv.Type, 0, 0, null, HifReturnCode.WrongInput);
            }

            try
            {
                if (request.CommandType != HifCommandType.Get && request.CommandType != HifCommandType.Set && request.CommandType != HifCommandType.GetP)
                {
                    throw new Refused(HifReturnCode.CommandNotSupported);
                }

                var body = _leaves.TryGetValue(request.LeafAddress, out var leaf) ? leaf(request) : Memory(request);
                return HifPacket.Create(request.CommandType, request.LeafAddress, request.LeafSize, body, HifReturnCode.CommandReady);
            }
            catch (Refused refused)
            {
                return HifPacket.Create(request.CommandType, request.LeafAddress, request.LeafSize, null, refused.Code);
            }
        }

        static bool IsSet(HifPacket p) => p.CommandType == HifCommandType.Set;

        static byte[] Keep(Action set)
        {
            set();
            return null;
        }

        /// <summary>
        /// A read-only leaf: a fixed-size one is cut or zero-padded to the size asked for, a
        /// dynamic one gives at most that many bytes.
        /// </summary>
        static byte[] Read(HifPacket p, byte[] value, bool dynamic = false)
        {
            if (IsSet(p))
            {
                throw new Refused(HifReturnCode.CommandNotSupported);
            }

            return dynamic ? value.Take(p.LeafSize).ToArray() : Fit(value, p.LeafSize);
        }

        static byte[] Fit(byte[] value, int size)
        {
            var result = new byte[size];
            Array.Copy(value, result, Math.Min(size, value.Length));
            return result;
        }

        byte[] Memory(HifPacket p)
        {
            if (IsSet(p))
            {
                _memory[p.LeafAddress] = p.LeafData;
                Log($"Leaf {new LeafAddress(p.LeafAddress)} set to {HexString.ToHex(p.LeafData, "")}.");
                return null;
            }

            return Fit(_memory.TryGetValue(p.LeafAddress, out var value) ? value : Array.Empty<byte>(), p.LeafSize);
        }

        /// <summary>
        /// The 8-byte firmware info of 015 FirmwareInfo: product code, flags (source side, full
        /// firmware), major, minor, patch, revision, bank, family flags (wait state).
        /// </summary>
        byte[] FirmwareBytes(FirmwareVersion version, byte bank, bool waitState) => new[]
        {
            ProductCodes.GetChipCode(Type), (byte)((_side == ChipSide.TX ? 0x01 : 0x00) | (waitState ? 0x00 : 0x02)),
            version.Major, version.Minor, version.Patch, version.Revision, bank, (byte)(waitState ? 0x01 : 0x00),
        };

        byte[] EntityData()
        {
            switch ((HdcdEntityId)_entity)
            {
                case HdcdEntityId.ChipType:
                    return new byte[] { 0, 0, 0, ProductCodes.GetChipCode(Type) };
                case HdcdEntityId.FirmwareInfoExtended:
                    return FirmwareBytes(_version, _bank, _bank == 0);
                case HdcdEntityId.DeviceDescriptionString:
                    return Stored(LeafAddresses.DeviceDescriptionString);
                case HdcdEntityId.ProductType:
                    return Stored(LeafAddresses.ProductType);
                case HdcdEntityId.UserDeviceDescriptionString:
                    return Stored(LeafAddresses.UserDeviceDescriptionString);
                case HdcdEntityId.VendorId:
                    return Stored(LeafAddresses.VendorID);
                default:
                    throw new Refused(HifReturnCode.WrongInput);
            }
        }

        byte[] Stored(uint leaf) => _memory.TryGetValue(leaf, out var value) ? value : Array.Empty<byte>();

        /// <summary>
        /// Starts the firmware of the first firmware bank that holds an image of this family:
        /// the selected image, then the flash header's active banks, then the others. Without one
        /// the chip waits in ROM (bank 0, wait state).
        /// </summary>
        void Boot()
        {
            var header = Header();
            var active = header?.Header.ActiveBanks.ToList() ?? new List<uint>();
            var boot = (header?.Banks ?? Enumerable.Empty<BankInfo>())
                .Where(x => x.Type == BankType.ApplicationFw || x.Type == BankType.Firmware)
                .OrderBy(x => x.Number == _selected ? 0 : active.Contains(x.Number) ? 1 : 2)
                .Select(x => (Bank: x, Firmware: BankFirmware(x)))
                .FirstOrDefault(x => x.Firmware != null);
            _version = boot.Firmware?.Version ?? _romVersion;
            _bank = (byte)(boot.Bank?.Number ?? 0);
            Log(boot.Firmware != null
                ? $"Boot: {Family.GetOfficialName()} {_side} firmware {_version} from bank {_bank}."
                : $"Boot: no {Family.GetOfficialName()} firmware in flash, waiting in ROM {_version}.");
        }

        FlashHeaderImage Header()
        {
            try
            {
                var storage = new ImageIhexStorage(new[] { new DataBlock(0, _flash) });
                return FlashHeaderImage.CheckExisting(storage) ? new FlashHeaderImage(storage) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        IEnumerable<BankInfo> Banks() => Header()?.Banks ?? Enumerable.Empty<BankInfo>();

        byte ActiveUpt() => (byte)(Banks().FirstOrDefault(IsUpt)?.Number ?? 0);

        static bool IsUpt(BankInfo bank) => bank.Type == BankType.Upt || bank.Type == BankType.OverlayBank;

        /// <summary>
        /// Bank 255 is the whole flash, bank 0 the flash header up to the first bank, banks from 1
        /// on as the burned flash header lists them.
        /// </summary>
        BankInfo Bank(byte number)
        {
            var banks = Banks().ToList();
            if (number == 0xFF || (number == 0 && banks.Count == 0))
            {
                return new BankInfo { Number = number, StartAddress = 0, SizeB = FlashSize };
            }

            if (number == 0)
            {
                return new BankInfo { Number = 0, Type = BankType.Header, StartAddress = 0, SizeB = banks.Min(x => x.StartAddress) };
            }

            var bank = banks.FirstOrDefault(x => x.Number == number) ?? throw new Refused(HifReturnCode.CommandFailed);
            return bank.StartAddress + bank.SizeB <= FlashSize ? bank : throw new Refused(HifReturnCode.CommandFailed);
        }

        byte[] Slice(uint start, uint size) => _flash.Skip((int)start).Take((int)Math.Min(size, FlashSize - start)).ToArray();

        SingleImage BankImage(BankInfo bank)
        {
            try
            {
                var storage = new ImageIhexStorage(new[] { new DataBlock(0, Slice(bank.StartAddress, bank.SizeB)) });
                if (IsUpt(bank))
                {
                    return UptImage.TryCreate(storage, Family, out var upt) ? upt : null;
                }

                return FirmwareImage.TryCreate(storage, Family, out var image) ? image : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        FirmwareInfo BankFirmware(BankInfo bank) => IsUpt(bank) ? null : BankImage(bank)?.Firmware;

        /// <summary>
        /// Bank 0: the burned flash header (header size at offset 8); other banks: their first bytes.
        /// </summary>
        byte[] BankHeader(byte number)
        {
            var header = Header();
            if (number == 0)
            {
                return header != null ? Slice(0, header.HeaderSize) : throw new Refused(HifReturnCode.CommandFailed);
            }

            var bank = Bank(number);
            return Slice(bank.StartAddress, Math.Min(bank.SizeB, byte.MaxValue));
        }

        /// <summary>
        /// BanksInfoDynamicLeaf: a byte, the bank count, then per bank its number, type code,
        /// firmware info, used size and checksum (1 byte for UPT banks, else 4).
        /// </summary>
        byte[] BanksInfo()
        {
            var banks = Banks().ToList();
            var data = new List<byte> { 0, (byte)banks.Count };
            foreach (var bank in banks)
            {
                var image = BankImage(bank);
                data.Add((byte)bank.Number);
                data.Add((byte)BankTypeMapper.GetCodeByBankType(Family, bank.Type));
                data.AddRange(image != null ? FirmwareBytes(image.Firmware.Version, (byte)bank.Number, false) : new byte[8]);
                data.AddRange(ByteConverter.GetBytes(image != null ? bank.SizeB : 0u));
                data.AddRange(Fit(image?.Checksum.Data ?? Array.Empty<byte>(), bank.Type == BankType.Upt ? 1 : 4));
            }

            return data.ToArray();
        }

        /// <summary>
        /// EpromLeaf requests (Set): opcode, bank, size (2), address (4), data. Read gives the
        /// bytes, ReadStatusRegister the status word (operations finish before the reply, so
        /// WriteInProgress is never set), Write programs like NOR flash (bits only go 1 to 0),
        /// Erase sets 0xFF: the whole bank, or size sectors from the address.
        /// </summary>
        byte[] Eprom(HifPacket p)
        {
            var d = p.LeafData;
            if (!IsSet(p) || d.Length == 0)
            {
                throw new Refused(HifReturnCode.WrongInput);
            }

            var opcode = (EpromOpcode)d[0];
            if (opcode == EpromOpcode.ReadStatusRegister)
            {
                return ByteConverter.GetBytes((uint)0);
            }

            if (d.Length < 2 || (opcode != EpromOpcode.Erase && d.Length < 8))
            {
                throw new Refused(HifReturnCode.WrongInput);
            }

            var bank = Bank(d[1]);
            var size = d.Length >= 4 ? ByteConverter.ToUInt16(d, 2) : 0u;
            var address = d.Length >= 8 ? ByteConverter.ToUInt32(d, 4) : 0u;
            switch (opcode)
            {
                case EpromOpcode.Read:
                    return Slice(Within(bank, address, size), size);
                case EpromOpcode.Write:
                    Program(Within(bank, address, (uint)d.Length - 8), d.Skip(8).ToArray());
                    return null;
                case EpromOpcode.Erase:
                    var length = size == 0 ? bank.SizeB - Math.Min(address, bank.SizeB) : size * _sectorSize;
                    Erase(Within(bank, address, length), length);
                    Log($"EPROM erase of bank {d[1]}: 0x{length:X} bytes from 0x{bank.StartAddress + address:X}.");
                    return null;
                default:
                    throw new Refused(HifReturnCode.CommandNotSupported);
            }
        }

        static uint Within(BankInfo bank, uint address, uint length) =>
            (ulong)address + length <= bank.SizeB ? bank.StartAddress + address : throw new Refused(HifReturnCode.WrongInput);

        void Program(uint start, byte[] data)
        {
            for (var i = 0; i < data.Length; i++)
            {
                _flash[start + i] &= data[i];
            }
        }

        void Erase(uint start, uint length)
        {
            Array.Fill(_flash, (byte)0xFF, (int)start, (int)length);
            _burnCursor = _verifyCursor = 0;
        }

        /// <summary>
        /// DBG fast burn ("B"): programs the data at the burn cursor, which starts at flash address
        /// 0 after an erase and moves on with each block.
        /// </summary>
        public void FastBurn(byte[] data)
        {
            Program(_burnCursor, data.Take(FlashSize - (int)_burnCursor).ToArray());
            _burnCursor = Math.Min(_burnCursor + (uint)data.Length, FlashSize);
        }

        /// <summary>
        /// DBG fast verify ("T"): compares the data with the flash at the verify cursor, which
        /// moves like the burn cursor.
        /// </summary>
        public bool FastVerify(byte[] data)
        {
            var passed = Slice(_verifyCursor, (uint)data.Length).SequenceEqual(data);
            _verifyCursor = Math.Min(_verifyCursor + (uint)data.Length, FlashSize);
            return passed;
        }

        public uint ReadReg(uint address) => _registers.TryGetValue(address, out var value) ? value : 0;

        /// <summary>
        /// A WRITE_CMD in VcpDbgTransport's control register runs the VCP frame in its data
        /// registers and puts the reply there, with CAN_READ_STATUS and the reply length.
        /// </summary>
        public void WriteReg(uint address, uint value)
        {
            _registers[address] = value;
            var control = new ControlReg(value);
            if (address != VcpDbgTransport.ControlAddress || control.State != ControlReg.RegState.WRITE_CMD)
            {
                return;
            }

            var request = Enumerable.Range(0, (int)(control.Length + 3) / 4)
                .SelectMany(i => ByteConverter.GetBytes(ReadReg(VcpDbgTransport.DataAddress + (uint)i * 4)))
                .Take((int)control.Length).ToArray();
            var reply = HandleVcp(request);
            if (reply == null || reply.Length > byte.MaxValue)
            {
                return;
            }

            var padded = Fit(reply, (reply.Length + 3) / 4 * 4);
            for (var i = 0; i < padded.Length; i += 4)
            {
                _registers[VcpDbgTransport.DataAddress + (uint)i] = ByteConverter.ToUInt32(padded, i);
            }

            _registers[address] = new ControlReg(ControlReg.RegState.CAN_READ_STATUS, (uint)reply.Length).Value;
        }

        /// <summary>
        /// RegistersLeaf: GetP with a read request (mode 1 list, 2 range) or Set with a write
        /// request (mode 3 address/value pairs, 4 start address and values). The reply is mode,
        /// register count, two zero bytes, the failure mask (no register fails) and, for reads,
        /// the values.
        /// </summary>
        byte[] Registers(HifPacket p)
        {
            var d = IsSet(p) ? p.LeafData : p.ParameterData;
            if (d.Length < 4 || p.CommandType == HifCommandType.Get)
            {
                throw new Refused(HifReturnCode.WrongInput);
            }

            var words = ByteConverter.ToUInt32Array(d.Skip(4).ToArray());
            uint[] addresses;
            switch (d[0])
            {
                case 1 when !IsSet(p):
                    addresses = words;
                    break;
                case 2 when !IsSet(p) && words.Length == 2 && words[1] >= words[0]:
                    addresses = Enumerable.Range(0, (int)(words[1] - words[0]) / 4 + 1).Select(i => words[0] + (uint)i * 4).ToArray();
                    break;
                case 3 when IsSet(p):
                    addresses = words.Where((x, i) => i % 2 == 0).ToArray();
                    for (var i = 0; i + 1 < words.Length; i += 2)
                    {
                        WriteReg(words[i], words[i + 1]);
                    }
                    break;
                case 4 when IsSet(p) && words.Length > 0:
                    addresses = words.Skip(1).Select((x, i) => words[0] + (uint)i * 4).ToArray();
                    for (var i = 0; i < addresses.Length; i++)
                    {
                        WriteReg(addresses[i], words[i + 1]);
                    }
                    break;
                default:
                    throw new Refused(HifReturnCode.WrongInput);
            }

            var reply = new List<byte> { d[0], (byte)addresses.Length, 0, 0 };
            reply.AddRange(new byte[(addresses.Length + 31) / 32 * 4]);
            if (!IsSet(p))
            {
                reply.AddRange(addresses.SelectMany(x => ByteConverter.GetBytes(ReadReg(x))));
            }

            return reply.ToArray();
        }

        /// <summary>
        /// MultiregDataLeaf: the values (big-endian) of the registers the MultiregAddress leaf named.
        /// </summary>
        byte[] Multireg(HifPacket p)
        {
            if (!IsSet(p))
            {
                return Fit(_multireg.SelectMany(x => ByteConverter.GetBytes(ReadReg(x))).ToArray(), p.LeafSize);
            }

            var values = ByteConverter.ToUInt32Array(p.LeafData);
            for (var i = 0; i < Math.Min(values.Length, _multireg.Length); i++)
            {
                WriteReg(_multireg[i], values[i]);
            }

            return null;
        }

        /// <summary>
        /// FirmwareLogBaseLeaf records (size byte, text): the log history gives the newest lines
        /// that fit, oldest first; the remote log hands each line out once, oldest first.
        /// </summary>
        byte[] LogHistory(int size) => Enumerable.Reverse(Records(Enumerable.Reverse(_history), size)).SelectMany(x => x).ToArray();

        byte[] RemoteLog(int size)
        {
            var records = Records(_history.Skip(_remoteLogRead), size);
            _remoteLogRead += records.Count;
            return records.SelectMany(x => x).ToArray();
        }

        static List<byte[]> Records(IEnumerable<string> lines, int size)
        {
            var records = new List<byte[]>();
            foreach (var line in lines)
            {
                var text = System.Text.Encoding.ASCII.GetBytes(line).Take(byte.MaxValue).ToArray();
                if (records.Sum(x => x.Length) + text.Length + 1 > size)
                {
                    break;
                }

                records.Add(new[] { (byte)text.Length }.Concat(text).ToArray());
            }

            return records;
        }

        /// <summary>
        /// DscControlLeaf: SPI flash commands for the DSC flash behind an internal port. Request:
        /// port, length (2), 1F, then A0 init, 90 06 write enable, 90 03 address read, 90 02
        /// address program, 90 60 erase, 94 data, or (GetP) 95 read of length bytes.
        /// </summary>
        byte[] Dsc(HifPacket p)
        {
            var d = IsSet(p) ? p.LeafData : p.ParameterData;
            if (d.Length < 5 || d[3] != 0x1F)
            {
                throw new Refused(HifReturnCode.WrongInput);
            }

            if (!_dsc.TryGetValue(d[0], out var flash))
            {
                _dsc[d[0]] = flash = new DscFlash();
            }

            var command = d[4] == 0x90 && d.Length > 5 ? 0x9000 | d[5] : d[4];
            var address = d.Length >= 9 ? (uint)(d[6] << 16 | d[7] << 8 | d[8]) : 0u;
            switch (command)
            {
                case 0xA0:
                    flash.Address = 0;
                    flash.WriteEnabled = false;
                    return null;
                case 0x9006:
                    flash.WriteEnabled = true;
                    return null;
                case 0x9003:
                case 0x9002 when flash.WriteEnabled:
                    flash.Address = address;
                    return null;
                case 0x9060 when flash.WriteEnabled:
                    Array.Fill(flash.Data, (byte)0xFF);
                    flash.WriteEnabled = false;
                    Log($"DSC flash on port {d[0]} erased.");
                    return null;
                case 0x94 when flash.WriteEnabled && flash.Address + d.Length - 5 <= DscFlashSize:
                    for (var i = 5; i < d.Length; i++)
                    {
                        flash.Data[flash.Address++] &= d[i];
                    }
                    flash.WriteEnabled = false;
                    return null;
                case 0x95 when !IsSet(p):
                    var count = Math.Min(ByteConverter.ToUInt16(d, 1), DscFlashSize - flash.Address);
                    var data = flash.Data.Skip((int)flash.Address).Take((int)count).ToArray();
                    flash.Address += count;
                    return data;
                default:
                    throw new Refused(HifReturnCode.CommandFailed);
            }
        }

        sealed class DscFlash
        {
            public byte[] Data { get; } = Enumerable.Repeat((byte)0xFF, DscFlashSize).ToArray();

            public uint Address { get; set; }

            public bool WriteEnabled { get; set; }
        }
    }
}
