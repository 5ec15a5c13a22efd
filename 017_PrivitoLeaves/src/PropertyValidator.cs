/*
 * Converts a string into one of a fixed set of target types selected by T, throwing an exception
 * whose message describes the problem when the text is invalid or T is not supported. Integers are
 * read as hex when the ValidationContext marks the leaf or field as IntegerHex or Octet, otherwise
 * as decimal, and are then range-checked against the maximum for T; Validate runs the same parse
 * and turns its outcome into an error message or null.
 */
using Privito.Common;
using Privito.Abstractions;
using System;
using System.Globalization;

namespace Privito.Leaves
{
    /// <summary>
    /// Carries the leaf and field types that switch numeric parsing to hex, plus the delimiter
    /// passed to EnumDefinition.Parse.
    /// </summary>
    public class ValidationContext
    {
        public LeafType LeafType { get; set; }
        public FieldType FieldType { get; set; }

        public string EnumValueNameDelemiter { get; set; } = ",";
    }

    public class PropertyValidator <T>
    {
        public static T Parse(string value, ValidationContext? context = null)
        {
            return (T) Parse(value, typeof(T), context);
        }

        private static object Parse(string value, Type type, ValidationContext context)
        {
            // Null returns null for any type with no HasValue member, that is any non-Nullable
            // type; Nullable targets go on to their own branch.
            if (value == null && type.GetMember("HasValue").Length == 0)
            {
                return null;
            }
            if (typeof(T) == typeof(byte?))
            {
                byte? val;
                if (String.IsNullOrWhiteSpace(value))
                {
                    val = null;
                }
                else
                {
                    val = (byte)ParseNumericValue(value, typeof(byte?));
                }
                return val;
            } 
            else if (typeof(T) == typeof(ushort)) 
            {
                return (ushort)ParseNumericValue(value, typeof(ushort));
            } 
            else if (typeof(T) == typeof(ushort?))
            {
                ushort? val;
                if (String.IsNullOrWhiteSpace(value))
                {
                    val = null;
                }
                else
                {
                    val = (ushort)ParseNumericValue(value, typeof(ushort?));
                }
                return val;
            }
            else if (typeof(T) == typeof(ulong?))
            {
                ulong? val;
                if (String.IsNullOrWhiteSpace(value))
                {
                    val = null;
                }
                else
                {
                    // The context is passed here so that hex leaf or field types are read as hex.
                    val = ParseNumericValue(value, typeof(ulong?), context); 
                }
                return val;
            }
            else if (typeof(T) == typeof(EnumDefinition))
            {
                return EnumDefinition.Parse(value, context == null ? "," : context.EnumValueNameDelemiter, Environment.NewLine);
            }
            else if(typeof(T) == typeof(FieldsParser))
            {
                if (String.IsNullOrWhiteSpace(value))
                {
                    return null;
                }
                return FieldsParser.Parse(value);
            }
            else if (typeof(T) == typeof(FirmwareVersion?))
            {
                FirmwareVersion version = FirmwareVersion.Empty;
                FirmwareVersion.TryParse(value, out version);
                // Accepted only if the text equals the parsed version's ToString output, so any
                // spelling that formats differently, or an empty value, throws.
                if (!String.IsNullOrEmpty(value) && value == version.ToString())
                {
                    return version;
                }
                throw new Exception($"Version {value} is not valid");
            }
            else if (typeof(T) == typeof(string))
            {
                if (string.IsNullOrEmpty(value))
                {
                    return value;
                }
                // The literal N/A maps to an empty string; null and empty values are returned
                // unchanged.
                if (value == "N/A")
                {
                    return String.Empty;
                }
                return value;
            }


            throw new Exception($"Unsupported type: {typeof(T)}.");
        }

        private static ulong ParseNumericValue(string value, Type type, ValidationContext? context = null)
        {
            ulong val = 0;
			if (context?.LeafType == LeafType.IntegerHex || context?.LeafType == LeafType.Octet || (context?.FieldType == FieldType.Octet || context?.FieldType == FieldType.IntegerHex))
            {
                // A leading 0x is trimmed before hex parsing, so "0x1F" and "1F" both give 31.
                val = ulong.Parse(value?.TrimStart("0x"), System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                // Decimal mode rejects a 0x prefix outright; ulong.Parse throws on other non-digit
                // text or on values beyond the ulong range.
                if (value?.StartsWith("0x") == true) 
                {
                    throw new Exception("Invalid numeric value " + value);
                }
                val = ulong.Parse(value);
            }

			ulong minVal = 0;
            ulong maxVal = 0;
            if (typeof(T) == typeof(byte?))
            {
                maxVal = byte.MaxValue;
            }
            else if (typeof(T) == typeof(ushort))
            {
                maxVal = ushort.MaxValue;
            }
            else if (typeof(T) == typeof(ushort?))
            {
                maxVal = ushort.MaxValue;
            }
            else if (typeof(T) == typeof(ulong?))
            {
                maxVal = ulong.MaxValue;
            }

            // For example, T of byte? with "300" gives 300 > 255 and throws "Value should be in
            // range from 0 to 255".
            if (val < minVal || val > maxVal)
            {
                throw new Exception($"Value should be in range from {minVal} to {maxVal}");
            }
            return val;
        } 

        /// <summary>
        /// Every exception from Parse, including ulong.Parse format and overflow errors, is caught
        /// and its message returned; null means the value is valid.
        /// </summary>
        public static string? Validate(string value, ValidationContext? context = null)
        {
            try
            {
                Parse(value, context);
                return null;
            }
            catch (Exception exception)
            {
                return exception.Message;
            }
        }
    }
}
