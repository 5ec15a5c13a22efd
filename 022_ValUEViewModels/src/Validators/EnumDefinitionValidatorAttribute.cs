/*
 * Checks that a string parses as an EnumDefinition, that no element value exceeds MaxValue, and
 * that no value appears twice. It returns the first problem found as a message, or an empty string
 * when the value is acceptable.
 */
using System;
using System.Linq;
using Privito.Common.Validation;
using Privito.Common;

namespace ValUE.ViewModels.Validators
{
    public class EnumDefinitionValidatorAttribute : ValidatorAttribute
    {
        public override string Validate(object value)
        {
            // A null value counts as valid, which is not the same as a non-string value.
            if (value == null)
            {
                return string.Empty;
            }

            var stringValue = value as string;

            if (stringValue == null)
            {
                return "String expected";
            }

            EnumDefinition enumDefinition;

            if (!EnumDefinition.TryParse(stringValue, out enumDefinition))
            {
                return "Invalid format";
            }

            // Elements are scanned in order, and the first one above MaxValue decides the message.
            foreach (var element in enumDefinition.Elements) {
                if (element.Value > MaxValue) {
                    return string.Format("Element {0} is greater than max value {1}", element.Value, MaxValue);
                }
            }

            // Grouping by value finds duplicates, and the loop returns on the first group with
            // more than one member, so only one repeated value is reported.
            foreach (var repeatedValue in enumDefinition.Elements.GroupBy(x => x.Value).Where(x => x.Count() > 1)) {
                return string.Format("Element with value {0} added more than once", repeatedValue.Key);
            }

            return string.Empty;
        }

        /// <summary>
        /// The default of long.MaxValue leaves element values unbounded until an attribute user
        /// sets a limit.
        /// </summary>
        public long MaxValue { get; set; } = long.MaxValue;
    }
}
