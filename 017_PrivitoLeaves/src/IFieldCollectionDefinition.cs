/*
 * Read-only view of a collection's length settings and full-length flag.
 */
namespace Privito.Leaves {
	public interface IFieldCollectionDefinition : IFieldNodeDefinition {
		uint LengthSize { get; }
		uint Length { get; }
		bool ForceFullLength { get; }
	}
}
