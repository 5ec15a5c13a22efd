/*
 * Renders a stored byte value as a brace-wrapped, JSON-like text by visiting the top-level field
 * definitions in order with one shared ByteReader and lookup.
 */
using Privito.Common;
using Privito.Common.Bytes;
using System.Collections.Generic;
using System.Text;

namespace Privito.Leaves {
    public static class IFieldsDefinitionExtensions {

        public static string FormatValue(this IFieldsDefinition fields, byte[] value) {
            StringBuilder sb = new StringBuilder();
            var br = new ByteReader(value);
            var lookup = new Dictionary<IFieldNodeDefinition, string>();
            sb.Append("{ ");
            var fieldSeparator = string.Empty;
            foreach(IFieldNodeDefinition item in fields) {
                // Parameter fields are skipped entirely; they read no bytes and add no separator.
                if((item is IFieldDefinition) && (((IFieldDefinition)item).IsParameter)) {
                    continue;
                }
                sb.Append(fieldSeparator);
                // Any failing node makes the whole result "N/A" rather than partial text.
                if(!item.Visit(br, sb, lookup)) {
                    return "N/A";
                }
                fieldSeparator = ", ";
            }
            sb.Append(" }");
            return sb.ToString();
        }
    }
}
