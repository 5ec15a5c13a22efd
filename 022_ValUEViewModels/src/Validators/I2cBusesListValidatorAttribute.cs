/*
 * Validates a comma-separated list of I2C bus numbers, each written in decimal. Null or empty
 * input passes.
 */
using System;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
    public class I2cBusesListValidatorAttribute : ValidatorAttribute
    {
        public override string Validate(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var stringValue = value.ToString();

            if (string.IsNullOrEmpty(stringValue))
            {
                return string.Empty;
            }

            // Empty blocks are kept. An empty block from a stray comma fails Convert.ToByte with a
            // FormatException and is reported.
            foreach (var block in stringValue.Split(",".ToCharArray()))
            {
                try
                {
                    // Each trimmed block must fit a byte, so "2, 3" passes, while "256" or "0x2"
                    // fail.
                    Convert.ToByte(block.Trim()); // decimal list expected
                }
                catch (Exception)
                {
                    return "Invalid I2C bus";
                }
            }

            return string.Empty;
        }
    }
}
