/*
 * Decodes the USB 2 device list. Data[2] holds the device count, and each device is a 24-byte
 * block starting at offset 3. Each block is copied into Usb2Data and read field by field with its
 * own ByteReader.
 */
using System;
using System.Collections.Generic;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class Usb2DevicesInfoLeaf : Leaf
    {
        public Usb2DevicesInfoLeaf()
            : base(LeafAddresses.Usb2DevicesInfo, 512)
        { }

        protected override Boolean IsDynamicSize
        {
            get { return true; }
        }

        public List<UsbDeviceInfo> ParseDevices()
        {
            CheckIsValid();

            var list = new List<UsbDeviceInfo>();
            Byte devicesCount = Data[2];

            for (int i = 0; i < devicesCount; i++)
            {
                UsbDeviceInfo info = new UsbDeviceInfo();
                info.Usb2Data = new byte[24];
                // Device i starts at 3 + 24*i; for example, i = 2 starts at 51. Array.Copy throws
                // if Data ends before the block does.
                Array.Copy(Data, 3 + 24 * i, info.Usb2Data, 0, 24);
                var reader = new ByteReader(info.Usb2Data);

                // Block layout: hub flag at 0, address at 2, parent hub address at 11 and parent
                // port at 12, hub port count at 17. The skipped reads cover the remaining bytes so
                // the reader ends at 24.
                info.IsHub = (reader.ReadByte() == 1);
                reader.ReadByte();
                info.Address = reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadUInt16();
                reader.ReadUInt16();
                info.ParentHubAddress = reader.ReadByte();
                info.ParentHubPort = reader.ReadByte();
                reader.ReadBytes(3);
                reader.ReadByte();
                info.NumberOfHubPorts = reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadBytes(4);

                list.Add(info);
            }

            return list;
        }
    }
}
