/*
 * Access levels for a leaf: none, read-only, write-only or read-write.
 */
namespace Privito.Leaves {
	public enum LeafPermission {
		None,
		RO,
		WO,
		RW
	}
}
