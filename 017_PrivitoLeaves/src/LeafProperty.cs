/*
 * Identifiers for leaf definition properties, covering structure, value limits, permissions,
 * roles, chips, sides and firmware range.
 */
namespace Privito.Leaves {
	public enum LeafProperty {
		Leaf,
		Branch,
		Category,
		Name,
		Address,
		Type,
		Size,
		AllowMultiple,
		DefValue,
		Value,
		Min,
		Max,
		FoceFullSize,
		Val,
		Index,
		Bu,
		LocalPermission,
		RemotePermission,
		Role,
		Chip,
		Vs2000,
		Vs2310,
		Vs2110,
		Vs2010,
		Side,
		Rx,
		Tx,
		Fw,
		MinVer,
		MaxVer,
		Info,
		Overrides,
		Override,
		Parameter,
		Default,
		GetWithParam,
		Any
	}
}
