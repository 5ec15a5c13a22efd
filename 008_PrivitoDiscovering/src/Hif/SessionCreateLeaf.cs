/*
 * Encodes a session between two partners into Data, with a layout chosen by the firmware. Extended
 * firmware gets each partner's MAC, a 16-bit TGroup and an adaptor bitmap. Older Mustang firmware
 * gets only an 8-bit TGroup and the bitmap per partner. Both layouts end in 12 zero bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SessionCreateLeaf : Leaf
    {
        public SessionCreateLeaf(ISessionPartner partner1, ISessionPartner partner2, IFirmware firmware)
            : this(
                partner1.Mac, partner1.TGroup, partner1.TAdaptor,
                partner2.Mac, partner2.TGroup, partner2.TAdaptor, firmware)
        {
        }

        public SessionCreateLeaf(MacAddress mac1, UInt16 tgroup1, TAdaptorType type1,
            MacAddress mac2, UInt16 tgroup2, TAdaptorType type2, IFirmware firmware)
            : base((LeafAddress)LeafAddresses.SessionCreate)
        {
            // Firmware must be set before IsExtended runs, because the layout choice reads its
            // family and version.
            Firmware = firmware ?? throw new ArgumentNullException("firmware");

            if (IsExtended())
            {
                // BitConverter yields host byte order; reversing it makes the value big-endian on
                // little-endian hosts, so TGroup 0x0102 is sent as 01 02.
                var tgroup1Bytes = BitConverter.GetBytes(tgroup1).Reverse();
                var type1Value = new TAdaptorBitmap(Firmware, type1).Value;
                var type1Bytes = BitConverter.GetBytes(type1Value).Reverse();

                var tgroup2Bytes = BitConverter.GetBytes(tgroup2).Reverse();
                var type2Value = new TAdaptorBitmap(Firmware, type2).Value;
                var type2Bytes = BitConverter.GetBytes(type2Value).Reverse();

                var data = new List<byte>();
                data.AddRange(mac1.Bytes);
                data.AddRange(tgroup1Bytes);
                data.AddRange(type1Bytes);
                data.AddRange(mac2.Bytes);
                data.AddRange(tgroup2Bytes);
                data.AddRange(type2Bytes);
                data.AddRange(new byte[12]);

                Data = data.ToArray();
            }
            else
            {
                // Only the low byte of each TGroup fits the short layout, so 0x0105 is sent as
                // 0x05.
                var tgroup1Byte = (byte)(tgroup1 & 0xFF);
                var tgroup2Byte = (byte)(tgroup2 & 0xFF);

                var type1Value = new TAdaptorBitmap(Firmware, type1).Value;
                var type1Bytes = BitConverter.GetBytes(type1Value).Reverse();

                var type2Value = new TAdaptorBitmap(Firmware, type2).Value;
                var type2Bytes = BitConverter.GetBytes(type2Value).Reverse();

                var data = new List<byte>();
                data.Add(tgroup1Byte);
                data.AddRange(type1Bytes);
                data.Add(tgroup2Byte);
                data.AddRange(type2Bytes);
                data.AddRange(new byte[12]);

                Data = data.ToArray();
            }
        }

        protected override bool IsFirmwareSpecific
        {
            get
            {
                return true;
            }
        }

        private bool IsExtended()
        {
            // Only Mustang below 6.0.10 uses the short layout; every other family is extended at
            // any version.
            if (Firmware.Family == ChipFamily.Mustang && Firmware.Version < FirmwareVersion.FW_6_0_10)
            {
                return false;
            }

            return true;
        }
    }
}
