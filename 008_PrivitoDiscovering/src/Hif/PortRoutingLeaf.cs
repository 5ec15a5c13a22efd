/*
 * Reads a routing leaf for one port, chosen by the single-byte parameter that Init sets (port 0 by
 * default). The first five bytes describe the port itself: byte 0 is its link type, or 0xFF when
 * the port is disabled, and byte 1 is its role. Byte 2 is a rate code, read both as SymbolRate
 * and, on VA6KProAVI, as LinkRate. After these come a counted list of external device bytes and
 * then a counted list of T-group bytes, which the array properties walk in order.
 */
using System.Linq;
using Privito.Regs.Hif;
using Privito.Common.Bytes;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class PortRoutingLeaf : Leaf
    {

        public PortRoutingLeaf() : base(LeafAddresses.PortRouting, 255)
        {
            // The constructor preselects port 0, so a leaf that is read without a call to Init
            // targets that port.
            Init(0);
        }

        public void Init(byte port)
        {
            Parameter = new byte[] { port };
        }


        /// <summary>
        /// Stores the same one-byte parameter as Init(port); the firmware argument is not read
        /// here.
        /// </summary>
        public void Init(byte port, IFirmware firmware)
        {
            Parameter = new byte[] { port };
        }

        protected override bool IsDynamicSize => true;

        protected override bool IsFirmwareSpecific => true;


        public ushort[] ExternalDevices
        {
            get
            {
                CheckIsValid();
                var dataReader = new ByteReader(Data);
                dataReader.ReadBytes(5); // Skip the VA routing table
                var nExternalDevice = dataReader.ReadByte();
                // Byte 5 is the device count, and that many bytes follow it. For example, if bytes
                // 5-7 are 2, 10 and 11, the result is {10, 11}, with each byte widened to ushort.
                return dataReader.ReadBytes(nExternalDevice).Select(x => (ushort)x).ToArray();
            }
        }

        public uint[] ExternalTGroups
        {
            get
            {
                var dataReader = new ByteReader(Data);
                dataReader.ReadBytes(5); // Skip the VA routing table
                var nExternalDevice = dataReader.ReadByte();
                // The device list must be skipped to reach the T-group count. In the example
                // above, byte 8 holds that count and the ids start at byte 9, each widened to
                // uint.
                dataReader.ReadBytes(nExternalDevice);
                var nTGroup = dataReader.ReadByte();
                return dataReader.ReadBytes(nTGroup).Select(x => (uint)x).ToArray();
            }
        }

        public bool IsPortDisabled
        {
            get
            {
                CheckIsValid();
                return Data[0] == 0xFF;
            }
        }

        public LinkType? PortType
        {
            get
            {
                CheckIsValid();

                // The disabled check comes first, so 0xFF yields null instead of reaching the
                // switch; any other code above 2 also yields null.
                if (IsPortDisabled)
                {
                    return null;
                }

                switch (Data[0])
                {
                    case 0: return LinkType.Unknown;
                    case 1: return LinkType.Coax;
                    case 2: return LinkType.Fiber;
                    default: return null;
                }

            }
        }



        public LinkRole PortRole
        {
            get
            {
                CheckIsValid();
                // Only 0 and 1 are roles; any other byte gives Unknown rather than throwing.
                switch (Data[1])
                {
                    case 0:
                        return LinkRole.Master;
                    case 1:
                        return LinkRole.Slave;
                    default:
                        return LinkRole.Unknown;
                }
            }
        }

        public LinkRate VA6KProAvi_LinkRate
        {
            get
            {
                CheckIsValid();
                LinkRate linkRate = LinkRate.Unknown;

                // Other families always get Unknown; on VA6KProAVI only code 2 gives QuadLinkData.
                if (Firmware.Family == ChipFamily.VA6KProAVI)
                {
                    if (Data[2] == 2)
                    {
                        linkRate = LinkRate.QuadLinkData;
                    }
                    else
                    {
                        linkRate = LinkRate.Unknown;
                    }
                }
                return linkRate;
            }
        }

        public SymbolRate SymbolRate
        {
            get
            {
                CheckIsValid();
                // Codes 2 and 7 both mean Pixel24_2bit, and codes 3 and 21 both mean Pixel20_8bit;
                // 5, 6 and any other unlisted code give NotSupported.
                switch (Data[2])
                {
                    case 0:
                        return SymbolRate.Pixel30bit;
                    case 1:
                        return SymbolRate.Pixel36bit;
                    case 2:
                        return SymbolRate.Pixel24_2bit;
                    case 3:
                        return SymbolRate.Pixel20_8bit;
                    case 4:
                        return SymbolRate.Pixel18bit;
                    case 7:
                        return SymbolRate.Pixel24_2bit;
                    case 21:
                        return SymbolRate.Pixel20_8bit;
                    default:
                        return SymbolRate.NotSupported;
                }
            }
        }
    }
}
