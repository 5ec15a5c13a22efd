/*
 * Wraps one candidate value of a plugin action parameter so it can be shown by name and selected.
 * Selection lives only in the parameter's array value, which the option reads and rewrites.
 * Equality and hashing depend on the wrapped value alone.
 */
using System;
using System.Collections.Generic;
using Privito.Common;
using Privito.Helpers;

namespace ValUE.Business.Plugins {
	public class PluginActionParameterOption : IEquatable<PluginActionParameterOption> {
		public PluginActionParameter Parameter { get; }
		public object Value { get; }

		public PluginActionParameterOption(PluginActionParameter parameter, object value) {
			Parameter = parameter;
			Value = value;
		}

		public string Name {
			get {
				if (Value is ChipConnection chipConnection && chipConnection.Owner is Chip chip) {
					// At online tools level, a chip's name is prefixed with its port name and a
					// dot.
					return Parameter.Action.Plugin.Config.IsOnlineToolsLevel ? chip.PortName + "." + chip.FullName : chip.FullName;
				}
				else
					return Value.ToString();
			}
		}

		public bool IsSelected {
			get {
				// For non-array parameters the getter always returns false and the setter does
				// nothing.
				if (Parameter.IsArray) {
					foreach (object value in (Array)Parameter.Value) {
						if (Value.Equals(value))
							return true;
					}
				}

				return false;
			}
			set {
				if (Parameter.IsArray) {
					List<object> selectedValues = new List<object>();
					foreach (PluginActionParameterOption option in Parameter.Options) {
						// Rebuilds the whole selection in option order: this option takes the new
						// value, and the others keep their current state.
						if (((object)option == this) ? value : option.IsSelected)
							selectedValues.Add(option.Value);
					}

					Array selectedValuesArray = Converter.CreateArray(Parameter.Type.GetElementType(), selectedValues);
					Parameter.Value = selectedValuesArray;
				}
			}
		}

		public bool Equals(PluginActionParameterOption other) {
			if ((object)other == null)
				return false;

			if ((object)this == other)
				return true;

			// Parameter is not compared, so options of different parameters with equal values are
			// equal.
			return object.Equals(Value, other.Value);
		}

		public override bool Equals(object obj) => Equals(obj as PluginActionParameterOption);
		public override int GetHashCode() => (Value == null) ? 0 : (17 * 23 + Value.GetType().GetHashCode()) * 23 + Value.GetHashCode();

		/// <summary>
		/// The static two-argument Equals handles nulls before calling the override.
		/// </summary>
		public static bool operator ==(PluginActionParameterOption left, PluginActionParameterOption right) => Equals(left, right);
		public static bool operator !=(PluginActionParameterOption left, PluginActionParameterOption right) => !(left == right);
	}
}
