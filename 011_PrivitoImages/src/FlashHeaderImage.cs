/*
 * Presents a flash header as a single image with bank type Header and bank number 0, exposing the
 * parsed FlashHeader's fields through pass-through properties. Construction first works out the
 * chip family from the raw bank table for the base class, then deserializes the full header from
 * the same storage. Create builds storage with FlashHeader.Serialize and parses it straight back.
 * Parse wraps a byte array placed at address 0. Both paths end in the same constructor and its
 * magic check.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class FlashHeaderImage : SingleImage
    {
        public FlashHeader Header { get; }

        /// <summary>
        /// Deserialize requires the header to start with the given magic number.
        /// </summary>
        public FlashHeaderImage(ImageStorage storage, uint magic = FlashHeader.MagicNumberDefault) : base(storage, ParseFamily(storage))
        {
            // The base constructor has already run ParseFamily on this storage, before the magic
            // number is checked here.
            Header = new FlashHeader();
            Header.Deserialize(storage, magic);
        }
        
        public override BankType BankType => BankType.Header;

        public override uint BankNumber => 0;

        public uint MagicNumber => Header.MagicNumber;
        public uint HeaderVersion => Header.HeaderVersion;
        public uint HeaderSize => Header.HeaderSize;
        public uint ActiveHeaderAddress => Header.ActiveHeaderAddress;
        public uint BanksCount => Header.BanksCount;
        public IEnumerable<BankInfo> Banks => Header.Banks;

        public bool AdditionalInfoExists => Header.AdditionalInfoExists;
        public uint AdditionalInfoAddress => Header.AdditionalInfoAddress;

        public bool SharedFlashInfoExists => Header.SharedFlashInfoExists;
        public uint SharedFlashMasterUptBitmap => Header.SharedFlashMasterUptBitmap;
        public uint SharedFlashSlaveUptBitmap => Header.SharedFlashSlaveUptBitmap;
        public IEnumerable<uint> SharedFlashMasterUptBanks => Header.SharedFlashMasterUptBanks;
        public IEnumerable<uint> SharedFlashSlaveUptBanks => Header.SharedFlashSlaveUptBanks;

        public uint VirtualUptGpioBitmap => Header.VirtualUptGpioBitmap;
        public IEnumerable<uint> VirtualUptEnabledGpios => Header.VirtualUptEnabledGpios;

        /// <summary>
        /// Setting this writes through to the wrapped header.
        /// </summary>
        public ActiveHeader ActiveHeader { get => Header.ActiveHeader; private set => Header.ActiveHeader = value; }

        /// <summary>
        /// Returns FirmwareInfo.Empty, and ValidateFirmware accepts any input.
        /// </summary>
        protected override FirmwareInfo ParseFirmware(ImageStorage storage) => FirmwareInfo.Empty;
        protected override void ValidateFirmware(FirmwareInfo firmware) { }
        
        public static bool CheckExisting(ImageStorage storage, uint offset = 0) => FlashHeader.CheckExisting(storage, offset);
        
        public static FlashHeaderImage Create(uint headerVersion, uint activeHeaderAddress, FlashHeaderBankInfo[] banks, ActiveHeader activeHeader, uint additionalInfoAddress = 0x0, IEnumerable<uint> sharedFlashMasterUptBanks = null, IEnumerable<uint> sharedFlashSlaveUptBanks = null, IEnumerable<uint> gpios = null, uint va7031I2cRate = 0, uint iramStartAddress = 0)
        {
            return Create(FlashHeader.MagicNumberDefault, headerVersion, activeHeaderAddress, banks, activeHeader, additionalInfoAddress, sharedFlashMasterUptBanks, sharedFlashSlaveUptBanks, gpios, va7031I2cRate, iramStartAddress);
        }
        
        public static FlashHeaderImage Create(uint magicNumber, uint headerVersion, uint activeHeaderAddress, FlashHeaderBankInfo[] banks, ActiveHeader activeHeader, uint additionalInfoAddress = 0x0, IEnumerable<uint> sharedFlashMasterUptBanks = null, IEnumerable<uint> sharedFlashSlaveUptBanks = null, IEnumerable<uint> gpios = null, uint va7031I2cRate = 0, uint iramStartAddress = 0)
        {
            // Passing magicNumber on to the constructor lets a header with a non-default magic be
            // parsed back.
            return new FlashHeaderImage(FlashHeader.Serialize(magicNumber, headerVersion, activeHeaderAddress, banks, activeHeader, additionalInfoAddress, sharedFlashMasterUptBanks, sharedFlashSlaveUptBanks, gpios, va7031I2cRate, iramStartAddress), magicNumber);
        }

        public static FlashHeaderImage Parse(byte[] headerData)
        {
            return new FlashHeaderImage(new ImageIhexStorage(new[] {
                        new Common.Ihex.DataBlock(0, headerData) }), FlashHeader.MagicNumberDefault);
        }

        /// <summary>
        /// Reads the size field at 0x8, parses banks from that many bytes, and returns the first
        /// bank's family; with no banks it returns the ChipFamily value 0.
        /// </summary>
        private static ChipFamily ParseFamily(ImageStorage storage)
        {
            var len = storage.GetUInt32(0x8);
            var banks = BankInfo.ParseFlashHeader(storage.GetData(0, len));
            var family = banks.GroupBy(x => x.Family).FirstOrDefault();
            return family?.Key ?? 0;
        }
    }
}
