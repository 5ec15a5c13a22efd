/*
 * Validates a share service address using ShareServiceAddressSetting.IsValid, with an option to
 * accept blank input.
 */
using Privito.Common.Validation;
using ValUE.Common.Settings;

namespace ValUE.ViewModels.Validators
{
    public class ShareServiceAddressValidatorAttribute : ValidatorAttribute
    {
        public bool AllowEmptyString { get; set; }

        public override string Validate(object input)
        {
            var address = input as string;

            // Null and non-string values are rejected even when AllowEmptyString is set.
            if (address == null)
            {
                return "String expected";
            }

            if (string.IsNullOrWhiteSpace(address))
            {
                // Whitespace-only text counts as empty and never reaches IsValid.
                return AllowEmptyString ? string.Empty : "Address can not be empty";
            }

            return !ShareServiceAddressSetting.IsValid(address) ? "Invalid address" : string.Empty;
        }
    }
}
