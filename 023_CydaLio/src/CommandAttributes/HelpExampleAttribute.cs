/*
 * Attaches a usage example to fields and reads it back from a value, in the same way as help
 * descriptions. The field named by the value's ToString is looked up, and its example text or a
 * fixed fallback is returned.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace CydaLio.CommandAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HelpExampleAttribute : DescriptionAttribute
    {
        public HelpExampleAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public static class HelpExampleExtensions
    {
        public static string GetHelpExample<T>(this T id)
        {
            var attr = id.GetType().GetMember(id.ToString())
                .Single()
                .GetCustomAttributes(typeof(HelpExampleAttribute), false)
                .Select(obj => obj as HelpExampleAttribute)
                .SingleOrDefault();
            if (attr == null)
            {
                return "No example available";
            }
            return attr.Text;
        }
    }
}
