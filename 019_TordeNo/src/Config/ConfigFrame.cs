/*
 * Holds every TordeNo option as a property whose attributes tie it to a command-line flag and to
 * metadata: its XML name, parser, default text, scope and help. The constructor builds MetaMap by
 * reflection, and the other methods look options up through it, either by property name or by XML
 * name. Values stay as raw strings or string lists until GetOrDefault runs them through the
 * option's parser, with the default standing in for null. Set fills properties from name/value
 * pairs, while Get, Serialize and ToXml go the other way, producing text that Set and the parsers
 * read back.
 */
using CommandLine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using NetTools;

namespace TordeNo.Config
{
    /// <summary>
    /// Configuration data holder
    /// </summary>
    public class ConfigFrame
    {
        /// <summary>
        /// ToXml writes these help texts as XML comments above their elements in the saved file, so
        /// the file explains its own syntax.
        /// </summary>
        const string LogLevelsConsoleHelp = @"Log Levels Usage:
- disable: n
- default: remove <log-levels-console> or <log-levels-file> tag
- errors and warnings: ew
- all: ewidt";
        const string UartWhiteListHelp = @"Uart White List Usage:
COM1-*,COM1-10,COM20
ttyUSB0-*,ttyUSB0,ttyUSB2
ttyS0-10,ttyS0-*";

        const string I2cSlavesHelp = @"I2C Slave List Usage:
0x28,0x29,0x78";

        const string UartBaudRatesHelp = @"Uart Baud Rates Usage:
COM1:115200,COM2:230400
ttyUSB0:115200,ttyUSB1:230400";

        const string PortsDescriptionsHelp = @"Ports Descriptions Usage:
COM1:COM1_Description,I2C-856C1517-0x28:I2C-0x28_Description
ttyUSB0:ttyUSB0_Description,ttyUSB3:ttyUSB3_Description";

        const string Ipv4WhiteListHelp = @"Ipv4 White List Usage:
172.23.4.191,172.23.4.192
172.23.4.230-235,172.23.4.240-172.23.4.245";

        /// <summary>
        /// Lookup table - from property name to metadata
        /// </summary>
        public Dictionary<string, OptionItemMetadataAttribute> MetaMap;

        /// <summary>
        /// Every public property must carry exactly one OptionItemMetadataAttribute, or Single
        /// throws here. MetaMap is a field, so reflection over properties skips it.
        /// </summary>
        public ConfigFrame()
        {
            MetaMap = new Dictionary<string, OptionItemMetadataAttribute>();

            foreach (var property in GetType().GetProperties())
            {
                var meta = property.GetCustomAttributes(typeof(OptionItemMetadataAttribute), false).OfType<OptionItemMetadataAttribute>().Single();

                this.MetaMap[property.Name] = meta;

                // Only the non-nullable bool gets its default now, because it can never be null
                // and GetOrDefault would never fall back to the metadata default for it. The bool?
                // options stay null until they are set.
                if (property.PropertyType == typeof(bool))
                {
                    property.SetValue(this, meta.Parser.Parse<bool>(meta.Default));
                }
            }
        }

        /// <summary>
        /// Address, MultiInstance, LogFilePath, LogFileSize and LogBackupsNumber are CLI-scoped
        /// only, so ToXml leaves them out of the file.
        /// </summary>
        [Option("address", HelpText = "Address to start, e.g.: tcp://127.0.0.1:11000")]
        [OptionItemMetadata("address", ParserType.ServerAddress, "tcp://127.0.0.1:11000", OptionItemScope.CLI)]
        public string Address { get; set; }

        [Option("multi-instance", HelpText = "Allow starting multiple server instances")]
        [OptionItemMetadata("multi-instance", ParserType.Bool, "false", OptionItemScope.CLI)]
        public bool MultiInstance { get; set; }

        [Option("log-file", HelpText = "Log file path")]
        [OptionItemMetadata("log-file", ParserType.String, null, OptionItemScope.CLI)]
        public string LogFilePath { get; set; }

        [Option("log-size", HelpText = "Max size of log file in MB (default: 20)")]
        [OptionItemMetadata("log-size", ParserType.Integer, "20", OptionItemScope.CLI)]
        public string LogFileSize { get; set; }

        [Option("log-backups", HelpText = "Log files backups number (default: 5)")]
        [OptionItemMetadata("log-backups", ParserType.Integer, "5", OptionItemScope.CLI)]
        public string LogBackupsNumber { get; set; }

        [Option("log-levels-console", HelpText = "Console log level flags (n)one, (e)rror, (w)arning, (i)nfo, (d)ebug, (t)race, e.g.: ewidt")]
        [OptionItemMetadata("log-levels-console", ParserType.LogLevels, "ewi", help: LogLevelsConsoleHelp)]
        public string LogLevelsConsole { get; set; }

        [Option("log-levels-file", HelpText = "File log level flags (same syntax as 'console'), e.g.: ewidt")]
        [OptionItemMetadata("log-levels-file", ParserType.LogLevels, "ewidt")]
        public string LogLevelsFile { get; set; }

        [Option("device-response-timeout", HelpText = "Time in ms to wait for device response")]
        [OptionItemMetadata("device-response-timeout", ParserType.Integer, "500")]
        public string DeviceResponseTimeout { get; set; }

        /// <summary>
        /// List options are split on commas both by the command-line parser and by Set. An empty
        /// default reaches the parser as an empty string.
        /// </summary>
        [Option("uart-white-list", Separator = ',', HelpText = "Range of possible uart ports, e.g.: COM1-10")]
        [OptionItemMetadata("uart-white-list", ParserType.UartNames, "COM1-*,ttyUSB0-10,ttyS0-10", help: UartWhiteListHelp)]
        public IEnumerable<string> UartWhiteList { get; set; }

        [Option("i2c-slaves", Separator = ',', HelpText = "Comma-separated list of I2C slave addresses, e.g.: 0x28,0x29,0x78")]
        [OptionItemMetadata("i2c-slaves", ParserType.ByteArray, "0x28,0x29,0x78", help: I2cSlavesHelp)]
        public IEnumerable<string> I2cSlaves { get; set; }

        /// <summary>
        /// Nullable so that a frame built from the command line can leave it unset; Override skips
        /// null values, so an omitted flag keeps the file's setting.
        /// </summary>
        [Option("i2c-enabled", HelpText = "Allow working over i2c ports, if used, then acmp-enabled must be set to false")]
        [OptionItemMetadata("i2c-enabled", ParserType.Bool, "true")]
        public bool? I2cEnabled { get; set; }

        [Option("uart-baudrates", Separator = ',', HelpText = "List of pairs PortName:UartBaudRate, e.g.: COM1:115200,ttyUSB0:230400")]
        [OptionItemMetadata("uart-baudrates", ParserType.UartBaudRates, "", help: UartBaudRatesHelp)]
        public IEnumerable<string> UartBaudRates { get; set; }

        [Option("ethernet-enabled", HelpText = "Allow working over ethernet ports")]
        [OptionItemMetadata("ethernet-enabled", ParserType.Bool, "true")]
        public bool? EthernetEnabled { get; set; }

        [Option("acmp-enabled", HelpText = "Allow working ACMP over i2c ports, if used, then i2c-enabled must be set to false")]
        [OptionItemMetadata("acmp-enabled", ParserType.Bool, "false")]
        public bool? AcmpEnabled { get; set; }

        [Option("ports-descriptions", Separator = ',', HelpText = "List of ports descriptions, e.g.: COM1:COM1_Description,ttyUSB0:ttyUSB0_Description,I2C-856C1517-0x28:I2C-0x28_Description")]
        [OptionItemMetadata("ports-descriptions", ParserType.PortsDescriptions, "", help: PortsDescriptionsHelp)]
        public IEnumerable<string> PortsDescriptions { get; set; }

        [Option("ipv4-white-list", Separator = ',', HelpText = "Range of possible clients IPs, e.g.: 172.23.4.191,172.23.4.195-198,172.23.4.240-172.23.4.245")]
        [OptionItemMetadata("ipv4-white-list", ParserType.IpAddressRange, "", help: Ipv4WhiteListHelp)]
        public IEnumerable<string> Ipv4WhiteList { get; set; }

        /// <summary>
        /// Looks the property up by name, where Single throws for an unknown name, substitutes the
        /// default text when its value is null, and lets the option's parser produce TResult. For
        /// example, LogFileSize left unset has IntegerParser parse "20".
        /// </summary>
        public TResult GetOrDefault<TResult>(string propertyName)
        {
            var property = GetType().GetProperties().Single(x => x.Name == propertyName);

            var meta = MetaMap[property.Name];
            var value = property.GetValue(this) ?? meta.Default;

            return meta.Parser.Parse<TResult>(value);
        }

        public string GetMetaName(string propertyName)
        {
            return MetaMap[propertyName].Name;
        }

        public void Set(IDictionary<string, string> content)
        {
            foreach (var item in content)
            {
                // Keys are matched against XML names, not property names, and a key with no
                // matching option is ignored.
                var source = MetaMap.FirstOrDefault(x => x.Value.Name == item.Key);
                if (source.Value != null)
                {
                    var property = GetType().GetProperty(source.Key);

                    if (property.PropertyType == typeof(IEnumerable<string>))
                    {
                        // A value " COM1-* , ttyUSB0" becomes ["COM1-*", "ttyUSB0"], and an empty
                        // value becomes a single empty item.
                        property.SetValue(this, item.Value.Split(',').Select(x => x.Trim()).ToArray());
                    }
                    else if (property.PropertyType == typeof(bool) || property.PropertyType == typeof(bool?))
                    {
                        // bool.Parse accepts only true or false, in any case, and throws on
                        // anything else, ending the whole Set call.
                        property.SetValue(this, bool.Parse(item.Value));
                    }
                    else
                    {
                        property.SetValue(this, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Keys are XML names and values are the Serialize text, with defaults filling in unset
        /// options.
        /// </summary>
        public Dictionary<string, string> Get()
        {
            var content = new Dictionary<string, string>();

            foreach (var property in GetType().GetProperties())
            {
                var meta = MetaMap[property.Name];
                content[meta.Name] = Serialize(property);
            }
            return content;
        }

        public string Serialize(PropertyInfo property)
        {
            var value = property.GetValue(this);
            if (value != null)
            {
                // Joining with spaces when any item holds a comma keeps such items whole:
                // ["a,b","c"] gives "a,b c", while ["a","c"] gives "a,c". OptionItemParser.Parse
                // uses the same rule.
                if (property.PropertyType == typeof(IEnumerable<string>))
                {
                    var list = value as IEnumerable<string>;

                    if (list.Any(x => x.Contains(",")))
                    {
                        return string.Join(" ", list);
                    }
                    else
                    {
                        return string.Join(",", list);
                    }
                }
                else
                {
                    // Non-list values use ToString, so a bool is written as True or False, which
                    // bool.Parse in Set reads back.
                    return value.ToString();
                }
            }
            // A null value serializes as the default text, which can itself be null, as it is for
            // log-file.
            return MetaMap[property.Name].Default;
        }

        public string ToXml()
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            sb.AppendLine(@"<config>");
            foreach (var item in Get())
            {
                // Get keys its entries by XML name, so the metadata is found by that name here.
                var metaItem = MetaMap.Single(x => x.Value.Name == item.Key).Value;
                // This check decides what a saved and reloaded config can carry; any option
                // skipped here returns to its default on the next load from file.
                if (metaItem.ScopeFlags.HasFlag(OptionItemScope.FILE))
                {
                    if (metaItem.Help != null)
                    {
                        sb.AppendLine($"<!--{Environment.NewLine}{metaItem.Help.Trim()}{Environment.NewLine}-->");
                    }
                    // Values are XML escaped, so markup characters in a value keep the file
                    // readable.
                    sb.AppendLine($"<{item.Key}>{System.Security.SecurityElement.Escape(item.Value)}</{item.Key}>");
                }
            }
            sb.AppendLine($"</config>");
            return sb.ToString();
        }
    }
}
