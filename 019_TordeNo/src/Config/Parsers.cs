/*
 * Turns the raw text of one configuration option into a typed value: integers, booleans, trimmed
 * strings, byte lists, log-level masks, UART name lists with ranges, server addresses, baud-rate
 * and description lists, and IPv4 address ranges. Each subclass of OptionItemParser reports a
 * ParserType and implements ParseInternal. The name, baud-rate, description and address-range
 * parsers split on commas, trim each item and drop duplicates. Malformed numbers and unknown log
 * letters surface as exceptions from the conversion calls, while UART and description items
 * without a recognised prefix are silently dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using NetTools;
using Privito.Common.Logging;
using Privito.Communication;
using Privito.Communication.Server;

namespace TordeNo.Config
{
  public class IntegerParser : OptionItemParser
  {
    /// <summary>
    /// Upper case because the input is upper-cased first, so both "0x1F" and "0X1F" match.
    /// </summary>
    private static string HEX_PREFIX = "0X";

    public IntegerParser()
    {
    }

    public override ParserType Type => ParserType.Integer;

    protected override object ParseInternal(string content)
    {
      var contentUpper = content.ToUpper();
      if (contentUpper.StartsWith(HEX_PREFIX))
      {
        // The digits after the prefix are read as base 16, e.g. "0x1F" gives 31.
        return Convert.ToInt32(contentUpper.Substring(HEX_PREFIX.Length), 16);
      }
      // Without a prefix the text is read as decimal; non-digits throw FormatException and values
      // beyond the Int32 range throw OverflowException.
      return Convert.ToInt32(contentUpper);
    }
  }

  public class BoolParser : OptionItemParser
  {
    public BoolParser()
    {
    }

    public override ParserType Type => ParserType.Bool;

    protected override object ParseInternal(string content)
    {
      // Boolean.Parse accepts "true" or "false" in any letter case and throws FormatException for
      // anything else.
      return Boolean.Parse(content.Trim());
    }
  }

  public class StringParser : OptionItemParser
  {
    public StringParser()
    {
    }

    public override ParserType Type => ParserType.String;

    protected override object ParseInternal(string content)
    {
      // Null input stays null rather than throwing.
      return content?.Trim();
    }
  }

  public class ByteArrayParser : OptionItemParser
  {
    private static string HEX_PREFIX = "0X";

    public ByteArrayParser()
    {
    }

    public override ParserType Type => ParserType.ByteArray;

    protected override object ParseInternal(string content)
    {
      return content.Split(',')
        .Select(x => x.Trim())
        .Select(x =>
        {
          var xUpper = x.ToUpper();
          // Every item is read as hex even without the prefix, so "10" gives 16 and "0xFF" gives
          // 255; anything above FF throws OverflowException.
          return Convert.ToByte(xUpper.StartsWith(HEX_PREFIX) ? xUpper.Substring(HEX_PREFIX.Length) : xUpper, 16);
        })
        .ToArray();
    }
  }

  public class LogLevelsParser : OptionItemParser
  {
    /// <summary>
    /// Keys are lower-case letters only, so an upper-case letter is not found.
    /// </summary>
    private Dictionary<char, LogLevels> _levelsMap = new Dictionary<char, LogLevels>
    {
      { 'e', LogLevels.Error },
      { 'w', LogLevels.Warning },
      { 'i', LogLevels.Info },
      { 'd', LogLevels.Debug },
      { 't', LogLevels.Trace },
      { 'n', LogLevels.None }
    };

    public LogLevelsParser()
    {
    }

    public override ParserType Type => ParserType.LogLevels;

    protected override object ParseInternal(string content)
    {
      var levelsInput = content.Trim();
      // Letters are OR-ed together, e.g. "ew" gives Error | Warning; a letter missing from the map
      // throws KeyNotFoundException, and empty or all-space input gives None.
      return levelsInput.Length > 0
          ? levelsInput.Select(t => _levelsMap[t]).Aggregate((x, y) => x | y)
          : LogLevels.None;
    }
  }

  public class UartNamesParser : OptionItemParser
  {
    /// <summary>
    /// Checked in this order with a case-sensitive StartsWith, so "com1" matches no prefix.
    /// </summary>
    private static string[] PREFIXES { get; } = new[] { "COM", "ttyUSB", "ttyS" };

    public UartNamesParser()
    {
    }

    public override ParserType Type => ParserType.UartNames;

    protected override object ParseInternal(string content)
    {
      // Ranges are expanded and flattened, then repeats are removed, e.g. "COM1-3,COM2" gives
      // COM1, COM2, COM3.
      return content.Split(',')
        .Select(x => ParseRange(x.Trim()))
        .SelectMany(x => x)
        .Distinct()
        .ToArray();
    }

    private string[] ParseRange(string inputRange)
    {
      foreach (var prefix in PREFIXES)
      {
        if (inputRange.StartsWith(prefix))
        {
          return GenerateRange(prefix, inputRange);
        }
      }
      // An item with no known prefix yields nothing and so drops out of the result.
      return new string[0];
    }

    private string[] GenerateRange(string namePrefix, string nameRange)
    {
      if (nameRange.Contains("-"))
      {
        var range = nameRange.Split('-')
          .Select(x => x.Trim())
          .ToArray();

        // The start number follows the prefix in the first part, and the end is a bare number or
        // "*" meaning 255. "COM3-COM5" throws FormatException here because the end part keeps its
        // prefix.
        var start = Int32.Parse(range[0].Substring(namePrefix.Length));
        var end = range[1] == "*" ? 255 : Int32.Parse(range[1]);

        // Inclusive range, e.g. "ttyUSB0-2" gives ttyUSB0, ttyUSB1, ttyUSB2. An end one below the
        // start yields nothing, and an end lower than that makes a negative count, which throws
        // ArgumentOutOfRangeException.
        return Enumerable.Range(start, end - start + 1)
          .Select(x => string.Format("{0}{1}", namePrefix, x))
          .ToArray();
      }
      else
      {
        // Without a dash the single name is kept as written, e.g. "COM7".
        return new string[] { nameRange.Trim() };
      }
    }
  }

  public class ServerAddressParser : OptionItemParser
  {
    public ServerAddressParser()
    {
    }

    public override ParserType Type => ParserType.ServerAddress;

    protected override object ParseInternal(string content)
    {
      // The whole text goes to the ServerAddress constructor, which does any format checking.
      return new ServerAddress(content);
    }
  }

  public class UartBaudRatesListParser : OptionItemParser
  {
    public UartBaudRatesListParser()
    {
    }

    public override ParserType Type => ParserType.PortsDescriptions;

    protected override object ParseInternal(string content)
    {
      // Empty items such as the gap in "a,,b" are dropped. Items stay as raw "name:rate" text,
      // which TordeNoConfig.UartBaudRates later splits.
      return content.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(x => x.Trim())
        .Distinct()
        .ToArray();
    }
  }

  public class PortsDescriptionsParser : OptionItemParser
  {
    private static string[] PREFIXES { get; } = new[] { "COM", "ttyUSB", "ttyS", "I2C" };

    public PortsDescriptionsParser()
    {
    }

    public override ParserType Type => ParserType.PortsDescriptions;

    protected override object ParseInternal(string content)
    {
      return content.Split(',')
        .Select(x => ParseDescription(x.Trim()))
        .SelectMany(x => x)
        .Distinct()
        .ToArray();
    }

    private string[] ParseDescription(string descriptionItem)
    {
      foreach (var prefix in PREFIXES)
      {
        if (descriptionItem.StartsWith(prefix))
        {
          // The whole item, including any ":description" part, is kept;
          // TordeNoConfig.PortsDescriptions splits name from description.
          return new string[] { descriptionItem.Trim() };
        }
      }
      return new string[0];
    }
  }

  public class IpAddressRangeParser : OptionItemParser
  {
    public IpAddressRangeParser()
    {
    }

    public override ParserType Type => ParserType.IpAddressRange;

    protected override object ParseInternal(string content)
    {
      // Empty items, e.g. from a trailing comma, become null, and Distinct reduces several of them
      // to one null entry.
      return content.Split(',')
        .Select(x => string.IsNullOrEmpty(x) ? null : IPAddressRange.Parse(x.Trim()))
        .Distinct()
        .ToArray();
    }
  }
}
