/*
 * Extracts a UART port number or an I2C slave address from port argument text, and throws
 * CommandLineException when the text has no usable form.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Privito.Communication;

namespace CydaLio
{
  public static class PortNameUtils
  {
    public static byte ParseUartPortNumber(string arg)
    {
      string uartportPattern = "(?i)^(u|COM|ttyUSB|ttyS)(?<number>\\d+)$";

      var rMatch = Regex.Match(arg, uartportPattern);

      byte result = 0;

      if (rMatch.Success)
      {
        // Group 2 is the named number group, after the unnamed prefix group. The TryParse result
        // is ignored, so a value above 255, such as "com300", yields 0.
        byte.TryParse(rMatch.Groups[2].Value, out result);
      }
      else
      {
        throw new CommandLineException("Could not parse Uart port number. Number must be a decimal in range from 1 to 256 or 'a' for auto detection mode. Actual:" + arg);
      }
      return result;
    }

    public static byte ParseI2cSlaveAddress(string arg)
    {
      byte result = 0;

      // Names with at most one '-' take the two characters after the first one as hex: "i3a" gives
      // 0x3A = 58. Longer names are parsed by I2cPortName.
      if (arg.Split('-').Length <= 2)
      {
        if (!byte.TryParse(arg.Substring(1, 2), NumberStyles.HexNumber, new CultureInfo("en-us"), out result))
          throw new CommandLineException("Could not parse I2C slave address. Expected hexadecimal number in range from 0 to 7F or 'a' for autodetection. Actual: " + arg.Substring(1));
      }
      else
      {
        var name = new I2cPortName(arg);
        result = name.SlaveAddress;
      }

      return result;
    }
  }
}
