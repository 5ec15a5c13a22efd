/*
 * Roles a leaf can be limited to.
 */
namespace Privito.Leaves {
	public enum LeafRole {
		User,
		UserRestricted,
		RnD,
		/// <summary>
		/// Reuses RnD's value 2, so the two compare equal and Service continues as 3.
		/// </summary>
		EngineeringOnly = RnD,
		Service
	}
}
