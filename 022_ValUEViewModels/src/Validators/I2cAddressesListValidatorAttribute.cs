/*
 * Validates a comma-separated list of I2C addresses, each written in hex. Null or empty input
 * passes.
 */
using System;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
    public class I2cAddressesListValidatorAttribute : ValidatorAttribute
    {
        public override string Validate(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            string stringValue = value.ToString();

            if (string.IsNullOrEmpty(stringValue))
            {
                return string.Empty;
            }

            // Splitting keeps empty blocks. An empty block from a trailing or doubled comma fails
            // Convert.ToByte and is reported, although the apply step would drop it.
            foreach (string block in stringValue.Split(",".ToCharArray()))
            {
                try
                {
                    // Base-16 Convert.ToByte accepts "50" or "0x50", but "0x100" overflows a byte
                    // and is reported as invalid.
                    Convert.ToByte(block.Trim(), 16); // hex list expected
                }
                catch
                {
                    return "Invalid I2C address";
                }
            }

            return string.Empty;
        }
    }
}
