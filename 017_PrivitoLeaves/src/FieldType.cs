/*
 * The four value encodings a field definition can declare.
 */
namespace Privito.Leaves {
	public enum FieldType {
		Integer,
		IntegerHex,
		Enum,
		Octet
	}
}
