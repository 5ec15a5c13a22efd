/*
 * Shared vocabulary for configuration options: where an option may be given, which kind of parser
 * turns its text into a value, and the key strings that name each option.
 */
using System;

namespace TordeNo.Config
{
  /// <summary>
  /// Marked as flags so scopes combine: an option accepted both on the command line and in the file
  /// has CLI | FILE, value 0x3.
  /// </summary>
  [Flags]
  public enum OptionItemScope
  {
    CLI = 0x1,
    FILE = 0x2,
  }

  /// <summary>
  /// Kinds that parser classes report through their Type property.
  /// </summary>
  public enum ParserType
  {
    Integer,
    Bool,
    String,
    ByteArray,
    LogLevels,
    UartNames,
    UartBaudRates,
    ServerAddress,
    PortsDescriptions,
    IpAddressRange
  }

  /// <summary>
  /// Option keys are lower-case words joined by hyphens, kept as constants so lookups share one
  /// spelling.
  /// </summary>
  public static class OptionNames
  {
    public const string Address = "address";
    public const string MultiInstance = "multi-instance";
    public const string LogFile = "log-file";
    public const string LogFileSize = "log-size";
    public const string LogBackups = "log-backups";
    public const string LogLevelsConsole = "log-levels-console";
    public const string LogLevelsFile = "log-levels-file";
    public const string DeviceResponseTimeout = "device-response-timeout";
    public const string UartWhiteList = "uart-white-list";
    public const string I2cSlaves = "i2c-slaves";
    public const string UartBaudRates = "uart-baudrates";
    public const string I2cEnabled = "i2c-enabled";
    public const string EthernetEnabled = "ethernet-enabled";
    public const string AcmpEnabled = "acmp-enabled";
    public const string PortsDescriptions = "ports-descriptions";
    public const string Ipv4WhiteList = "ipv4-white-list";
  }
}
