/*
 * Carries out APhy SDK request messages locally on a native I2C bus. Send only stores the
 * serialized request, and the next Receive deserializes it and attaches a native handle based on
 * the interfaces the message implements. Receive then invokes the native function and serializes
 * the message, with its results, as the reply. Native I2C, ACMP, FIFO and EEPROM connections are
 * created lazily and cached per address under separate locks. An EEPROM connection is dropped from
 * the cache when its call fails, and Close destroys the cached connections. Send and Receive share
 * one request field, so each Send must be followed by its Receive before the next Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Common.Platform;
using Privito.Communication.APhy;

namespace Privito.Communication.Acmp
{
    public class AcmpInterface : IInterface
    {
        /// <summary>
        /// Also read by AcmpConnection.Create as the Windows rate.
        /// </summary>
        public const ushort AARDVARK_DEFAULT_RATE = 400;

        private readonly AcmpPortName _def;
        private readonly string _alias;
        private readonly string _devName;
        object _i2clock = new object();
        private APhyI2cConnection _i2c = null;
        Dictionary<AcmpAddress, AcmpConnection> _acmps = new Dictionary<AcmpAddress, AcmpConnection>();
        Dictionary<AcmpEepromAddress, AcmpEepromConnection> _eeproms = new Dictionary<AcmpEepromAddress, AcmpEepromConnection>();
        Dictionary<AcmpAddress, AcmpFifoConnection> _fifos = new Dictionary<AcmpAddress, AcmpFifoConnection>();
        /// <summary>
        /// Holds the last buffer given to Send until Receive consumes it; access is not locked.
        /// </summary>
        byte[] _request;
        /// <summary>
        /// Null means the frequency has not been read successfully yet.
        /// </summary>
        private int? _busClockFrequency = null;

        /// <summary>
        /// The alias is the bus id as eight hex digits, e.g. bus 3 gives "00000003". The device
        /// path is "/aardvark/i2c-3" on Windows and "/dev/i2c-3" elsewhere.
        /// </summary>
        public AcmpInterface(string name)
        {
            _def = new AcmpPortName(name);
            _alias = $"{_def.BusId:X8}";
            _devName = PlatformInfo.IsWin
                ? $"/aardvark/i2c-{_def.BusId}"
                : $"/dev/i2c-{_def.BusId}";
        }

        public PortName Definition => _def;

        public InterfaceType Type => _def.Interface;

        public string Name => _def;

        public string Alias => _alias;

        /// <summary>
        /// The first successful native read is cached. A nonzero status leaves the cache null, so
        /// the next get retries, and 0 is returned. Any exception, including one from opening the
        /// I2C adapter, is logged as a warning and also yields 0.
        /// </summary>
        public int BusClockFrequency
        {
            get
            {
                try
                {
                    if (_busClockFrequency.HasValue)
                    {
                        return _busClockFrequency.Value;
                    }

                    var handle = GetOrCreateI2cHandle();

                    ushort busClockFrequency = 0;
                    var status = APhySdk.i2c_get_baudrate(handle, ref busClockFrequency);

                    // Only the low 16 bits of the status are compared with 0, as in
                    // GetAvailableNames.
                    _busClockFrequency = (ushort)status == 0
                        ? busClockFrequency
                        : (int?)null;

                    return _busClockFrequency ?? 0;
                }
                catch (Exception ex)
                {
                    Logs.Get(_def).Warn("Failed to get bus clock frequency.", ex);
                    return 0;
                }
            }
        }

        public void Send(byte[] buffer, TransportContext context)
        {
            _request = buffer;
        }

        public byte[] Receive(TransportContext context)
        {
            Logs.Get(Name).Trace(() => "Request: " + HexString.ToHex(_request));

            var msg = APhySdkMessage.Create(_request);
            // Cleared right after parsing, so one stored request is handled by one Receive.
            _request = null;

            // The checks run in this order and the first interface that matches wins. A message
            // that fits none of them throws before any native call.
            if (msg is II2cHandleMessage i2cHandleMsg)
            {
                i2cHandleMsg.Handle = GetOrCreateI2cHandle();
            }
            else if (msg is IAcmpHandleMessage acmpHandleMsg)
            {
                acmpHandleMsg.Handle = GetOrCreateAcmpHandle(acmpHandleMsg.logical, acmpHandleMsg.physical);
            }
            else if (msg is IAcmpFifoHandleMessage acmpFifoHandleMsg)
            {
                acmpFifoHandleMsg.Handle = GetOrCreateFifoHandle(acmpFifoHandleMsg.logical, acmpFifoHandleMsg.physical);
            }
            else if (msg is IAcmpEepromHandleMessage acmpEepromHandleMsg)
            {
                acmpEepromHandleMsg.Handle = GetOrCreateEepromHandle(acmpEepromHandleMsg.logical, acmpEepromHandleMsg.physical, acmpEepromHandleMsg.eeprom);
            }
            else
            {
                throw new Exception($"Unsupported ACMP function: \"{msg.FunctionName}\".");
            }

            msg.InvokeFunction();

            // Runs before the negative-value check, so a failed EEPROM call is evicted from the
            // cache even when this method then throws.
            CheckReturnValue(msg);

            // With PassThrough set, negative return values go back to the caller in the serialized
            // reply instead of being thrown.
            if (context.Options.PassThrough == false)
            {
                msg.ThrowIfReturnValueIsNegative();
            }

            return msg.Serialize();
        }

        /// <summary>
        /// Any EEPROM message whose CyletraReturnEnum result is not RETURN_OK removes that address
        /// from the cache, so the next message for it creates a new handle.
        /// </summary>
        void CheckReturnValue(APhySdkMessage msg)
        {
            if (msg is IAcmpEepromHandleMessage eepromMsg
                && msg.ReturnType == typeof(CyletraReturnEnum)
                && (CyletraReturnEnum)msg.ReturnValue != CyletraReturnEnum.RETURN_OK)
            {
                lock (_eeproms)
                {
                    var eepromAddr = new AcmpEepromAddress(eepromMsg.logical, eepromMsg.physical, eepromMsg.eeprom);
                    _eeproms.Remove(eepromAddr);
                }
            }
        }

        private IntPtr GetOrCreateI2cHandle()
        {
            return GetOrCreateI2cConnection().Handle;
        }

        /// <summary>
        /// Creates the single I2C adapter connection on first use; later calls reuse it until Close
        /// sets it back to null.
        /// </summary>
        APhyI2cConnection GetOrCreateI2cConnection()
        {
            lock (_i2clock)
            {
                if (_i2c == null)
                {
                    _i2c = APhyI2cConnection.Create(_devName);
                }

                return _i2c;
            }
        }

        private IntPtr GetOrCreateAcmpHandle(byte logical, byte physical)
        {
            return GetOrCreateAcmpConnection(new AcmpAddress(logical, physical)).Handle;
        }

        /// <summary>
        /// The check and the create run under one lock, so concurrent callers for the same address
        /// get one connection. If Create throws, nothing is cached.
        /// </summary>
        AcmpConnection GetOrCreateAcmpConnection(AcmpAddress address)
        {
            lock (_acmps)
            {
                if (_acmps.ContainsKey(address) == false)
                {
                    _acmps[address] = AcmpConnection.Create(_devName, address);
                }

                return _acmps[address];
            }
        }

        private IntPtr GetOrCreateEepromHandle(byte logical, byte physical, byte eeprom)
        {
            return GetOrCreateEepromConnection(new AcmpEepromAddress(logical, physical, eeprom)).Handle;
        }

        AcmpEepromConnection GetOrCreateEepromConnection(AcmpEepromAddress address)
        {
            lock (_eeproms)
            {
                if (_eeproms.ContainsKey(address) == false)
                {
                    _eeproms[address] = AcmpEepromConnection.Create(_devName, address);
                }

                return _eeproms[address];
            }
        }

        private IntPtr GetOrCreateFifoHandle(byte logical, byte physical)
        {
            return GetOrCreateFifoConnection(new AcmpAddress(logical, physical)).Handle;
        }

        AcmpFifoConnection GetOrCreateFifoConnection(AcmpAddress address)
        {
            lock (_fifos)
            {
                if (_fifos.ContainsKey(address) == false)
                {
                    _fifos[address] = AcmpFifoConnection.Create(_devName, address);
                }

                return _fifos[address];
            }
        }

        /// <summary>
        /// EEPROM handles are destroyed first, then ACMP handles, then the I2C adapter. Each
        /// dictionary is copied with ToArray so entries can be removed while the loop runs.
        /// </summary>
        public void Close()
        {
            lock (_eeproms)
            {
                foreach (var connection in _eeproms.ToArray())
                {
                    APhySdk.va7031_acmp_destroy_eeprom(connection.Value.Handle);
                    _eeproms.Remove(connection.Key);
                }
            }

            lock (_acmps)
            {
                foreach (var connection in _acmps.ToArray())
                {
                    APhySdk.acmp_destroy(connection.Value.Handle);
                    _acmps.Remove(connection.Key);
                }
            }

            lock (_i2clock)
            {
                if (_i2c != null)
                {
                    APhySdk.i2c_destroy_adapter(_i2c.Handle);
                    _i2c = null;
                }
            }
        }

        /// <summary>
        /// Only returns ACMP handles already created by a Receive; an unknown address throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        public IntPtr GetTransportHandle(byte logical, byte physical)
        {
            var address = new AcmpAddress(logical, physical);
            return _acmps[address].Handle;
        }

        /// <summary>
        /// Asks the native layer for at most 16 adapters and throws with the decoded status flags
        /// if the low 16 bits of the status are nonzero.
        /// </summary>
        public static string[] GetAvailableNames()
        {
            I2cAdapterInfo[] adaptersInfo = new I2cAdapterInfo[16];
            uint adaptersCount = 0;
            var status = APhySdk.i2c_get_available_adapters_info(adaptersInfo, 16, ref adaptersCount);

            if ((ushort)status != 0)
            {
                var errors = status.GetFlags();
                throw new Exception($"Failed to get I2C adapters info - '0x{(uint)(ushort)status:X8} - {string.Join("|", errors)}'");
            }

            Logs.Default.Debug($"{adaptersCount} I2C adapters found");

            var names = new List<string>();
            for (int ai = 0; ai < adaptersCount; ai++)
            {
                // Example: "/dev/i2c-1" matches with bus "1" and becomes an AcmpPortName for bus
                // 1. Names that do not match are logged and skipped.
                var match = System.Text.RegularExpressions.Regex.Match(adaptersInfo[ai].name, @"/(?<native>[a-zA-Z]+)/i2c-(?<bus>\d+)");
                if (match.Success)
                {
                    uint busId = uint.Parse(match.Groups["bus"].Value);
                    names.Add((PortName)new AcmpPortName(busId));
                }
                else
                {
                    Logs.Default.Debug("Failed to parse native I2C adapter name - '" + adaptersInfo[ai].name + "'");
                }
            }

            return names.ToArray();
        }
    }
}
