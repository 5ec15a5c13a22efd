/*
 * Accepts a value only if it is one of the configured PossibleValues.
 */
using System;
using System.Linq;
using Privito.Common.Validation;

namespace ValUE.ViewModels.Validators
{
    public class EnumValidatorAttribute : ValidatorAttribute
    {
        public object[] PossibleValues { get; set; }

        public override string Validate(object value)
        {
            // Contains compares with object equality, so a boxed int 1 does not match a listed
            // long 1.
            return !PossibleValues.Contains(value) ? string.Format("Value \"{0}\" is not valid enum member", value) : string.Empty;
        }
    }
}
