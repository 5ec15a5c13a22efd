/*
 * A Helios-family single-bank image. Its bank number comes from the parsed firmware info, its bank
 * type and offset are derived from that number, and firmware parsing is handed to Gen2BankHelper.
 */
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class DanImage : FirmwareImage
    {
        public DanImage(ImageStorage storage)
            : base(storage, ChipFamily.Helios)
        { }

        public override BankType BankType => BankTypeMapper.GetGen2BankTypeByNumber(BankNumber);

        public override uint BankNumber => Firmware.Bank;

        public override uint BankOffset => Gen2BankHelper.GetBankOffset(BankNumber);

        protected override FirmwareInfo ParseFirmware(ImageStorage storage) => Gen2BankHelper.GetFirmware(Storage);

        /// <summary>
        /// The Gen2 zero bank gets Checksum.Empty. Other banks take the four bytes at
        /// FullBankChecksumAddress exactly as stored, without reversal.
        /// </summary>
        protected override Checksum ParseChecksum(ImageStorage storage)
        {
            if (BankType == BankType.Gen2ZeroBank)
                return Checksum.Empty;
            else
                return new Checksum(Storage.GetData(Gen2BankHelper.FullBankChecksumAddress, 4));
        }

        public static bool CheckExisting(ImageStorage storage)
        {
            return CheckExisting(storage, ChipFamily.Helios);
        }
    }
}
