/*
 * Parsers that turn config text into script and event-handler info, each with a fallback for when
 * no value is given.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValUE.Business.CustomMonitoring
{
    public abstract class DataParser<T>
    {
        public abstract T Parse(string data);
    }

    public class ScriptInfoParser : DataParser<CustomMonitorScriptInfo>
    {
        private CustomMonitorConfigContext Context { get; }

        public ScriptInfoParser(CustomMonitorConfigContext context = null)
        {
            Context = context;
        }

        public override CustomMonitorScriptInfo Parse(string data)
        {
            // Only the first comma-separated field is used as the script path; any later fields
            // are ignored.
            var path = data.Split(',').ElementAtOrDefault(0);
            var info = CustomMonitorScriptInfo.Resolve(Context.ConfigPath, path);
            // A missing file counts as an error only when the path was given explicitly.
            if (info.IsExplicitPath && !File.Exists(info.Path)) throw new Exception($"Custom script file '{info.Path}' does not exist");

            return info;
        }
        /// <summary>
        /// Fallback when no script is configured: the script info is resolved from the config path
        /// alone, or Empty when that path is blank.
        /// </summary>
        public CustomMonitorScriptInfo MakeDefault()
        {
            if (!string.IsNullOrWhiteSpace(Context.ConfigPath))
                return CustomMonitorScriptInfo.Resolve(Context.ConfigPath);

            return CustomMonitorScriptInfo.Empty;
        }
    }

    public class EventHandlerParser : DataParser<CustomMonitorHandlerInfo>
    {
        private CustomMonitorScriptInfo Context { get; }
        private CustomMonitorHandlerType EventType { get; }

        /// <summary>
        /// Matches an identifier followed by an optional parenthesized argument list; for "Read(1,
        /// 'a b')" the name is "Read" and the args are "1, 'a b'".
        /// </summary>
        private readonly Regex ReadedRegex = new Regex(@"^(?<name>[A-Za-z_][A-Za-z0-9_]*)(?:\((?<args>[A-Za-z0-9_,. ']*)\))?");
        /// <summary>
        /// Group 1 captures the first argument and group 2 captures each further one, so "1, 'a b'"
        /// gives "1" in group 1 and "'a b'" in group 2.
        /// </summary>
        private readonly Regex ArgsRegex = new Regex(@"('[A-Za-z0-9_,. ]*'|\d+)(?:\s*,\s*('[A-Za-z0-9_,. ]*'|\d+))*");

        public EventHandlerParser() { }
        public EventHandlerParser(CustomMonitorScriptInfo context, CustomMonitorHandlerType eventType)
        {
            Context = context;
            EventType = eventType;
        }

        public override CustomMonitorHandlerInfo Parse(string data)
        {
            var (name, args) = ParseData(data);

            // Checked after the name is parsed, so a malformed name does not raise this error.
            if (!File.Exists(Context.Path))
                throw new Exception($"Custom event handler for '{EventType.GetName()}' was set explicitly, but script does not exist.");

            return new CustomMonitorHandlerInfo(EventType, name, args);
        }

        private (string name, CustomMonitorHandlerArg[] args) ParseData(string data)
        {
            // Handler types other than Reader use the whole text as the name and take no
            // arguments.
            var name = data;
            var args = new System.Collections.Generic.List<CustomMonitorHandlerArg>();

            if (EventType == CustomMonitorHandlerType.Reader)
            {
                var match = ReadedRegex.Match(data);
                // If the regex does not match, this value is an empty string.
                name = match.Groups["name"].Value;
                if (!string.IsNullOrWhiteSpace(match.Groups["args"].Value))
                {
                    var argsMatch = ArgsRegex.Match(match.Groups["args"].Value);
                    // Group 0 is the whole match, so the loop starts at 1 and walks every capture
                    // in order.
                    for (int i = 1; i < argsMatch.Groups.Count; i++)
                        foreach (var argIndexMatch in argsMatch.Groups[i].Captures)
                            args.Add(CustomMonitorHandlerArg.Parse(argIndexMatch.ToString()));
                }
            }

            return (name, args.ToArray());
        }

        /// <summary>
        /// Returns null when the handler type has no default, or when the script was neither given
        /// explicitly nor found on disk.
        /// </summary>
        public CustomMonitorHandlerInfo MakeDefault()
        {
            if (!EventType.IsDefaultHandlerSupported() || (!Context.IsExplicitPath && !Context.FileExists)) return null;

            return new CustomMonitorHandlerInfo(EventType, EventType.GetDefaultHandlerName(), Array.Empty<CustomMonitorHandlerArg>());
        }
    }
}
