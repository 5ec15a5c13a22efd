/*
 * Checks a string for emptiness, a maximum length in characters, and whether every character
 * survives a round trip through the configured Encoding (ASCII by default).
 */
using System;
using System.Linq;
using System.Text;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
    public class StringValidatorAttribute : ValidatorAttribute
    {
        /// <summary>
        /// The default of 0 rejects every non-empty string, so users of the attribute need to set
        /// MaxLength.
        /// </summary>
        public uint MaxLength { get; set; }

        public Encoding Encoding { get; set; } = Encoding.ASCII;
        
        public bool AllowEmpty { get; set; }

        public override string Validate(object value)
        {
            // Null and non-string values are treated as an empty string.
            var input = value as string ?? string.Empty;

            if (ValidationSpecialCases.Contains(input))
            {
                return string.Empty;
            }

            if (!AllowEmpty && input == string.Empty)
            {
                return "String can not be empty";
            }

            // Length counts UTF-16 characters, not encoded bytes.
            if (input.Length > MaxLength)
            {
                return string.Format("String length must be less or equal {0}", MaxLength);
            }

            try
            {
                // ASCII encoding replaces unsupported characters with '?', so "é" comes back as
                // "?" and fails the comparison.
                if (Encoding.GetString(Encoding.GetBytes(input)) != input)
                {
                    return "Use only " + Encoding.EncodingName + " symbols";
                }
            }
            catch (Exception)
            {
                return "Use only " + Encoding.EncodingName + " symbols";
            }

            return string.Empty;
        }
    }
}
