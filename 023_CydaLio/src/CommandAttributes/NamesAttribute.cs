/*
 * Gives a field one or more alternative names and reads them back from a value. When the field has
 * no NamesAttribute, the value's own ToString name is the only name returned.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace CydaLio.CommandAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class NamesAttribute : DescriptionAttribute
    {
        public string[] Names { get; private set; }

        /// <summary>
        /// With no arguments, params yields an empty array, so GetNames then returns no names
        /// rather than the fallback.
        /// </summary>
        public NamesAttribute(params string[] names)
        {
            Names = names;
        }
    }

    public static class NamesExtensions
    {
        public static string[] GetNames<T>(this T id)
        {
            var attr = id.GetType().GetMember(id.ToString())
                .Single()
                .GetCustomAttributes(typeof(NamesAttribute), false)
                .Select(obj => obj as NamesAttribute)
                .SingleOrDefault();
            if (attr == null)
            {
                return new[] { id.ToString() };
            }
            return attr.Names;
        }
    }
}
