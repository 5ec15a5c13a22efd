/*
 * Splits the USB devices leaf into per-device records. Byte 2 gives the device count, and each
 * device takes up a 24-byte block starting at offset 3. Each block is copied into its own
 * UsbDeviceInfo.Data and a few fields are decoded from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Regs.Hif;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class UsbDevicesInfoLeaf : Leaf
    {
        public UsbDevicesInfoLeaf() : base(LeafAddresses.UsbDevicesInfo, 512) { }

        protected override bool IsDynamicSize => true;

        public UsbDeviceInfo[] ParseDevices()
        {
            CheckIsValid();
            var devices = new List<UsbDeviceInfo>();

            // Device i starts at offset 3 + 24*i, so the second device (i = 1) spans bytes 27-50;
            // if Data is shorter than the count implies, Array.Copy throws.
            int deviceCount = Data[2];
            for (int i = 0; i < deviceCount; i++)
            {
                UsbDeviceInfo deviceInfo = new UsbDeviceInfo();
                deviceInfo.Data = new byte[24];
                Array.Copy(Data, 3 + 24 * i, deviceInfo.Data, 0, 24);

                var reader = new ByteReader(deviceInfo.Data);

                // Within a block, byte 0 is the hub flag (only 1 means hub), byte 2 the address,
                // byte 11 the parent hub address, byte 12 the parent port and byte 17 the hub port
                // count; the other reads only move the reader on so these offsets hold.
                deviceInfo.IsHub = (reader.ReadByte() == 1);
                reader.ReadByte(); // Whether this is a extend hub of VA2310.
                deviceInfo.Address = reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadUInt16();
                reader.ReadUInt16();
                deviceInfo.ParentHubAddress = reader.ReadByte();
                deviceInfo.ParentHubPort = reader.ReadByte();
                reader.ReadBytes(3);
                reader.ReadByte(); //Reserved byte
                deviceInfo.NumberOfHubPorts = reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte(); //privito SM will use actural number of hub, not of hub port.
                reader.ReadBytes(4); //SerialNumberSize and undefined bytes
                devices.Add(deviceInfo);
            }

            return devices.ToArray();
        }
    }
}
