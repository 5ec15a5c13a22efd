/*
 * Turns dtsi text into an IntermediateDeviceTreeXml: the text is parsed into a DtsChunk, its root
 * node is rewritten into an XDtsiNode tree by a DtsiToRewritedXDtsiWalker visitor, and the tree is
 * paired with the schema set. Also creates detached XDtsi nodes and properties and formats
 * property values in dtsi syntax.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using Privito.DeviceTree.Dts;

namespace ValUE.Business
{
    public static class IntermediateDeviceTreeXmlHelper
    {
        public static IntermediateDeviceTreeXml ParseTextDtsiAndBuildIntermediateDt(string dtsi, XmlSchemaSet xmlSchemaSet)
        {
            DtsChunk chunk;
            DtsParserError error;
            // A parse failure throws with the parser's error text rather than returning a partial
            // tree.
            if (!DtsParser.TryParseChunk(dtsi, out chunk, out error))
            {
                throw new Exception($"Failed to build Intermediate DeviceTree: {error}.");
            }
            return BuildIntermediateDtXmlFrom(chunk, xmlSchemaSet);
        }


        private static IntermediateDeviceTreeXml BuildIntermediateDtXmlFrom(DtsChunk chunk, XmlSchemaSet xmlSchemaSet)
        {
            var lookup = new IntermediateDtXmlDict();
            var xDtsi = BuildXDtsiStructure(chunk.Root, lookup, xmlSchemaSet);

            return new IntermediateDeviceTreeXml(
                lookup,
                xDtsi,
                xmlSchemaSet);
        }

        /// <summary>
        /// The parent is only recorded for path lookups; the node starts with an empty child list
        /// and is not added to the parent's children here.
        /// </summary>
        public static XDtsiNode MakeNode(DtsNode node, XmlSchemaSet xmlSchemaSet, XDtsiNode parent)
        {
            return new XDtsiNode(node, new List<XDtsiElement>(), parent);
        }

        public static XDtsiProperty MakeProperty(DtsProperty prop, XmlSchemaSet xmlSchemaSet, XDtsiNode parent)
        {
            return new XDtsiProperty(prop, parent);
        }

        private static XDtsiNode BuildXDtsiStructure(DtsNode node, IntermediateDtXmlDict lookup, XmlSchemaSet xmlSchemaSet)
        {
            var xdtsi = new DtsiToRewritedXDtsiWalker();
            return node.Accept(xdtsi);
        }


        /// <summary>
        /// Formats a value by kind: a string is quoted, a string array becomes quoted items joined
        /// by a comma and space, byte data "[00 01]" and cell data "&lt;0 1&gt;"; Boolean always
        /// prints true. A kind missing from the table throws KeyNotFoundException.
        /// </summary>
        public static string GetValue(DtsProperty prop) => PropValueToTagValue[prop.Kind](prop.Value);

        /// <summary>
        /// Built anew on every access, so each GetValue call creates a new table.
        /// </summary>
        private static Dictionary<DtsPropertyKind, Func<object, string>>PropValueToTagValue { get
            {
                return new Dictionary<DtsPropertyKind, Func<object, string>>
                {
                    { DtsPropertyKind.Boolean, _ => "true" },
                    { DtsPropertyKind.String, v => $"\"{v}\"" },
                    { DtsPropertyKind.StringArray, v => string.Join(", ", ((string[])v).Select(s => $"\"{s}\"")) },
                    { DtsPropertyKind.ByteData, v => "[" + string.Join(" ", (string[])v) + "]" },
                    { DtsPropertyKind.CellData, v => "<" + string.Join(" ", (string[])v) + ">" },
                };
            }
                }
    }
}
