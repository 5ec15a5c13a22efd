/*
 * Value kinds a leaf can hold, adding strings, collections, floats, binary and bitsets to the
 * field encodings.
 */
namespace Privito.Leaves {
	public enum LeafType {
		Integer,
		IntegerHex,
		Enum,
		Octet,
		String,
		UnicodeString,
		Collection,
		Float,
		Binary,
		Bitset
	}
}
