/*
 * Lets enum fields declare one or more positional argument layouts as ParameterId sequences, and
 * reads them back for a value through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;

namespace CydaLio
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ArgumentsVariantAttribute : CustomAttribute
    {
        public ArgumentsVariantAttribute(params object[] sequence)
        {
            foreach (object id in sequence)
            {
                if (id is string)
                {
                    // Names are parsed case-sensitively and an unknown name throws. Arguments that
                    // are neither a string nor a ParameterId are skipped without notice.
                    Sequence.Add((ParameterId)Enum.Parse(typeof(ParameterId), (string)id));
                }
                else if (id is ParameterId)
                {
                    Sequence.Add((ParameterId)id);
                }
            }
        }
    }

    public static class ArgumentsVariantsExtensions
    {
        public static List<List<ParameterId>> GetArgumentsVariants<T>(this T id)
        {
            // Looks up the field whose name is the value's ToString(). Single throws if no field
            // or several members match, for example for an undefined enum value.
            return id.GetType()
                .GetMember(id.ToString())
                .Single()
                .GetCustomAttributes(typeof(ArgumentsVariantAttribute), false)
                .Select(obj => obj as ArgumentsVariantAttribute)
                .Select(attr => attr.Sequence)
                .ToList();
        }
    }

    /// <summary>
    /// Starts every attribute with an empty Sequence, so the constructors above can append to it
    /// directly.
    /// </summary>
    public abstract class CustomAttribute : System.ComponentModel.DescriptionAttribute
    {
        protected CustomAttribute()
        {
            Sequence = new List<ParameterId>();
        }

        public List<ParameterId> Sequence { get; set; }
    }
}
