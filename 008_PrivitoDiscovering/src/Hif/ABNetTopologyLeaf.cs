/*
 * Reads an AB-Net topology leaf, a byte buffer that gives this chip's subsystem address and then,
 * for each port, its link type, lock status and neighbor address. Both public properties check
 * validity and then parse Data from offset 0 with a fresh ByteReader on every access. Each read
 * therefore reflects the current Data, and Neighbors returns a new list each time. Addresses carry
 * only a one-byte subsystem id.
 */
using Privito.Abstractions;
using Privito.Communication;
using Privito.Common.Bytes;
using Privito.Regs.Hif;
using System;
using System.Collections.Generic;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class ABNetTopologyLeaf : Leaf
    {
        #region NeighborData
        public class NeighborData
        {
            public byte PortID { get; set; }
            public LinkType PortType { get; set; }
            public LinkStatus PortStatus { get; set; }
            public VcpNetworkAddress Address { get; set; }

            public NeighborData() { }

            public NeighborData(byte id, LinkType type, LinkStatus status, VcpNetworkAddress address)
            {
                PortID = id;
                PortType = type;
                PortStatus = status;
                Address = address;
            }

            /// <summary>
            /// Accepts subsystem ids 2 through 254 inclusive; 0, 1, 255 and anything larger count
            /// as no neighbor.
            /// </summary>
            public static bool IsAddressValid(ushort address)
            {
                return address > 1 && address < 255;
            }
        }
        #endregion NeighborData

        public ABNetTopologyLeaf() : base(LeafAddresses.ABNetTopology) { }

        protected override bool IsDynamicSize => true;

        protected override bool IsFirmwareSpecific => true;

        /// <summary>
        /// The default size matches the layout read below, which is two header bytes plus three
        /// bytes per port: 5 bytes covers one port on VA1080, and 8 bytes covers two ports
        /// otherwise.
        /// </summary>
        protected override ushort DefaultSize => Firmware.Family == Abstractions.ChipFamily.VA1080
            ? (ushort)5
            : (ushort)8;

        public VcpNetworkAddress ChipAddress { 
            get { 
                CheckIsValid();
                var dataReader = new ByteReader(Data);
                return ReadAddress(dataReader);
            } 
        }

        public List<NeighborData> Neighbors
        {
            get
            {
                CheckIsValid();

                var neighbors = new List<NeighborData>();

                var dataReader = new ByteReader(Data);

                dataReader.ReadByte(); //unused ChipAddress
                // Byte 0 is the chip address and byte 1 the port count, followed by three bytes
                // per port; with a count of 2, port 0 uses bytes 2-4 and port 1 uses bytes 5-7.
                var nPorts = dataReader.ReadByte();
                for (byte i = 0; i < nPorts; ++i)
                {
                    // The port id is the record's position rather than a value read from Data, so
                    // dropping invalid neighbors leaves gaps in the ids.
                    byte id = i;
                    var type = ReadPortType(dataReader);
                    var status = ReadPortStatus(dataReader);
                    var address = ReadAddress(dataReader);

                    if (NeighborData.IsAddressValid(address.SubsystemId)) //neighbor is valid
                        neighbors.Add(new NeighborData(id, type, status, address));
                }

                return neighbors;
            }
        }


        private LinkType ReadPortType(ByteReader reader)
        {
            var type = reader.ReadByte();
            switch (type)
            {
                case 0:
                    return LinkType.Unknown;
                case 1:
                    return LinkType.Coax;
                case 2:
                    return LinkType.Fiber;
                default:
                    // A type byte above 2 throws, which aborts the whole Neighbors read instead of
                    // skipping that one port.
                    throw new Exception($"Unknown port type: {type}.");
            }
        }

        private LinkStatus ReadPortStatus(ByteReader reader)
        {
            var status = reader.ReadByte();
            // Only 1 maps to Unlocked; every other byte is reported as Unknown.
            return status == 1 ? LinkStatus.Unlocked : LinkStatus.Unknown;
        }

        private VcpNetworkAddress ReadAddress(ByteReader reader)
        {
            // Only one byte is consumed, and the returned address keeps zero MAC bytes and a Cid
            // of 0.
            var mac = new byte[6];
            ushort Cid = 0;
            byte subSystemID = reader.ReadByte();
            return new VcpNetworkAddress(new MacAddress(mac), Cid, subSystemID);
        }
    }
}
