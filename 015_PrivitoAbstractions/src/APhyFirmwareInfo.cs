/*
 * Describes the firmware of an APhy chip family. Every constructor ends in one of two that reject
 * non-APhy families. It then either stores a given version or fills its fields by deserializing
 * raw bytes, which may arrive as a hex string. Deserialize runs the base parsing first and, for an
 * 8-byte buffer only, also reads the software-protocol flag. ToString renders the version with an
 * optional revision and a debug/release suffix.
 */
using System;
using Privito.Common;

namespace Privito.Abstractions
{
    public class APhyFirmwareInfo : FirmwareInfo
    {
        private readonly ChipFamily _family;

        public override ChipFamily Family { get => _family; }

        public override bool IsSwProtocol { get; set; }

        public bool IsLoadedFromRom { get; set; }

        /// <summary>
        /// Chains to the version constructor, so the family check still runs.
        /// </summary>
        public APhyFirmwareInfo(ChipFamily family) : this(family, FirmwareVersion.Empty)
        {
            
        }

        public APhyFirmwareInfo(ChipFamily family, byte major, byte minor, byte patch) : this(family, new FirmwareVersion(major, minor, patch))
        {
        }

        public APhyFirmwareInfo(ChipFamily family, FirmwareVersion version)
        {
            if (!family.IsAPhy())
                throw new ArgumentException($"APhy family expected. Actual: {family}");

            _family = family;
            Version = version;
        }

        /// <summary>
        /// The text is turned into bytes by HexString.ToBytes, then handled by the byte-array
        /// constructor, including its family check.
        /// </summary>
        public APhyFirmwareInfo(ChipFamily family, string data)
            : this(family, HexString.ToBytes(data, "")) { }

        public APhyFirmwareInfo(ChipFamily family, byte[] data)
        {
            if (!family.IsAPhy())
                throw new ArgumentException($"APhy family expected. Actual: {family}");

            _family = family;
            Deserialize(data);
        }

        public override void Deserialize(byte[] bytes)
        {
            base.Deserialize(bytes);
            // Buffers of any other length leave IsSwProtocol as it was after base.Deserialize.
            if (bytes.Length == 8)
            {
                // Reads the lowest bit of the eighth byte: 0x03 gives true, 0x02 gives false.
                IsSwProtocol = Convert.ToBoolean(bytes[7] & 1);
            }
        }

        public override string ToString()
        {
            // For example, 1.2.3 with revision 0 and IsDebug false prints "1.2.3-R", and revision
            // 4 with IsDebug true prints "1.2.3.R4-D".
            return $"{Version.Major}.{Version.Minor}.{Version.Patch}{(Version.Revision>0 ? ".R"+ Version.Revision.ToString() : "")}-{(IsDebug ? "D" : "R")}";
        }
    }
}
