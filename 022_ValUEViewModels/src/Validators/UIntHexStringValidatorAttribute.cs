/*
 * Validates unsigned integers written as bare hex digits. It adds a hex-digit check and an
 * optional blank-input allowance, then reuses the range checking of UIntValidatorAttribute through
 * its Parse and message overrides.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValUE.ViewModels.Validators
{
    public class UIntHexStringValidatorAttribute : UIntValidatorAttribute
    {
        public bool AllowEmpty { get; set; }

        public UIntHexStringValidatorAttribute()
        {
        }

        public UIntHexStringValidatorAttribute(ulong min, ulong max)
            : base(min, max)
        {
        }

        public UIntHexStringValidatorAttribute(ulong min, ulong max, bool allowEmpty)
            : base(min, max)
        {
            AllowEmpty = allowEmpty;
        }

        public override string Validate(object value)
        {
            if (ValidationSpecialCases.Contains(value))
            {
                return string.Empty;
            }

            // The cast throws for a non-string value. Whitespace-only input passes only when
            // AllowEmpty is set.
            if (AllowEmpty && string.IsNullOrWhiteSpace((string)value))
            {
                return string.Empty;
            }

            // Only bare digits pass, so "1F" is accepted and "0x1F" is rejected here.
            if (!Regex.IsMatch((string)value, @"\A\b[0-9a-fA-F]+\b\Z"))
            {
                return "Only hex digits expected";
            }

            // The base class sees a string and calls the Parse override below, so "1F" is checked
            // as 31. More than 16 digits overflow, and the exception message is returned.
            return base.Validate(value);
        }

        protected override ulong Parse(string value)
        {
            return Convert.ToUInt64(value, 16);
        }

        protected override string FormatOutOfRangeMessage(ulong? min, ulong? max)
        {
            // Bounds are shown in uppercase hex, for example min 0 and max 255 give "from 0x0 to
            // 0xFF".
            return string.Format("Value must be in range from 0x{0:X} to 0x{1:X}", min, max);
        }
    }
}
