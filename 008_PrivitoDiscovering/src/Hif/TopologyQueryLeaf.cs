/*
 * Parses a dynamic-size, firmware-specific topology record whose default size is 5 on Lynx and
 * FpgaLynx chips and 8 on other chips. Neighbors walks Data with one ByteReader: a mode byte, a
 * port count, then three bytes per port read by ReadPortType, ReadPortStatus and ReadAddress, in
 * that order. Only ports whose subsystem id passes NeighborData.IsAddressValid are kept.
 * ChipAddress starts its own reader, so it takes the subsystem id from Data[0].
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class TopologyQueryLeaf : Leaf
    {
        public TopologyQueryLeaf()
            : base(LeafAddresses.TopologyQuery)
        { }

        protected override Boolean IsDynamicSize
        {
            get { return true; }
        }

        protected override Boolean IsFirmwareSpecific
        {
            get { return true; }
        }

        protected override UInt16 DefaultSize
        {
            get
            {
                return Firmware.Family.In(ChipFamily.Lynx, ChipFamily.FpgaLynx) ? (UInt16)5 : (UInt16)8;
            }
        }

        public VcpNetworkAddress ChipAddress
        {
            get
            {
                CheckIsValid();

                var reader = new ByteReader(Data);
                return ReadAddress(reader);
            }
        }

        public List<NeighborData> Neighbors
        {
            get
            {
                CheckIsValid();

                var neighbors = new List<NeighborData>();
                var reader = new ByteReader(Data);

                Byte mode = reader.ReadByte();
                Byte portCount = reader.ReadByte();

                // Port ids are loop indexes, not bytes from the record. Example: bytes 0, 2, then
                // 1, 1, 5 and 0, 0, 1 give one neighbor: port 0, HDBT, linked, subsystem 5. Port 1
                // has subsystem 1 and is dropped.
                for (byte i = 0; i < portCount; i++)
                {
                    Byte portId = i;
                    LinkType portType = ReadPortType(reader);
                    LinkStatus portStatus = ReadPortStatus(reader);
                    VcpNetworkAddress address = ReadAddress(reader);

                    if (NeighborData.IsAddressValid(address.SubsystemId))
                        neighbors.Add(new NeighborData(portId, portType, portStatus, address));
                }

                return neighbors;
            }
        }

        /// <summary>
        /// Maps 0, 1 and 2 to None, HDBT and Lan. Any other type byte throws, which aborts the
        /// whole Neighbors parse.
        /// </summary>
        private LinkType ReadPortType(ByteReader reader)
        {
            Byte type = reader.ReadByte();

            if (type == 0)
                return LinkType.None;

            if (type == 1)
                return LinkType.HDBT;

            if (type == 2)
                return LinkType.Lan;

            throw new Exception(String.Format("Unknown port type: {0}.", type));
        }

        /// <summary>
        /// Only 1 means Linked; every other status code, known or not, maps to NotLinked.
        /// </summary>
        private LinkStatus ReadPortStatus(ByteReader reader)
        {
            Byte status = reader.ReadByte();

            if (status == 1)
                return LinkStatus.Linked;

            return LinkStatus.NotLinked;
        }

        /// <summary>
        /// Consumes exactly one byte, the subsystem id. The MAC and FPGA id given to
        /// VcpNetworkAddress are not taken from the record.
        /// </summary>
        private VcpNetworkAddress ReadAddress(ByteReader reader)
        {
            byte[] mac = new byte[6];
            ushort fpgaId = 0;

            Byte subsystemId = reader.ReadByte();

            return new VcpNetworkAddress(new MacAddress(mac), fpgaId, subsystemId);
        }

        public class NeighborData
        {
            public Byte PortID { get; set; }

            public LinkType PortType { get; set; }

            public LinkStatus PortStatus { get; set; }

            public VcpNetworkAddress Address { get; set; }

            public NeighborData()
            {

            }

            public NeighborData(Byte id, LinkType type, LinkStatus status, VcpNetworkAddress address)
            {
                PortID = id;
                PortType = type;
                PortStatus = status;
                Address = address;
            }

            /// <summary>
            /// Accepts only values 2 through 254; 0, 1, and 255 or above are rejected.
            /// </summary>
            public static Boolean IsAddressValid(UInt16 address)
            {
                return address > 1 && address < 255;
            }
        }
    }
}
