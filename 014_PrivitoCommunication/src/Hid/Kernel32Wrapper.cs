using System;
using System.Runtime.InteropServices;
using Privito.Common.Bytes;

namespace Privito.Communication.Hid
{
    /// <summary>
    /// Responsible for USB Hub port address enumeration.
    /// </summary>
    public static partial class Kernel32Wrapper
    {
        /// <summary>
        /// This struct has an 18-byte sequential layout that the Parse methods skip over by size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct USB_DEVICE_DESCRIPTOR
        {
            private byte bLength;
            private byte bDescriptorType;
            private ushort bcdUSB;
            private byte bDeviceClass;
            private byte bDeviceSubClass;
            private byte bDeviceProtocol;
            private byte bMaxPacketSize0;
            private ushort idVendor;
            private ushort idProduct;
            private ushort bcdDevice;
            private byte iManufacturer;
            private byte iProduct;
            private byte iSerialNumber;
            private byte bNumConfigurations;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USB_HUB_DESCRIPTOR
        {
            public byte bDescriptorLength;
            public byte bDescriptorType;
            public byte bNumberOfPorts;
            public ushort wHubCharacteristics;
            public byte bPowerOnToPowerGood;
            public byte bHubControlCurrent;

            /// <summary>
            /// The array is marshalled as a fixed 64 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 /*DEVICE_ID_MAX_SIZE*/)]
            public byte[] bRemoveAndPowerMask;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USB_NODE_CONNECTION_INFORMATION
        {
            // Current Physical Connection number
            // (0 = port 1, so connection 1 is port 0).
            public Int32 ConnectionIndex;

            // The USB device descriptor of the
            // attached device.
            public USB_DEVICE_DESCRIPTOR DeviceDescriptor;

            // The configuration value of the
            // currently active configuration.
            public byte CurrentConfigurationValue;

            // Values: 0 - full speed, 1 - low speed.
            [MarshalAs(UnmanagedType.I1)]
            public Boolean LowSpeed;

            // Indicates if this device is a hub.
            [MarshalAs(UnmanagedType.I1)]
            public Boolean DeviceIsHub;

            /// <summary>
            /// This reads fields at packed offsets of 4+18+1+1+1 bytes. DeviceDescriptor is skipped
            /// and left default.
            /// </summary>
            public static USB_NODE_CONNECTION_INFORMATION Parse(byte[] buffer)
            {
                ByteReader reader = new(buffer);
                var ConnectionIndex = reader.ReadInt32(); // 4 bytes
                // Marshal.SizeOf gives 18 here because the ushort fields fall on even offsets, so
                // no padding is added.
                reader.ReadBytes(Marshal.SizeOf<USB_DEVICE_DESCRIPTOR>()); // 18 bytes
                var CurrentConfigurationValue = reader.ReadByte(); // 1 byte
                var LowSpeed = Convert.ToBoolean(reader.ReadByte()); // 1 byte
                var DeviceIsHub = Convert.ToBoolean(reader.ReadByte()); // 1 byte
                return new()
                {
                    ConnectionIndex = ConnectionIndex,
                    CurrentConfigurationValue = CurrentConfigurationValue,
                    LowSpeed = LowSpeed,
                    DeviceIsHub = DeviceIsHub,
                };
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USB_NODE_CONNECTION_INFORMATION_EX
        {
            // Current Physical Connection number
            // (0 = port 1, so connection 1 is port 0).
            public Int32 ConnectionIndex;

            // The USB device descriptor of the
            // attached device.
            public USB_DEVICE_DESCRIPTOR DeviceDescriptor;

            // The configuration value of the
            // currently active configuration.
            public byte CurrentConfigurationValue;

            // The speed of the device as the following
            // enumeration indicates.  Note that high
            // speed devices may be operating at full
            // speed if the USB 2.0 hub to which it is
            // attached is operating in full speed mode.
            //
            // Values: 
            //      0 - UsbLowSpeed
            //      1 - UsbFullSpeed
            //      2 - UsbHighSpeed
            //      3 - UsbSuperSpeed
            public byte Speed;

            [MarshalAs(UnmanagedType.I1)]
            public Boolean DeviceIsHub;             // If TRUE, the device is a HUB.
            public UInt16 DeviceAddresss;           // Device address of this device
            public Int32 NumberOfOpenPipes;         // Number of open pipes in to this device, excluding the default control pipe.

            /// <summary>
            /// Offsets are packed (4+18+1+1+1+2+4 = 31 bytes), not the padded managed layout. The
            /// buffer must hold at least 31 bytes.
            /// </summary>
            public static USB_NODE_CONNECTION_INFORMATION_EX Parse(byte[] buffer)
            {
                ByteReader reader = new(buffer);
                var ConnectionIndex = reader.ReadInt32(); // 4 bytes
                reader.ReadBytes(Marshal.SizeOf<USB_DEVICE_DESCRIPTOR>()); // 18 bytes
                var CurrentConfigurationValue = reader.ReadByte(); // 1 byte
                var Speed = reader.ReadByte(); // 1 byte
                var DeviceIsHub = Convert.ToBoolean(reader.ReadByte()); // 1 byte
                var DeviceAddresss = reader.ReadUInt16(); // 2 bytes
                var NumberOfOpenPipes = reader.ReadInt32(); // 4 bytes
                return new()
                {
                    ConnectionIndex = ConnectionIndex,
                    CurrentConfigurationValue = CurrentConfigurationValue,
                    Speed = Speed,
                    DeviceIsHub = DeviceIsHub,
                    DeviceAddresss = DeviceAddresss,
                    NumberOfOpenPipes = NumberOfOpenPipes,
                };
            }
        }

        /// <summary>
        /// Defines the type of USB Hub nodes
        /// </summary>
        public enum USB_HUB_NODE
        {
            UsbHub,
            UsbMIParent
        }

        /// <summary>
        /// Used in DeviceIoControl() call to retrieve a USB Hub's node information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct USB_HUB_INFORMATION
        {
            public USB_HUB_DESCRIPTOR HubDescriptor;

            [MarshalAs(UnmanagedType.I1)]
            public bool HubIsBusPowered;
        }

        /// <summary>
        /// Used in DeviceIoControl() call to retrieve a USB Hub's node information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct USB_NODE_INFORMATION
        {
            public USB_HUB_NODE NodeType;
            public USB_HUB_INFORMATION HubInformation;

            /// <summary>
            /// This reads only NodeType and the first three hub descriptor bytes. Other fields stay
            /// default, and HubIsBusPowered is always false.
            /// </summary>
            public static USB_NODE_INFORMATION Parse(byte[] buffer)
            {
                ByteReader reader = new(buffer);
                // The 4-byte node type is cast directly; values other than 0 and 1 produce
                // undefined enum values.
                var NodeType = reader.ReadUInt32();
                var bDescriptorLength = reader.ReadByte();
                var bDescriptorType = reader.ReadByte();
                var bNumberOfPorts = reader.ReadByte();

                return new()
                {
                    NodeType = (USB_HUB_NODE)NodeType,
                    HubInformation = new()
                    {
                        HubDescriptor = new()
                        {
                            bDescriptorLength = bDescriptorLength,
                            bDescriptorType = bDescriptorType,
                            bNumberOfPorts = bNumberOfPorts,
                        },
                        HubIsBusPowered = false,
                    }
                };
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USB_HUB_INFORMATION_EX
        {
            /// <summary>
            /// This parses nothing and always returns a default value.
            /// </summary>
            public static USB_HUB_INFORMATION_EX Parse(byte[] buffer)
            {
                return new();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USB_STRING_DESCRIPTOR
        {
            public byte bLength;
            public byte bDescriptorType;
            public uint bString;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct STRING_DESCRIPTOR_NODE
        {
            public IntPtr Next;
            public byte DescriptorIndex;
            public ushort LanguageID;
            public USB_STRING_DESCRIPTOR StringDescriptor;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USB_PORT_CONNECTOR_PROPERTIES
        {
            public int ConnectionIndex;
            public int ActualLength;
            public uint UsbPortProperties;
            public ushort CompanionIndex;
            public ushort CompanionPortNumber;
            public ushort CompanionHubSymbolicLinkName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USB_NODE_CONNECTION_NAME
        {
            public int ConnectionIndex;
            public int ActualLength;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct USB_NODE_CONNECTION_INFORMATION_EX_V2
        {
            public int ConnectionIndex;
            public int Length;
        }

        /// <summary>
        /// Defines the Windows API function used to retrieve information from the USB Hub.
        /// </summary>
        /// <returns>True if the call was successful; False otherwise.</returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr hDevice,      // handle to a file, file system, volume, or removable media device
                                                  int dwIoControlCode, // dwIoControlCode,  // operation to be performed
                                                  byte[] lpInBuffer,   // lpInBuffer,  // pointer to buffer to of USB HUB
                                                  int nInBufferSize,   // nInBufferSize
                                                  byte[] lpOutBuffer,  // pointer to buffer for data returned
                                                  int nOutBufferSize,  // size of data buffer
                                                  out int lpBytesReturned,  // pointer to variable for size of data returned
                                                  IntPtr lpOverlapped_mustBeZero);  // must be NULL   
    }
}
