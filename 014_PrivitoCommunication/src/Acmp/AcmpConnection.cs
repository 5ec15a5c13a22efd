/*
 * Opens a native ACMP handle for one logical/physical address on an I2C device through
 * APhySdk.acmp_get_or_create_auto and wraps it with its device name and address. Each successful
 * Create records the wrapper in a static map keyed by the native handle, so code holding only the
 * handle can find the wrapper through TryGetConnectionByHandle. A zero handle throws instead of
 * being stored.
 */
using System;
using System.Collections.Generic;
using Privito.Common.Platform;
using Privito.Communication.APhy;

namespace Privito.Communication.Acmp
{
    public class AcmpConnection
    {
        private static Dictionary<IntPtr, AcmpConnection> _instances = new Dictionary<IntPtr, AcmpConnection>();

        public string Device { get; }

        public AcmpAddress Address { get; }

        public IntPtr Handle { get; }

        public AcmpConnection(string device, AcmpAddress address, IntPtr handle)
        {
            Device = device;
            Address = address;
            Handle = handle;
        }

        public static AcmpConnection Create(string devName, AcmpAddress address)
        {
            // Windows passes AcmpInterface.AARDVARK_DEFAULT_RATE (400); other platforms pass 0.
            ushort aarvarrkDefaultRate = PlatformInfo.IsWin
                ? AcmpInterface.AARDVARK_DEFAULT_RATE /* rate, only windows supports automatic mode for acmp */
                : (ushort)0 /* rate=0 (AUTO) is only applicable for aardvark, for others should be 0 as well because rate is ignored for i2c-dev */;

            var handle = APhySdk.acmp_get_or_create_auto(
                    devName: devName,
                    logAddr: address.Logical,
                    phyAddr: address.Physical,
                    rate: aarvarrkDefaultRate);
            // A zero pointer is the native failure signal; the exception names the device and
            // address.
            if (handle == IntPtr.Zero)
            {
                throw new Exception($"Failed to create acmp api on \"{devName}\" with address \"{address}\".");
            }

            var connection = new AcmpConnection(devName, address, handle);
            // The indexer replaces any earlier wrapper stored under the same handle value.
            _instances[handle] = connection;

            return connection;
        }

        public static bool TryGetConnectionByHandle(IntPtr handle, out AcmpConnection connection)
        {
            return _instances.TryGetValue(handle, out connection);
        }

    }
}
