/*
 * Holds the fixed layout of Gen2 flash banks and the reads shared across it. Bank offsets and
 * sizes come from BankType extension methods. A bank counts as present when a big-endian magic
 * word in either of two formats is found. The firmware version is taken from the basic-bank or
 * full-bank location, depending on which magic word matches. Bank numbers 0, 1, 3 and 4 map to
 * this layout, and other numbers are rejected.
 */
using System;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
    public class Gen2BankHelper
    {
        private static readonly uint MagicNumberNewFormat = 0xBADDC0DE;
        private static readonly uint MagicNumberOldFormat = 0xdeadbeaf; //old bank format

        public static readonly uint BasicBankMagicNumberAddress = 0x2008;
        public static readonly uint BasicBankFwVersionAddress = 0x2000;

        public static readonly uint FullBankMagicNumberAddress = 0xbffdc;
        public static readonly uint FullBankFwVersionAddress = 0xbffd4;
        public static readonly uint FullBankChecksumAddress = 0xbfff8;

        /// <summary>
        /// These values are read once from the BankType extensions when the class is first used.
        /// </summary>
        public static readonly uint ZeroBankSize = BankType.Gen2ZeroBank.GetGen2Size();
        public static readonly uint FirstBankOffset = BankType.Gen2BootLoader.GetGen2Offset();
        public static readonly uint FirstBankSize = BankType.Gen2BootLoader.GetGen2Size();

        public static readonly uint ThirdBankOffset = BankType.Gen2PowerOnData.GetGen2Offset();
        public static readonly uint ThirdBankSize = BankType.Gen2PowerOnData.GetGen2Size();

        public static readonly uint FourthBankOffset = BankType.Gen2ApplicationFw.GetGen2Offset();
        /// <summary>
        /// Set from the size of the application bank.
        /// </summary>
        public static readonly uint FourthBankSize = BankType.Gen2ApplicationFw.GetGen2Size();

        /// <summary>
        /// Returns false when the four bytes cannot be read or any step throws. Otherwise the bytes
        /// are read big-endian, and either format counts as present.
        /// </summary>
        public static bool CheckMagicNumber(ImageStorage storage, uint magicNumberAddress)
        {
            try
            {
                byte[] magicBytes;
                if (!storage.TryGetData(magicNumberAddress, 4, out magicBytes))
                    return false;

                magicBytes = magicBytes.Reverse().ToArray();
                var magicNumber = BitConverter.ToUInt32(magicBytes, 0);

                return magicNumber == MagicNumberNewFormat
                    || magicNumber == MagicNumberOldFormat;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static FirmwareInfo GetFirmware(ImageStorage storage)
        {
            var fwBytes = GetFirmwareData(storage);
            if (fwBytes != null)
            {
                // The two 32-bit halves of the eight version bytes are swapped before parsing.
                // When neither magic word is found, ImageParsingError is thrown below.
                fwBytes = SwapFimwareDataWords(fwBytes);
                return FirmwareInfo.Parse(fwBytes);
            }
            throw new ImageParsingError("Can not find Fw Version");
        }

        /// <summary>
        /// Both locations are checked in turn. When both magic words match, the full-bank version
        /// wins because it is read last. Null means neither matched.
        /// </summary>
        private static byte[] GetFirmwareData(ImageStorage storage)
        {
            byte[] fwBytes = null;
            if (CheckMagicNumber(storage, BasicBankMagicNumberAddress))
                fwBytes = storage.GetData(BasicBankFwVersionAddress, 8);
            if (CheckMagicNumber(storage, FullBankMagicNumberAddress))
                fwBytes = storage.GetData(FullBankFwVersionAddress, 8);

            return fwBytes;
        }

        public static uint GetBankOffset(uint bankNumber)
        {
            switch (bankNumber)
            {
                // Bank 255 shares offset 0 with bank 0, but GetBankSize has no case for 255 and
                // throws on it.
                case 0:
                case 255: return 0;
                case 1: return FirstBankOffset;
                case 3: return ThirdBankOffset;
                case 4: return FourthBankOffset;
                default: throw new ImageParsingError("Bank number not supported");
            }            
        }

        public static uint GetBankSize(uint bankNumber)
        {
            switch (bankNumber)
            {
                case 0: return ZeroBankSize;
                case 1: return FirstBankSize;
                case 3: return ThirdBankSize;
                case 4: return FourthBankSize;
                default: throw new ImageParsingError("Bank number not supported");
            }
        }

        /// <summary>
        /// Only the first eight bytes are used, and data must hold at least eight. Bytes 0-3 and
        /// 4-7 trade places, so 11 22 33 44 55 66 77 88 becomes 55 66 77 88 11 22 33 44.
        /// </summary>
        public static byte[] SwapFimwareDataWords(byte[] data)
        {
            var swappedData = new byte[8];
            Array.Copy(data, 4, swappedData, 0, 4);
            Array.Copy(data, 0, swappedData, 4, 4);
            return swappedData;
        }
    }
}
