/*
 * Parses a variable-sized unit description leaf: byte 0 is a version, byte 1 a device type and
 * byte 2 a chip count, followed by one record per chip. Each chip record holds a 16-bit subsystem
 * ID, a chip type byte, a counted list of ports and a counted list of T-group entries. All of
 * these are read in order from one shared ByteReader, so the three parse methods must run in
 * exactly that sequence. DeviceType and UnitType read only the header, while Chips reparses the
 * whole payload on every access.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class MacUnitLeaf : Leaf
    {
        private const int SizeOfChipInfo = 3;
        /// <summary>
        /// Mask that keeps the low three bits of the device type byte.
        /// </summary>
        private const byte B00000111 = 7;

        public bool LocalMonitoringEnabled { get; set; }

        public MacUnitLeaf()
            : base(LeafAddresses.MacUnit, 500)
        {
        }

        protected override bool IsDynamicSize => true;

        /// <summary>
        /// Return TeuType of unit. Defined in 'Internal Specification - Control Protocol between Master Unit and Slave Unit'
        /// </summary>
        public byte DeviceType
        {
            get
            {
                CheckIsValid();
                return Data[1];
            }
        }

        public UnitType UnitType
        {
            get
            {
                // Only the low three bits count: a device type of 0x09 masks to 1 and gives RX,
                // while masked values 4 to 7 give NotAvailable.
                switch (DeviceType & B00000111)
                {
                    case 0: return UnitType.TX;
                    case 1: return UnitType.RX;
                    case 2: return UnitType.CAM;
                    case 3: return UnitType.IPG;
                }
                return UnitType.NotAvailable;
            }
        }

        public List<MacUnitLeafChipData> Chips
        {
            get
            {
                CheckIsValid();
                // Works on a copy of Data, so parsing never touches the leaf's own buffer.
                return ParseChips(Data.ToArray());
            }
        }

        private List<MacUnitLeafChipData> ParseChips(byte[] data)
        {
            var reader = new ByteReader(data);

            reader.ReadByte();   //  byte 0 = version
            reader.ReadByte();   // byte 1 = device type
            var result = new List<MacUnitLeafChipData>();
            var chipsCount = reader.ReadByte(); // byte 2 = device chips count
            for (var i = 0; i < chipsCount; i++)
            {
                var unit = new MacUnitLeafChipData();
                     
                unit.SubsystemId = reader.ReadUInt16();
                unit.ChipType = reader.ReadByte();
                unit.Ports = ParsePorts(reader);
                unit.TGroups = ParseTGroups(reader);
                result.Add(unit);
            }

            return result;
        }

        private List<ChipPortInfo> ParsePorts(ByteReader reader)
        {
            var result = new List<ChipPortInfo>();
            var portsInfoCount = reader.ReadByte();
            for (var i = 0; i < portsInfoCount; i++)
            {
                var port = reader.ReadUInt16();
                // The third byte of each three-byte port entry is skipped, and every port is
                // reported as copper.
                reader.ReadByte();

                var chipPortInfo = new ChipPortInfo(port, LinkType.Copper);
                result.Add(chipPortInfo);
            } 
            return result;
        }
        
        private List<TGroupInfo> ParseTGroups(ByteReader reader)
        {
            var result = new List<TGroupInfo>();
            var tGroupInfoCount = reader.ReadByte();
            for (var i = 0; i < tGroupInfoCount; i++)
            {
                var tGroupId = reader.ReadUInt16();
                var tGroupAdaptersBitmap = reader.ReadUInt32();

                var info = new TGroupInfo(tGroupId, new TAdaptorBitmap(Firmware, tGroupAdaptersBitmap));
                // T-groups whose adaptor bitmap is empty are dropped, so the returned list can be
                // shorter than the count byte.
                if (!info.TAdaptorBitmap.IsEmpty)
                {
                    result.Add(info);
                }
            }
            return result;
        }
    }
}
