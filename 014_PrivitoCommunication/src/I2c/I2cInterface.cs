/*
 * Talks to one I2C slave through an adapter of the aPhy SDK, opening the adapter on first use. The
 * port name gives the bus id and slave address; Send and Receive call LazyOpen, which finds the
 * listed adapter whose id equals the bus id and gets a handle at the configured bit rate, and
 * every SDK status goes through ValidateStatusCode. Close releases the handle, so the next Send or
 * Receive opens it again. AardvarkAdapter filters the same adapter list by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication.APhy;

namespace Privito.Communication.I2c
{
    /// <summary>
    /// One slave on an I2C adapter, driven through the aPhy SDK's adapter calls. Send writes the
    /// bytes to the slave; Receive reads ExpectedResponseLength bytes from it.
    /// </summary>
    public class I2cInterface : IInterface
    {
        /// <summary>
        /// Capacity of the array GetAdapters hands to the SDK; the SDK reports in count how many
        /// entries it filled.
        /// </summary>
        private const int MaxAdapters = 16;

        private readonly I2cPortName _def;
        /// <summary>
        /// IntPtr.Zero means not open; LazyOpen sets it and Close clears it.
        /// </summary>
        private IntPtr _adapter = IntPtr.Zero;

        public I2cInterface(string name)
            : this(new I2cPortName(name))
        {
        }

        public I2cInterface(I2cPortName name)
        {
            _def = name ?? throw new ArgumentNullException(nameof(name));
        }

        public PortName Definition => _def;

        public InterfaceType Type => InterfaceType.I2c;

        public string Name => _def;

        /// <summary>
        /// The bus id as eight hex digits without the slave, e.g. bus 0x7F3A gives 00007F3A, so two
        /// slaves on one adapter share an alias.
        /// </summary>
        public string Alias => $"{_def.BusId:X8}";

        public void Send(byte[] buffer, TransportContext context)
        {
            LazyOpen();
            var status = APhySdk.i2c_adapter_write(_adapter, _def.SlaveAddress, buffer, (ushort)buffer.Length);
            APhySdk.ValidateStatusCode(nameof(APhySdk.i2c_adapter_write), status);
            Logs.Get(Name).Trace(() => $"Sent >>>> Data: {Common.HexString.ToHex(buffer, " ")}, Length: {buffer.Length}");
        }

        public byte[] Receive(TransportContext context)
        {
            // A null context or no positive expected length gives 0, and an empty reply returns
            // before the adapter is opened or read.
            var length = context?.Options.ExpectedResponseLength ?? 0;
            if (length <= 0)
            {
                return Array.Empty<byte>();
            }

            LazyOpen();
            var data = new byte[length];
            var status = APhySdk.i2c_adapter_read(_adapter, _def.SlaveAddress, data, (ushort)length);
            APhySdk.ValidateStatusCode(nameof(APhySdk.i2c_adapter_read), status);
            Logs.Get(Name).Trace(() => $"Received <<<< Data: {Common.HexString.ToHex(data, " ")}, Length: {data.Length}");
            return data;
        }

        public void Close()
        {
            if (_adapter != IntPtr.Zero)
            {
                // The field is cleared before the destroy call, so even if the destroy status is
                // rejected, the next Send or Receive opens afresh instead of reusing the released
                // handle.
                var adapter = _adapter;
                _adapter = IntPtr.Zero;
                APhySdk.ValidateStatusCode(nameof(APhySdk.i2c_destroy_adapter), APhySdk.i2c_destroy_adapter(adapter));
            }
        }

        private void LazyOpen()
        {
            if (_adapter != IntPtr.Zero)
            {
                return;
            }

            // BusId is compared as uint against the adapter id; a null name on the returned entry
            // is taken as no adapter with that id.
            var info = GetAdapters().FirstOrDefault(x => x.id == (uint)_def.BusId);
            if (info.name == null)
            {
                throw new InvalidOperationException($"I2C adapter {_def.BusId:X} of port '{Name}' is not connected.");
            }

            var status = NativeStatusEnum.NATIVE_SUCCESS;
            // The handle is opened at CommunicationOptions.I2cBitRate, and its status comes back
            // through the ref argument.
            _adapter = APhySdk.i2c_get_or_create_adapter(info.name, (ushort)CommunicationOptions.I2cBitRate, ref status);
            APhySdk.ValidateStatusCode(nameof(APhySdk.i2c_get_or_create_adapter), status);
        }

        /// <summary>
        /// One name per connected adapter and slave address.
        /// </summary>
        public static string[] GetAvailableNames(byte[] slaveAddresses)
        {
            // Every adapter is paired with every given address, e.g. two adapters and three
            // addresses give six names.
            return GetAdapters()
                .SelectMany(adapter => slaveAddresses.Select(slave => (string)new I2cPortName((int)adapter.id, slave)))
                .ToArray();
        }

        internal static I2cAdapterInfo[] GetAdapters()
        {
            var adapters = new I2cAdapterInfo[MaxAdapters];
            uint count = 0;
            var status = APhySdk.i2c_get_available_adapters_info(adapters, MaxAdapters, ref count);
            APhySdk.ValidateStatusCode(nameof(APhySdk.i2c_get_available_adapters_info), status);
            // Only the first count entries were filled by the SDK; the rest of the array is
            // dropped.
            return adapters.Take((int)count).ToArray();
        }
    }

    /// <summary>
    /// A connected Total Phase Aardvark adapter, as the aPhy SDK lists it.
    /// </summary>
    public class AardvarkAdapter
    {
        private AardvarkAdapter(string name, uint serialNumber)
        {
            Name = name;
            SerialNumber = serialNumber;
        }

        public string Name { get; }

        public uint SerialNumber { get; }

        public static IEnumerable<AardvarkAdapter> FindAdapters()
        {
            // The match on "aardvark" ignores case, and SerialNumber takes the adapter id, the
            // same value an I2C port name uses as its bus id.
            return I2cInterface.GetAdapters()
                .Where(x => x.name != null && x.name.IndexOf("aardvark", StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(x => new AardvarkAdapter(x.name, x.id))
                .ToArray();
        }
    }
}
