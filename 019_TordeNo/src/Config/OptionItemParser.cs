/*
 * Base for the per-option parsers. Parse turns whatever a ConfigFrame holds, whether a string, a
 * bool or a string list, into one trimmed string and hands it to the subclass's ParseInternal.
 * Create maps a ParserType to its parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication.Server;

namespace TordeNo.Config
{
    /// <summary>
    /// Base class for type safe option item parser
    /// </summary>
    public abstract class OptionItemParser
    {
        public abstract ParserType Type { get; }
        
        public TResult Parse<TResult>(object content)
        {
            var trimmedContent = string.Empty;

            // Lists are joined by the same rule as ConfigFrame.Serialize: commas, unless an item
            // already contains one, in which case spaces. For example, ["0x28","0x29"] becomes
            // "0x28,0x29".
            if (content is IEnumerable<string> list)
            {
                if (list.Any(x => x.Contains(",")))
                {
                    trimmedContent = string.Join(" ", list);
                }
                else
                {
                    trimmedContent = string.Join(",", list);
                }
            }
            else if (content is bool)
            {
                // A bool becomes "True" or "False" before parsing.
                trimmedContent = content.ToString();
            }
            else
            {
                // Null becomes an empty string, so a missing default reaches ParseInternal as "".
                trimmedContent = (content != null ? content as string : string.Empty);
            }

            // The cast throws InvalidCastException if the parser returns an object that cannot be
            // cast to TResult.
            return (TResult)(ParseInternal(trimmedContent.Trim()));
        }

        protected abstract object ParseInternal(string content);

        public static OptionItemParser Create(ParserType type)
        {
            switch (type)
            {
                case ParserType.Integer:
                    return new IntegerParser();
                case ParserType.Bool:
                    return new BoolParser();
                case ParserType.String:
                    return new StringParser();
                case ParserType.ByteArray:
                    return new ByteArrayParser();
                case ParserType.LogLevels:
                    return new LogLevelsParser();
                case ParserType.UartNames:
                    return new UartNamesParser();
                case ParserType.UartBaudRates:
                    return new UartBaudRatesListParser();
                case ParserType.ServerAddress:
                    return new ServerAddressParser();
                case ParserType.PortsDescriptions:
                    return new PortsDescriptionsParser();
                case ParserType.IpAddressRange:
                    return new IpAddressRangeParser();
                default:
                    throw new ArgumentException($"Not supported parser type - '{type}'");
            }
        }
    }
}
