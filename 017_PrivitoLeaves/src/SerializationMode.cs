/*
 * Selects whether original or changed values are serialized.
 */
namespace Privito.Leaves {
	public enum SerializationMode {
		Original,
		Changed
	}
}
