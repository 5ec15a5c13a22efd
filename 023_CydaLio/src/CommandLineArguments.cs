/*
 * Declares the options that the CommandLine library binds from the argument list, and turns raw
 * strings into typed values when they are read. Simple options are exposed as parsed. The hex,
 * log-level, format, transport and subsystem options keep a raw string plus a computed property
 * that parses it on every read and throws on bad input. Nullable properties stay null when their
 * option is absent, so consumers can tell an unset option from an explicit value.
 */
using CommandLine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Privito.Common.Logging;
using ValUE.Common.Settings;

namespace CydaLio
{
    public class CommandLineArguments
    {
        /// <summary>
        /// Maps each letter of a log-level option to one flag, and the letters are combined, so
        /// "ewi" selects Error, Warning and Info.
        /// </summary>
        private readonly Dictionary<char, LogLevels> _logLevelCharVariants = new Dictionary<char, LogLevels>()
        {
            { 'e', LogLevels.Error },
            { 'w', LogLevels.Warning },
            { 'i', LogLevels.Info },
            { 'd', LogLevels.Debug },
            { 't', LogLevels.Trace }
        };

        /// <summary>
        /// Timeout, retry and block-size options are nullable, so an absent option stays null
        /// instead of becoming 0.
        /// </summary>
        [Option("response-timeout", Required = false)]
        public int? DeviceResponseTimeout { get; set; }

        [Option("response-timeout-aphy", Required = false)]
        public int? APhyAppResponseTimeout { get; set; }

        [Option("retry-count", Required = false)]
        public int? RetryCount { get; set; }

        [Option("retry-delay", Required = false)]
        public int? RetryDelay { get; set; }

        [Option("polling-timeout", Required = false)]
        public int? DevicePollingTimeout { get; set; }

        [Option("block-size", Required = false)]
        public int? BlockSize { get; set; }

        /// <summary>
        /// The getter is private, so outside code reads the parsed bytes through GetI2cAddresses.
        /// </summary>
        [Option("i2c", Required = false)]
        public string I2cAddresses { private get; set; }

        /// <summary>
        /// Strips the surrounding brackets, splits on commas and parses each part as hex, so "[50,
        /// 51]" gives {0x50, 0x51} because HexNumber allows spaces around digits. It returns null
        /// when the option is absent, and Byte.Parse throws on a part that is not hex or exceeds
        /// 0xFF.
        /// </summary>
        public byte[] GetI2cAddresses()
        {
            if (string.IsNullOrEmpty(I2cAddresses)) { return null; }
            return I2cAddresses.Trim(new char[] { '[', ']' }).Split(',').Select(t => Byte.Parse(t, NumberStyles.HexNumber)).ToArray();
        }

        /// <summary>
        /// Consulted only when --level or --level-aphy is absent, where it turns on Error, Warning
        /// and Info instead of None.
        /// </summary>
        [Option('d', Required = false)]
        public bool DebugOutput { private get; set; }

        [Option("level", Required = false)]
        public string LogLevelString { private get; set; }

        public LogLevels LogLevel 
        {
            get
            {
                if (string.IsNullOrEmpty(LogLevelString))
                {
                    return (DebugOutput == false)
                         ? LogLevels.None
                         : LogLevels.Error | LogLevels.Warning | LogLevels.Info;                        
                }

                // Every character must be a key of the map and matching is case-sensitive, so "E"
                // or any unknown letter throws KeyNotFoundException. Aggregate needs at least one
                // character, which the empty check above guarantees.
                return  LogLevelString.Select(t => _logLevelCharVariants[t]).Aggregate((x, y) => x | y);
            }
        }

        [Option("log-file", Required = false)]
        public string LogFile { get; set; }

        [Option("level-aphy", Required = false)]
        public string LogLevelAPhyString { private get; set; }

        public LogLevels LogLevelAPhy
        {
            get
            {
                if (string.IsNullOrEmpty(LogLevelAPhyString))
                {
                    return (DebugOutput == false)
                         ? LogLevels.None
                         : LogLevels.Error | LogLevels.Warning | LogLevels.Info;
                }

                // Uses the same letter rules as LogLevel, applied to the APhy log.
                return LogLevelAPhyString.Select(t => _logLevelCharVariants[t]).Aggregate((x, y) => x | y);
            }
        }

        [Option("log-format-aphy", Required = false)]
        public string LogFormatAPhyString { get; set; }

        public APhyAppLogFormat LogFormatAPhy
        {
            get
            {
                if (string.IsNullOrEmpty(LogFormatAPhyString))
                {
                    return APhyAppLogFormat.LongDebugLog;
                }

                // Case and surrounding spaces are ignored, so " Short " selects ShortUserLog.
                switch (LogFormatAPhyString.Trim().ToLower())
                {
                    
                    case "long": return APhyAppLogFormat.LongDebugLog;
                    case "short": return APhyAppLogFormat.ShortUserLog;
                    default: throw new ArgumentException(
                        $"Wrong value for 'log-format-aphy' option. Possible values: {APhyAppLogFormat.LongDebugLog} or {APhyAppLogFormat.ShortUserLog}.");
                }
            }
        }

        [Option('f')]
        public bool ForceMode { get; set; }

        [Option('c')]
        public bool ContinuesMode { get; set; }

        [Option("subsystembit", Required = false)]
        public string UseSubSystemId { private get; set; }

        /// <summary>
        /// An absent option gives Default. Only the exact strings "0" and "1" are accepted, with no
        /// trimming, so " 1" throws.
        /// </summary>
        public SubSystemBitValues SubSystemBit
        {
            get
            {
                if (string.IsNullOrEmpty(UseSubSystemId))
                {
                    return SubSystemBitValues.Default;
                }

                switch (UseSubSystemId)
                {
                    case "0":
                        return SubSystemBitValues.NotUse;
                    case "1":
                        return SubSystemBitValues.Use;
                    default:
                        throw new ArgumentException($"Wrong value for 'subsystembit' option. Allowed only: {0} or {1}");
                }                
            }
        }

        [Option("bank-size", Required = false)]
        public string BankSizeStr { get; set; }

        /// <summary>
        /// Parsed as hexadecimal on each read, so "1000" gives 4096. Convert throws FormatException
        /// on non-hex text and OverflowException above 0xFFFFFFFF.
        /// </summary>
        public uint? BankSize
        {
            get
            {
                if (!string.IsNullOrEmpty(BankSizeStr))
                {
                    return Convert.ToUInt32(BankSizeStr, 16);
                }
                else return null;
            }
        }

        [Option("page-mask", Required = false)]
        public string PageMaskStr { get; set; }

        /// <summary>
        /// Hexadecimal like BankSize but limited to 16 bits: "FF" gives 255, and anything above
        /// 0xFFFF overflows.
        /// </summary>
        public ushort? PageMask
        {
            get
            {
                if (!string.IsNullOrEmpty(PageMaskStr))
                {
                    return Convert.ToUInt16(PageMaskStr, 16);
                }
                else return null;
            }
        }

        [Option("remote-endpoint", Required = false)]
        public string RemoteEndpoint { get; set; }

        [Option("rate", Required = false)]
        public int? Rate { get; set; }

        [Option("start-address", Required = false)]
        public string StartAddressString { get; set; }

        /// <summary>
        /// Also hexadecimal: "8000" gives 32768.
        /// </summary>
        public uint? StartAddress
        {
            get
            {
                if (string.IsNullOrEmpty(StartAddressString))
                {
                    return null;
                }

                return Convert.ToUInt32(StartAddressString, 16);
            }
        }

        [Option("file", Required = false)]
        public string BinaryFilePath { get; set; }

        [Option("data", Required = false)]
        public string HexData { get; set; }

        [Option("transport", Required = false)]
        public string TransportTypeString { get; set; }

        /// <summary>
        /// Matching ignores case and surrounding spaces. An absent option yields null, which
        /// differs from the explicit "none" value.
        /// </summary>
        public TransportType? TransportTypeOption
        {
            get
            {
                if (string.IsNullOrEmpty(TransportTypeString))
                {
                    return null;
                }

                switch (TransportTypeString.Trim().ToLower())
                {

                    case "none": return TransportType.NONE;
                    case "rif": return TransportType.RIF;
                    case "vcp": return TransportType.VCP;
                    default: throw new ArgumentException(
                        $"Wrong value for 'transport' option. Possible values: {TransportType.NONE}, {TransportType.RIF} or {TransportType.VCP}.");
                }
            }
        }

        [Option("original", Required = false)]
        public string Original { get; set; }

        [Option("changed", Required = false)]
        public string Changed { get; set; }

        [Option("output", Required = false)]
        public string Output { get; set; }

        [Option("args", Required = false)]
        public IEnumerable<string> Args { get; set; }

        [Option("sources", Required = false)]
        public IEnumerable<string> Sources { get; set; }

        [Option("product", Required = false)]
        public string Product { get; set; }

        [Option("fw-version", Required = false)]
        public string FwVersion { get; set; }

        [Option("database", Required = false)]
        public string Database { get; set; }

        [Option("leaves", Required = false)]
        public IEnumerable<string>  Leaves { get; set; }

        [Option("fwlogs", Required = false)]
        public bool FwLogs { get; set; }

        [Option("beacons", Required = false)]
        public bool Beacons { get; set; }

        [Option("command", Required = false)]
        public string ServerCommand { get; set; }

        [Option("seq", Required = false)]
        public int? Seq { get; set; }

        [Option("username", Required = false)]
        public string UserName { get; set; }

        /// <summary>
        /// CydaLioApp.MaskSecrets hides this value in the startup log, whether it is given as
        /// "--password value" or as "--password=value".
        /// </summary>
        [Option("password", Required = false)]
        public string Password { get; set; }
    }
}
