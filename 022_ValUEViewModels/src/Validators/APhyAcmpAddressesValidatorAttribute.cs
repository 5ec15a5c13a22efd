/*
 * Validates an address list by parsing it with APhyAcmpCustomAddressesSetting.ParseAddresses: a
 * thrown exception's message is the error and an empty string means valid; a non-string is passed
 * as null.
 */
using System;
using Privito.Common.Validation;
using ValUE.Common.Settings;

namespace ValUE.ViewModels.Validators
{
    public class APhyAcmpAddressesValidatorAttribute : ValidatorAttribute
    {
        public override string Validate(object value)
        {
            try
            {
                APhyAcmpCustomAddressesSetting.ParseAddresses(value as string);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return string.Empty;
        }
    }
}
