/*
 * Parses a command-line port argument into an interface type and, where needed, a UART port number
 * or I2C slave address. The constructor lowercases the text and parses it once. Server-specific
 * arguments go to ServerPortContext instead. Autodetection forms skip number parsing.
 * InterfaceType and IsAutodetection are recomputed from the stored text on every read, so the
 * number and address getters check the type and return null in autodetection mode. PortPrefix
 * lists the recognised prefixes and maps UART prefixes to device-name prefixes for the platform.
 */
using System;
using System.Net;
using System.Globalization;
using System.Text.RegularExpressions;
using Privito.Common.Platform;
using Privito.Communication;
using Privito.Communication.Server;

namespace CydaLio
{
  public class PortArgument
  {
    private readonly string _argument;
    private byte _uartPortNumber;
    private byte _i2cSlaveAddress;

    public PortArgument(string argument)
    {
      // Lowercasing here lets every prefix test compare against lower-case constants; "COM3"
      // becomes "com3".
      _argument = argument.ToLower();
      Parse();
    }

    private void Parse()
    {
      // Checked before the type switch, so server arguments never reach the interface parsers, and
      // ServerContext is set only for them.
      if (ServerPortContext.IsServerSpecific(_argument)) // Server specific args
      {
        ServerContext = new ServerPortContext(_argument);
        return;
      }

      switch (InterfaceType)
      {
        case InterfaceType.Uart:
          ParseUartPortNumber();
          break;

        case InterfaceType.I2C:
          ParseI2cPort();
          break;

        case InterfaceType.Ethernet:
          ParseEthernetPort();
          break;

        case InterfaceType.ACmp:
        case InterfaceType.APhy:
          break;

        default:
          // An argument whose prefix matches none of the types is classed as Invalid and ends
          // here.
          throw new CommandLineException($"Unsupported port type {_argument} Supported port types: UART (u prefix), I2C (i prefix), IPv4 (ip prefix), Ethernet (e prefix)");
      }
    }

    private void ParseUartPortNumber()
    {
      if (IsAutodetection)
        return;

      _uartPortNumber = PortNameUtils.ParseUartPortNumber(_argument);
    }

    private void ParseI2cPort()
    {
      if (IsAutodetection)
        return;

      _i2cSlaveAddress = PortNameUtils.ParseI2cSlaveAddress(_argument);
    }

    private void ParseEthernetPort()
    {
      if (IsAutodetection)
        return;

      // Both patterns expect lower-case hex MACs without separators; "e2-0011aabbccdd" matches the
      // first with interface index 2.
      var ethernetNamePattern1 = @"^e(?<interfaceIndex>\d+)-(?<remoteMac>[0-9a-f]{12})$"; // eXX-YYYYYYYYYYYY
      var ethernetNamePattern2 = @"^eth-(?<localMac>[0-9a-f]{12})-(?<remoteMac>[0-9a-f]{12})$"; // eth-XXXXXXXXXXXX-YYYYYYYYYYYY

      Match ethernetNameMatch1 = Regex.Match(_argument.ToLower(), ethernetNamePattern1);
      Match ethernetNameMatch2 = Regex.Match(_argument.ToLower(), ethernetNamePattern2);

      if (ethernetNameMatch1.Success)
      {
        var indexOfAdapter = 0;
        // Group 1 is interfaceIndex, and \d+ already guarantees digits, so this fails only when
        // the number exceeds the Int32 range.
        bool isNumber = int.TryParse(ethernetNameMatch1.Groups[1].Value,
                                     NumberStyles.Integer,
                                     new CultureInfo("en-us"),
                                     out indexOfAdapter);
        if (!isNumber)
          throw new CommandLineException("Could not parse index of ethernet adapter from the arg:" + _argument + ". Use \"PORTS\" command for looking possible values");
        return;
      }

      // Text that fits neither form, such as "e2" with no MAC, is rejected.
      if (!ethernetNameMatch2.Success)
        throw new CommandLineException("Could not parse ethernet port name from the arg:" + _argument + ". Use \"PORTS\" command for looking possible values");
    }

    public bool IsAutodetection
    {
      get
      {
        if (ServerPortContext.IsServerSpecific(_argument))
        {
          return ServerContext.IsAutodetection;
        }
        // UART autodetection must be exactly "ua", while I2C and Ethernet accept any text after
        // "ia" or "ea".
        return _argument == "ua" ||
               _argument.StartsWith("ia") ||
               _argument.StartsWith("ea");
      }
    }

    public string PortMask
    {
      get { return _argument; }
    }

    public InterfaceType InterfaceType
    {
      get
      {             
        // Tests run in order and the first match wins: "ttyusb0" is UART, any text starting with
        // "i" is I2C, any starting with "e" is Ethernet, and anything unmatched is Invalid.
        if (_argument.StartsWith("u") ||
            _argument.StartsWith("com") ||
            _argument.StartsWith("ttyusb") ||
            _argument.StartsWith("ttys"))
        {
          return InterfaceType.Uart;
        }
        if (_argument.StartsWith("i"))
        {
          return InterfaceType.I2C;
        }
        if (_argument.StartsWith("e"))
        {
          return InterfaceType.Ethernet;
        }
        if (_argument.StartsWith(PortPrefix.APHY))
        {
          return InterfaceType.APhy;
        }
        if (_argument.StartsWith(PortPrefix.ACMP))
        {
          return InterfaceType.ACmp;
        }
        return InterfaceType.Invalid;
      }
    }

    /// <summary>
    /// Ip address of server adapter
    /// </summary>
    public IPAddress LocalIpAddress { get; private set; }

    /// <summary>
    /// Port on server adapter
    /// </summary>
    public int LocalIpPort { get; private set; }

    public byte? UartPortNumber
    {
      get
      {        
        if (InterfaceType != InterfaceType.Uart)
        {
          throw new Exception("Supported for Uart ports only!");
        }
        // Returns the number parsed in the constructor, or null in autodetection mode, where no
        // number was parsed.
        return IsAutodetection ? null : (byte?)_uartPortNumber;
      }
    }
    public byte? I2cSlaveAddress
    {
      get
      {         
        if (InterfaceType != InterfaceType.I2C)
        {
          throw new Exception("Supported for I2C ports only!");
        }
        return IsAutodetection ? null : (byte?)_i2cSlaveAddress;
      }
    }

    public ServerPortContext ServerContext { get; private set; }
  }

  public static class PortPrefix
  {
    public const string UA = "ua";
    public const string IA = "ia";
    public const string I = "i";
    public const string U = "u";
    public const string COM = "com";
    public const string TTYUSB = "ttyusb";
    public const string TTYS = "ttys";
    public const string E = "e";
    public const string EA = "ea";
    public const string APHY = "aphy";
    public const string ACMP = "acmp";

    public const string LOCALHOST = "localhost";
    public static string TCP => ServerAddress.TcpPrefix;

    public static string GetEffectiveUartPrefix(string prefix)
    {
      // The prefix is lowercased, so "COM" and "com" both match; "u" resolves to COM on Windows
      // and to ttyUSB elsewhere.
      switch (prefix.ToLower())
      {
        case U:
          return PlatformInfo.IsWin ? "COM" : "ttyUSB";

        case COM:
          return "COM";

        case TTYUSB:
          return "ttyUSB";

        case TTYS:
          return "ttyS";

        default:
          throw new Exception("Could not resolve effective UART prefix for \"" + prefix + "\".");
      }
    }
  }
}
