/*
 * Turns a textual handler argument into a typed value: the mapper tries uint first, then double,
 * and otherwise keeps the text with surrounding single quotes removed. The stored type tag maps
 * back to a runtime Type on demand.
 */
using System;
using System.Collections.Generic;

namespace ValUE.Business.CustomMonitoring
{
    [Serializable]
    public class CustomMonitorHandlerArg
    {
        private CustomMonitorHandlerArgType _type;

        /// <summary>
        /// Looked up on each access; the Obj tag maps to object, though Parse never produces it.
        /// </summary>
        public Type Type => CustomMonitorHandlerArgTypeMapper.ToRuntimeType(_type);
        public object Value { get; }

        public string ValueAsString => Value.ToString();

        /// <summary>
        /// Private, so instances are created only through Parse.
        /// </summary>
        CustomMonitorHandlerArg(CustomMonitorHandlerArgType type, object value)
        {
            _type = type;
            Value = value;
        }

        public static CustomMonitorHandlerArg Parse(string input)
        {
            var (type, value) = CustomMonitorHandlerArgTypeMapper.Parse(input);
            return new CustomMonitorHandlerArg(type, value);
        }
    }

    public static class CustomMonitorHandlerArgTypeMapper
    {
        private static readonly Dictionary<CustomMonitorHandlerArgType, Type> _mappings = new Dictionary<CustomMonitorHandlerArgType, Type>
        {
            { CustomMonitorHandlerArgType.Obj, typeof(object) },
            { CustomMonitorHandlerArgType.UInt32, typeof(uint) },
            { CustomMonitorHandlerArgType.Double, typeof(double) },
            { CustomMonitorHandlerArgType.String, typeof(string) },
        };

        public static Type ToRuntimeType(CustomMonitorHandlerArgType type)
        {
            return _mappings[type];
        }

        public static (CustomMonitorHandlerArgType, object) Parse(string input)
        {
            // Order matters: "42" becomes UInt32, "-1" and "1.5" fail the uint parse and become
            // Double, and "'abc'" becomes the string abc. double.TryParse uses the current
            // culture, so the decimal separator depends on it.
            if (uint.TryParse(input, out var uvalue))
                return (CustomMonitorHandlerArgType.UInt32, uvalue);

            if (double.TryParse(input, out var dvalue))
                return (CustomMonitorHandlerArgType.Double, dvalue);

            // Trim removes every leading and trailing single quote, so ''x'' becomes x; a null
            // input throws here because both TryParse calls fail first.
            return (CustomMonitorHandlerArgType.String, input.Trim('\''));
        }
    }
}
