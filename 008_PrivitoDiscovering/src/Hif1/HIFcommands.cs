/*
 * Reads Ayalon EPROM bank headers and defines the HIF1 command objects used with a chip. Fixed
 * safe-burn header addresses for two banks live in static classes. AyalonFlashGeneric parses a
 * bank from those addresses through an injected read delegate, and the AyalonEepromVCPExtensions
 * methods supply that delegate by sending an EpromLeaf through HifApi.Set.
 * GetAyalonFlashInfoOverVCP first decides which bank is current; ReadFlashInfo then builds one
 * BankInfo for each bank whose magic word matches. The remaining classes each fix a
 * Hif1CommandType and either pack an argument or decode the reply bytes in Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privito.Abstractions;
using Privito.Communication.Utils;
using Privito.Communication.Hif1;
using Privito.Discovering.Hif;

namespace Privito.Discovering.Hif1
{
    public static class EPROM_PARAMETERS
    {
        public static uint SECTOR_SIZE = 0x1000;
        /// <summary>
        /// 131072 bytes. ReadBankSize returns this value without reading the chip when the firmware
        /// is older than FW_30_7_1.
        /// </summary>
        public static uint FLASH_SIZE_128KB = 0x20000;
    }

    public static class AyalonSBHeaderParams
    {
        /// <summary>
        /// Each bank 1 address is its bank 0 counterpart plus 0x20000; for example, 0x50000300
        /// pairs with 0x50020300. Words at these addresses are read with their bytes reversed
        /// before BitConverter, which on a little-endian host treats them as big-endian.
        /// </summary>
        public static uint BANK_0_MAGICKNUMBER = 0x50000300;
        public static uint BANK_0_EPROMSIZE = 0x50000304;
        public static uint BANK_0_CHECKSUMM = 0x1FFF4;
        public static uint BANK_0_FWSIZE = 0x50000308;
        public static uint BANK_0_FW_MAGICK_NUMBER = 0x55C;

        public static uint BANK_1_MAGICKNUMBER = 0x50020300;
        public static uint BANK_1_EPROMSIZE = 0x50020304;
        public static uint BANK_1_CHECKSUMM = 0x3FFF4;
        public static uint BANK_1_FWSIZE = 0x50020308;
        public static uint BANK_1_FW_MAGICK_NUMBER = 0x2055C;

        /// <summary>
        /// Sits 0x1C past START_ADDRESS. GetAyalonFlashInfoOverVCP compares the four bytes here to
        /// choose the current bank.
        /// </summary>
        public static uint FW_VALIDITY_BYTES_ADDRESS = 0x2031C;
        public static uint FW_MAGIC_DATA = 0xdeadbeef;
        public static uint START_ADDRESS = 0x20300; //Start of the SafeBurn Header
    }

    public static partial class AyalonEepromVCPExtensions
    {
        public static bool GetAyalonSafeBurnSupported(this Communication.Hif.HifApi api, IChip target)
        {
            // Bank 0 size is read before the version test. On FW_30_7_1 or later with no magic
            // word in bank 0, this throws from ReadBankSize instead of returning false. Only
            // exactly 256 KB (0x40000 bytes) qualifies; older firmware reports 128 KB and fails
            // the version test anyway.
            var eepromSizeKB = GetAyalonEepromSizeOverVCP(api, target, 0) / 1024;
            return target.Firmware.Version >= FirmwareVersion.FW_30_7_1 && eepromSizeKB == 256;
        }

        private static byte[] AyalonHIFReadEepromVCP(this Communication.Hif.HifApi api, IChip target, uint startAddress, uint size)
        {
            // Adapts ReadEepromBlockAyalon to the Func<IChip, uint, uint, byte[]> shape that
            // AyalonFlashGeneric expects. The size is narrowed to ushort, which holds the 4- and
            // 8-byte reads made there.
            return api.ReadEepromBlockAyalon(target, startAddress, (ushort)size);
        }
    }

    public static partial class AyalonEepromVCPExtensions
    {
        /// <summary>
        /// EPROM size in bytes, from the header of the given bank.
        /// </summary>
        public static uint GetAyalonEepromSizeOverVCP(this Communication.Hif.HifApi api, IChip target, byte bank = 0)
        {
            // Passes the adapter as the reader, so every header word goes out as a separate
            // EpromLeaf request.
            return AyalonFlashGeneric.ReadBankSize(target, bank, api.AyalonHIFReadEepromVCP);
        }

        /// <summary>
        /// With safe burn, bank 1 is current when its validity bytes are set, as over HIF1.
        /// </summary>
        public static AyalonFlashInfo GetAyalonFlashInfoOverVCP(this Communication.Hif.HifApi api, IChip target)
        {
            byte currentBank = 0;
            // The && short-circuits, so the validity bytes are read only when safe burn is
            // supported. Any other content leaves bank 0 as the current bank.
            if (api.GetAyalonSafeBurnSupported(target)
                && api.ReadEepromBlockAyalon(target, AyalonSBHeaderParams.FW_VALIDITY_BYTES_ADDRESS, 4).SequenceEqual(new byte[] { 0x55, 0x55, 0x55, 0x55 }))
            {
                currentBank = 1;
            }

            return AyalonFlashGeneric.ReadFlashInfo(target, currentBank, api.AyalonHIFReadEepromVCP);
        }

        /// <summary>
        /// Reads EPROM bytes of the chip through the EPROM leaf; the reply body is the data.
        /// </summary>
        public static byte[] ReadEepromBlockAyalon(this Communication.Hif.HifApi api, IChip target, uint address, ushort size)
        {
            // A fresh leaf per call keeps reads independent of each other. The first InitRead
            // argument is always 0 here, and Data is taken only after Set returns.
            var leaf = new EpromLeaf();
            leaf.InitRead(0, address, size);
            api.Set(target, leaf);
            return leaf.Data;
        }
    }

    public static class AyalonFlashGeneric
    {
        /// <summary>
        /// Returns null when the bank's magic word doesn't equal FW_MAGIC_DATA. Otherwise it builds
        /// a BankInfo without Number or Family, which ReadFlashInfo fills in. isActive decides
        /// where the version comes from: the running chip for the current bank, or the EPROM for
        /// the other one.
        /// </summary>
        public static BankInfo ReadBankInfo(IChip target, uint bankNumber, bool isActive, Func<IChip, uint, uint, byte[]> readEepromFunc)
        {
            uint BANK_MAGICKNUMBER = 0;
            uint BANK_FWSIZE = 0;
            uint BANK_CHECKSUMM = 0;
            uint BANK_FW_MAGICK_NUMBER = 0;

            if (bankNumber == 0)
            {
                BANK_MAGICKNUMBER = AyalonSBHeaderParams.BANK_0_MAGICKNUMBER;
                BANK_FWSIZE = AyalonSBHeaderParams.BANK_0_FWSIZE;
                BANK_CHECKSUMM = AyalonSBHeaderParams.BANK_0_CHECKSUMM;
                BANK_FW_MAGICK_NUMBER = AyalonSBHeaderParams.BANK_0_FW_MAGICK_NUMBER;
            }
            else if (bankNumber == 1)
            {
                BANK_MAGICKNUMBER = AyalonSBHeaderParams.BANK_1_MAGICKNUMBER;
                BANK_FWSIZE = AyalonSBHeaderParams.BANK_1_FWSIZE;
                BANK_CHECKSUMM = AyalonSBHeaderParams.BANK_1_CHECKSUMM;
                BANK_FW_MAGICK_NUMBER = AyalonSBHeaderParams.BANK_1_FW_MAGICK_NUMBER;
            }

            if (BitConverter.ToUInt32(readEepromFunc(target, BANK_MAGICKNUMBER, 4).Reverse().ToArray(), 0) == AyalonSBHeaderParams.FW_MAGIC_DATA)
            {
                // Size in bytes, read with its bytes reversed. For example, stored bytes 00 01 00
                // 00 give 65536, which integer division later reports as UsedSpaceKB 64.
                uint fwSize = BitConverter.ToUInt32(readEepromFunc(target, BANK_FWSIZE, 4).Reverse().ToArray(), 0);
                readEepromFunc(target, 0, 8);
                // The header is read just before the requested bank's checksum, at 0x1FFF0 for
                // bank 0.
                UInt64 uintSbHeader = BitConverter.ToUInt64(readEepromFunc(target, BANK_CHECKSUMM - 4, 8).Reverse().ToArray(), 0);
                // On a little-endian host the reversal puts the four bytes at BANK_CHECKSUMM in
                // the low 32 bits. The bank counts as configured unless all eight bytes are zero
                // or those four bytes are all 0xFF.
                bool isSbHeaderInit = (uintSbHeader != 0 && (uintSbHeader & 0xFFFFFFFF) != 0xFFFFFFFF);
                FirmwareInfo fwInfo = FirmwareInfo.Empty;

                if (!isActive)
                {
                    // For a bank that is not current, the version is parsed from the four bytes
                    // after this word, and only when the word equals 0x1234FEDC. Otherwise fwInfo
                    // stays FirmwareInfo.Empty.
                    bool isActiveMagic = BitConverter.ToUInt32(readEepromFunc(target, BANK_FW_MAGICK_NUMBER, 4).Reverse().ToArray(), 0) == 0x1234FEDC;
                    if (isActiveMagic)
                    {
                        fwInfo = FirmwareInfo.Parse(readEepromFunc(target, BANK_FW_MAGICK_NUMBER + 4, 4));
                    }
                }
                else
                {
                    // For the current bank, the version comes from the chip's running firmware
                    // rather than from the EPROM.
                    fwInfo = target.Firmware as AyalonFirmwareInfo;
                }

                Checksum checksum = Checksum.Empty;
                // The checksum word is read only for firmware FW_30_9_1 or newer; otherwise
                // Checksum.Empty is kept.
                if (fwInfo.Version >= FirmwareVersion.FW_30_9_1)
                {
                    byte[] checksumBytes = readEepromFunc(target, BANK_CHECKSUMM, 4);
                    checksum = new Checksum(checksumBytes.Reverse().ToArray());
                }

                return new BankInfo
                {
                    Checksum = checksum,
                    Firmware = fwInfo,
                    UsedSpaceKB = fwSize / 1024,
                    IsConfigured = isSbHeaderInit,
                };
            }

            return null;
        }

        /// <summary>
        /// Banks 0 and 1 that carry a firmware; the current bank reads its version from the
        /// running firmware.
        /// </summary>
        public static AyalonFlashInfo ReadFlashInfo(IChip target, byte currentBank, Func<IChip, uint, uint, byte[]> readEepromFunc)
        {
            // Banks are probed in order, 0 then 1, and banks with no magic word are dropped. The
            // array therefore holds zero, one or two entries, while currentBank is passed on
            // unchanged.
            var banks = new List<BankInfo>();
            foreach (uint number in new uint[] { 0, 1 })
            {
                var bank = ReadBankInfo(target, number, number == currentBank, readEepromFunc);
                if (bank != null)
                {
                    // Number and Family are set here because ReadBankInfo leaves them unset.
                    bank.Number = number;
                    bank.Family = ChipFamily.Ayalon;
                    banks.Add(bank);
                }
            }

            return new AyalonFlashInfo(banks.ToArray(), currentBank);
        }

        public static uint ReadBankSize(IChip target, uint bankNumber, Func<IChip, uint, uint, byte[]> readEepromFunc)
        {
            // Firmware older than FW_30_7_1 reports the fixed 128 KB without touching the EPROM.
            if (target.Firmware.Version < FirmwareVersion.FW_30_7_1)
            {
                return EPROM_PARAMETERS.FLASH_SIZE_128KB;
            }
            else
            {
                uint BANK_MAGICKNUMBER, BANK_EPROMSIZE;

                if (bankNumber == 0)
                {
                    BANK_MAGICKNUMBER = AyalonSBHeaderParams.BANK_0_MAGICKNUMBER;
                    BANK_EPROMSIZE = AyalonSBHeaderParams.BANK_0_EPROMSIZE;
                }
                else if (bankNumber == 1)
                {
                    BANK_MAGICKNUMBER = AyalonSBHeaderParams.BANK_1_MAGICKNUMBER;
                    BANK_EPROMSIZE = AyalonSBHeaderParams.BANK_1_EPROMSIZE;
                }
                else
                {
                    throw new ArgumentException("Expected 0 or 1 for bank number");
                }

                // With a matching magic word, the size word is returned in bytes, for example
                // 0x40000 for 256 KB. A missing magic word throws instead of returning a default.
                if (BitConverter.ToUInt32(readEepromFunc(target, BANK_MAGICKNUMBER, 4).Reverse().ToArray(), 0) == AyalonSBHeaderParams.FW_MAGIC_DATA)
                {
                    return BitConverter.ToUInt32(readEepromFunc(target, BANK_EPROMSIZE, 4).Reverse().ToArray(), 0);
                }
                else
                {
                    throw new Exception("Magic number not found in device");
                }
            }
        }
    }

    /// <summary>
    /// Base for the EPROM commands that carry a 32-bit address, kept through the Hif1Command
    /// argument helpers.
    /// </summary>
    public abstract class EpromCommandWithAddress : Hif1Command
    {
        public EpromCommandWithAddress(Hif1CommandType command) : base(command) { }

        public uint Address
        {
            get { return GetArgumentUInt32(); }
            set { SetArgumentUInt32(value); }
        }
    }

    public class EpromWriteSetAddressCommand : EpromCommandWithAddress
    {
        public EpromWriteSetAddressCommand() : base(Hif1CommandType.EPROM_WRITE_COMMAND) { }
    }

    public class EpromWriteFastSetAddressCommand : EpromCommandWithAddress
    {
        public EpromWriteFastSetAddressCommand() : base(Hif1CommandType.EPROM_WRITE_FAST_COMMAND) { }
    }

    public class EpromWriteCommand : EpromCommandWithAddress
    {
        public EpromWriteCommand() : base(Hif1CommandType.EPROM_WRITE_WRITE) { }
    }

    public class EpromWriteStopCommand : Hif1Command
    {
        public EpromWriteStopCommand() : base(Hif1CommandType.EPROM_WRITE_STOP) { }
    }

    /// <summary>
    /// Only the set-address command on the read side has an Address. EpromReadCommand and
    /// EpromReadStopCommand fix their command type and set no argument.
    /// </summary>
    public class EpromReadSetAddressCommand : EpromCommandWithAddress
    {
        public EpromReadSetAddressCommand() : base(Hif1CommandType.EPROM_READ_COMMAND) { }
    }

    public class EpromReadCommand : Hif1Command
    {
        public EpromReadCommand() : base(Hif1CommandType.EPROM_READ_READ) { }
    }

    public class EpromReadStopCommand : Hif1Command
    {
        public EpromReadStopCommand() : base(Hif1CommandType.EPROM_READ_STOP) { }
    }

    public class EpromEraseCommand : Hif1Command
    {
        public EpromEraseCommand() : base(Hif1CommandType.EPROM_ERASE_COMMAND) { }
    }    

    public class Reset : Hif1Command
    {
        public Reset() : base(Hif1CommandType.RESET_COMMAND) { }
    }

    public class MemoryWriteProtection : Hif1Command
    {
        public MemoryWriteProtection() : base(Hif1CommandType.MEMORY_WRITE_PROTECTION) { }

        /// <summary>
        /// The setter writes 1 or 0 into Argument[0]; the getter treats any nonzero byte as
        /// enabled.
        /// </summary>
        public bool Enabled
        {
            get { return Argument[0] != 0; }
            set { Argument[0] = (byte)(value ? 1 : 0); }
        }
    }
    
    public class GetWriteProtectionStatus : Hif1Command
    {
        public GetWriteProtectionStatus() : base(Hif1CommandType.GetWriteProtectionStatus) { }

        public bool Enable
        {
            // True only when the first reply byte is exactly 1.
            get { return Data[0] == 1; }
        }
    }

    public class GetFirmwareInfoCommand : Hif1Command
    {
        public GetFirmwareInfoCommand() : base(Hif1CommandType.GET_INFO)
        {
            // GET_INFO is shared by several commands, and the first argument byte selects the
            // info: 0x01 here, 0x06 for the active bank and 0x05 for gender.
            Argument[0] = 0x01;
        }

        public FirmwareInfo Firmware
        {
            // Parsed again from Data on every read.
            get => FirmwareInfo.Parse(Data);
        }
    }

    public class GetActiveBankCommand : Hif1Command
    {
        public GetActiveBankCommand() : base(Hif1CommandType.GET_INFO)
        {
            Argument[0] = 0x06;
        }

        public byte AyalonActiveBank
        {
            // AyalonActiveBank is reply byte 0 and DanActiveBank is byte 3; bytes 1 and 2 are not
            // decoded.
            get => Data[0];
        }

        public byte DanActiveBank
        {
            get => Data[3];
        }
    }

    public class GetGenderCommand : Hif1Command
    {
        public GetGenderCommand() : base(Hif1CommandType.GET_INFO)
        {
            // Replaces Argument with a new one-byte array rather than writing into the existing
            // one, as the other GET_INFO commands do.
            Argument = new byte[] { 0x05 };
        }

        public ChipGender Gender
        {
            get
            {
                // Bytes 0, 1 and 2 map to Tx, Rx and Extender; any other byte throws with the
                // value in the message.
                switch (Data[0])
                {
                    case 0: return ChipGender.Tx;
                    case 1: return ChipGender.Rx;
                    case 2: return ChipGender.Extender;
                }

                throw new Exception(String.Format("Unknown gender: {0}", Data[0]));
            }
        }
    }

    public class GetHpd5VCommand : Hif1Command
    {
        public GetHpd5VCommand() : base(Hif1CommandType.GetHpd5VStatus) { }

        public Hpd5VStatus Status
        {
            get
            {
                // Each field is 0 or 1, taken from one bit of the first reply byte, and bits 5 to
                // 7 are ignored. For example, 0x19 (0001_1001) gives FiveVoltsToHdbt 1, RxSense 1
                // and CurrentHpd 1, with the other two fields 0.
                Hpd5VStatus s = new Hpd5VStatus();
                byte d = Data[0];

                s.FiveVoltsToHdbt = Convert.ToByte(BitIsSet(d, 0b0001_0000));
                s.RxSense = Convert.ToByte(BitIsSet(d, 0b0000_1000));
                s.FiveVoltsFromHdmi = Convert.ToByte(BitIsSet(d, 0b0000_0100));
                s.BypassHpd = Convert.ToByte(BitIsSet(d, 0b0000_0010));
                s.CurrentHpd = Convert.ToByte(BitIsSet(d, 0b0000_0001));

                return s;
            }
        }

        private bool BitIsSet(byte data, byte bitMask)
        {
            return ((data & bitMask) > 0);
        }
    }

    public class GetMseCommand : Hif1Command
    {
        public GetMseCommand() : base(Hif1CommandType.GET_MSE) { }

        public Channels<int> Mse
        {
            // Bytes are taken in reverse order and negated: Data {10, 20, 30, 40} gives (-40, -30,
            // -20, -10).
            get => new Channels<int>(-Data[3], -Data[2], -Data[1], -Data[0]);
        }
    }

    public class ClearMaxErrorCommand : Hif1Command
    {
        public ClearMaxErrorCommand() : base(Hif1CommandType.CLEAR_MAX_ERROR) { }
    }

    public class GetMaxErrorCommand : Hif1Command
    {
        public GetMaxErrorCommand() : base(Hif1CommandType.GET_MAX_ERROR) { }

        public Channels<int?> MaxError
        {
            get
            {
                // Same reversed byte order as Mse but not negated. Every entry is non-null even
                // though the type allows null.
                return new Channels<int?>(
                    new int?(Data[3]),
                    new int?(Data[2]),
                    new int?(Data[1]),
                    new int?(Data[0]));
            }
        }
    }

    public class GetBerCommand : Hif1Command
    {
        public GetBerCommand() : base(Hif1CommandType.GetBER) { }

        public BerStatus Ber
        {
            // The first five reply bytes go to BerStatus in order.
            get => new BerStatus(Data[0], Data[1], Data[2], Data[3], Data[4]);
        }
    }

    public class ReadRegLocalCommand : Hif1Command
    {
        public ReadRegLocalCommand() : base(Hif1CommandType.Read_Reg_Local) { }

        public uint Address
        {
            get { return GetArgumentUInt32(); }
            set { SetArgumentUInt32(value); }
        }
    }

    public class ReadRegRemoteSetAddressCommand : Hif1Command
    {
        /// <summary>
        /// Remote reads split the address from the fetch: this command carries the address, and
        /// ReadRegRemoteCommand carries none.
        /// </summary>
        public ReadRegRemoteSetAddressCommand() : base(Hif1CommandType.Read_Reg_Remote_SetAddress) { }

        public uint Address
        {
            get { return GetArgumentUInt32(); }
            set { SetArgumentUInt32(value); }
        }
    }

    public class ReadRegRemoteCommand : Hif1Command
    {
        public ReadRegRemoteCommand() : base(Hif1CommandType.Read_Reg_Remote) { }
    }

    public class WriteRegSetAddressCommand : Hif1Command
    {
        public WriteRegSetAddressCommand() : base(Hif1CommandType.Write_Reg_SetAddress) { }

        public uint Address
        {
            get { return GetArgumentUInt32(); }
            set { SetArgumentUInt32(value); }
        }
    }

    public class WriteRegCommand : Hif1Command
    {
        public WriteRegCommand() : base(Hif1CommandType.Write_Reg) { }

        public uint Address
        {
            get { return GetArgumentUInt32(); }
            set { SetArgumentUInt32(value); }
        }
    }

    public class SafeBurnStartCommand : Hif1Command
    {
        public SafeBurnStartCommand() : base(Hif1CommandType.SAFE_BURN_START) { }

        public bool IsSafe
        {
            // The setter writes 1 or 0 into Argument[0]; any nonzero byte reads back as true.
            get { return Argument[0] != 0; }
            set { Argument[0] = (byte)(value ? 1 : 0); }
        }
    }

    public class SafeBurnStartValidationCommand : Hif1Command
    {
        public SafeBurnStartValidationCommand() : base(Hif1CommandType.SAFE_BURN_START_VALIDATION) { }
    }

    public class SafeBurnSupportCommand : Hif1Command
    {
        public SafeBurnSupportCommand() : base(Hif1CommandType.GET_SAFE_BURN_SUPPORT) { }

        public bool IsSupported
        {
            // Supported only when the first reply byte is exactly 1.
            get => Data[0] == 1;
        }
    }

    public class GetLinkCommand : Hif1Command
    {
        public GetLinkCommand() : base(Hif1CommandType.GET_LINK) { }

        public LinkAyalonStatus Status
        {
            // A raw byte cast. A C# enum cast accepts values with no named member, so unknown
            // codes pass through unchanged.
            get => (LinkAyalonStatus)Data[0];
        }
    }

    public class GetHdmiStatusCommand : Hif1Command
    {
        public GetHdmiStatusCommand() : base(Hif1CommandType.GET_HDMI_STATUS) { }

        public HdmiStatus Status
        {
            // Same raw cast as GetLinkCommand, so codes without a named HdmiStatus member are not
            // rejected.
            get => (HdmiStatus)Data[0];
        }
    }

    public class GetOperationModeCommand : Hif1Command
    {
        public GetOperationModeCommand() : base(Hif1CommandType.GET_OPERATION_MODE) { }

        public OperationMode Mode
        {
            get
            { 
                // Codes 0x02 and 0x03 and anything above 0x08 fall through to Unknown. The mapping
                // skips values, with Triple at 0x04.
                switch (Data[0])
                {
                    case 0x00: return OperationMode.Single;
                    case 0x01: return OperationMode.Dual;
                    case 0x04: return OperationMode.Triple;
                    case 0x05: return OperationMode.Quadruple;
                    case 0x06: return OperationMode.Penta;
                    case 0x07: return OperationMode.Hex;
                    case 0x08: return OperationMode.Flex;
                    default: return OperationMode.Unknown;
                }
            }
        }
    }

    public class GetCableLengthCommand : Hif1Command
    {
        public GetCableLengthCommand() : base(Hif1CommandType.Cable_Length) { }

        public uint Length
        {
            // Four bytes from the start of the reply, decoded by Packer.GetUInt32.
            get => Packer.GetUInt32(Data, 0);
        }
    }
}
