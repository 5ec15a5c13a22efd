using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.Vcp;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    /// <summary>
    /// Variable-length leaf, up to 500 bytes, listing devices in the chain; its layout depends on
    /// the version in byte 0.
    /// </summary>
    public class MacChainLeaf : Leaf
    {
        public MacChainLeaf()
            : base(LeafAddresses.MacChain, 500)
        {
        }

        protected override bool IsDynamicSize => true;

        /// <summary>
        /// Reads byte 0 without CheckIsValid, so it throws if Data is empty or not yet read.
        /// </summary>
        public byte ResponseVersion => Data[0];

        public bool IsMacBased
        {
            get
            {
                var c = ResponseVersion;
                // Version 1 is the only supported layout not counted as MAC-based.
                return c is 2 or 3 or 4 or 5 or 6;
            }
        }

        /// <summary>
        /// Fixed offset 9 without validation; it only fits layouts that have at least ten bytes.
        /// </summary>
        public byte PortID => Data[9];

        public List<ChainLeafDeviceData> GetDevices()
        {
            CheckIsValid();
            var reader = new ByteReader(Data);
            // Reads byte 0 without consuming it, so each ParseVn starts at byte 0.
            var responseVersion = Data[0];
            switch (responseVersion)
            {
                case 1:
                    return ParseV1(reader);
                case 2:
                    return ParseV2(reader);
                case 3:
                    return ParseV3(reader);
                case 4:
                    return ParseV4(reader);
                case 5:
                    return ParseV5(reader);
                case 6:
                    return ParseV6(reader);
            }
            // Any version other than 1 to 6 is rejected with the raw bytes attached for diagnosis.
            throw new VcpParseException($"Unsupported response version {responseVersion:X2}", Data);
        }

        /// <summary>
        /// One calling device followed by per-unit records; every unit gets the caller's MAC.
        /// </summary>
        private List<ChainLeafDeviceData> ParseV1(ByteReader reader)
        {
            var result = new List<ChainLeafDeviceData>();
            // byte 0 is the response version
            reader.ReadByte();
            // bytes 1-6 are the device MAC address
            var mac = reader.ReadBytes(6);
            // bytes 7-8 are the device subsystem ID
            var subsystemId = reader.ReadUInt16();
            // Count byte comes after the caller's MAC and subsystem ID, at byte 9.
            var unitsCount = reader.ReadByte();
            for (var i = 0; i < unitsCount; i++)
            {
                // bytes [0, 1] are the MAC address of the unit
                var unitMac = reader.ReadUInt16();
                // byte [2] is the unit device type
                var unitType = reader.ReadByte();
                var tgGroupsCount = reader.ReadByte();
                var tDroupsInfo = new List<TGroupInfo>();
                foreach (var i1 in Enumerable.Range(0, tgGroupsCount))
                {
                    // byte [0] is the T-Group ID
                    var tGroup = reader.ReadByte();

                    // bytes [1, 4] are the T-Adaptors bitmap
                    var tAdaptorsBitmap = reader.ReadUInt32();

                    // The T-group ID puts the subsystem ID above a 6-bit group number, e.g.
                    // subsystem 3 and group 5 give 3 << 6 | 5 = 197.
                    var info = new TGroupInfo
                    {
                        Id = (ushort)(subsystemId << 6 | tGroup),
                        TAdaptorBitmap = new TAdaptorBitmap(Firmware, tAdaptorsBitmap)
                    };
                    // Groups with no adaptors set are left out of the result.
                    if (!info.TAdaptorBitmap.IsEmpty)
                    {
                        tDroupsInfo.Add(info);
                    }
                }

                var unit = new ChainLeafDeviceData
                {
                    Mac = new MacAddress(mac),
                    SubsystemId = unitMac,
                    DeviceType = unitType,
                    TGroups = tDroupsInfo
                };
                result.Add(unit);
            }
            return result;
        }

        /// <summary>
        /// Count byte, then for each device 6 MAC bytes and a 2-byte subsystem ID, 8 bytes per
        /// entry.
        /// </summary>
        private List<ChainLeafDeviceData> ParseV2(ByteReader reader)
        {
            var result = new List<ChainLeafDeviceData>();
            // byte 0 is the response version
            reader.ReadByte();
            // byte 1 is the number of MACs
            var macCount = reader.ReadByte();
            for (var i = 0; i < macCount; i++)
            {
                var mac = reader.ReadBytes<MacAddress>(6, x => new MacAddress(x));
                var subsystemId = reader.ReadUInt16();
                var unit = new ChainLeafDeviceData
                {
                    Mac = mac,
                    TpgId = 0, // Not available for Response Version 2. Leaving hardcoded.
                    SubsystemId = subsystemId // Added in response version 2
                };
                result.Add(unit);
            }
            return result;
        }

        /// <summary>
        /// The calling device comes first, then per-port groups of remote devices, all flattened
        /// into one list.
        /// </summary>
        private List<ChainLeafDeviceData> ParseV3(ByteReader reader)
        {
            var result = new List<ChainLeafDeviceData>();
            // byte 0 is the response version
            reader.ReadByte();
            // bytes [1, 6] are the MAC of the calling device
            var mac = reader.ReadBytes(6);
            // bytes [7, 8] is the Subsystem ID of the calling device
            var subsystemId = reader.ReadUInt16();
            var device = new ChainLeafDeviceData
            {
                Mac = new MacAddress(mac),
                SubsystemId = subsystemId
            };
            result.Add(device);
            // Each next-device block starts with a reserved byte, then its own device count.
            var nextDevicesCount = reader.ReadByte();
            for (var i = 0; i < nextDevicesCount; i++)
            {
                // reserved byte
                reader.ReadByte();
                var devicesInThisPortCount = reader.ReadByte();
                for (var j = 0; j < devicesInThisPortCount; j++)
                {
                    // bytes [0, 5] are the MAC address of the remote device
                    mac = reader.ReadBytes(6);
                    // bytes [6, 7] is the Subsystem ID of the remote device
                    subsystemId = reader.ReadUInt16();
                    device = new ChainLeafDeviceData
                    {
                        Mac = new MacAddress(mac),
                        SubsystemId = subsystemId
                    };
                    result.Add(device);
                }
            }
            return result;
        }

        /// <summary>
        /// Same 8-byte entry size as version 2, but the trailing two bytes are a T-PG value, not a
        /// subsystem ID.
        /// </summary>
        private List<ChainLeafDeviceData> ParseV4(ByteReader reader)
        {
            var result = new List<ChainLeafDeviceData>();
            // byte 0 is the response version
            reader.ReadByte();
            // byte 1 is the number of MACs
            var macCount = reader.ReadByte();
            for (var i = 0; i < macCount; i++)
            {
                // byte [2...7] is the Ethernet MAC address
                var mac = new MacAddress(reader.ReadBytes(6));
                // byte [8,9] is the number of T-PGs in this device
                var tPgId = reader.ReadUInt16();
                var unit = new ChainLeafDeviceData
                {
                    Mac = mac,
                    TpgId = tPgId
                };
                result.Add(unit);
            }
            return result;
        }

        /// <summary>
        /// Same layout as version 4; SubsystemId is set to 0 explicitly.
        /// </summary>
        private List<ChainLeafDeviceData> ParseV5(ByteReader reader)
        {
            var result = new List<ChainLeafDeviceData>();
            // byte 0 is the response version
            reader.ReadByte();
            // byte 1 is the number of MACs
            var macCount = reader.ReadByte();
            for (var i = 0; i < macCount; i++)
            {
                var mac = reader.ReadBytes<MacAddress>(6, x => new MacAddress(x));
                var tPgId = reader.ReadUInt16();
                var unit = new ChainLeafDeviceData
                {
                    Mac = mac,
                    TpgId = tPgId,
                    SubsystemId = 0
                };
                result.Add(unit);
            }
            return result;
        }

        /// <summary>
        /// Port count, then per port a MAC count and 8-byte entries; ChainNumber records the port
        /// index.
        /// </summary>
        private List<ChainLeafDeviceData> ParseV6(ByteReader reader)
        {
            var result = new List<ChainLeafDeviceData>();
            // byte 0 is the response version
            reader.ReadByte();
            // byte 1 is the number of Ports
            var numberOfPorts = reader.ReadByte();
            var skipFirstDevice = false;
            for (var j = 0; j < numberOfPorts; j++)
            {
                // byte 2 is the number of MACs
                var macCount = reader.ReadByte();
                // On every port after the first, the first entry repeats a device already listed,
                // so it is read and dropped.
                if (j > 0)
                {
                    skipFirstDevice = true;
                }
                for (var i = 0; i < macCount; i++)
                {
                    var mac = reader.ReadBytes<MacAddress>(6, x => new MacAddress(x));
                    var subsystemId = reader.ReadUInt16();
                    if (skipFirstDevice) // skipping the first device since the info has already been received
                    {
                        skipFirstDevice = false;
                        // Entry bytes are read before skipping, so the reader stays aligned on the
                        // next entry.
                        continue;
                    }
                    var unit = new ChainLeafDeviceData
                    {
                        ChainNumber = (byte)j,
                        Mac = mac,
                        TpgId = 0,
                        SubsystemId = subsystemId
                    };
                    result.Add(unit);
                }
            }
            return result;
        }
    }
}
