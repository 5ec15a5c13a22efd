/*
 * Declares a two-member enum whose implicit values are Legacy 0, New 1.
 */
namespace Privito.Images
{
	public enum UptEndianness
	{
		Legacy,
		New
	}
}
