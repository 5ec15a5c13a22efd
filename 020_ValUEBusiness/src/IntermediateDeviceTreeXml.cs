/*
 * Links a parsed device tree, held as an XDtsiNode tree, to an XML schema set that describes which
 * nodes and properties may appear. The constructor walks the schema's global elements with
 * XsdTypesEnumerator and keeps two maps keyed by type path, one for properties and one for node
 * groups. Kinds, validators, allowed values, descriptions, child suggestions and default values
 * are all read from these maps by a node's TypeFullPath. The tree can be turned into an XDocument
 * and checked against the schema, with errors rewritten as readable device tree paths, or written
 * back to dtsi text. New nodes and properties are created from schema information.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Schema;
using Privito.DeviceTree.Dts;

namespace ValUE.Business
{
    public class IntermediateDeviceTreeXml
    {
        public IntermediateDeviceTreeXml(
            IntermediateDtXmlDict lookup,
            XDtsiNode xDtsi,
            XmlSchemaSet xmlSchemaSet)
        {
            XDtsi = xDtsi;
            SchemaSet = xmlSchemaSet;
            // Only the tree and the schema set are kept, and the schema maps are built at once, so
            // SchemaSet must be assigned before this call.
            BuildVarialbesTypesInfos();
        }

        public XDtsiNode XDtsi
        {
            get;
        }

        public XmlSchemaSet SchemaSet
        {
            get;
        }

        /// <summary>
        /// Combines three lookups keyed by the property's TypeFullPath. A property the schema does
        /// not describe gets a blank validator and an empty value list, but its kind still comes
        /// from the parsed value.
        /// </summary>
        public DtsiPropertyValueDefinitionInfo GetDtsiPropertyValueDefinition(XDtsiProperty prop)
        {
            var kind = GetKind(prop);
            var validator = GetValidator(prop);
            var enumValues = GetEnumValues(prop);
            GetDefaultValue(prop);

            return new DtsiPropertyValueDefinitionInfo(kind, validator, enumValues);
        }

        /// <summary>
        /// Derives the kind from the parsed DtsProperty and refines strings and cells: a string
        /// whose schema entry lists predefined values becomes StringSet, and a single cell becomes
        /// Integer or Reference. Expects prop.Element to be a DtsProperty; kinds not listed throw
        /// NotImplementedException.
        /// </summary>
        private DtsiValueKind GetKind(XDtsiProperty prop)
        {
            var p = prop.Element as DtsProperty;
            switch (p.Kind)
            {
                case DtsPropertyKind.Boolean:
                    return DtsiValueKind.Boolean;
                case DtsPropertyKind.String:
                    if (_propertyToTypeInfoMap.TryGetValue(prop.TypeFullPath, out var info)
                        && info.PredefinedValues.Count() > 0)
                    {
                        return DtsiValueKind.StringSet;
                    }
                    return DtsiValueKind.String;
                case DtsPropertyKind.StringArray:
                    return DtsiValueKind.StringArray;
                case DtsPropertyKind.ByteData:
                    return DtsiValueKind.ByteData;
                case DtsPropertyKind.CellData:
                    var data = p.Value as string[];
                    if (data != null)
                    {
                        // A single decimal cell such as "42" parses here and is an Integer.
                        if (data.Length == 1 && uint.TryParse(data[0], out var _))
                        {
                            return DtsiValueKind.Integer;
                        }

                        if (data.Length == 1)
                        {
                            // A single hex cell, with or without 0x, also counts as an Integer:
                            // "0x1F" is cut to "1F", which parses under AllowHexSpecifier.
                            if (uint.TryParse(data[0].StartsWith("0x") ? data[0].Substring("0x".Length) : data[0],
                            NumberStyles.AllowHexSpecifier,
                            null,
                            out var _)
                        ) return DtsiValueKind.Integer;
                        }

                        // A single cell starting with & refers to another node; it fails both
                        // number parses above, so it reaches this test.
                        if (data.Length == 1 && data[0].StartsWith("&"))
                        {
                            return DtsiValueKind.Reference;
                        }
                    }
                    // Anything else, such as several cells like "1 2" or a value that is not a
                    // string array, stays plain CellData.
                    return DtsiValueKind.CellData;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Paths missing from the map get a new DtsiPropertyBlankValidator, so callers receive a
        /// validator object rather than null for them.
        /// </summary>
        private IDtsiPropertyValidator GetValidator(XDtsiProperty prop)
        {
            var countainerPath = prop.TypeFullPath;
            if (!_propertyToTypeInfoMap.ContainsKey(countainerPath))
            {
                IDtsiPropertyValidator validator = new DtsiPropertyBlankValidator();
                return validator;
            }
            return _propertyToTypeInfoMap[countainerPath].Validator;
        }

        /// <summary>
        /// Returns the schema's predefined values for the property path, or a new empty array when
        /// the schema does not describe it.
        /// </summary>
        private string[] GetEnumValues(XDtsiProperty prop)
        {
            var countainerPath = prop.TypeFullPath;
            if (!_propertyToTypeInfoMap.ContainsKey(countainerPath))
            {
                return new string[0];
            }
            return _propertyToTypeInfoMap[countainerPath].PredefinedValues;
        }

        /// <summary>
        /// Keyed by property type path: the node's TypeFullPath, a slash and the property name, as
        /// GetDefaultValue builds it, e.g. "soc/uart/status".
        /// </summary>
        private Dictionary<string, VariableInfo> _propertyToTypeInfoMap = new Dictionary<string, VariableInfo>();
        /// <summary>
        /// Keyed by node type path; GetNodesSetFor reads it to list the child nodes a node may
        /// hold.
        /// </summary>
        private Dictionary<string, ParameterGroupInfo> _propertyGroupsInfos = new Dictionary<string, ParameterGroupInfo>();
        /// <summary>
        /// Fills both maps by visiting each global XmlSchemaElement. With a null schema set the
        /// maps stay empty, so lookups return blank results and property creation throws.
        /// </summary>
        private void BuildVarialbesTypesInfos()
        {
            if (SchemaSet != null)
            {
                var enumerator = new XsdTypesEnumerator();
                foreach (var s in SchemaSet.GlobalElements.Values)
                {
                    var element = s as XmlSchemaElement;
                    if (element != null)
                    {
                        enumerator.Visit(element);
                    }
                }

                _propertyToTypeInfoMap = enumerator.EntitiesTypes;
                _propertyGroupsInfos = enumerator.GroupsTypes;
            }
        }

        private string GetDefaultValue(XDtsiProperty prop)
        {
            return "";
        }

        /// <summary>
        /// Description lookup by the property's type path; properties outside the schema give an
        /// empty string.
        /// </summary>
        public string GetDescription(XDtsiProperty prop)
        {
            var countainerPath = prop.TypeFullPath;
            if (!_propertyToTypeInfoMap.ContainsKey(countainerPath))
            {
                return string.Empty;
            }
            return _propertyToTypeInfoMap[countainerPath].Description;
        }

        /// <summary>
        /// Joins the inner text of each markup node of an xs:documentation or xs:appinfo item, one
        /// per line; any other annotation item gives an empty string.
        /// </summary>
        private string GetDescription(XmlSchemaObject annotation)
        {
            if (annotation is XmlSchemaDocumentation documentation)
            {
                return string.Join(Environment.NewLine, documentation.Markup.Select(m => m.InnerText));
            }
            else if (annotation is XmlSchemaAppInfo appInfo)
            {
                return string.Join(Environment.NewLine, appInfo.Markup.Select(m => m.InnerText));
            }
            return string.Empty;
        }

        /// <summary>
        /// Parses a placeholder document only to get the XML declaration, then swaps its root for
        /// the converted tree, so the root element carries the device tree root's tag, such as
        /// "root" for "/".
        /// </summary>
        public XDocument BuildXDoc()
        {
            var result = XDocument.Parse("<?xml version=\"1.0\" encoding=\"utf-8\"?><root/>");
            var xDtsiObject = XDtsi.ToXObject();
            result.Root.ReplaceWith(xDtsiObject);
            return result;
        }

        /// <summary>
        /// Validates the XML form of the tree against SchemaSet and turns each reported problem
        /// into one line naming where it occurred, built from element tags, labels and addresses.
        /// </summary>
        public List<string> Validate()
        {
            var validationErrors = new List<(string message, XObject source)>();
            var xdoc = BuildXDoc().Document;
            // The handler collects each error and warning instead of letting validation throw, so
            // all problems are reported in one pass.
            xdoc.Validate(SchemaSet, (sender, args) =>
            {
                validationErrors.Add((args.Message, sender as XObject));
            });
            var resultList = new List<string>();
            foreach (var e in validationErrors)
            {
                var stack = new Stack<string>();
                // The sender is the XML element or attribute that failed; any other sender keeps
                // the raw schema message.
                switch (e.source)
                {
                    case XElement element:
                        {
                            // Walks from the failing element up to the document's root element,
                            // pushing one segment per level, so the root ends on top of the stack.
                            // A segment is the tag with label and address added: label u0 and
                            // address 1 on uart give "u0:uart@1".
                            for (var parent = element; parent != null; parent = parent.Parent)
                            {
                                var value = parent.Name.LocalName;
                                if (parent.HasAttributes)
                                {
                                    foreach (var atr in parent.Attributes())
                                    {
                                        if (atr.Name.LocalName.ToLower() == "label")
                                        {
                                            value = atr.Value + ":" + value;
                                        }
                                        else if (atr.Name.LocalName.ToLower() == "address")
                                        {
                                            value = value + "@" + atr.Value;
                                        }
                                    }
                                }
                                stack.Push(value);
                            }
                            // Drops the root element's segment; Join then reads from the top,
                            // outermost first, so pushes "uart@1", "soc", "root" yield
                            // "soc/uart@1".
                            stack.Pop();
                            var sb = new StringBuilder();
                            // Keeps only the text before the first period of the schema message,
                            // then adds the period back.
                            var errVal = e.message.Split('.').First();
                            sb.AppendLine(string.Join("/", stack) + ": " + errVal + ".");
                            resultList.Add(sb.ToString());
                        }
                        break;
                    case XAttribute attribute:
                        {
                            // The attribute name is pushed first so it ends the path, e.g.
                            // "soc/uart@1/address".
                            stack.Push(attribute.Name.LocalName);
                            for (var parent = attribute.Parent; parent != null; parent = parent.Parent)
                            {
                                var value = parent.Name.LocalName;
                                if (parent.HasAttributes)
                                {
                                    foreach (var atr in parent.Attributes())
                                    {
                                        if (atr.Name.LocalName.ToLower() == "label")
                                        {
                                            value = atr.Value + ":" + value;
                                        }
                                        else if (atr.Name.LocalName.ToLower() == "address")
                                        {
                                            value = value + "@" + atr.Value;
                                        }
                                    }
                                }
                                stack.Push(value);
                            }
                            stack.Pop();
                            var sb = new StringBuilder();
                            var errVal = e.message.Split('.').First();
                            sb.AppendLine(string.Join("/", stack) + ": " + errVal + ".");
                            resultList.Add(sb.ToString());
                        }
                        break;
                    default:
                        resultList.Add(e.message);
                        break;
                }
            }
            return resultList;
        }

        /// <summary>
        /// Feeds only the root's direct child nodes to the serializer; the root's own properties
        /// are not visited here, and the serializer's Result holds the text.
        /// </summary>
        public string SerializeToDtsi()
        {
            var serializer = new XDtsiSerializer();
            foreach (var node in XDtsi.Nodes)
            {
                serializer.Visit(node);
            }
            return serializer.Result;
        }

        /// <summary>
        /// Lists the properties the schema allows directly under a node: map keys exactly one
        /// segment below the node's type path. With node path "soc/uart", "soc/uart/status" matches
        /// but "soc/uart/dma/status" does not, since the name group cannot contain a slash. For the
        /// root the path is empty, so only keys like "/status" match.
        /// </summary>
        public IEnumerable<DtPropertyTypeInfo> GetPropertiesSetFor(XDtsiNode node)
        {
            var nodepath = node.TypeFullPath;
            var rgxPattern = new Regex($"^{nodepath}/(?<prop>[A-Za-z0-9-_.]+)$");
            var matches = _propertyToTypeInfoMap.Keys
                .Select(i => rgxPattern.Match(i))
                .Where(i => i.Success);
            foreach (var match in matches)
            {
                var name = match.Groups["prop"].Value;
                // Groups[0] is the whole match, which equals the full key because the pattern is
                // anchored at both ends.
                var info = _propertyToTypeInfoMap[match.Groups[0].Value];
                yield return new DtPropertyTypeInfo(name, info.TypeName);
            }
        }

        /// <summary>
        /// Lists the child node names the schema allows under a node, turning addressed groups into
        /// one name per allowed address or index.
        /// </summary>
        public IEnumerable<DtNodeTypeInfo> GetNodesSetFor(XDtsiNode node)
        {
            var nodepath = node.TypeFullPath;
            var rgxPattern = new Regex($"^{nodepath}/(?<subnode>[A-Za-z0-9-_.]+)$");
            var matches = _propertyGroupsInfos.Keys
                .Select(i => rgxPattern.Match(i))
                .Where(i => i.Success);
            foreach (var match in matches)
            {
                var name = match.Groups["subnode"].Value;
                var type = _propertyGroupsInfos[match.Groups[0].Value];
                var indicies = new List<string>();
                foreach (var attribute in type.Attributes)
                {
                    if (attribute.Name == "address"
                        || attribute.Name == "index-address")
                    {
                        var sep = attribute.Name == "address" ? "@" : "_";
                        // Range(Min, Max - Min) yields Min through Max - 1, so Min 0 and Max 2 on
                        // an address attribute give "uart@0" and "uart@1", and on index-address
                        // "uart_0" and "uart_1". Groups without such a range yield their bare
                        // name.
                        if (attribute.Max - attribute.Min > 0)
                        {
                            indicies.AddRange(
                                            Enumerable.Range(attribute.Min, attribute.Max - attribute.Min)
                                            .Select(i => $"{name}{sep}{i}")
                                        );
                        }
                    }
                }
                if (indicies.Count > 0)
                {
                    foreach (var indName in indicies)
                    {
                        yield return new DtNodeTypeInfo(indName ?? "");
                    }
                }
                else
                {
                    yield return new DtNodeTypeInfo(name ?? "");
                }
            }
        }

        /// <summary>
        /// The value comes from the schema default for the property path, so a property the schema
        /// does not describe throws instead of being created.
        /// </summary>
        public XDtsiProperty CreateProperty(DtPropertyTypeInfo propertyInfo, XDtsiNode parent)
        {
            var dtsProperty = new DtsProperty(propertyInfo.Name, CreatePropertyValue(propertyInfo.Type, propertyInfo.Name, parent));
            return IntermediateDeviceTreeXmlHelper.MakeProperty(dtsProperty, SchemaSet, parent);
        }

        private DtsValue CreatePropertyValue(string type, string name, XDtsiNode parent)
        {
            // Only the schema type name picks the value kind, through MapXsdTypeToDtsType; a
            // schema default, when present, overrides the fixed fallback values.
            var defaultValue = GetDefaultValue(name, type, parent);
            switch (MapXsdTypeToDtsType(type))
            {
                case DtsPropertyKind.Boolean:
                    return DtsValue.CreateBoolean();
                case DtsPropertyKind.String:
                    return DtsValue.CreateString(defaultValue != null ? (string)defaultValue : GetDefalutValue(DtsPropertyKind.String) as string);
                case DtsPropertyKind.StringArray:
                    return DtsValue.CreateStringArray(GetDefalutValue(DtsPropertyKind.StringArray));
                case DtsPropertyKind.ByteData:
                    return DtsValue.CreateByteDataArray(GetDefalutValue(DtsPropertyKind.ByteData));
                case DtsPropertyKind.CellData:
                    // A schema default becomes a one-cell array: "<5>" trimmed to "5" gives the
                    // cells {"5"}.
                    var cellDataValue = defaultValue != null ? new string[] { (string)defaultValue } : GetDefalutValue(DtsPropertyKind.CellData) as string[];
                    return DtsValue.CreateCellDataArray(cellDataValue);
                default:
                    throw new Exception("Unknown DTS value type.");
            }
        }

        /// <summary>
        /// Integer, short, byte and phandle schema types, compared case-insensitively, become cell
        /// data; every other type name is treated as a string.
        /// </summary>
        private DtsPropertyKind MapXsdTypeToDtsType(string type)
        {
            switch (type.ToLower())
            {
                case "dtint":
                case "dtshort":
                case "dtbyte":
                case "dtphandle":
                    return DtsPropertyKind.CellData;
                default:
                    return DtsPropertyKind.String;
            }
        }

        /// <summary>
        /// Fixed placeholder values used when the schema gives no default; each call returns new
        /// arrays.
        /// </summary>
        private object GetDefalutValue(DtsPropertyKind kind)
        {
            switch (kind)
            {
                case DtsPropertyKind.Boolean:
                    return true;
                case DtsPropertyKind.String:
                    return "undefined";
                case DtsPropertyKind.StringArray:
                    return new string[] { "undefined" };
                case DtsPropertyKind.ByteData:
                    return new string[] { "00" };
                case DtsPropertyKind.CellData:
                    return new string[] { "0" };
                default:
                    throw new Exception("Unknown DTS value type.");
            }
        }

        /// <summary>
        /// Reads the schema default for the property path and strips its dtsi punctuation: quotes
        /// for dtstring, angle brackets for dtint and dtphandle, both for other types. An empty
        /// default falls back to "a string value" or "0", and a path absent from the map throws.
        /// </summary>
        private object GetDefaultValue(string name, string type, XDtsiNode parent)
        {
            var path = parent.TypeFullPath + "/" + name;
            object value = null;
            if (_propertyToTypeInfoMap.ContainsKey(path))
            {
                var varInfo = _propertyToTypeInfoMap[path];
                switch (varInfo.TypeName)
                {
                    case "dtstring":
                        // A quoted default such as "okay" loses its quotes.
                        value = !string.IsNullOrEmpty(varInfo.DefaultValue) ? varInfo.DefaultValue.Trim('"') : "a string value";
                        break;
                    case "dtint":
                        value = !string.IsNullOrEmpty(varInfo.DefaultValue) ? varInfo.DefaultValue.Trim('<', '>') : "0";
                        break;
                    case "dtphandle":
                        value = !string.IsNullOrEmpty(varInfo.DefaultValue) ? varInfo.DefaultValue.Trim('<', '>') : "0";
                        break;
                    default:
                        value = !string.IsNullOrEmpty(varInfo.DefaultValue) ? varInfo.DefaultValue.Trim('<', '>', '"') : "0";
                        break;
                }
            }
            else
            {
                throw new Exception("Cannon create property instance. Value type and default value is unknown.");
            }
            if (value == null) throw new Exception("Cannon create property instance. Value type and default value is unknown.");
            return value;
        }

        /// <summary>
        /// The new node's tag, label and address come from parsing nodeInfo.Name, so a name from
        /// GetNodesSetFor such as "uart@1" keeps address 1.
        /// </summary>
        public XDtsiNode CreateNode(DtNodeTypeInfo nodeInfo, XDtsiNode parent)
        {
            var dtsNode = new DtsNode(nodeInfo.Name);
            return IntermediateDeviceTreeXmlHelper.MakeNode(dtsNode, SchemaSet, parent);
        }
    }
}
