/*
 * Checks that a string is a whole number of bytes written as hex digits, with an optional
 * byte-count limit. Size sets the byte count, and SizeIsFixed makes that count exact rather than a
 * maximum. Checks run in order (special cases, type, hex digits, even length, size), and the first
 * failure returns its message. A value that passes all of them goes on to the base validator.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
    public class OctetValidatorAttribute : ValidatorAttribute
    {
        public int? Size { get; set; }

        public bool SizeIsFixed { get; set; }

        public override string Validate(object input)
        {
            // Values in ValidationSpecialCases skip every other check.
            if (ValidationSpecialCases.Contains(input))
            {
                return string.Empty;
            }

            var stringInput = input as string;

            if (stringInput == null)
            {
                // Unlike the other failures, a non-string input throws instead of returning a
                // message.
                throw new Exception("Value of type string expected");
            }

            // The pattern needs at least one hex digit across the whole string, so an empty
            // string, spaces or a "0x" prefix fail here.
            if (!Regex.IsMatch(stringInput, @"\A\b[0-9a-fA-F]+\b\Z"))
            {
                return "Only hex digits expected";
            }

            // Each byte takes two digits, so "ABC" fails while "0ABC" passes.
            if (stringInput.Length % 2 != 0)
            {
                return "Even number of hex digits expected";
            }

            if (Size.HasValue)
            {
                // Byte count is half the digit count, so "A1B2" counts as 2 bytes.
                var inputLength = stringInput.Length / 2;

                // With Size 4 and SizeIsFixed set, exactly 8 digits are required, and the
                // fixed-size message is returned first.
                if (SizeIsFixed)
                {
                    if (inputLength != Size)
                    {
                        return string.Format("{0} byte{1} expected", Size, Size == 1 ? string.Empty : "s");
                    }
                }

                // Without SizeIsFixed, Size is only an upper bound, so with Size 4 any 2 to 8
                // even-length digit strings pass.
                if (inputLength > Size)
                {
                    return string.Format("Maximum {0} byte{1} expected", Size, Size == 1 ? string.Empty : "s");
                }
            }

            return base.Validate(input);
        }
    }
}
