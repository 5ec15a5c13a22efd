using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ValUE.Common.Utilities
{
    /// <summary>
    /// Lists the values of an enum with their descriptions.
    /// </summary>
    public static class EnumHelper<T> where T : struct, Enum
    {
        /// <summary>
        /// One entry per distinct value, in declaration order. An alias gives no entry of its own:
        /// the first name declared for a value is used. The description is the field's
        /// DescriptionAttribute, else its name.
        /// </summary>
        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions()
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .GroupBy(x => x.GetValue(null))
                .Select(x => x.First())
                .Select(x => new ValueDescription(x.GetValue(null), x.GetCustomAttribute<DescriptionAttribute>()?.Description ?? x.Name));
        }
    }
}
