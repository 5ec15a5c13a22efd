/*
 * Base of the field tree: each node keeps an ordered child list and a link to its parent. Static
 * helpers build nodes from XML element names, flatten a subtree, find the root and add up byte
 * sizes. Subclasses supply Deserialize and Serialize and share the hex-or-decimal number parsers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privito.Leaves.Fields;

namespace Privito.Leaves.Fields {
	public abstract class FieldNodeDefinition : IFieldNodeDefinition {
		public string Name { get; set; }

		public FieldNodeDefinition Parent { get; private set; }

		private readonly List<FieldNodeDefinition> _nodes = new List<FieldNodeDefinition>();
		public IEnumerable<FieldNodeDefinition> Nodes => _nodes;

		public bool HasChildren => this.Nodes?.Any() == true;

		public LeafDefinition Leaf { get; set; }

		protected FieldNodeDefinition() {
		}

		/// <summary>
		/// Sets the child's Parent before storing it, which GetFieldsRoot relies on to walk upward.
		/// </summary>
		public void AddChild(FieldNodeDefinition node) {
			node.Parent = this;
			_nodes.Add(node);
		}

		public void RemoveChild(FieldNodeDefinition node) {
			_nodes.Remove(node);
		}

		/// <summary>
		/// Moves rather than exchanges: for [A,B,C], SwapChildren(0,2) removes A to leave [B,C],
		/// then inserts it at 2, giving [B,C,A].
		/// </summary>
		public void SwapChildren(int from, int to) {
			var t = _nodes[from];
			_nodes.RemoveAt(from);
			_nodes.Insert(to, t);
		}

		/// <summary>
		/// Unknown element names return null; Leaf is assigned by the initializer only after the
		/// constructor has deserialized.
		/// </summary>
		public static FieldNodeDefinition Create(XElement e, LeafDefinition def = null) {
			switch (e.Name.LocalName) {
				case "Field":
					return new FieldDefinition(e) { Leaf = def };
				case "Collection":
					return new FieldCollectionDefinition(e) { Leaf = def };
				case "Switch":
					return new FieldSwitchDefinition(e) { Leaf = def };
				case "Case":
				case "Default":
					return new FieldCaseDefinition(e) { Leaf = def };
				case "Fields":
					return new FieldsDefinition(e) { Leaf = def };
				default:
					return null;
			}
		}

		/// <summary>
		/// Lazily yields the subtree in depth-first pre-order, without node itself.
		/// </summary>
		public static IEnumerable<FieldNodeDefinition> GetNodes(FieldNodeDefinition node) {
			var nodes = Enumerable.Empty<FieldNodeDefinition>();

			foreach (var child in node.Nodes) {
				nodes = nodes.Concat(new[] { child }).Concat(GetNodes(child));
			}

			return nodes;
		}

		public static FieldNodeDefinition GetFieldsRoot(FieldNodeDefinition node) {
			FieldNodeDefinition root = node;
			while (root.Parent != null)
				root = root.Parent;
			return root;
		}

		/// <summary>
		/// A force-full collection counts LengthSize plus its children's size times Length, a field
		/// counts Size, and anything else counts 0. For example, LengthSize 2, Length 3 and fields
		/// of 1 and 4 give 2 + 5*3 = 17.
		/// </summary>
		public static long CalculateFieldSize(IEnumerable<FieldNodeDefinition> nodes) {
			return nodes.Sum(x => {
				var collection = x as FieldCollectionDefinition;
				if (collection?.ForceFullLength == true)
					return (collection.LengthSize + CalculateFieldSize(collection.Nodes) * collection.Length);

				var field = x as FieldDefinition;
				if (field != null) {
					return field.Size;
				}

				return 0L;
			});
		}

		/// <summary>
		/// A 0x or 0X prefix selects base 16 and is stripped; otherwise base 10.
		/// </summary>
		private static int GetBase(ref string value) {
			if (value.ToUpper().StartsWith("0X")) {
				value = value.Substring(2);
				return 16;
			}

			return 10;
		}

		/// <summary>
		/// Convert reads value before GetBase runs, so the prefix stays on the string, which base
		/// 16 accepts.
		/// </summary>
		protected static readonly Func<string, ushort> UShortParser = (value) => Convert.ToUInt16(value, GetBase(ref value));
		protected static readonly Func<string, uint> UintParser = (value) => Convert.ToUInt32(value, GetBase(ref value));
		protected static readonly Func<string, ulong> LongParser = (value) => Convert.ToUInt64(value, GetBase(ref value));

		/// <summary>
		/// A null value throws ArgumentException; a parser failure is rethrown as
		/// InvalidOperationException quoting the input.
		/// </summary>
		protected static T GetValue<T>(Func<string, T> parser, string value = null) {
			if (value == null) {
				throw new ArgumentException("value");
			}
			try {
				return parser(value);
			} catch (Exception e) {
				throw new InvalidOperationException("Error parsing value: \"" + value + "\".", e);
			}
		}

		public abstract void Deserialize(XElement xml);
		public abstract XElement Serialize();

		#region IFieldNodeDefinition Members

		IEnumerable<IFieldNodeDefinition> IFieldNodeDefinition.Nodes => this.Nodes;

		#endregion
	}
}
