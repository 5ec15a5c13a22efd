/*
 * Turns a leaf XML element into a LeafDefinition plus one override definition per child of its
 * Overrides element. Each override is built by copying the base XML without Overrides, patching
 * that copy with the override's attributes and child elements, and deserializing the result, so an
 * override keeps every base setting it does not restate.
 */
using Privito.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Privito.Leaves
{
    public class LeafDefinitionParser
    {
        public LeafDefinition Parse(XElement leafXml)
        {
			// Works on a copy so that removing Overrides below leaves the caller's element
			// untouched; the override children are collected before removal so the base definition
			// is parsed without them.
			XElement xml = new XElement(leafXml);
			List<XElement> overrides = xml.Element("Overrides")?.Elements().ToList() ?? new List<XElement>();
			xml.Element("Overrides")?.Remove();
			LeafDefinition leafDefinition = ParseLeafDefinition(xml);
			foreach (var ovrd in overrides)
			{
				var ovrdXml = OverrideBaseXml(xml, ovrd);
				LeafDefinition def = ParseLeafDefinition(ovrdXml);
				leafDefinition.AddOverride(def);
			}
			return leafDefinition;
		}

		private XElement OverrideBaseXml(XElement baseXml, XElement @override)
		{
			XElement xml = new XElement(baseXml);
			XAttribute chip = @override.Attribute("Chip");
			if (chip != null)
			{
				foreach (var el in xml.Element("Chip").Elements())
				{
					el.Value = el.Name.LocalName == chip.Value ? "true" : "false";
				}
			}
			XAttribute side = @override.Attribute("Side");
			if (side != null)
			{
				foreach (var el in xml.Element("Side").Elements())
				{
					el.Value = el.Name.LocalName == side.Value ? "true" : "false";
				}
			}
			XAttribute fwMin = @override.Attribute("MinFwVersion");
			if (fwMin != null)
			{
				xml.Element("FW").Element("MinVer").Value = fwMin.Value;
			}
			XAttribute fwMax = @override.Attribute("MaxFwVersion");
			if (fwMax != null)
			{
				xml.Element("FW").Element("MaxVer").Value = fwMax.Value;
			}
			else
			{
				// With no MaxFwVersion attribute, the override's upper bound is reset to
				// 255.255.255 instead of keeping the base maximum.
				xml.Element("FW").Element("MaxVer").Value = byte.MaxValue + "." + byte.MaxValue + "." + byte.MaxValue;
			}
			foreach (var elm in @override.Elements())
			{
				if(elm.Name.LocalName == "Value")
				{
					xml.Element("Value").ReplaceWith(elm);
				}
				else
				{
					xml.SetElementValue(elm.Name.LocalName, elm.Value);
				}
			}
			return xml;
		}

		private LeafDefinition ParseLeafDefinition(XElement xml)
		{
			LeafDefinition leafDefinition = new LeafDefinition();
			leafDefinition.Deserialize(xml);
			return leafDefinition;
		}
	}
}
