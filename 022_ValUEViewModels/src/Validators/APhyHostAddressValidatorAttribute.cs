/*
 * Checks that a value is a string holding an address APhyHostAddressSetting accepts, returning an
 * error text or an empty string. Blank or whitespace input passes only when AllowEmptyString is
 * set; any non-string, null included, gives "String expected".
 */
using Privito.Common.Validation;
using ValUE.Common.Settings;

namespace ValUE.ViewModels.Validators
{
    public class APhyHostAddressValidatorAttribute : ValidatorAttribute
    {
        public bool AllowEmptyString { get; set; }

        public override string Validate(object input)
        {
            if (input is string value)
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return AllowEmptyString ? string.Empty : "Address can not be empty";
                }

                if (!APhyHostAddressSetting.IsValid(value))
                {
                    return "Invalid address";
                }

                return string.Empty;
            }

            return "String expected";
        }
    }
}
