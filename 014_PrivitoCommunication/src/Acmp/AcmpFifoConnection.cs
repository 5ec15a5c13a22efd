/*
 * Opens a native APhy handle on an I2C device for one ACMP address, to be used for FIFO messages,
 * and wraps it with its device name and address. Successful handles go into a static map so
 * TryGetConnectionByHandle can map a handle back to its wrapper. A zero handle makes Create throw
 * without storing anything.
 */
using System;
using System.Collections.Generic;
using Privito.Common.Platform;
using Privito.Communication.APhy;

namespace Privito.Communication.Acmp
{
    public class AcmpFifoConnection
    {
        private static Dictionary<IntPtr, AcmpFifoConnection> _instances = new Dictionary<IntPtr, AcmpFifoConnection>();

        public string Device { get; }

        public AcmpAddress Address { get; }

        public IntPtr Handle { get; }

        public AcmpFifoConnection(string device, AcmpAddress address, IntPtr handle)
        {
            Device = device;
            Address = address;
            Handle = handle;
        }

        public static AcmpFifoConnection Create(string devName, AcmpAddress address)
        {
            // Created with I2C rate 0, no SPI device and SPI rate 0.
            var handle = APhySdk.aphy_native_create(
                    i2cDevName: devName,
                    logAddr: address.Logical,
                    phyAddr: address.Physical,
                    i2cRate: 0,
                    spiDevName: null,
                    spiRate: 0);
            // A zero handle means the native create failed.
            if (handle == IntPtr.Zero)
            {
                throw new Exception($"Failed to create acmp fifo api on \"{devName}\" with address \"{address}\".");
            }

            var connection = new AcmpFifoConnection(devName, address, handle);
            // Stored only after the zero check, so the map never holds a failed handle.
            _instances[handle] = connection;

            return connection;
        }

        public static bool TryGetConnectionByHandle(IntPtr handle, out AcmpFifoConnection connection)
        {
            return _instances.TryGetValue(handle, out connection);
        }

    }
}
