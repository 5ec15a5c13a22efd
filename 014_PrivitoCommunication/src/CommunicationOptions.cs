using System.Collections.Generic;
using System.Net;
using Privito.Communication.APhy;

namespace Privito.Communication
{
    /// <summary>
    /// Process-wide communication settings. Programs write them at start; transports read them on
    /// every exchange.
    /// </summary>
    public static class CommunicationOptions
    {
        /// <summary>
        /// Milliseconds a transport waits for a device reply.
        /// </summary>
        public static int DeviceResponseTimeout { get; set; } = 500;

        public static int DevicePollingTimeout { get; set; } = 100;

        public static int APhyAppResponseTimeout { get; set; } = 3000;

        /// <summary>
        /// Milliseconds one app socket receive polls before it reports no data.
        /// </summary>
        public static int APhyAppSocketPollTimeout { get; set; } = 10;

        public static int ShareResponseTimeout { get; set; } = 10000;

        public static int ShareFollowerPollingDelay { get; set; } = 100;

        /// <summary>
        /// Managed id of the UI thread; -1 when the program has none.
        /// </summary>
        public static int UIThreadId { get; set; } = -1;

        public static bool APhySdkFunctionsLoggingEnabled { get; set; }
        public static bool Hif1LoggingEnabled { get; set; }
        public static bool DbgLoggingEnabled { get; set; }
        public static bool VcpLoggingEnabled { get; set; }
        public static bool APhyAppLoggingEnabled { get; set; }

        /// <summary>
        /// RifTransport runs a background reader; with this off, RIF transports cannot be created.
        /// </summary>
        public static bool RifBackgroundThreadEnabled { get; set; } = true;

        public static ushort HidVid { get; set; } = 0x2C75;
        public static ushort HidPid { get; set; } = 0x0001;

        /// <summary>
        /// I2C bus clock in kHz.
        /// </summary>
        public static int I2cBitRate { get; set; } = 400;

        public static UartBaudRateOptions UartBaudRates { get; } = new UartBaudRateOptions();

        public static APhyAppProcessMappingOptions APhyAppProcessMappings { get; } = new APhyAppProcessMappingOptions();

        /// <summary>
        /// Windows 7 does not offer TLS 1.1/1.2 unless asked; the https server client needs them.
        /// </summary>
        public static void ApplyWin7TlsWorkaround()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
    }

    /// <summary>
    /// Baud rate per UART port; a port without its own rate uses DefaultRate.
    /// </summary>
    public class UartBaudRateOptions
    {
        private readonly Dictionary<string, int> _rates = new Dictionary<string, int>();

        public int DefaultRate { get; set; } = 115200;

        public int this[string port]
        {
            get { return Get(port == null ? null : Key(port)); }
            set { lock (_rates) _rates[Key(port)] = value; }
        }

        /// <summary>
        /// A PortName already prints its canonical form, so it is not parsed again.
        /// </summary>
        public int this[PortName port]
        {
            get { return Get(port?.ToString()); }
            set { lock (_rates) _rates[port.ToString()] = value; }
        }

        public void Clear()
        {
            lock (_rates) _rates.Clear();
        }

        private int Get(string key)
        {
            lock (_rates) return key != null && _rates.TryGetValue(key, out var rate) ? rate : DefaultRate;
        }

        /// <summary>
        /// Keys go through PortName when they parse, so "com3" and "COM3" share one rate.
        /// </summary>
        private static string Key(string port)
        {
            return PortName.TryCreate(port, out var name) ? name.ToString() : port;
        }
    }

    /// <summary>
    /// Per aPhy app port, the cluster and UDP port of each process; the inner map is created on
    /// first use.
    /// </summary>
    public class APhyAppProcessMappingOptions
    {
        private readonly Dictionary<APhyAppPortName, Dictionary<CyletraProcIdEnum, (byte? cluster, ushort port)>> _mappings =
            new Dictionary<APhyAppPortName, Dictionary<CyletraProcIdEnum, (byte? cluster, ushort port)>>();

        public Dictionary<CyletraProcIdEnum, (byte? cluster, ushort port)> this[APhyAppPortName port]
        {
            get
            {
                lock (_mappings)
                {
                    if (!_mappings.TryGetValue(port, out var map))
                    {
                        map = new Dictionary<CyletraProcIdEnum, (byte? cluster, ushort port)>();
                        _mappings[port] = map;
                    }
                    return map;
                }
            }
        }
    }
}
