/*
 * Maps one typed field to and from XML, holding its type, byte size, allowed range, enumeration
 * values and default. Deserialize reads child elements through XmlData. Serialize writes them
 * back, nesting enumeration entries and the Min and Max bounds in a single Value element that is
 * left out when empty.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Privito.Common;

namespace Privito.Leaves.Fields {
	public class FieldDefinition : FieldNodeDefinition, IFieldDefinition {
		private bool _isIndex = false;

		public FieldType Type { get; set; }
		public uint Size { get; set; }
		public bool IsDynamicSize { get; set; }
		public ulong? MinValue { get; set; }
		public ulong? MaxValue { get; set; }
		public EnumDefinition EnumValues { get; set; }
		public string DefValue { get; set; }
		public bool IsParameter { get; set; }

		public bool IsIndex {
			get => _isIndex;
			// Setting IsIndex marks the field as a parameter too; clearing it leaves IsParameter
			// unchanged.
			set {
				if (value)
					IsParameter = true;
				_isIndex = value;
			}
		}

		public FieldDefinition() {
		}

		public FieldDefinition(XElement e) {
			Deserialize(e);
		}

		public override void Deserialize(XElement xml) {
			var d = new XmlData(xml);

			// Accepts either Name or FieldName, while Serialize always writes FieldName.
			Name = d.GetOrDefault<string>("Name") ?? d.GetOrDefault<string>("FieldName");
			Type = d.Get<FieldType>("Type");
			// Read as a ushort and widened to uint.
			Size = d.Get<ushort>("Size");
			EnumValues = ParseEnumValues(xml);

			MinValue = d.GetOrDefault<ulong?>("Value/Min");
			MaxValue = d.GetOrDefault<ulong?>("Value/Max");

			DefValue = d.GetOrDefault<string>("DefValue");
		}

		/// <summary>
		/// Returns an empty EnumDefinition when there is no Value element. Otherwise it joins each
		/// Val text with newlines and passes that block to EnumDefinition.Parse with comma and
		/// newline separators.
		/// </summary>
		private EnumDefinition ParseEnumValues(XElement xml) {
			var values = xml.Element("Value");
			if (values == null)
				return new EnumDefinition();

			return EnumDefinition.Parse(string.Join(Environment.NewLine, values.Elements("Val").Select(x => x.Value)), ",", Environment.NewLine);
		}

		/// <summary>
		/// IsDynamicSize, IsParameter and IsIndex are not written, so they are not kept across a
		/// round trip.
		/// </summary>
		public override XElement Serialize() {
			var e = new XElement("Field");

			if (Name != null)
				e.Add(new XElement("FieldName", Name));

			e.Add(new XElement("Type", Type.ToString()));
			e.Add(new XElement("Size", Size.ToString()));

			if (!string.IsNullOrEmpty(DefValue))
				e.Add(new XElement("DefValue", DefValue));

			var values = new XElement("Value");
			if (EnumValues?.Any() == true) {
				foreach (var val in EnumValues) {
					values.Add(new XElement("Val", val));
				}
			}

			if (MinValue != null) {
				values.Add(new XElement("Min", MinValue));
			}
			if (MaxValue != null) {
				values.Add(new XElement("Max", MaxValue));
			}
			if (values.HasElements) {
				e.Add(values);
			}

			return e;
		}
	}
}
