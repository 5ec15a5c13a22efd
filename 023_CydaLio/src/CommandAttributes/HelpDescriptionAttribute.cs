/*
 * Attaches help text to fields and reads it back from a value. GetHelpDescription finds the field
 * named by the value's ToString and returns its text, or a fixed fallback when the field has no
 * such attribute.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace CydaLio.CommandAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HelpDescriptionAttribute : DescriptionAttribute
    {
        public string Text { get; private set; }
        public HelpDescriptionAttribute(string text)
        {
            Text = text;
        }
    }

    public static class HelpDescriptionExtensions
    {
        public static string GetHelpDescription<T>(this T id)
        {
            // Single throws unless exactly one member carries that name, for example a flags
            // combination that has no field of its own.
            var attr = id.GetType().GetMember(id.ToString())
                .Single()
                .GetCustomAttributes(typeof(HelpDescriptionAttribute), false)
                .Select(obj => obj as HelpDescriptionAttribute)
                .SingleOrDefault();
            if (attr == null)
            {
                return "No help available";
            }
            return attr.Text;
        }
    }
}
