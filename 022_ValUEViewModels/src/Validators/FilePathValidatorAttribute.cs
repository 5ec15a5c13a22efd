/*
 * Delegates file path checking to ValidationUtils.ValidateFilePath and turns any exception it
 * throws into the error message.
 */
using System;
using Tools.Common.Validation;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
    public class FilePathValidatorAttribute : ValidatorAttribute
    {
        public bool AllowEmpty { get; set; }

        public override string Validate(object value)
        {
            try
            {
                // The cast sits inside the try, so a non-string value throws InvalidCastException
                // and that exception's message is returned.
                ValidationUtils.ValidateFilePath((string)value, AllowEmpty);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return string.Empty;
        }
    }
}
