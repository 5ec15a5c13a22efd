/*
 * Read-only view of a switch: its condition field name, non-default cases and optional default.
 */
using System.Collections.Generic;

namespace Privito.Leaves {
	public interface IFieldSwitchDefinition : IFieldNodeDefinition {
		string ConditionFieldName { get; }
		IEnumerable<IFieldCaseDefinition> Cases { get; }
		IFieldCaseDefinition Default { get; }
	}
}
