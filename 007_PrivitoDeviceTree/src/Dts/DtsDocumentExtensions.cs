using System;
using System.Linq;
using System.Text;
using Privito.DeviceTree.Dts;

namespace Privito.DeviceTree.Dts
{
    public static class DtsDocumentExtensions
    {
        /// <summary>
        /// Gets the node at the specified absolute path of the document
        /// </summary>
        /// <param name="dts">Document to search for the node</param>
        /// <param name="path">Absolute path of the node</param>
        /// <returns>The matching node</returns>
        public static DtsNode GetNode(this DtsDocument dts, string path)
        {
            // Only absolute paths are accepted; segments are then matched one by one from the
            // root.
            if (!path.StartsWith("/"))
                throw new Exception("The `path` does not start with the root `/`.");
            if (path.Contains('*') || path.Contains('?'))
                throw new Exception("Path pattern matching is not supported. Use full-defined path.");
            if (path.StartsWith("./") || path.StartsWith(".."))
                throw new Exception("Relative paths are not supported. Use absolute path.");
            string[] parts = path.Split(new [] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            var node = dts.Root;
            foreach (var p in parts)
            {
                // Each segment must match exactly one child's name, with or without its labels; a
                // missing segment throws, and duplicates throw from SingleOrDefault.
                node = node.Nodes.SingleOrDefault(n => n.Name == p || UnlabeledName(n.Name) == p)
                    ?? throw new Exception($"Could not find a node by specified path '{path}'.");
                
            }
            return node;
        }

        /// <summary>
        /// Gets property value of the specified node
        /// </summary>
        /// <param name="node">Node to search for property</param>
        /// <param name="name">Name of the queried property</param>
        /// <returns>Value of the matching property</returns>
        public static DtsProperty GetProperty(this DtsNode node, string name)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            // A missing property throws rather than returning null; duplicates also throw.
            return node.Properties.SingleOrDefault((p) => p.Name == name) ??
                throw new Exception($"Could not find specified property '{name}' in node '{node.Name}'.");
        }

        /// <summary>
        /// Converts DtsChunk to formatted DTS content as text
        /// </summary>
        /// <param name="doc">Format to get formatted output</param>
        /// <returns>Formatted DTS</returns>
        public static string ToFormattedString(this DtsChunk chunk)
        {
            // A chunk whose top nodes are all references, such as "&uart0", is printed as a list
            // of overlay blocks without the wrapping root; a root with no children also takes this
            // path and prints nothing.
            if (chunk.Root.Nodes.All(n => n.Name.StartsWith("&")))
            {
                return string.Join(Environment.NewLine, chunk.Root.Nodes.Select(n => ToFormattedString(n)));
            }
            return ToFormattedString(chunk.Root);
        }

        private static string Tabs(uint n) => new string('\t', (int)n);

        private static string UnlabeledName(string name) => name.Substring(name.LastIndexOf(':') + 1).Trim();

        /// <summary>
        /// Converts DtsDocument to dts content as text
        /// </summary>
        /// <param name="doc">Document to get formatted output</param>
        /// <returns>Formatted DTS</returns>
        public static string ToFormattedString(this DtsDocument doc)
        {
            StringBuilder sb = new StringBuilder();
            // The version tag must come first in a DTS file.
            sb.AppendLine("/dts-v1/;");

            sb.AppendLine(ToFormattedString(doc.Root));
            return sb.ToString();
        }

        /// <summary>
        /// Converts DtsNode to formatted DTS content as text
        /// </summary>
        /// <param name="node">Format to get formatted output</param>
        /// <returns>Formatted DTS</returns>
        private static string ToFormattedString(this DtsNode node, uint indentTab = 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Tabs(indentTab) + node.Name + " {");
            // Properties are written before subnodes, as DTS expects, whatever their order in
            // Children.
            foreach (var p in node.Properties)
            {
                sb.AppendLine(ToFormattedString(p, indentTab+1));
            }
            foreach (var n in node.Nodes)
            {
                sb.AppendLine(ToFormattedString(n, indentTab+1));
            }
            // The closing brace carries a semicolon; AppendLine on nested output leaves a blank
            // line after each child block.
            sb.AppendLine(Tabs(indentTab) + "};");
            return sb.ToString();
        }

        /// <summary>
        /// Converts DtsProperty to formatted DTS content as text
        /// </summary>
        /// <param name="prop">Format to get formatted output</param>
        /// <returns>Formatted DTS</returns>
        private static string ToFormattedString(this DtsProperty prop, uint indentTab = 0)
        {
            return Tabs(indentTab) + prop.Name + prop.FormatPropertyValue() + ";";
        }

        /// <summary>
        /// Format value of property
        /// 
        /// Bare-bone DTSv1 parser returns values in string format. Forward them as is.
        /// </summary>
        /// <param name="prop">Property to be formatted.</param>
        /// <returns>Formatted string</returns>
        private static string FormatPropertyValue(this DtsProperty prop)
        {
            switch (prop.Kind)
            {
                case DtsPropertyKind.Boolean:
                    // A boolean property is written by its name alone, with no value.
                    return "";
                case DtsPropertyKind.String:
                    return $" = \"{prop.Value}\"";
                case DtsPropertyKind.StringArray:
                    // Each string is quoted again, so values must already be free of unescaped
                    // quotes.
                    return $" = {string.Join(", ", ((string[])prop.Value).Select(i => $"\"{ i }\""))}";
                case DtsPropertyKind.ByteData:
                    // Byte and cell values are string arrays joined with spaces; any other type
                    // throws InvalidCastException.
                    return $" = [{string.Join(" ", (string[])prop.Value).Trim()}]";
                case DtsPropertyKind.CellData:
                    return $" = <{string.Join(" ", (string[])prop.Value).Trim()}>";
                default:
                    throw new Exception($"Unknown Property Kind");
            }
        }
    }
}
