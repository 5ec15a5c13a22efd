/*
 * Decodes an Ayalon firmware header of at least four bytes into version, target nibble, chip type
 * and source flag, and formats them as text. Both data constructors end in Deserialize, so hex
 * text is parsed the same way as raw bytes. Version 49.3.3 is checked first and forces VCN2K over
 * the chip code in byte 0.
 */
using System;
using Privito.Common;

namespace Privito.Abstractions
{
    public class AyalonFirmwareInfo : FirmwareInfo
    {
        public AyalonFirmwareInfo()
        {
        }

        public AyalonFirmwareInfo(string data) : this(HexString.ToBytes(data, ""))
        {
        }

        public AyalonFirmwareInfo(byte[] data)
        {
            Deserialize(data);
        }

        public override ChipFamily Family => ChipFamily.Ayalon;

        public byte Target { get; set; }

        public ChipType ChipType { get; set; }

        public override void Deserialize(byte[] bytes)
        {
            Bytes = bytes;
            // Major spans two nibbles. For example, bytes 12 34 56 hex give Major 0x23, Minor 4,
            // Patch 5 and Target 6, so VersionString is 2345.6. Fewer than four bytes throw.
            byte Major = (byte) (((bytes[0] & 0x0f) << 4) | (bytes[1] >> 4));
            byte Minor = (byte) (bytes[1] & 0x0f);
            byte Patch = (byte) (bytes[2] >> 4);
            Version = new FirmwareVersion(Major, Minor, Patch);
            Target = (byte) (bytes[2] & 0x0f);
            ChipType = IsVcn2k(Version) ? ChipType.VCN2K : ParseChipType(bytes[0]);
            // Bits 4 to 6 of byte 3 must equal 1, and an HD011 chip is never source.
            IsSrc = (ChipType != ChipType.HD011 && (((bytes[3] & 0x70) >> 4) == 0x01));
            Type = FirmwareType.Official;
        }

        public string VersionString => string.Format("{0:X}{1:X}{2:X}.{3:X}", Version.Major, Version.Minor, Version.Patch, Target);

        public override string ToString()
        {
            return string.Format("{0} ({1})", VersionString, ChipType);
        }

        public bool IsVcn2k(FirmwareVersion version)
        {
            return version.Major == 49 && version.Minor == 3 && version.Patch == 3;
        }

        static ChipType ParseChipType(byte code)
        {
            return ProductCodes.ParseChipGen1((byte)(code >> 4));
        }
    }
}
