/*
 * Checks that a value is an unsigned integer within bounds. The value can be an EnumElement, a
 * string read by the virtual Parse, or anything Convert.ToUInt64 accepts. Bounds come from
 * MinValue and MaxValue, or else from Size. Subclasses override Parse and FormatOutOfRangeMessage
 * to change the number format while keeping this range logic.
 */
using System;
using System.Linq;
using Privito.Common.Validation;
using Privito.Common;

namespace ValUE.ViewModels.Validators
{
    public class UIntValidatorAttribute : ValidatorAttribute
    {
        /// <summary>
        /// Size is a width in bytes. Only 1, 2, 4 and 8 map to a maximum in GetMax.
        /// </summary>
        public byte? Size { get; set; }

        public ulong? MinValue { get; set; }

        public ulong? MaxValue { get; set; }

        public UIntValidatorAttribute() { }

        public UIntValidatorAttribute(ulong min, ulong max)
        {
            MinValue = min;
            MaxValue = max;
        }

        public override string Validate(object value)
        {
            if (value == null) {
                return "Value is null";
            }

            ulong intValue;
            ulong? min;
            ulong? max;

            var enumElement = value as EnumElement;

            // For an enum element only its numeric Value is range-checked.
            if (enumElement != null)
            {
                intValue = enumElement.Value;
            }
            else {
                var stringValue = value as string;

                if (stringValue != null) {
                    try {
                        // Parse is virtual, so the hex subclass reads strings in base 16 here. A
                        // parse failure's exception message becomes the validation result.
                        intValue = Parse(stringValue);
                    }
                    catch (Exception exception) {
                        return exception.Message;
                    }
                } else {
                    try {
                        // Negative numbers make Convert.ToUInt64 throw an OverflowException, so -1
                        // is reported with that exception's message.
                        intValue = Convert.ToUInt64(value);
                    }
                    catch (Exception exception) {
                        return exception.Message;
                    }
                }
            }

            // An explicit MinValue wins. Otherwise Size implies a minimum of 0, and with neither
            // set there is no lower bound.
            min = MinValue ?? (Size == null ? null : (ulong?)0);
            // With no MaxValue, Size 2 gives 65535. Any other size, such as 3, makes GetMax throw,
            // and that exception is not caught here.
            max = MaxValue ?? (Size == null ? null : GetMax(Size.Value));
            
            // Because && binds tighter than ||, the value fails when it is below a set minimum or
            // above a set maximum. With Size 1 and no explicit bounds, 300 fails and 255 passes.
            return min != null && intValue < min.Value || max != null && intValue > max.Value
                ? FormatOutOfRangeMessage(min, max)
                : string.Empty;
        }

        /// <summary>
        /// The default reads decimal text. Subclasses override this for other number formats.
        /// </summary>
        protected virtual ulong Parse(string value)
        {
            return Convert.ToUInt64(value);
        }

        protected virtual string FormatOutOfRangeMessage(ulong? min, ulong? max)
        {
            return string.Format("Value must be in range from {0} to {1}", min, max);
        }

        /// <summary>
        /// Maps a byte width to the largest unsigned value of that width.
        /// </summary>
        private ulong GetMax(byte size)
        {
            switch (size)
            {
                case 1:
                    return byte.MaxValue;
                case 2:
                    return ushort.MaxValue;
                case 4:
                    return uint.MaxValue;
                case 8:
                    return ulong.MaxValue;
                default:
                    {
                        throw new ArgumentException(string.Format("Invalid number size: {0}", size));
                    }
            }
        }
    }
}
