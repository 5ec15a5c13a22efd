using System.Collections.Generic;

namespace Privito.Leaves {
	/// <summary>
	/// Top-level field layout of a leaf or command, enumerable over its child nodes.
	/// </summary>
	public interface IFieldsDefinition : IFieldNodeDefinition, IEnumerable<IFieldNodeDefinition> {
	}
}
