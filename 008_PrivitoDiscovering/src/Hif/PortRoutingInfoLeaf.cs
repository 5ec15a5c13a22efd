/*
 * Decodes the routing reply for one port. The port number is sent as a one-byte parameter, and the
 * getters read the returned Data on demand. Data[0] holds the port type, or 0xFF when the port is
 * disabled, Data[1] the role and Data[2] a rate code. From offset 5 come a counted list of
 * external devices and then a counted list of TGroups. Each getter builds its own reader over
 * Data, so nothing is cached.
 */
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class PortRoutingInfoLeaf : Leaf
    {
        /// <summary>
        /// Port 0 is the parameter until Init is called with another port.
        /// </summary>
        public PortRoutingInfoLeaf()
            : base((LeafAddress)LeafAddresses.PortRoutingInfo, 255)
        {
            Init(0);
        }

        public void Init(byte port)
        {
            Parameter = new byte[] { port };
        }

        public void Init(byte port, IFirmware firmware)
        {
            Parameter = new byte[] { port };
        }

        protected override bool IsDynamicSize
        {
            get { return true; }
        }

        protected override bool IsFirmwareSpecific
        {
            get
            {
                return true;
            }
        }

        public ushort[] ExternalDevices 
        {
            get
            {
                CheckIsValid();

                var reader = new ByteReader(Data);
                // Skips the five fixed bytes, because the device count sits at offset 5.
                reader.ReadBytes(5);
                var devCount = reader.ReadByte();
                // Each entry is one byte widened to ushort: Data 01 01 02 00 00 02 0A 0B 01 07
                // gives devices {10, 11}.
                var devices = reader.ReadBytes(devCount).Select (x => (ushort)x).ToArray ();
                return devices;
            }
        }

        public uint[] ExternalTGroups    
        {
            get
            {
                var reader = new ByteReader(Data);
                reader.ReadBytes(5);
                var devCount = reader.ReadByte();
                // The device list is skipped by its own count to reach the TGroup count; in the
                // example above this leaves 01 07, which gives TGroups {7}.
                reader.ReadBytes(devCount);
                var tgSize = reader.ReadByte();
                var tgroups = reader.ReadBytes(tgSize).Select (x => (uint)x).ToArray ();
                return tgroups;
            }
        }

        public bool IsPortDisabled
        {
            get
            {
                CheckIsValid();

                return Data[0] == 0xff;
            }
        }

        public LinkType? PortType
        {
            get
            {
                CheckIsValid();

                if (IsPortDisabled)
                    return null;

                switch(Data[0]) {
                    case 0x00:	return LinkType.DisplayPort;
                    case 0x01:	return LinkType.HDMI;
                    case 0x02:	return LinkType.MHL;
                    default:
                        return null;
                }
            }
        }

        public LinkRole PortRole
        {
            get
            {
                CheckIsValid();

                switch (Data[1])
                {
                    case 0x0:
                        return LinkRole.Source;

                    case 0x1:
                        return LinkRole.Sink;
                    
                    // A role byte other than 0 or 1 reads as Disabled instead of failing.
                    default:
                        return LinkRole.Disabled;
                }
            }
        }

        public LinkRate VA6KProAvi_LinkRate
        {
            get
            {
                CheckIsValid();

                var value = LinkRate.DP162;

                // Only VA6000 decodes the rate byte here, where code 2 gives DP540; any other code
                // or family gives DP162.
                if (Firmware.Family == ChipFamily.VA6000)
                {
                    switch (Data[2])
                    {
                        case 0x2:
                            value = LinkRate.DP540;
                            break;
                        default:
                            value = LinkRate.DP162;
                            break;
                    }
                }

                return value;
            }
        }

        public SymbolRate SymbolRate
        {
            get
            {
                CheckIsValid();

                // Reads the same Data[2] byte with its own table, so code 2 means DP324 here;
                // codes 0x7 and 0x15 repeat the results of 0x2 and 0x3.
                switch (Data[2])
                {
                    case 0x0:
                        return SymbolRate.DP270;
                    case 0x1:
                        return SymbolRate.DP540;
                    case 0x2:
                        return SymbolRate.DP324;
                    case 0x3:
                        return SymbolRate.DP216;
                    case 0x4:
                        return SymbolRate.DP162;
                    case 0x7:
                        return SymbolRate.DP324;
                    case 0x15:
                        return SymbolRate.DP216;
                    default:
                        return SymbolRate.Unknown;
                }
            }
        }
    }
}
