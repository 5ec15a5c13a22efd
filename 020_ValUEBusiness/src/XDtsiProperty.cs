/*
 * Wraps a DTS property as an editable string value with change tracking, and writes a tree of
 * nodes and properties back out as device tree source text. The property's typed value is
 * flattened to one string at construction, and edits to Value are compared with that snapshot
 * until CommitChanges. XDtsiSerializer is a visitor whose Visit overloads recurse through nodes
 * via Accept, appending to one StringBuilder under an indent stack, so text accumulates across
 * every visit made on one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Privito.DeviceTree.Dts;

namespace ValUE.Business
{
    public class XDtsiProperty : XDtsiElement
    {
        private string _initialValue;
        private string _value;

        public XDtsiProperty(DtsProperty property, XDtsiNode parent)
            : base(property, parent)
        {
            // Both fields start from the same flattened string, so HasChanges stays false until
            // Value is set to different text.
            _value = _initialValue = CreateValue(property);
            NameInfo = DtsPropertyNameInfo.Parse(property);
        }

        public DtsPropertyNameInfo NameInfo { get; }

        public override string FullName => NameInfo.FullName;

        public override string Label
        {
            get => NameInfo.Label;
            set => NameInfo.Label = value;
        }

        public DtsProperty Property => Element as DtsProperty;
        /// <summary>
        /// TypeFullPath joins tag names while FullPath joins full names up the parent chain, so the
        /// two can differ for one property.
        /// </summary>
        public string TypeFullPath => Parent.TypeFullPath + "/" + NameInfo.TagName;

        public string FullPath => Parent.FullPath + "/" + NameInfo.FullName;

        public string Value
        {
            get => _value;
            set => _value = value;
        }

        /// <summary>
        /// Uses ordinal comparison, so setting Value back to the initial text clears the change;
        /// CommitChanges instead moves the baseline to the current value.
        /// </summary>
        public bool HasChanges => !_initialValue.Equals(_value);

        public void CommitChanges() => _initialValue = _value;

        /// <summary>
        /// Takes its content from the wrapped property's GetValue rather than from Value; the two
        /// cell-count properties become XML attributes and every other tag becomes a child element.
        /// </summary>
        public override XObject ToXObject()
        {
            var prop = (DtsProperty)Element;
            switch (NameInfo.TagName)
            {
                case "size-cells":
                case "address-cells":
                    return new XAttribute(NameInfo.TagName, prop.GetValue());
                default:
                    return new XElement(NameInfo.TagName, prop.GetValue());

            }
        }

        /// <summary>
        /// Booleans always become bool.TrueString, Array32 items are quoted and comma separated,
        /// and byte strings and hex lists are space separated; an Array32 of a and b gives "a",
        /// "b". Unknown kinds throw.
        /// </summary>
        private static string CreateValue(DtsProperty prop)
        {
            switch (prop.Kind)
            {
                case DtsPropertyKind.Boolean: return bool.TrueString;
                case DtsPropertyKind.String: return prop.Value as string;
                case DtsPropertyKind.Array32: return string.Join(", ", ((string[])prop.Value).Select(i => "\"" + i + "\""));
                case DtsPropertyKind.Bytestring: return string.Join(" ", (string[])prop.Value);
                case DtsPropertyKind.Hexlist: return string.Join(" ", (string[])prop.Value);
                default: throw new Exception("Unknown dtsi property type.");
            }
        }
    }

    public static class XDtsiExtensions
    {
        /// <summary>
        /// Each Accept hands the element to the visitor's matching Visit overload, chosen by the
        /// static type at the call site.
        /// </summary>
        public static void Accept(this XDtsiNode node, IXDtsiVisitor visitor)
            => visitor.Visit(node);

        public static void Accept(this XDtsiProperty property, IXDtsiVisitor visitor)
            => visitor.Visit(property);
    }

    public class XDtsiSerializer : IXDtsiVisitor
    {
        private StringBuilder _sb = new StringBuilder();
        private Stack<string> _indent = new Stack<string>();

        public string Result => _sb.ToString().Trim();

        public void Visit(XDtsiNode node)
        {
            // The indent is captured before the push so the closing brace lines up with the
            // opening line; visible properties are written before visible child nodes.
            var currentIndent = String.Join("", _indent);
            _sb.AppendLine(currentIndent + HandleNodeName(node) + " {");
            _indent.Push(_indentTab);

            foreach (var prop in node.Properties.Where(i => i.VisibleToSerializer))
                prop.Accept(this);

            foreach (var child in FilterNodes(node))
                child.Accept(this);

            _indent.Pop();
            _sb.AppendLine(currentIndent + "};");
            _sb.AppendLine();
        }

        private string HandleNodeName(XDtsiNode node)
        {
            // For a VC node with a unit address, VC@ becomes VC_, so a full name of VC@2 is
            // written as VC_2.
            if (node.NameInfo.NodeName == "VC")
                if (node.NameInfo.UnitAddress.HasValue)
                    return node.NameInfo.FullName.Replace("VC@", "VC_");

            // Replace changes every occurrence of pad in the full name, so pad@1 is written as
            // pads@1.
            if (node.NameInfo.NodeName == "pad")
                if (node.NameInfo.UnitAddress.HasValue)
                    return node.NameInfo.FullName.Replace("pad", "pads");

            // A gpio name is rebuilt as label, colon, tag name, then the address twice: label led,
            // tag gpio and address 3 give led:gpio3@3.
            if (node.NameInfo.NodeName == "gpio")
                if (node.NameInfo.UnitAddress.HasValue)
                {
                    var name = node.NameInfo.TagName;
                    if (!String.IsNullOrEmpty(node.NameInfo.Label))
                        name = $"{node.NameInfo.Label}:{name}";
                    if (node.NameInfo.UnitAddress.HasValue)
                    {
                        var id = node.NameInfo.UnitAddress.Value;
                        name = $"{name}{id}@{id}";
                    }
                    return name;
                }

            return node.NameInfo.FullName;
        }

        private IEnumerable<XDtsiNode> FilterNodes(XDtsiNode node)
        {
            // Under a csisnk node, a visible child tagged vcs is not written itself; its visible
            // children are written directly under csisnk instead. Other nodes yield their visible
            // children as they are.
            if (node.NameInfo.TagName == "csisnk")
            {
                foreach (var child in node.Nodes.Where(i => i.VisibleToSerializer))
                {
                    if (child.NameInfo.TagName == "vcs")
                        foreach (var vs in child.Nodes.Where(i => i.VisibleToSerializer))
                            yield return vs;
                    else
                        yield return child;
                }
            }
            else if (node.NameInfo.TagName == "pads")
            {
                foreach (var child in node.Nodes.Where(i => i.VisibleToSerializer))
                    yield return child;
            }
            else
            {
                foreach (var child in node.Nodes.Where(i => i.VisibleToSerializer))
                    yield return child;
            }
        }

        public void Visit(XDtsiProperty prop)
        {
            string currentIndent = String.Join("", _indent);
            _sb.Append(currentIndent + prop.NameInfo.FullName);
            string valueFormatted = string.Empty;
            switch (prop.Property.Kind)
            {
                case Privito.DeviceTree.Dts.DtsPropertyKind.String:
                    valueFormatted = $@"""{prop.Value}""";
                    break;
                case Privito.DeviceTree.Dts.DtsPropertyKind.Array32:
                    // Value already holds quoted items from CreateValue, so the outer quotes are
                    // trimmed before one pair is added back, and "a", "b" comes out unchanged.
                    valueFormatted = $@"""{prop.Value.Trim('"')}""";
                    break;
                case Privito.DeviceTree.Dts.DtsPropertyKind.Bytestring:
                    valueFormatted = $@"[{prop.Value}]"; break;
                case Privito.DeviceTree.Dts.DtsPropertyKind.Hexlist:
                    valueFormatted = $@"<{prop.Value}>"; break;
                case Privito.DeviceTree.Dts.DtsPropertyKind.Boolean:
                    break;
            }
            // A boolean property is written as its bare name followed by a semicolon.
            if (prop.Property.Kind != Privito.DeviceTree.Dts.DtsPropertyKind.Boolean)
                _sb.Append(" = " + valueFormatted);
            _sb.AppendLine(";");
        }

        private const string _indentTab = "  ";
    }
}
