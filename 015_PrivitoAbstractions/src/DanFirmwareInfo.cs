/*
 * Builds Dan firmware info either from bytes through Deserialize or from a version plus side and
 * bank. The shorter numeric constructor chains with revision 0.
 */
using System;
using Privito.Common;

namespace Privito.Abstractions
{
    public class DanFirmwareInfo : FirmwareInfo
    {
        public DanFirmwareInfo()
        {
        }

        public DanFirmwareInfo(string data) : this(HexString.ToBytes(data, ""))
        {
        }

        public DanFirmwareInfo(byte[] data)
        {
            Deserialize(data);
        }

        public DanFirmwareInfo(byte major, byte minor, byte patch, ChipSide side, byte bank) : this(major, minor, patch, 0, side, bank)
        {
        }

        public DanFirmwareInfo(byte major, byte minor, byte patch, byte revision, ChipSide side, byte bank) : this(new FirmwareVersion(major, minor, patch, revision), side, bank)
        {
        }

        public DanFirmwareInfo(FirmwareVersion version, ChipSide side, byte bank)
        {
            Version = version;
            IsSrc = side == ChipSide.TX;
            // Banks 3 and 4 both count as full, but only bank 4 sets IsUsbD. A TX side marks the
            // firmware as source.
            IsFull = bank == 3 || bank == 4;
            IsUsbD = bank == 4;
        }

        public override ChipFamily Family => ChipFamily.Dan;
    }
}
