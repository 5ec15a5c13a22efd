/*
 * Decodes the USB 3 device tree. Data[1] holds the device count, and each device is a 24-byte
 * block from offset 2, copied into Usb3Data. The hub flag is byte 0 and a 32-bit route string sits
 * at byte 12. ReadRouteString splits that route into the parent's route and the port on the
 * parent.
 */
using System;
using System.Collections.Generic;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class Usb3DevicesTreeLeaf : Leaf
    {
        public Usb3DevicesTreeLeaf()
            : base(LeafAddresses.Usb3DevicesTree, 514)
        { }

        protected override Boolean IsDynamicSize
        {
            get { return true; }
        }

        public List<UsbDeviceInfo> ParseDevices()
        {
            CheckIsValid();

            var list = new List<UsbDeviceInfo>();
            Byte devicesCount = Data[1];

            for (int i = 0; i < devicesCount; i++)
            {
                UsbDeviceInfo info = new UsbDeviceInfo();
                info.Usb3Data = new byte[24];
                // Device i starts at 2 + 24*i. Array.Copy throws if Data is shorter than that
                // block.
                Array.Copy(Data, 2 + 24 * i, info.Usb3Data, 0, 24);
                var reader = new ByteReader(info.Usb3Data);

                info.IsHub = reader.ReadByte() == 1;
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadBytes(2);
                reader.ReadBytes(2);
                reader.ReadByte();
                ReadRouteString(reader, info);
                reader.ReadBytes(8);

                list.Add(info);
            }

            return list;
        }

        /// <summary>
        /// Stores the full route as Address. The loop then strips nibbles from the low end until
        /// one is left: that highest nibble is the parent port, and the lower nibbles, kept in
        /// place, are the parent route. Example: 0x321 gives parent 0x21 and port 3; 0x5 gives
        /// parent 0 and port 5; 0 gives 0 and 0.
        /// </summary>
        private void ReadRouteString(ByteReader reader, UsbDeviceInfo device)
        {
            UInt32 route = reader.ReadUInt32();
            device.Address = route;

            UInt32 index = 0;
            UInt32 routeChildElement = 0;
            UInt32 parentPort = 0;
            UInt32 routeParent = 0;

            while (true)
            {
                routeChildElement = route & 0x0F;

                if ((route >> 4) == 0)
                {
                    parentPort = routeChildElement;
                    break;
                }

                routeParent |= routeChildElement << (4 * (int)index);
                route >>= 4;
                index++;
            }

            device.ParentHubAddress = routeParent;
            device.ParentHubPort = (byte)parentPort;
        }
    }
}
