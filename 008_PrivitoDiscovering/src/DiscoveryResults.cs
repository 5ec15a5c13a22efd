using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using Privito.Common;
using Privito.Regs.Common;

namespace Privito.Discovering {
	public class ChipDiscoveryResults : DiscoveryResults<IChipDetails> { }

	/// <summary>
	/// Collects property values by name and later copies them onto a target object with reflection.
	/// </summary>
	public class DiscoveryResults<TTarget> {
		private Dictionary<string, object> _values = new Dictionary<string, object>();

		public DiscoveryResults() {
		}

		/// <summary>
		/// A snapshot, so later changes do not affect the caller.
		/// </summary>
		public IEnumerable<DiscoveryResult> Properties => _values.Select(x => new DiscoveryResult(x.Key, x.Value)).ToArray();

		/// <summary>
		/// Sets a value for the discovery results.
		/// </summary>
		/// <typeparam name="T">The type of the target property.</typeparam>
		/// <param name="expression">An expression pointing to the target property.</param>
		/// <param name="value">Value to be set for the target property during ApplyTo.</param>
		public DiscoveryResults<TTarget> Set<T>(Expression<Func<TTarget, T>> expression, T value) {
			var propertyName = ExpressionUtils.GetPropertyName<TTarget, T>(expression);
			// Setting the same property again overwrites the earlier value.
			_values[propertyName] = value;

			return this;
		}

		/// <summary>
		/// Applies all discovery results to the given chip.
		/// </summary>
		/// <param name="chip">The object whose writable public properties receive the values.</param>
		public void ApplyTo(object chip) {
			// Matches by property name only, so the target may be any type with matching writable
			// public properties. Names with no value are left as they are.
			var properties = chip.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanWrite).ToArray();

			foreach (var property in properties) {
				if (_values.ContainsKey(property.Name)) {
					// SetValue throws if the stored value's type does not fit the property.
					property.SetValue(chip, _values[property.Name]);
				}
			}
		}
	}
}
