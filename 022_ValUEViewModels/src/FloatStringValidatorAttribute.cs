/*
 * Validates a value as a float within optional bounds, returning an empty string when it passes
 * and an error text otherwise. Strings and other values go through Convert.ToSingle, and any
 * conversion exception's message becomes the result.
 */
using System;
using Privito.Common.Validation;

namespace ValUE.ViewModels
{
	public class FloatStringValidatorAttribute : ValidatorAttribute
	{
		public float? MinValue { get; set; }
		public float? MaxValue { get; set; }

		public FloatStringValidatorAttribute() { }

		public FloatStringValidatorAttribute(float min, float max)
		{
			MinValue = min;
			MaxValue = max;
		}

		public override string Validate(object value)
		{
			try
			{
				if (value == null)
					return "Value is null";

				float val = value is string ? Parse((string) value) : Convert.ToSingle(value);

				// A null bound falls back to the float extreme, so with only MaxValue 3 the value
				// 5 fails and -1000 passes.
				var min = MinValue ?? float.MinValue;
				var max = MaxValue ?? float.MaxValue;
				if (val < min || val > max)
					return FormatOutOfRangeMessage(min, max);
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		protected float Parse(string value)
		{
			return Convert.ToSingle(value);
		}

		protected string FormatOutOfRangeMessage(float? min, float? max)
		{
			return string.Format("Value must be in range from {0} to {1}", min, max);
		}
	}
}
