/*
 * Contravariant rule that reports whether it applies to an item and returns validation strings.
 */
using System.Collections.Generic;

namespace Privito.Leaves {
	public interface IValidationRule<in T> {
		bool AppliesTo(T leaf);
		IEnumerable<string> Validate(T leaf);
	}
}
