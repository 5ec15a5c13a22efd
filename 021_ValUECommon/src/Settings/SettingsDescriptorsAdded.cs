using System;
using System.Globalization;
using System.Linq;
using Privito.Abstractions;

namespace ValUE.Common.Settings
{
    /// <summary>
    /// Represents setting defining automatic discovery mode.
    /// </summary>
    public class AutoDiscoveryModeSetting : Setting<AutoDiscoveryMode>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const AutoDiscoveryMode DefaultValue = AutoDiscoveryMode.Always;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether APhy.App discovery is enabled.
    /// </summary>
    public class APhyAppDiscoveryEnabledSetting : Setting<bool>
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
    /// Represents setting defining whether burn is selected in the programmer.
    /// </summary>
    public class BurnSelectedSetting : Setting<bool>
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
    /// Represents setting defining the default chip family.
    /// </summary>
    public class DefaultFamilySetting : Setting<ChipFamily>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const ChipFamily DefaultValue = ChipFamily.DEV;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining the font size of the scripting editor.
    /// </summary>
    public class ScriptingFontSizeSetting : Setting<ushort>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const ushort DefaultValue = 12;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining the recently used custom monitoring configuration.
    /// </summary>
    public class CustomMonitoringRecentConfigSetting : Setting<string>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public static string DefaultValue => string.Empty;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining APhy.App response timeout.
    /// </summary>
    public class APhyAppResponseTimeoutSetting : Setting<int>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const int DefaultValue = 10000;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining APhy.App socket poll timeout.
    /// </summary>
    public class APhyAppSocketPollTimeoutSetting : Setting<int>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const int DefaultValue = 1;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining cable diagnostics delay.
    /// </summary>
    public class CableDiagnosticsDelaySetting : Setting<int>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const int DefaultValue = 600;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether Ayalon HIF messages are logged.
    /// </summary>
    public class AyalonHifLoggingSetting : Setting<bool>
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
    /// Represents setting defining the APhy.App log format.
    /// </summary>
    public class APhyAppLogFormatSetting : Setting<APhyAppLogFormat>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const APhyAppLogFormat DefaultValue = APhyAppLogFormat.Short;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether APhy SDK function calls are logged.
    /// </summary>
    public class APhySdkFunctionsLoggingSetting : Setting<bool>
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
    /// Represents setting defining number of backup log files.
    /// </summary>
    public class BackupLogFilesNumberSetting : Setting<int>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const int DefaultValue = 5;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining fiber refresh rate.
    /// </summary>
    public class FiberRefreshRateSetting : Setting<uint>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const uint DefaultValue = 2;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether fiber data is refreshed automatically.
    /// </summary>
    public class FiberAutoRefreshEnabledSetting : Setting<bool>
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
    /// Represents setting defining indications refresh rate.
    /// </summary>
    public class IndicationsRefreshRateSetting : Setting<uint>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const uint DefaultValue = 2;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether indications are refreshed automatically.
    /// </summary>
    public class IndicationsAutoRefreshEnabledSetting : Setting<bool>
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
    /// Represents setting defining interfaces refresh rate.
    /// </summary>
    public class InterfacesRefreshRateSetting : Setting<uint>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const uint DefaultValue = 2;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether interfaces are refreshed automatically.
    /// </summary>
    public class InterfacesAutoRefreshEnabledSetting : Setting<bool>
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
    /// Represents setting defining HDCP refresh rate.
    /// </summary>
    public class HdcpRefreshRateSetting : Setting<uint>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const uint DefaultValue = 2;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining whether HDCP data is refreshed automatically.
    /// </summary>
    public class HdcpAutoRefreshEnabledSetting : Setting<bool>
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
    /// Represents setting defining device polling timeout.
    /// </summary>
    public class DevicePollingTimeoutSetting : Setting<int>
    {
        /// <summary>
        /// Default value.
        /// </summary>
        public const int DefaultValue = 5000;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultValue;
    }

    /// <summary>
    /// Represents setting defining APhy remote sessions ("address#secret" entries).
    /// </summary>
    public class APhyRemoteSessionsSetting : Setting<string[]>
    {
        /// <summary>
        /// Default sessions.
        /// </summary>
        public static string[] DefaultSessions => Array.Empty<string>();

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultSessions;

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
    /// Represents setting defining addresses of ACMP-over-terminal sessions.
    /// </summary>
    public class APhyAcmpOverTerminalSessionsSetting : Setting<string[]>
    {
        /// <summary>
        /// Default sessions.
        /// </summary>
        public static string[] DefaultSessions => Array.Empty<string>();

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultSessions;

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
    /// Represents setting defining where ACMP buses come from.
    /// </summary>
    public class APhyAcmpBusSourceSetting : Setting<APhyAcmpBusSource>
    {
        /// <summary>
        /// Default source.
        /// </summary>
        public const APhyAcmpBusSource DefaultSource = APhyAcmpBusSource.All;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultSource;
    }

    /// <summary>
    /// Represents setting defining custom ACMP bus numbers (decimal, comma separated).
    /// </summary>
    public class APhyAcmpCustomBusesSetting : Setting<byte[]>
    {
        /// <summary>
        /// Default buses.
        /// </summary>
        public static byte[] DefaultBuses => new byte[] { 1 };

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultBuses;

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToByte(x.Trim(), CultureInfo.InvariantCulture)).ToArray();

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => String.Join(",", (byte[])Value);
    }

    /// <summary>
    /// Represents setting defining where ACMP addresses come from.
    /// </summary>
    public class APhyAcmpAddressSourceSetting : Setting<APhyAcmpAddressSource>
    {
        /// <summary>
        /// Default source.
        /// </summary>
        public const APhyAcmpAddressSource DefaultSource = APhyAcmpAddressSource.DeviceTree;

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultSource;
    }

    /// <summary>
    /// Represents setting defining custom ACMP addresses: the VA7044 address, then up to four
    /// VA7031 addresses.
    /// </summary>
    public class APhyAcmpCustomAddressesSetting : Setting<byte[]>
    {
        /// <summary>
        /// Max count of addresses: one VA7044 and four VA7031.
        /// </summary>
        public const int MaxCount = 5;

        /// <summary>
        /// Max 7-bit I2C address.
        /// </summary>
        public const byte MaxAddress = 0x7F;

        /// <summary>
        /// Default addresses.
        /// </summary>
        public static byte[] DefaultAddresses => new byte[] { 0x28, 0x22, 0x23, 0x24, 0x25 };

        /// <summary>
        /// Describes the text form for the user.
        /// </summary>
        public static string FormatDescription => "VA7044 address, then up to four VA7031 addresses, hex, comma separated (e.g. 0x28,0x22,0x23,0x24,0x25).";

        /// <summary>
        /// Default value.
        /// </summary>
        public override object ValueDefault => DefaultAddresses;

        /// <summary>
        /// Formats addresses as "0x28,0x22".
        /// </summary>
        public static string FormatAddresses(byte[] addresses) => String.Join(",", addresses.Select(x => $"0x{x:X2}"));

        /// <summary>
        /// Parses hex addresses separated by commas; throws with a readable message when the text
        /// is not valid.
        /// </summary>
        public static byte[] ParseAddresses(string text)
        {
            var addresses = (text ?? string.Empty).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                .Select(x =>
                {
                    try
                    {
                        return Convert.ToByte(x.Trim(), 16);
                    }
                    catch (Exception)
                    {
                        throw new FormatException($"\"{x.Trim()}\" is not a hex address.");
                    }
                })
                .ToArray();

            CheckAddresses(addresses);

            return addresses;
        }

        /// <summary>
        /// Converts value string to object.
        /// </summary>
        /// <param name="value">String value to convert.</param>
        public override object Parse(string value) => ParseAddresses(value);

        /// <summary>
        /// Saves value string.
        /// </summary>
        public override string Save() => FormatAddresses((byte[])Value);

        /// <summary>
        /// Validates new setting value.
        /// </summary>
        /// <param name="value">Setting value to validate.</param>
        protected override void Validate(object value)
        {
            base.Validate(value);

            CheckAddresses((byte[])value);
        }

        private static void CheckAddresses(byte[] addresses)
        {
            if (addresses.Length == 0 || addresses.Length > MaxCount)
            {
                throw new ArgumentException($"From 1 to {MaxCount} addresses are expected.");
            }

            if (addresses.Any(x => x > MaxAddress))
            {
                throw new ArgumentException($"Addresses must not be greater than 0x{MaxAddress:X2}.");
            }

            if (addresses.Distinct().Count() != addresses.Length)
            {
                throw new ArgumentException("Addresses must be unique.");
            }
        }
    }

    /// <summary>
    /// The APhy host address: fixed to the local host (see ValUESettings.APhyHostAddress).
    /// </summary>
    public static class APhyHostAddressSetting
    {
        /// <summary>
        /// Default address.
        /// </summary>
        public const string DefaultAddress = "127.0.0.1";

        /// <summary>
        /// Whether the text is a host name or an IP address.
        /// </summary>
        public static bool IsValid(string address) => Uri.CheckHostName(address?.Trim()) != UriHostNameType.Unknown;
    }
}
