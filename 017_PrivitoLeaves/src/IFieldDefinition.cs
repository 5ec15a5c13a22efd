/*
 * Read-only view of one field's type, size, range, enumeration values and parameter flags.
 */
using Privito.Common;

namespace Privito.Leaves {
	public interface IFieldDefinition : IFieldNodeDefinition {
		FieldType Type { get; }
		uint Size { get; }
		bool IsDynamicSize { get; }
		ulong? MinValue { get; }
		ulong? MaxValue { get; }
		EnumDefinition EnumValues { get; }
		bool IsParameter { get; }
		bool IsIndex { get; }
	}
}
