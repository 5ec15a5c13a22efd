/*
 * Wraps a native I2C adapter handle obtained from APhySdk together with its device name. Each
 * wrapper that is created is recorded in a static map keyed by that handle.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.APhy;

namespace Privito.Communication.Acmp
{
    public class APhyI2cConnection
    {
        public APhyI2cConnection(string device, IntPtr handle)
        {
            Device = device;
            Handle = handle;
        }

        /// <summary>
        /// Gets or creates a connection.
        /// </summary>
        public static APhyI2cConnection Create(string devName)
        {
            NativeStatusEnum status = NativeStatusEnum.NATIVE_SUCCESS;
            // The bus speed passed is 400 kHz on Windows and 0 on other platforms.
            var busSpeedKHz = (ushort)(Common.Platform.PlatformInfo.IsWin ? 400 : 0);
            var i2cHandle = APhySdk.i2c_get_or_create_adapter(devName, busSpeedKHz, ref status);
            // Only a zero handle is treated as failure at this point.
            if (i2cHandle == IntPtr.Zero)
            {
                throw new Exception($"Failed to create i2c adapter on \"{devName}\".");
            }

            var instance = new APhyI2cConnection(devName, i2cHandle);
            // If the handle is already in the map, its entry is replaced by the new instance.
            _instances[i2cHandle] = instance;
            return instance;
        }

        public string Device { get; }
        public IntPtr Handle { get; }

        private static Dictionary<IntPtr, APhyI2cConnection> _instances = new();
    }
}
