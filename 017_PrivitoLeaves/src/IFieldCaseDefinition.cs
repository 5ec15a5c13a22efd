/*
 * Read-only view of a switch case and its condition value.
 */
namespace Privito.Leaves {
	public interface IFieldCaseDefinition : IFieldNodeDefinition {
		string ConditionValue { get; }
	}
}
