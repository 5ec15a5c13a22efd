/*
 * Minimal read-only shape of any field node: its name and children.
 */
using System.Collections.Generic;

namespace Privito.Leaves {
	public interface IFieldNodeDefinition {
		string Name { get; }
		IEnumerable<IFieldNodeDefinition> Nodes { get; }
	}
}
