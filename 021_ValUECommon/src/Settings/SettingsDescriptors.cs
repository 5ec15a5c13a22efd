using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tools.Common.Settings;
using Tools.Common.Validation;
using Privito.Common;

namespace ValUE.Common.Settings
{
    /// <summary>
    /// Represents setting defining device response timeout.
    /// </summary>
    public class DeviceResponseTimeoutSetting : Setting<int>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const int DefaultTimeout = 500;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultTimeout;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            // Base validation runs first, so the cast below assumes the base check has already
            // accepted the value before it is unboxed as int.
            base.Validate(value);

            var valueInt32 = (int)value;

            // The accepted range is 100 to 9999999 inclusive, which includes the default of 500; a
            // value outside it throws before it is stored.
            if (valueInt32 is < 100 or > 9999999)
            {
                throw new ArgumentOutOfRangeException($"{Name} setting must be in range between {100} and {9999999}.");
            }
        }
    }

    /// <summary>
    /// Represents setting defining discovery interval.
    /// </summary>
    public class DiscoveryIntervalSetting : Setting<int>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const int DefaultInterval = 10000;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultInterval;
    }

    /// <summary>
    /// Represents setting defining whether to enable discovery logging.
    /// </summary>
    public class DiscoveryLoggingSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = false;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether to erase selected address range during uncovered address recovery using eraseAll command. 
    /// </summary>
    public class EraseSelectedSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = true;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether Ethernet discovery is enabled.
    /// </summary>
    public class EthernetDiscoveryEnabledSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = false;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining excluded COM ports.
    /// </summary>
    public class ExcludedComPortsSetting : Setting<uint[]>
    {
        /// <summary>
        /// Default list.
        /// </summary>
        public static readonly uint[] DefaultList = Array.Empty<uint>();

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultList;

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(x => uint.Parse(x)).ToArray();

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => string.Join(",", (uint[])Value);
    }

    /// <summary>
    /// Represents setting defining valid I2C addresses.
    /// </summary>
    public class I2cAddressesSetting : Setting<byte[]>
    {
        /// <summary>
        /// Default addresses.
        /// </summary>
        public static readonly byte[] DefaultAddresses = { 0x28, 0x29, 0x78, 0x2F };

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultAddresses;

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToByte(x.Trim(), fromBase: 16)).ToArray();

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => String.Join(",", ((byte[])Value).Select(x => $"0x{x:X2}"));
    }

    /// <summary>
    /// Represents setting defining I2C bit rate.
    /// </summary>
    public class I2cBitRateSetting : Setting<int>
    {
        /// <summary>
        /// I2C standard rates.
        /// </summary>
        public static readonly int[] StandardRates = { 100, 400, 800 };

        /// <summary>
        /// Default rate.
        /// </summary>
        public const int DefaultRate = 400;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultRate;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            // Base validation runs before the unboxing cast below.
            base.Validate(value);

            var valueInt32 = (int)value;

            // Outside Admin mode the only accepted value is DefaultRate, 400; StandardRates is not
            // consulted, so in Admin mode any integer passes this check.
            if (!ValUEEnv.IsAdminMode && valueInt32 != DefaultRate)
            {
                throw new ArgumentException($"Non-default value {valueInt32} for {Name} setting can be set in Admin mode only.");
            }
        }
    }

    /// <summary>
    /// Represents setting defining I2C discovery mode.
    /// </summary>
    public class I2cDiscoveryModeSetting : Setting<I2cDiscoveryMode>
    {
        /// <summary>
        /// Default mode.
        /// </summary>
        public const I2cDiscoveryMode DefaultMode = I2cDiscoveryMode.I2c;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => I2cDiscoveryMode.I2c;
    }

    /// <summary>
    /// Represents setting defining whether local ports are enabled.
    /// </summary>
    public class LocalPortsEnabledSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = true;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            // Base validation runs before the unboxing cast below.
            base.Validate(value);

            var valueBoolean = (bool)value;

            // Only false is restricted: outside the RnD edition, turning local ports off is
            // rejected, and setting true is always allowed.
            if (!ValUEEnv.Edition.IsRnD() && !valueBoolean)
            {
                throw new ArgumentException("Non-default value for " + Name + " setting can be set in RnD Edition only.");
            }
        }
    }

    /// <summary>
    /// Represents setting defining the logs directory.
    /// </summary>
    public class LogFilesDirectorySetting : Setting<string>
    {
        /// <summary>
        /// Default directory.
        /// </summary>
        public static readonly string DefaultDirectory = Path.Combine(Path.GetTempPath(), "Privito", "ValUE");

        /// <summary>
        /// Static field initializers run in textual order, so this dictionary must stay declared
        /// above the subdirectory fields that fill it; moved below them, it would still be null
        /// when Subdirectory runs and the type initializer would throw.
        /// </summary>
        private static Dictionary<string, string> _subdirectories = new();

        /// <summary>
        /// Application Log subdirectory.
        /// </summary>
        public static readonly string ApplicationLogSubdirectory = Subdirectory("Application Log");

        /// <summary>
        /// RIF Log subdirectory.
        /// </summary>
        public static readonly string RifLogSubdirectory = Subdirectory("RIF Log");

        /// <summary>
        /// TBA Log subdirectory.
        /// </summary>
        public static readonly string TbaLogSubdirectory = Subdirectory("TBA Log");

        /// <summary>
        /// Monitoring Data Log subdirectory.
        /// </summary>
        public static readonly string MonitoringDataLogSubdirectory = Subdirectory("Monitoring Data Log");

        /// <summary>
        /// LM Tool Log subdirectory.
        /// </summary>
        public static readonly string LMToolLogSubdirectory = Subdirectory("LM Tool Log");

        /// <summary>
        /// Custom Monitoring Log subdirectory.
        /// </summary>
        public static readonly string CustomMonitoringLogSubdirectory = Subdirectory("Custom Monitoring Log");

        /// <summary>
        /// Each public static readonly field that calls this passes its own member name as the key
        /// through CallerMemberName, so every subdirectory is registered once per field name. The
        /// returned path is relative, for example "Log\Application Log", and is only turned into a
        /// full path when combined with the chosen directory in Validate.
        /// </summary>
        private static string Subdirectory(string name, [System.Runtime.CompilerServices.CallerMemberName] string key = null)
        {
            // The lock serializes access to the shared dictionary. The ContainsKey check keeps a
            // repeated call with the same key from throwing on Add and returns the path stored
            // first.
            lock (_subdirectories)
            {
                if (!_subdirectories.ContainsKey(key))
                {
                    _subdirectories.Add(key, Path.Combine("Log", name));
                }
                return _subdirectories[key];
            }
        }

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultDirectory;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            // Base validation runs before the directories are created, so a rejected value creates
            // nothing on disk.
            base.Validate(value);

            var valueString = (string)value;

            // Validation creates every registered log subdirectory under the new directory as a
            // side effect, so a directory that cannot be created makes the new value fail with the
            // IO exception from Directory.CreateDirectory. The dictionary is read here without the
            // lock, which relies on all entries having been added during type initialization.
            foreach (var s in _subdirectories.Values)
            {
                var path = Path.Combine(valueString, s);

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
        }
    }

    /// <summary>
    /// Represents setting defining path of log file posted to the server.
    /// </summary>
    public class LoggerLocalPathSetting : Setting<string>
    {
        /// <summary>
        /// Default path.
        /// </summary>
        public static string DefaultPath => string.Empty;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultPath;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            base.Validate(value);

            // The path is passed with true as the second argument, which is the same call pattern
            // ServerCustomPathSetting uses for its directory check; the default value is an empty
            // string.
            ValidationUtils.ValidateFilePath((string)value, true);
        }
    }

    /// <summary>
    /// Represents setting defining max length of user log message.
    /// </summary>
    public class MaxUserLogMessageLengthSetting : Setting<int>
    {
        /// <summary>
        /// Min value.
        /// </summary>
        public const int Min = 50;

        /// <summary>
        /// Max value.
        /// </summary>
        public const int Max = UInt16.MaxValue;

        /// <summary>
        /// Default length.
        /// </summary>
        public const int DefaultLength = 500;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultLength;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            base.Validate(value);

            var valueInt32 = (int)value;

            // Min and Max are inclusive, so 50 and 65535 are both accepted; Max is tied to
            // UInt16.MaxValue.
            if (Min > valueInt32 || valueInt32 > Max)
            {
                throw new ArgumentOutOfRangeException($"{Name} setting must be in range between {Min} and {Max}.");
            }
        }
    }

    /// <summary>
    /// Represents setting defining max number of user log messages.
    /// </summary>
    public class MaxUserLogMessagesSetting : Setting<int>
    {
        /// <summary>
        /// Min value.
        /// </summary>
        public const int Min = 1;

        /// <summary>
        /// Max value.
        /// </summary>
        public const int Max = UInt16.MaxValue;

        /// <summary>
        /// Default count.
        /// </summary>
        public const int DefaultCount = 10000;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultCount;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            base.Validate(value);

            var valueInt32 = (int)value;

            // Min and Max are inclusive, so 1 and 65535 are both accepted, and zero messages is
            // rejected.
            if (Min > valueInt32 || valueInt32 > Max)
            {
                throw new ArgumentOutOfRangeException($"{Name} setting must be in range between {Min} and {Max}.");
            }
        }
    }

    /// <summary>
    /// Represents setting defining recent images.
    /// </summary>
    public class RecentImagesSetting : Setting<string[]>
    {
        /// <summary>
        /// Default addresses.
        /// </summary>
        public static string[] DefaultAddresses => Array.Empty<string>();

        /// <summary>
        /// Storage name (for migration purposes).
        /// </summary>
        public override string StorageNameOld => "ProgrammerRecentFiles";

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultAddresses;

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => value.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToArray();

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => String.Join(Environment.NewLine, (string[])Value);
    }

    /// <summary>
    /// Represents setting defining I2C retry count.
    /// </summary>
    public class RetryCountSetting : Setting<int>
    {
        /// <summary>
        /// Default count.
        /// </summary>
        public const int DefaultCount = 2;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultCount;
    }

    /// <summary>
    /// Represents setting defining I2C retry delay.
    /// </summary>
    public class RetryDelaySetting : Setting<int>
    {
        /// <summary>
        /// Default delay.
        /// </summary>
        public const int DefaultDelay = 100;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultDelay;
    }

    /// <summary>
    /// Represents setting defining recent server addresses used by LM Tool.
    /// </summary>
    [SettingInfo(StorageName = "ServerAddresses2")]
    public class ServerAddressesSetting : Setting<string[]>
    {
        /// <summary>
        /// Default addresses.
        /// </summary>
        public static string[] DefaultAddresses => Array.Empty<string>();

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultAddresses;

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToArray();

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => String.Join(",", (string[])Value);
    }

    /// <summary>
    /// Represents setting defining recent server custom path used by LM Tool.
    /// </summary>
    public class ServerCustomPathSetting : Setting<string>
    {
        /// <summary>
        /// Default address.
        /// </summary>
        public static string Default => string.Empty;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => Default;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            base.Validate(value);

            // This uses the directory counterpart of the file path check in
            // LoggerLocalPathSetting, again passing true; the default value is an empty string.
            ValidationUtils.ValidateDirectoryPath((string)value, true);
        }
    }

    /// <summary>
    /// Represents setting defining disabled server addresses used by LM Tool.
    /// </summary>
    public class ServerDisabledAddressesSetting : Setting<string[]>
    {
        /// <summary>
        /// Default addresses.
        /// </summary>
        public static string[] DefaultAddresses => Array.Empty<string>();

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultAddresses;

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToArray();

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => String.Join(",", (string[])Value);
    }

    /// <summary>
    /// Represents setting defining recent server addresses used by LM Tool.
    /// </summary>
    public class ServerRecentAddressesSetting : Setting<string[]>
    {
        /// <summary>
        /// Default addresses.
        /// </summary>
        public static string[] DefaultAddresses => Array.Empty<string>();

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultAddresses;

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToArray();

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => String.Join(",", (string[])Value);
    }

    /// <summary>
    /// Represents setting defining IP server response timeout.
    /// </summary>
    public class ServerResponseTimeoutSetting : Setting<int>
    {
        /// <summary>
        /// Default timeout.
        /// </summary>
        public const int DefaultTimeout = 1000;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultTimeout;
    }

    /// <summary>
    /// Represents setting defining share follower polling delay.
    /// </summary>
    public class ShareFollowerPollingDelaySetting : Setting<int>
    {
        /// <summary>
        /// Default delay.
        /// </summary>
        public const int DefaultDelay = 100;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultDelay;
    }

    /// <summary>
    /// Represents setting defining share response timeout.
    /// </summary>
    public class ShareResponseTimeoutSetting : Setting<int>
    {
        /// <summary>
        /// Default timeout.
        /// </summary>
        public const int DefaultTimeout = 3000;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultTimeout;
    }

    /// <summary>
    /// Represents setting defining share service address.
    /// </summary>
    public class ShareServiceAddressSetting : Setting<string>
    {
        /// <summary>
        /// Default address.
        /// </summary>
        public static readonly string DefaultAddress = "https://collab-hub.example";

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultAddress;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            base.Validate(value);

            // The same check is exposed as the public IsValid so callers can test an address
            // without assigning it and catching the exception.
            if (!IsValid((string)value))
            {
                throw new ArgumentException($"Address is not valid.");
            }
        }

        /// <summary>
        /// Validates address;
        /// </summary>
        /// <param name="uriString">URI string to validate.</param>
        public static bool IsValid(string uriString)
        {
            // A relative string such as "collab-hub.example" fails here because UriKind.Absolute
            // requires a scheme; a null or empty string also makes TryCreate return false.
            if (!Uri.TryCreate(uriString, UriKind.Absolute, out var uri))
            {
                return false;
            }

            // This rejects an absolute URI whose host is not a recognized DNS name or IP address,
            // including one with an empty host.
            if (Uri.CheckHostName(uri.Host) == UriHostNameType.Unknown)
            {
                return false;
            }

            // Only https is accepted, so an otherwise valid http address is rejected. The scheme
            // is lowercased before the comparison, so the check does not depend on case.
            if (uri.Scheme.ToLower() != "https")
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Represents setting defining sharing duration.
    /// </summary>
    public class SharingDurationSetting : Setting<int>
    {
        /// <summary>
        /// Min duration.
        /// </summary>
        public const int MinDuration = 1;

        /// <summary>
        /// Max duration.
        /// </summary>
        public const int MaxDuration = UInt16.MaxValue;

        /// <summary>
        /// Default duration.
        /// </summary>
        public const int DefaultDuration = 24 * 60;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultDuration;
    }

    /// <summary>
    /// Represents setting defining whether to show device description string.
    /// </summary>
    public class ShowDeviceDescriptionStringSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = false;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether to show empty ports.
    /// </summary>
    public class ShowEmptyPortsSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = false;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether to read and show product type property when using cachedifference search action.
    /// </summary>
    public class ShowProductTypeSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = false;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether to show user device description string.
    /// </summary>
    public class ShowUserDeviceDescriptionStringSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = false;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether to show user device description string as device name.
    /// </summary>
    public class ShowUserDeviceDescriptionStringAsDeviceNameSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = false;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether sounds are enabled.
    /// </summary>
    public class SoundsEnabledSetting : Setting<bool>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const bool DefaultValue = true;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining Spider erase command timeout.
    /// </summary>
    public class SpiderEraseTimeoutSetting : Setting<int>
    {
        /// <summary>
        /// Default erase timeout.
        /// </summary>
        public const int DefaultEraseTimeout = 3000;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultEraseTimeout;
    }

    /// <summary>
    /// Represents setting defining list of standard UART bit rates.
    /// </summary>
    public class UartBaudRateStandardListSetting : Setting<int[]>
    {
        /// <summary>
        /// Default rates.
        /// </summary>
        public static int[] DefaultRates => new int[] { 115200 };

        /// <summary>
        /// Standard rates.
        /// </summary>
        public static int[] StandardRates
        {
            // The array is built on every read, so a caller that changes the returned array does
            // not affect later reads.
            get
            {
                // The edition is checked on every access rather than cached, so callers always see
                // the rate list for the current edition.
                if (!ValUEEnv.Edition.IsRnD())
                {
                    return new int[] { 115200, 460800 };
                }
                else
                {
                    return new int[] { 115200, 230400, 460800, 921600, 1843200, 3686400 };
                }
            }
        }

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultRates;

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(x => Int32.Parse(x)).ToArray();

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => string.Join(",", (int[])Value);

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            // Base validation runs before the value is cast to int[].
            base.Validate(value);

            // StandardRates is built anew on every read and depends on the edition, so a list
            // saved in an RnD edition with rates such as 921600 fails validation in any other
            // edition, where only 115200 and 460800 are accepted. An empty list passes, because
            // Any returns false.
            if (((int[])value).Any(x => !StandardRates.Contains(x)))
            {
                throw new ArgumentException("Rates list for " + Name + " setting contains non-standard rates.");
            }
        }
    }

    /// <summary>
    /// Represents setting defining UPT file number mappings.
    /// </summary>
    public abstract class UptFileNumberMappingsSetting : Setting<EnumDefinition>
    {
        /// <summary>
        /// Max setup value.
        /// </summary>
        public const ushort MaxSetupValue = 1023;

        /// <summary>
        /// Max board value.
        /// </summary>
        public const byte MaxBoardValue = 255;

        /// <summary>
        /// Max device value.
        /// </summary>
        public const byte MaxDeviceValue = 15;

        /// <summary>
        /// Max file version.
        /// </summary>
        public const ushort MaxFileVersion = 1023;

        /// <summary>
        /// Max value.
        /// </summary>
        protected abstract ushort MaxValue { get; }

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => EnumDefinition.Parse(value);

        /// <summary>
        /// Gets storage type.
        /// </summary>
        public override StorageType StorageType => StorageType.Settings;

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            // Base validation runs before the EnumDefinition cast and the walk over its elements.
            base.Validate(value);

            // Each mapped value is checked against the limit supplied by the derived class: 1023
            // for setup, 255 for board and 15 for device. For example, the board default includes
            // 52, which passes, and the same value in device mappings would be rejected because 52
            // is greater than 15. Only the upper bound is checked here.
            foreach (var element in ((EnumDefinition)value).Elements)
            {
                if (element.Value > MaxValue)
                {
                    throw new ArgumentException($"Element value {element.Value} is greater than max value {MaxValue}.");
                }
            }
        }
    }

    /// <summary>
    /// Represents setting defining UPT file number setup mappings.
    /// </summary>
    public class UptFileNumberSetupMappingsSetting : UptFileNumberMappingsSetting
    {
        /// <summary>
        /// Default mappings.
        /// </summary>
        public static readonly EnumDefinition DefaultMappings = new EnumDefinition()
        {
            1, 2
        };

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultMappings;

        /// <summary>
        /// Max value.
        /// </summary>
        protected override ushort MaxValue => MaxSetupValue;
    }

    /// <summary>
    /// Represents setting defining UPT file number board mappings.
    /// </summary>
    public class UptFileNumberBoardMappingsSetting : UptFileNumberMappingsSetting
    {
        /// <summary>
        /// Default mappings.
        /// </summary>
        public static readonly EnumDefinition DefaultMappings = new EnumDefinition()
        {
            1, 2, 21, 22, 23, 24, 3, 4, 51, 52
        };

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultMappings;

        /// <summary>
        /// Max value.
        /// </summary>
        protected override ushort MaxValue => MaxBoardValue;
    }

    /// <summary>
    /// Represents setting defining UPT file number device mappings.
    /// </summary>
    public class UptFileNumberDeviceMappingsSetting : UptFileNumberMappingsSetting
    {
        /// <summary>
        /// Default mappings.
        /// </summary>
        public static readonly EnumDefinition DefaultMappings = new EnumDefinition()
        {
            1, 2, 3
        };

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultMappings;

        /// <summary>
        /// Max value.
        /// </summary>
        protected override ushort MaxValue => MaxDeviceValue;
    }

    /// <summary>
    /// Represents storage for UPT mappings.
    /// </summary>
    public class UptMappingsStorage : ValUESettingsStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UptMappingsStorage" /> class.
        /// </summary>
        /// <param name="path">File path of setting storage.</param>
        public UptMappingsStorage(string path) : base(path)
        {
        }

        /// <summary>
        /// Gets storage type.
        /// </summary>
        public override StorageType StorageType => StorageType.Settings;
    }

    /// <summary>
    /// Represents an abstract base setting.
    /// </summary>
    /// <typeparam name="T">The type of the setting value.</typeparam>
    public abstract class Setting<T> : Setting
    {
        /// <summary>
        /// Gets type of setting value.
        /// </summary>
        public override Type ValueType => typeof(T);

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => default(T);
    }
}
