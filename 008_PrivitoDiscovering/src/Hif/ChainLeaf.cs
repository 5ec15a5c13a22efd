/*
 * Decodes the chain leaf into a list of devices, each with its transport group bitmaps, plus a
 * manager MAC and port ID on extended layouts. LocalFirmware selects the layout and must be set
 * before any property is read, since IsExtended dereferences it. ChainLeafDeviceData holds one
 * parsed device and derives its UnitType from the raw device type byte.
 */
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.Utils;
using Privito.Leaves;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Discovering.Hif
{
    public class ChainLeaf : Leaf
    {
        public ChainLeaf() : base(LeafAddresses.Chain, 500) { }

        public IFirmware LocalFirmware { get; set; }

        protected override bool IsDynamicSize => true;
        /// <summary>
        /// The extended layout applies to Va60xx from FW_6_0_10 onward and to every Va3xxx version.
        /// It places a header before the entry count.
        /// </summary>
        private bool IsExtended =>
            (LocalFirmware.Family == ChipFamily.Va60xx &&
             LocalFirmware.Version >= FirmwareVersion.FW_6_0_10) ||
            LocalFirmware.Family == ChipFamily.Va3xxx;

        public MacAddress ManagerMac
        {
            get
            {
                CheckIsValid();
                // On the non-extended layout, ManagerMac is MacAddress.Empty and PortID is 0.
                return IsExtended ? new MacAddress(Data.Skip(1).Take(6).ToArray()) : MacAddress.Empty;
            }
        }

        public byte PortID
        {
            get
            {
                CheckIsValid();
                return IsExtended ? Data[8] : (byte)0;
            }
        }

        public List<ChainLeafDeviceData> Devices
        {
            get
            {
                CheckIsValid();
                return ParseDevices(Data);
            }
        }

        private List<ChainLeafDeviceData> ParseDevices(byte[] data)
        {
            var devices = new List<ChainLeafDeviceData>();
            var reader = new ByteReader(data);

            // tpgId stays 0 on the non-extended layout, so group IDs then equal the index byte.
            ushort tpgId = 0;
            if (IsExtended)
            {
                // The extended header is one byte, six MAC bytes and then a UInt16 tpgId; all must
                // be consumed before the entry count.
                reader.ReadByte();
                reader.ReadBytes(6);
                tpgId = reader.ReadUInt16();
            }

            byte entries = reader.ReadByte();
            // Each entry is a UInt16 subsystem ID, a unit type byte and a group count, followed by
            // 5 bytes per group (index byte plus UInt32 bitmap).
            for (int i = 0; i < entries; i++)
            {
                ushort subsystemId = reader.ReadUInt16();
                byte unitType = reader.ReadByte();
                byte tgroupsCount = reader.ReadByte(); // = number of tgroups

                List<TGroupInfo> tGroups = new List<TGroupInfo>();
                foreach (int indexT in Enumerable.Range(0, tgroupsCount))
                {
                    byte index2 = reader.ReadByte();
                    uint tAdaptorBitmap = reader.ReadUInt32();
                    var tGroup = new TGroupInfo
                    {
                        Id = (ushort)((tpgId << 6) | index2),
                        TAdaptorBitmap = new TAdaptorBitmap(tAdaptorBitmap),
                    };
                    // we are skipping empty bitmaps
                    if (!tGroup.TAdaptorBitmap.IsEmpty)
                        tGroups.Add(tGroup);
                }

                // ChainNumber, Mac and TpgId are left unset. Each device gets LocalFirmware, which
                // UnitType consults.
                var chainLeafDeviceData = new ChainLeafDeviceData
                {
                    SubsystemId = subsystemId,
                    DeviceType = unitType,
                    TGroups = tGroups,
                    Firmware = LocalFirmware
                };

                devices.Add(chainLeafDeviceData);
            }
            return devices;
        }
    }

    public class ChainLeafDeviceData
    {
        public byte ChainNumber { get; set; }
        public MacAddress Mac { get; set; }
        public ushort TpgId { get; set; }
        public ushort SubsystemId { get; set; }
        public byte DeviceType { get; set; }
        public IFirmware Firmware { get; set; }
        /// <summary>
        /// Mask that keeps the low three bits of DeviceType.
        /// </summary>
        private const byte B00000111 = 0x7;
        public UnitType UnitType
        {
            get
            {
                // The device responded with a VA7XXX firmware, but the link is gen1 (handle the FW/HW mismatch)
                if (Firmware?.Family == ChipFamily.Va60xx && Firmware?.Version == FirmwareVersion.FW_5_1_5)
                {
                    // On Va60xx at exactly FW_5_1_5 only codes 8 and 10 are recognised. Code 10
                    // reads as Remote here but as Chip under the general rule (10 & 7 = 2).
                    switch (DeviceType)
                    {
                        case 8: return UnitType.Chip;
                        case 10: return UnitType.Remote;
                        default: return UnitType.Unknown;
                    }
                }
                // The general rule reads the low three bits: 0 Local, 1 Remote, 2 Chip, anything
                // else Unknown. Code 8 gives Local.
                switch (DeviceType & B00000111)
                {
                    case 0: return UnitType.Local;
                    case 1: return UnitType.Remote;
                    case 2: return UnitType.Chip;
                    default: return UnitType.Unknown;
                }
            }
        }

        public ChainLeafDeviceData() { }
        /// <summary>
        /// Defaults to an empty list, so a device built without groups can be enumerated without a
        /// null check.
        /// </summary>
        public List<TGroupInfo> TGroups { get; set; } = new List<TGroupInfo>();
    }
}
