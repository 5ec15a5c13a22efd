/*
 * Validates a directory path with ValidationUtils.ValidateDirectoryPath, passing AllowEmpty. Any
 * thrown exception's message is returned as the error, including the cast failure for a non-string
 * value.
 */
using System;
using Tools.Common.Validation;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
    public class DirectoryPathValidatorAttribute : ValidatorAttribute
    {
        public bool AllowEmpty { get; set; }

        public override string Validate(object value)
        {
            try
            {
                ValidationUtils.ValidateDirectoryPath((string) value, AllowEmpty);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
