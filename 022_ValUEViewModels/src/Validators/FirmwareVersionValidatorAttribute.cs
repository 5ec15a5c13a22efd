/*
 * Accepts a value only if FirmwareVersion.TryParse can read it as a string.
 */
using Privito.Common.Validation;
using Privito.Abstractions;

namespace ValUE.ViewModels.Validators
{
    public class FirmwareVersionValidatorAttribute : ValidatorAttribute
    {
        public FirmwareVersionValidatorAttribute() {
            ErrorMessage = "Wrong version";
        }

        public override string Validate(object value)
        {
            FirmwareVersion fw;
            // A non-string becomes null through the as cast. Success returns null rather than an
            // empty string.
            return FirmwareVersion.TryParse(value as string, out fw) ? null : ErrorMessage;
        }
    }
}
