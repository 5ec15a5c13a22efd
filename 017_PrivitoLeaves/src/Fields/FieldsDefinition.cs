/*
 * Top-level container for a list of field nodes. It hands XML reading and writing to the inherited
 * field helpers, and Serialize returns null when it is empty. Enumerating it yields the direct
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Privito.Leaves.Fields {
	public class FieldsDefinition : FieldContainerDefinition, IFieldsDefinition, IEnumerable<IFieldNodeDefinition> {
		public FieldsDefinition() {
		}

		/// <summary>
		/// These filter only direct children by type, not nested nodes.
		/// </summary>
		public IEnumerable<FieldDefinition> InnerFields => this.Nodes.OfType<FieldDefinition>();
		public IEnumerable<FieldSwitchDefinition> InnerSwitches => this.Nodes.OfType<FieldSwitchDefinition>();
		public IEnumerable<FieldCollectionDefinition> InnerCollections => this.Nodes.OfType<FieldCollectionDefinition>();

		public FieldsDefinition(XElement xml) {
			Deserialize(xml);
		}

		/// <summary>
		/// Together with IEnumerable, this Add lets collection initializers fill the container.
		/// </summary>
		public void Add(FieldNodeDefinition node) => AddChild(node);

		public override void Deserialize(XElement xml) {
			DeserializeFields(xml);
		}

		public override XElement Serialize() {
			if (!HasChildren)
				return null;

			return SerializeFields();
		}

		#region IEnumerable<IFieldNodeDefinition> Members

		public IEnumerator<IFieldNodeDefinition> GetEnumerator() {
			return this.Nodes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.Nodes.GetEnumerator();
		}

		#endregion
	}
}
