/*
 * Accepts values in ValidationSpecialCases and strings that parse as one hex byte, such as 1F; 100
 * overflows and fails with the preset ErrorMessage, while success returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
	public class ByteHexStringValidatorAttribute : ValidatorAttribute
	{
		public ByteHexStringValidatorAttribute()
		{
			ErrorMessage = "One byte in hex format expected";
		}
		
		public override string Validate(object value)
		{
			if (ValidationSpecialCases.Contains(value))
				return string.Empty;

			if ( ! byte.TryParse(value as string, NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out byte val))
				return ErrorMessage;
			return null;
		}
	}
}  
