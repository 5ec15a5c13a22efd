/*
 * Holds one shared, mutable set of run settings in Current, with built-in values for timeouts,
 * retries, I2C addresses, log format and subsystem bit. Strings and arrays start empty rather than
 * null, except LogFile, Leaves, UserName and Password. Readers therefore need null checks only for
 * those and for the nullable values.
 */
using System.Collections.Generic;
using Privito.Common.Logging;
using ValUE.Common.Settings;

namespace CydaLio
{
    public class CydaLioSettings
    {
        /// <summary>
        /// A single static instance, created once per process and shared by every reader.
        /// </summary>
        public static CydaLioSettings Current { get; } = new CydaLioSettings();

        public int? BlockSize { get; set; }

        public string LogFile { get; set; }

        /// <summary>
        /// Non-nullable with defaults, unlike their nullable command-line counterparts, so readers
        /// always get a number.
        /// </summary>
        public int DeviceResponseTimeout { get; set; } = 500;
        public int APhyAppResponseTimeout { get; set; } = 10000;

        public int DevicePollingTimeout { get; set; } = 5000;

        public int RetryCount { get; set; } = 2;
        public int RetryDelay { get; set; } = 100;
        public byte[] I2cAddresses { get; set; } = I2cAddressesSetting.DefaultAddresses;
        public bool ForceModeEnabled { get; set; }

        public LogLevels LogLevel { get; set; }
        public LogLevels LogLevelAPhy { get; set; }

        public uint? BankSize { get; set; }

        public ushort? PageMask { get; set; }

        public int? Rate { get; set; }

        public uint? StartAddress { get; set; }
        public string BinaryFilePath { get; set; } = string.Empty;
        public string HexData { get; set; } = string.Empty;
        public TransportType? TransportType { get; set; }
        public string Original { get; set; } = string.Empty;
        public string Changed { get; set; } = string.Empty;
        public string Output { get; set; } = string.Empty;
        public string[] Args { get; set; } = new string[] { };
        public string[] Sources { get; set; } = new string[] { };
        public IEnumerable<string> Leaves { get; set; }
        public int? Seq { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Matches the LongDebugLog that CommandLineArguments.LogFormatAPhy gives when its option
        /// is absent, just as SubSystemBitValue's Default matches an absent subsystembit option.
        /// </summary>
        public APhyAppLogFormat LogFormatAPhy { get; set; } = APhyAppLogFormat.LongDebugLog;
        public string ServerCommand { get; set; } = string.Empty;
        public string Product { get; set; } = string.Empty;
        public string FwVersion { get; set; } = string.Empty;
        public string Database { get; set; } = string.Empty;        
        public SubSystemBitValues SubSystemBitValue { get; set; } = SubSystemBitValues.Default;
        public bool FwLogs { get; set; }
        public bool Beacons { get; set; }
    }
}
