/*
 * Checks hex byte text with HexString.IsHex using Separator, returning ErrorMessage on failure and
 * null on success; Parse turns such text into bytes.
 */
using Privito.Common.Validation;
using Privito.Common;

namespace ValUE.ViewModels.Validators
{
	public class ByteArrayHexStringValidator : ValidatorAttribute
	{
		public string Separator { get; set; }

		public override string Validate(object value)
		{
			if (!HexString.IsHex(value as string, Separator))
                return ErrorMessage;
			return null;
		}

		public static byte[] Parse(string hex, string separator)
		{
			return HexString.ToBytes(hex, separator);
		}
	}
}  
