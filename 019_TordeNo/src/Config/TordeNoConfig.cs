/*
 * Holds the effective configuration values together with a few fixed limits. Setting UartBaudRates
 * or PortsDescriptions also parses each "name:value" item into lookup maps, which back
 * UartBaudRatePairs and GetRelevantDescriptions. Those maps are only ever added to, so across all
 * assignments a name keeps the first value it was given. Validate throws when both I2C and ACMP
 * are enabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NetTools;
using Privito.Common.Logging;
using Privito.Common.Platform;
using Privito.Communication.Server;

namespace TordeNo.Config
{
  public class TordeNoConfig
  {
    /// <summary>
    /// These three values are readonly fields and no option sets them.
    /// </summary>
    public readonly int MaxPendingConnections = 50;
    public readonly int ClientRequestTimeout = 1000;
    public readonly int PortsRefreshTimeout = 5000;

    public ConfigFrame Context { get; set; }

    //
    // ACTUAL CONFIGURATION
    //
    private string _logFilePath;
    private IEnumerable<string> _uartBaudRates;
    private IEnumerable<string> _portsDescriptions;

    /// <summary>
    /// Filled only by the UartBaudRates and PortsDescriptions setters and never cleared, so a later
    /// assignment adds new names but does not replace earlier values.
    /// </summary>
    private Dictionary<string, int> _uartBaudRatesMap = new Dictionary<string, int>();
    private Dictionary<string, string> _descriptionsMap = new Dictionary<string, string>();

    public IEnumerable<string> UartWhiteList { get; set; } = new HashSet<string>();
    public IEnumerable<IPAddressRange> Ipv4WhiteList { get; set; } = new HashSet<IPAddressRange>();

    /// <summary>
    /// On Linux the base is the ApplicationData folder, elsewhere the temp path, with a "Privito"
    /// subfolder in both cases.
    /// </summary>
    private static string PrivitoTempDir => Path.Combine(PlatformInfo.IsLinux
                                                          ? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                                          : Path.GetTempPath(),
                                                        "Privito");

    private static string LogFilePathDefault => Path.Combine(PrivitoTempDir, "TordeNo", "Log", "Log.txt");

    public string LogFilePath
    {
      // Null or empty falls back to the default in both getter and setter, so the getter never
      // returns an empty path.
      get => !string.IsNullOrEmpty(_logFilePath) ? _logFilePath : LogFilePathDefault;
      set => _logFilePath = string.IsNullOrEmpty(value) ? LogFilePathDefault : value;
    }

    public int LogFileSize { get; set; }

    public int LogBackupsNumber { get; set; }

    public LogLevels LogLevelsConsole { get; set; }

    public LogLevels LogLevelsFile { get; set; }

    public int DeviceResponseTimeout { get; set; }

    public IEnumerable<KeyValuePair<string, int>> UartBaudRatePairs => _uartBaudRatesMap.AsEnumerable();

    public IEnumerable<string> UartBaudRates
    {
      // When unset, each call returns a fresh empty list.
      get => _uartBaudRates != null ? _uartBaudRates : new List<string>();
      set
      {
        _uartBaudRates = value;
        foreach (var item in _uartBaudRates)
        {
          // The greedy pattern splits at the last colon, so "a:b:9600" gives name "a:b" and rate
          // 9600; items without a colon are skipped.
          var m = Regex.Match(item, "(?<name>.*):(?<baudrate>.*)");
          if (m.Success)
          {
            var name = m.Groups["name"].Value.Trim();
            // The first value wins: "COM1:9600,COM1:115200" leaves COM1 at 9600.
            if (!_uartBaudRatesMap.ContainsKey(name))
            {
              // A non-numeric rate such as "COM1:fast" throws FormatException partway through,
              // after _uartBaudRates has already been replaced and earlier items mapped.
              _uartBaudRatesMap[name] = int.Parse(m.Groups["baudrate"].Value.Trim());
            }
          }
        }
      }
    }

    public byte[] I2cSlaves { get; set; }

    public bool I2cEnabled { get; set; }

    public bool EthernetEnabled { get; set; }

    public bool AcmpEnabled { get; set; }

    public IEnumerable<string> PortsDescriptions
    {
      get => _portsDescriptions != null ? _portsDescriptions : new List<string>();
      set
      {
        _portsDescriptions = value;
        foreach (var item in _portsDescriptions)
        {
          // Same last-colon split as the baud rates; "COM1:" maps COM1 to an empty description.
          var m = Regex.Match(item, "(?<name>.*):(?<description>.*)");
          if (m.Success)
          {
            var name = m.Groups["name"].Value.Trim();
            if (!_descriptionsMap.ContainsKey(name))
            {
              _descriptionsMap[name] = m.Groups["description"].Value.Trim();
            }
          }
        }
      }
    }

    public string[] FilterUartNames(string[] names)
    {
      // Keeps input order and only names found in UartWhiteList; with the default empty set the
      // result is empty.
      return names.Where(x => UartWhiteList.Contains(x)).ToArray();
    }

    public Dictionary<string, string> GetRelevantDescriptions(IEnumerable<string> names)
    {
      // Names with no description are left out, and repeated names collapse to one entry.
      var result = new Dictionary<string, string>();
      foreach (var name in names)
      {
        if (_descriptionsMap.ContainsKey(name))
        {
          result[name] = _descriptionsMap[name];
        }
      }
      return result;
    }

    public void Validate()
    {
      var errorMessage = string.Empty;

      // This is the only rule checked; any other combination passes.
      var invalidMixedComponents = I2cEnabled && AcmpEnabled;
      if (invalidMixedComponents)
      {
        errorMessage += "Both i2c-enabled and acmp-enabled are true. Only one of them is supported at a time. ";
      }

      var valid = !invalidMixedComponents;
      if (!valid)
      {
        throw new Exception("TordeNo config is invalid: " + errorMessage);
      }
    }
  }
}
