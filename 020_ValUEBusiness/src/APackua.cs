using System;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using Privito.Discovering.APhyApp;
using ValUE.Common.Logging;

namespace ValUE.Business
{
    /// <summary>
    /// The A-PHY package of a port's VA70xx devices: the four VA7031 channel dies (CH15..CH18) and
    /// their common part (CH19). A request goes through the port's VA7044 application to the
    /// devices whose bits (1 &lt;&lt; PackuaDeviceType) are set in the mask.
    /// </summary>
    public class APackua
    {
        public enum PackuaDeviceType : byte
        {
            CH15,
            CH16,
            CH17,
            CH18,
            CH19_COMMON,
        }

        /// <summary>
        /// Application command reading the port mapping descriptor; the mask is its 2-byte
        /// big-endian parameter. It is not among HostCmdEnum, so its code is fixed here (the next
        /// one after HOST_DT_GET_PORT_DATA).
        /// </summary>
        public const ushort GetPortMappingDescriptorCommand = 0x74;

        public const ushort AllDevices = (1 << ((int)PackuaDeviceType.CH19_COMMON + 1)) - 1;

        private readonly Port _port;

        public APackua(Port port, ushort deviceMask = AllDevices)
        {
            _port = port;
            DeviceMask = deviceMask;
        }

        public ushort DeviceMask { get; }

        /// <summary>
        /// VA7031_0..3 are the channel dies CH15..CH18; any other device is the common part.
        /// </summary>
        public PackuaDeviceType GetPackuaDeviceType(Chip chip)
        {
            switch (chip.APhyDeviceType)
            {
                case Va70xxDeviceIdEnum.VA7031_0: return PackuaDeviceType.CH15;
                case Va70xxDeviceIdEnum.VA7031_1: return PackuaDeviceType.CH16;
                case Va70xxDeviceIdEnum.VA7031_2: return PackuaDeviceType.CH17;
                case Va70xxDeviceIdEnum.VA7031_3: return PackuaDeviceType.CH18;
                default: return PackuaDeviceType.CH19_COMMON;
            }
        }

        /// <summary>
        /// Null when the port has no VA7044 or the devices of the mask give no answer.
        /// </summary>
        public PortMappingDescriptor GetPortMappingDescriptor()
        {
            var va7044 = _port.Network.Chips.FirstOrDefault(x => x.APhyDeviceType == Va70xxDeviceIdEnum.VA7044);
            if (va7044 == null)
                return null;

            try
            {
                var data = _port.Transports.CreateAPhyApi().RunCommand(va7044.Address, (HostCmdEnum)GetPortMappingDescriptorCommand, ByteConverter.GetBytes(DeviceMask));
                return data == null || data.Length == 0 ? null : new PortMappingDescriptor(data);
            }
            catch (Exception ex)
            {
                Logs.Get(_port.Name).Warn($"Failed to read the port mapping descriptor (devices 0x{DeviceMask:X4}).", ex);
                return null;
            }
        }

        /// <summary>
        /// Byte 0 holds the operation status flags (bit 0 success, bit 1 reconfiguration not
        /// needed); the mapping entries follow.
        /// </summary>
        public class PortMappingDescriptor
        {
            public PortMappingDescriptor(byte[] data)
            {
                OperationStatus = data[0];
            }

            public byte OperationStatus { get; }

            public bool IsOperationStatusSuccess() => (OperationStatus & 0x01) != 0;

            public bool IsOperationStatusNotNeeded() => (OperationStatus & 0x02) != 0;
        }
    }
}
