/*
 * Builds usage text: a header line with the version, then one line per request type made of the
 * given prefix and that type's help. A type's help is built once from its command's EnumMember
 * value and its ArgumentInfoAttribute pairs, and is then kept in a static cache for later calls.
 */
namespace Privito.Communication.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;

    using Privito.Communication.Server.Commands;

    public class CommandsHelpBuilder
    {
        /// <summary>
        /// Keyed by request type; entries are never removed, so a type's help text is fixed after
        /// its first build.
        /// </summary>
        private static Dictionary<Type, string> HelpСache { get; set; } = new Dictionary<Type, string>();

        public static string Build(IEnumerable<Type> items, string version, string format)
        {
            var builder = new StringBuilder();
            builder.AppendLine($"TordeNo {version} commands usage examples:");
            foreach (var type in items)
            {
                if (!HelpСache.ContainsKey(type))
                {
                    HelpСache[type] = BuildRequestHelp(type);
                }

                builder.AppendLine($"{format} {HelpСache[type]}");
            }

            return builder.ToString();
        }

        public static string BuildRequestHelp(Type requestType)
        {
            // The type needs a public parameterless constructor and must derive from
            // ServerCommandBase, or this line or the next one throws.
            var request = Activator.CreateInstance(requestType) as ServerCommandBase;
            // Every attribute on the enum member must be an EnumMemberAttribute and exactly one
            // must exist, or the Cast or the Single call throws.
            var attribute = typeof(ServerCommand).GetMember(request.Command.ToString())[0].GetCustomAttributes(false).Cast<EnumMemberAttribute>();
            var command = $"--command {attribute.Single().Value}";
            var args = string.Empty;
            // Inherited attributes are included; only the ArgumentInfoAttribute ones are read (the
            // compiler adds others, such as NullableContextAttribute).
            var parameters = requestType.GetCustomAttributes(typeof(ArgumentInfoAttribute), true);
            if (parameters.Length > 0)
            {
                var list = new List<string>();
                foreach (var item in parameters)
                {
                    ArgumentInfoAttribute arg = item as ArgumentInfoAttribute;
                    list.Add($"\"{arg.Name}={arg.Value}\"");
                }

                args = $"--args {string.Join(" ", list)}";
            }

            // Example: arguments port=COM3 and rate=100 give --command, then the command's
            // EnumMember value, then --args "port=COM3" "rate=100"; with no arguments the text
            // ends in a space.
            return $"{command} {args}";
        }
    }
}
