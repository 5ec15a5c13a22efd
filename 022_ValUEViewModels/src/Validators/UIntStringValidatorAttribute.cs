using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValUE.ViewModels.Validators
{
    public class UIntStringValidatorAttribute : UIntValidatorAttribute
    {
        public UIntStringValidatorAttribute()
        {
        }

        public UIntStringValidatorAttribute(ulong min, ulong max)
            : base(min, max)
        {
        }

        public override string Validate(object value)
        {
            if (ValidationSpecialCases.Contains(value))
            {
                return string.Empty;
            }

            // Throws if the value is not a string. Digits past the ulong range pass the regex but
            // are rejected by the parse below.
            if (!Regex.IsMatch((string)value, @"\A\b[0-9]+\b\Z"))
            {
                return "Only decimal digits expected";
            }

            ulong parsed;
            if (!ulong.TryParse((string)value, out parsed))
            {
                return "Value is too large";
            }

            return base.Validate(parsed);
        }

    }
}
