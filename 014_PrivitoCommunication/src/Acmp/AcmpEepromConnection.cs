/*
 * Creates native VA7031 EEPROM handles keyed by a logical/physical/eeprom address triple and keeps
 * the wrappers in a static handle-to-wrapper map. Create throws when the native call returns a
 * zero handle; otherwise the wrapper is stored so TryGetConnectionByHandle can map a handle back
 * to its device and address. AcmpEepromAddress is the key type for the interface's EEPROM cache.
 */
using System;
using System.Collections.Generic;
using Privito.Common.Platform;
using Privito.Communication.APhy;

namespace Privito.Communication.Acmp
{
    /// <summary>
    /// As a struct with only these three values, it compares equal by value, which lets
    /// AcmpInterface use it as a dictionary key.
    /// </summary>
    public struct AcmpEepromAddress
    {
        public byte Logical { get; }

        public byte Physical { get; }

        public byte Eeprom { get; }

        public AcmpEepromAddress(byte logical, byte physical, byte eeprom)
        {
            Logical = logical;
            Physical = physical;
            Eeprom = eeprom;
        }

        /// <summary>
        /// Each byte is printed as two hex digits. Example: logical 0x50, physical 1, eeprom 0xA0
        /// give "50-01-A0".
        /// </summary>
        public override string ToString() => $"{Logical:X2}-{Physical:X2}-{Eeprom:X2}";
    }

    public class AcmpEepromConnection
    {
        private static Dictionary<IntPtr, AcmpEepromConnection> _instances = new Dictionary<IntPtr, AcmpEepromConnection>();

        public string Device { get; }

        public AcmpEepromAddress Address { get; }

        public IntPtr Handle { get; }

        public AcmpEepromConnection(string device, AcmpEepromAddress address, IntPtr handle)
        {
            Device = device;
            Address = address;
            Handle = handle;
        }

        public static AcmpEepromConnection Create(string devName, AcmpEepromAddress address)
        {
            // The I2C host rate is always passed as 0 here, unlike AcmpConnection's
            // platform-dependent rate.
            var handle = APhySdk.va7031_acmp_create_eeprom(
                    devName: devName,
                    logicalAddr: address.Logical,
                    physicalAddr: address.Physical,
                    eepromAddress: address.Eeprom,
                    i2cHostRate: 0);
            if (handle == IntPtr.Zero)
            {
                throw new Exception($"Failed to create acmp eeprom api on \"{devName}\" with address \"{address}\".");
            }

            var connection = new AcmpEepromConnection(devName, address, handle);
            _instances[handle] = connection;

            return connection;
        }

        /// <summary>
        /// Only finds handles made by Create in this process; a handle that never went through
        /// Create returns false.
        /// </summary>
        public static bool TryGetConnectionByHandle(IntPtr handle, out AcmpEepromConnection connection)
        {
            return _instances.TryGetValue(handle, out connection);
        }

    }
}
