/*
 * Validates a comma-separated list of port numbers, each made only of digits and from 1 to 256;
 * null or empty input is valid. For example 1,256 passes, while "1, 2" fails because the space
 * breaks the digit pattern.
 */
using System;
using System.Text.RegularExpressions;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
	public class ComPortsListValidatorAttribute : ValidatorAttribute
	{
		public override string Validate(object value)
		{
			if (value == null)
				return string.Empty;

			string input = value.ToString();

			if (input.ToString().Length == 0)
				return string.Empty;

			string[] chars = input.Split(",".ToCharArray());

			for (int i = 0; i < chars.Length; i++)
			{
				var isNumber = new Regex("^\\d+$");
				if (!isNumber.IsMatch(chars[i]))
					return "Incorrect port number";

				var lanIndex = Convert.ToUInt32(chars[i]);
				if ((lanIndex < 1) || lanIndex > 256)
					return "Port number must be from 1 to 256";
			}
			return string.Empty;
		}
	}
}
