/*
 * Reads and writes a repeated group of fields from a Collection XML element. Length settings come
 * from attributes, the name from a child element, and the child fields from the inherited field
 * helpers. Serialize leaves out zero, false and empty settings, and returns null when the
 * collection has no children.
 */
using System.Xml.Linq;

namespace Privito.Leaves.Fields {
	public class FieldCollectionDefinition : FieldContainerDefinition, IFieldCollectionDefinition, IFieldNodeDefinition {
		public uint LengthSize { get; set; }
		public uint Length { get; set; }
		public bool ForceFullLength { get; set; }

		public FieldCollectionDefinition(XElement xml) {
			Deserialize(xml);
		}

		public override void Deserialize(XElement xml) {
			// LengthSize and Length accept decimal or 0x-prefixed hex text through UintParser.
			LengthSize = UintParser(xml.Attribute("LengthSize")?.Value ?? "");
			Length = UintParser(xml.Attribute("Length")?.Value ?? "");
			// Presence alone sets the flag, so ForceFullLength="false" also yields true.
			ForceFullLength = xml.Attribute("ForceFullLength") != null;
			Name = xml.Element("Name")?.Value;

			DeserializeFields(xml);
		}

		public override XElement Serialize() {
			if (!HasChildren)
				return null;

			var e = new XElement("Collection");
			if (LengthSize != 0)
				e.Add(new XAttribute("LengthSize", LengthSize));
			if (Length != 0)
				e.Add(new XAttribute("Length", Length));
			if (ForceFullLength)
				e.Add(new XAttribute("ForceFullLength", "true"));
			if (!string.IsNullOrEmpty(Name))
				e.Add(new XElement("Name", Name));

			e.Add(SerializeFields());

			if (!e.HasAttributes && !e.HasElements)
				return null;

			return e;
		}
	}
}
