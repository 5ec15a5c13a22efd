/*
 * A branch in the field layout, chosen by a named condition field, with Case and Default children.
 * Deserialize builds only those two element kinds. Serialize writes the cases in order, followed
 * by the default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privito.Common;

namespace Privito.Leaves.Fields {
	public class FieldSwitchDefinition : FieldNodeDefinition, IFieldSwitchDefinition {
		public FieldSwitchDefinition() {
		}

		public FieldSwitchDefinition(XElement e) {
			Deserialize(e);
		}

		public string ConditionFieldName { get; set; }

		/// <summary>
		/// Cast requires every child to be a FieldCaseDefinition; SingleOrDefault throws if more
		/// than one child is marked default.
		/// </summary>
		public IEnumerable<FieldCaseDefinition> Cases => this.Nodes.Cast<FieldCaseDefinition>().Where(x => !x.IsDefault);
		public FieldCaseDefinition Default => this.Nodes.Cast<FieldCaseDefinition>().SingleOrDefault(x => x.IsDefault);

		public override void Deserialize(XElement xml) {
			var d = new XmlData(xml);

			// Written back as the field attribute in Serialize.
			ConditionFieldName = d.Get<string>("@field");

			foreach (var x in xml.Elements()) {
				var node = CreateNode(x.Name.LocalName);
				if (node != null) {
					// Attached before Deserialize, so the child already has its Parent while it
					// reads.
					AddChild(node);
					node.Deserialize(x);
				}
			}
		}

		private FieldNodeDefinition CreateNode(string tag) {
			switch (tag) {
				case "Case":
				case "Default":
					return new FieldCaseDefinition();
				default:
					return null;
			}
		}

		public override XElement Serialize() {
			if (!HasChildren) {
				return null;
			}

			var e = new XElement("Switch");

			if (ConditionFieldName != null) {
				e.Add(new XAttribute("field", ConditionFieldName));
			}
			foreach (var cs in this.Cases) {
				e.Add(cs.Serialize());
			}
			// XElement ignores a null add, so a missing default writes nothing.
			e.Add(this.Default?.Serialize());

			if (!e.HasElements && !e.HasAttributes)
				return null;

			return e;
		}

		#region IFieldSwitchDefinition Members

		IEnumerable<IFieldCaseDefinition> IFieldSwitchDefinition.Cases => this.Cases;
		IFieldCaseDefinition IFieldSwitchDefinition.Default => this.Default;

		#endregion
	}
}
