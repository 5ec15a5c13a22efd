/*
 * Validates a configuration string as a non-empty hex string of at most 120 characters. The string
 * checks inherited from StringValidatorAttribute run first.
 */
using System;
using Privito.Common;

namespace ValUE.ViewModels.Validators
{
    public class TbaConfigurationStringValidatorAttribute : StringValidatorAttribute
    {
        /// <summary>
        /// These values are set in the constructor and apply unless the attribute usage sets them
        /// again.
        /// </summary>
        public TbaConfigurationStringValidatorAttribute() {
            AllowEmpty = false;
            MaxLength = 120;
        }
        
        public override string Validate(object value)
        {
            // Any base failure is returned as is, so length and character-set errors take priority
            // over hex-format errors.
            var baseValidationResult = base.Validate(value);

            if (!string.IsNullOrEmpty(baseValidationResult))
            {
                return baseValidationResult;
            }

            var stringValue = (string)value;

            try
            {
                // The value is parsed with an empty separator only to test it. Any exception is
                // reported as an invalid hex string and the bytes are discarded.
                HexString.ToBytes(stringValue, "");
            }
            catch (Exception)
            {
                return "Input is not valid hex string";
            }

            return string.Empty;
        }
    }
}
