/*
 * Turns raw bytes into JSON-like text by walking a tree of field definitions recursively. The
 * generic Visit sends each node to the field, collection or switch overload. They all append to
 * one StringBuilder and read forward through one ByteReader, so node order fixes byte order. Plain
 * fields record their hex text in the lookup dictionary, which switches consult later to choose a
 * case. Each overload returns false when bytes run out or a case cannot be resolved, and the
 * sequence and collection visitors stop at the first false, leaving partial text in the builder.
 */
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Leaves.Fields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privito.Leaves {
    public static class IFieldNodeDefinitionExtensions {

        /// <summary>
        /// Node types other than the three matched here fall through with result false, which
        /// aborts the surrounding sequence.
        /// </summary>
        public static bool Visit(this IFieldNodeDefinition def, ByteReader br, StringBuilder sb, Dictionary<IFieldNodeDefinition, string> lookup) {
            bool result = false;
            switch(def) {
                case IFieldDefinition field: result = field.Visit(br, sb, lookup); break;
                case IFieldCollectionDefinition collection: result = collection.Visit(br, sb, lookup); break;
                case IFieldSwitchDefinition switchCase: result = switchCase.Visit(br, sb, lookup); break;
            }
            return result;
        }

        public static bool Visit(this IFieldDefinition def, ByteReader br, StringBuilder sb, Dictionary<IFieldNodeDefinition, string> lookup) {
            // let's take the next N bytes where N is the fields size
            var size = (int)def.Size;

            // The length is checked before reading, so a short buffer yields false instead of a
            // partial read.
            if(!br.CanReadBytes(size)) {
                return false;
            }
            var bytes = br.ReadBytes(size);

            var nextOutput = string.Empty;
            var hex = HexString.ToHex(bytes);
            // Dictionary.Add throws if this definition is already in the same lookup, so each
            // lookup must see a given field at most once.
            lookup.Add(def, hex);

            // Numeric cases parse the hex text as base 16: for hex "1F", Integer writes "Name":31
            // and IntegerHex writes "Name":0x1F, while other types emit the raw hex text unquoted.
            switch(def.Type) {
                case FieldType.Enum:
                    var num = Convert.ToUInt32(hex, 16);
                    // An enum value with no named member is still shown, as a quoted hex string
                    // such as "0x7".
                    if (def.EnumValues.ContainsValue(num)) {
                        nextOutput = "\"" + def.Name + "\":\"" + def.EnumValues.GetName(num) + "\"";
                    } else {
                        nextOutput = $"\"{def.Name}\":\"0x{num:X}\"";
                    }
                    break;
                case FieldType.Integer:
                    var value = Convert.ToUInt64(hex, 16);
                    nextOutput = $"\"{def.Name}\":{value}";
                    break;
                case FieldType.IntegerHex:
                    var integerHex = Convert.ToUInt64(hex, 16);
                    nextOutput = $"\"{def.Name}\":0x{integerHex:X}";
                    break;
                default:
                    nextOutput = "\"" + def.Name + "\":" + hex;
                    break;
            }

            sb.Append(nextOutput);
            return true;
        }

        public static bool Visit(this IFieldCollectionDefinition def, ByteReader br, StringBuilder sb, Dictionary<IFieldNodeDefinition, string> lookup) {
            int collectionLengthSize = Convert.ToInt32(def.LengthSize);

            if(!br.CanReadBytes(collectionLengthSize)) {
                return false;
            }

            sb.Append("\"" + def.Name + "\":");
            sb.Append("[");

            // The item count comes from the first LengthSize bytes, read as one base-16 number
            // from their hex text.
            var itemsCount = Convert.ToUInt32(HexString.ToHex(br.ReadBytes(collectionLengthSize)), 16);

            var itemSeparator = string.Empty;
            for(var i = itemsCount; i > 0; i--) {
                sb.Append(itemSeparator);
                sb.Append("{ ");
                // Each item gets a fresh lookup, so the same item definitions can be added again
                // without a duplicate-key exception; a switch inside an item therefore sees only
                // that item's fields, not the outer ones.
                if(!def.Nodes.Visit(br, sb, new Dictionary<IFieldNodeDefinition, string>())) {
                    return false;
                }
                sb.Append(" }");
                itemSeparator = ", ";
            }
            // A full-length collection always spans Length item slots; the unused slots are skipped.
            if(def.ForceFullLength && itemsCount < def.Length) {
                // Skipped bytes are the item size times the missing slots: with Length 4, 1 item
                // read and a 3-byte item, 9 bytes are consumed and not printed.
                var padding = (int)(FieldNodeDefinition.CalculateFieldSize(def.Nodes.OfType<FieldNodeDefinition>()) * (def.Length - itemsCount));
                if(!br.CanReadBytes(padding)) {
                    return false;
                }
                br.ReadBytes(padding);
            }
            sb.Append("]");
            return true;
        }

        /// <summary>
        /// Chooses which node list to decode from a field that has already been read, then decodes
        /// that list with the same lookup.
        /// </summary>
        public static bool Visit(this IFieldSwitchDefinition def, ByteReader br, StringBuilder sb, Dictionary<IFieldNodeDefinition, string> lookup) {

            var enumValue = string.Empty;

            // The condition field must appear earlier in the lookup; if it has not been read yet,
            // enumValue stays empty and the switch fails.
            foreach(var item in lookup) {
                if(item.Key.Name == def.ConditionFieldName) {
                    enumValue = item.Value;
                    break;
                }
            }

            if(string.IsNullOrEmpty(enumValue)) {
                return false;
            }

            // Matching is an exact string comparison: hex "02" becomes "0x02" and matches only a
            // case whose ConditionValue is literally "0x02".
            var value = "0x" + enumValue;
            var selectedCase = def.Default;

            foreach(var c in def.Cases) {
                if(c.ConditionValue == value) {
                    selectedCase = c;
                    break;
                }
            }

            // With no matching case and no Default, decoding stops with false.
            if(selectedCase == null) {
                return false;
            }

            return selectedCase.Nodes.Visit(br, sb, lookup);
        }

        /// <summary>
        /// Visits nodes in order, putting ", " between entries, and sharing the reader and lookup
        /// across them.
        /// </summary>
        public static bool Visit(this IEnumerable<IFieldNodeDefinition> fields, ByteReader br, StringBuilder sb, Dictionary<IFieldNodeDefinition, string> lookup) {
            var fieldSeparator = string.Empty;
            foreach(var item in fields) {
                sb.Append(fieldSeparator);
                if(!item.Visit(br, sb, lookup)) {
                    return false;
                }
                fieldSeparator = ", ";
            }
            return true;
        }
    }
}
