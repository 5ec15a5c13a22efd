namespace Privito.Leaves {
	public interface ILeafDatabase {
		/// <summary>
		/// Lookup of a leaf at an address, narrowed by chip, side and firmware.
		/// </summary>
		LeafDefinition FindLeaf(LeafAddress address, ILeafFilter filter);
	}
}
