/*
 * Reads the SfpFieldInfo attribute on an SfpField member through reflection and turns it into an
 * address or a new parser instance for Sfp. The address struct carries only page, offset and
 * length; the attribute also keeps the description and parser type.
 */
using Privito.Helpers;

using System;
using System.Linq;
using System.Reflection;

namespace ValUE.Business
{
    public static class SfpFieldExtensions
    {
        public static SfpFieldAddress GetAddress(this SfpField field)
        {
            // Single throws if the value is not a named member or the member lacks exactly one
            // SfpFieldInfo attribute.
            var attribute = (SfpFieldInfoAttribute)field.GetType().GetMember(field.ToString()).Single().GetCustomAttributes(typeof(SfpFieldInfoAttribute), false).Single();
            return new SfpFieldAddress(attribute.Page, attribute.Offset, attribute.Length);
        }
        public static Sfp.IParser<TOut> CreateParser<TOut>(this SfpField field)
        {
            var attribute = (SfpFieldInfoAttribute)field.GetType().GetMember(field.ToString()).Single().GetCustomAttributes(typeof(SfpFieldInfoAttribute), false).Single();
            // The parser type needs a public parameterless constructor, and the cast throws if it
            // does not implement IParser of the requested type.
            return (Sfp.IParser<TOut>)Activator.CreateInstance(attribute.ParserType);
        }
    }

    public struct SfpFieldAddress
    {
        public SfpPage Page { get; private set; }
        public byte Offset { get; private set; }
        public ushort Length { get; private set; }

        /// <summary>
        /// Chaining to this() lets the auto-properties be assigned in a struct constructor under
        /// older language rules.
        /// </summary>
        public SfpFieldAddress(SfpPage page, byte offset, ushort length) : this()
        {
            Page = page;
            Offset = offset;
            Length = length;
        }
    }

    /// <summary>
    /// Limited to fields because enum members are fields; deriving from DescriptionAttribute
    /// exposes the first argument as Description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SfpFieldInfoAttribute : System.ComponentModel.DescriptionAttribute
    {
        public SfpPage Page { get; private set; }
        public byte Offset { get; private set; }
        public ushort Length { get; private set; }
        public Type ParserType { get; private set; }

        public SfpFieldInfoAttribute(string description, SfpPage page, byte offset, ushort length, Type parserType) : base(description)
        {
            Page = page;
            Offset = offset;
            Length = length;
            ParserType = parserType;
        }
    }
}
