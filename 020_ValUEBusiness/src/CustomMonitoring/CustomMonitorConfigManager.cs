/*
 * Turns a custom monitor XML file into a CustomMonitorConfig. LoadConfig resolves the script
 * first, because session handlers and each target's reader and converter are parsed against it. It
 * then reads the root attributes, the metadata form, the session handlers and the scopes. Targets
 * get a running index across all scopes, and ParseTarget sets each target's type from the source
 * attribute it carries. Small helpers read optional attributes: booleans with a default, doubles
 * in invariant culture, decimal or 0x-prefixed numbers, and hex byte strings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Common;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// Reads custom monitor configuration files (XML, plain or EncDec-encrypted):
    /// <code>
    /// &lt;CustomMonitor families="Va6000,Vs3000" encrypt_output="false" timestamp_format="HH:mm:ss.fff" no_value="N/A"&gt;
    ///   &lt;Script&gt;monitor.vcs&lt;/Script&gt;                       (default: the config's name with .vcs)
    ///   &lt;on_monitoring_start&gt;Start&lt;/on_monitoring_start&gt;     (also on_monitoring_end, _sampling_start, _sampling_end)
    ///   &lt;Info&gt;...&lt;/Info&gt;                                   (metadata form, see CustomMonitorMetadataManager)
    ///   &lt;Scope name="Link" title="Link errors" ymin="0" ymax="100" logarithmic="false" format="G5"&gt;
    ///     &lt;Target name="Errors" leaf="0x01030165" size="4" start_byte="0" stop_byte="3" start_bit="31" stop_bit="0"
    ///             clear_data="00000000" formula="x/1000" color="#FF0000FF" scale="1" average="5" threshold="10"/&gt;
    ///     &lt;Target name="Temp" reader="ReadTemp(1)" converter="ToCelsius" group="Chip" log_only="true"/&gt;
    ///   &lt;/Scope&gt;
    /// &lt;/CustomMonitor&gt;
    /// </code>
    /// A target reads a leaf (leaf, with params), a register (reg), an A-PHY command (command, with
    /// params) or a script reader (reader); hex values take a 0x prefix, byte strings are hex.
    /// </summary>
    public class CustomMonitorConfigManager
    {
        /// <summary>
        /// Only these four handler kinds are read from root elements; Converter and Reader handlers
        /// are parsed per target in ParseTarget.
        /// </summary>
        private static readonly CustomMonitorHandlerType[] SessionHandlers =
        {
            CustomMonitorHandlerType.Monitoring_Start, CustomMonitorHandlerType.Monitoring_End,
            CustomMonitorHandlerType.Monitoring_SamplingStart, CustomMonitorHandlerType.Monitoring_SamplingEnd,
        };

        public CustomMonitorConfig LoadConfig(string path)
        {
            // A malformed document throws from XDocument.Parse, and nothing in LoadConfig catches
            // it.
            var root = XDocument.Parse(EncDec.ReadFile(path)).Root;
            var context = new CustomMonitorConfigContext { ConfigPath = path };
            var scriptParser = new ScriptInfoParser(context);
            // Without a Script element the parser makes a default; the result goes into the
            // context before any handler or target is parsed.
            var script = root.Element("Script") is XElement s ? scriptParser.Parse(s.Value.Trim()) : scriptParser.MakeDefault();
            context.ScriptInfo = script;

            var config = new CustomMonitorConfig
            {
                FilePath = path,
                Script = script,
                EncryptOutput = Bool(root, "encrypt_output"),
                TimestampFormat = (string)root.Attribute("timestamp_format"),
                NoValue = (string)root.Attribute("no_value"),
                Metadata = root.Element(MetaNames.INFO) is XElement info ? CustomMonitorMetadataManager.Parse(info) : null,
            };
            // A missing families attribute leaves the list empty, which means every family; an
            // unknown name throws from Enum.Parse.
            config.Families.AddRange(Families(root));

            foreach (var type in SessionHandlers)
            {
                var parser = new EventHandlerParser(script, type);
                // A missing element falls back to the parser's default; a null result from either
                // path adds no handler for that kind.
                var handler = root.Element(type.GetName()) is XElement h ? parser.Parse(h.Value.Trim()) : parser.MakeDefault();
                if (handler != null)
                    config.DefaultHandlers.Add(handler);
            }

            // The index runs over the whole file, not per scope; for example, scopes with 2 and 3
            // targets give their targets indices 0 to 4 in document order.
            var index = 0;
            foreach (var scope in root.Elements("Scope"))
            {
                var scopeConfig = new CustomMonitorScopeConfig
                {
                    Name = (string)scope.Attribute("name"),
                    ConfigFile = path,
                    Title = (string)scope.Attribute("title"),
                    Description = (string)scope.Attribute("description"),
                    YMin = Double(scope, "ymin"),
                    YMax = Double(scope, "ymax"),
                    Logarithmic = Bool(scope, "logarithmic"),
                    ShowThresholdLabels = Bool(scope, "show_threshold_labels"),
                    ShowLegend = Bool(scope, "show_legend", true),
                    Format = (string)scope.Attribute("format"),
                };
                // AddRange enumerates the Select at once, so index advances here, in order, before
                // the next scope is read.
                scopeConfig.Targets.AddRange(scope.Elements("Target").Select(x => ParseTarget(x, script, index++)));
                config.Scopes.Add(scopeConfig);
            }

            return config;
        }

        private static CustomMonitorTargetConfig ParseTarget(XElement e, CustomMonitorScriptInfo script, int index)
        {
            // A nameless target throws FormatException. Style names match case-insensitively and
            // default to Solid. Average is read as a double and truncated, so average="5.7" gives
            // 5.
            var target = new CustomMonitorTargetConfig
            {
                Name = (string)e.Attribute("name") ?? throw new FormatException("A target has no name."),
                Index = index,
                Leaf = (uint?)Hex(e, "leaf"),
                Reg = (uint?)Hex(e, "reg"),
                APhyAppCommand = (ushort?)Hex(e, "command"),
                Params = Bytes(e, "params"),
                ClearData = Bytes(e, "clear_data"),
                Formula = (string)e.Attribute("formula"),
                IsActive = Bool(e, "active", true),
                Color = (string)e.Attribute("color"),
                Scale = Double(e, "scale"),
                Style = e.Attribute("style") is XAttribute style ? (CustomMonitorLineStyle)Enum.Parse(typeof(CustomMonitorLineStyle), style.Value, true) : CustomMonitorLineStyle.Solid,
                Group = (string)e.Attribute("group"),
                Average = (int?)Double(e, "average"),
                Accumulate = Bool(e, "accumulate"),
                SamplesOffset = (int)(Double(e, "samples_offset") ?? 0),
                Threshold = Double(e, "threshold"),
                ThresholdKeepAlert = Bool(e, "threshold_keep_alert"),
                LogOnly = Bool(e, "log_only"),
                Families = Families(e).ToList(),
            };
            // Size and the byte and bit bounds keep the config's own defaults unless given; given
            // values are read as doubles and truncated to int.
            target.Size = (int)(Double(e, "size") ?? target.Size);
            target.StartByte = (int)(Double(e, "start_byte") ?? target.StartByte);
            target.StopByte = (int)(Double(e, "stop_byte") ?? target.StopByte);
            target.StartBit = (int)(Double(e, "start_bit") ?? target.StartBit);
            target.StopBit = (int)(Double(e, "stop_bit") ?? target.StopBit);
            if (e.Attribute("converter") is XAttribute converter)
                target.Converter = new EventHandlerParser(script, CustomMonitorHandlerType.Converter).Parse(converter.Value);
            if (e.Attribute("reader") is XAttribute reader)
                target.Reader = new EventHandlerParser(script, CustomMonitorHandlerType.Reader).Parse(reader.Value);

            // The type follows a fixed precedence of reader, command, reg, leaf. A target with
            // both leaf and reg becomes a Reg target, and one with none of them throws.
            target.Type = target.Reader != null ? CustomMonitorTargetType.Reader
                : target.APhyAppCommand != null ? CustomMonitorTargetType.APhyCommand
                : target.Reg != null ? CustomMonitorTargetType.Reg
                : target.Leaf != null ? CustomMonitorTargetType.Leaf
                : throw new FormatException($"Target '{target.Name}' names no leaf, reg, command or reader.");
            return target;
        }

        /// <summary>
        /// Splits on commas, drops empty entries, trims and matches names case-insensitively, so
        /// "Va6000, ,Vs3000" gives two families.
        /// </summary>
        private static ChipFamily[] Families(XElement e) =>
            ((string)e.Attribute("families") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => (ChipFamily)Enum.Parse(typeof(ChipFamily), x.Trim(), true)).ToArray();

        /// <summary>
        /// A missing attribute gives the default; a value that is not an XML boolean throws
        /// FormatException.
        /// </summary>
        private static bool Bool(XElement e, string name, bool @default = false) => (bool?)e.Attribute(name) ?? @default;

        /// <summary>
        /// The invariant culture makes "0.5" parse the same on any machine locale; a missing
        /// attribute gives null.
        /// </summary>
        private static double? Double(XElement e, string name) =>
            e.Attribute(name) is XAttribute a ? double.Parse(a.Value, CultureInfo.InvariantCulture) : null;

        /// <summary>
        /// "0x1F" is read in base 16 and "31" in base 10, so both give 31; unprefixed hex such as
        /// "1F" throws.
        /// </summary>
        private static ulong? Hex(XElement e, string name) =>
            e.Attribute(name) is XAttribute a ? Convert.ToUInt64(a.Value.Trim(), a.Value.Trim().StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? 16 : 10) : null;

        /// <summary>
        /// Spaces are removed first, so "01 02" gives bytes 0x01 and 0x02; an odd number of hex
        /// digits throws FormatException.
        /// </summary>
        private static byte[] Bytes(XElement e, string name) =>
            e.Attribute(name) is XAttribute a ? Convert.FromHexString(a.Value.Replace(" ", string.Empty)) : null;
    }
}
