/*
 * Names one example argument and its value for command help; a class may carry several, and each
 * is printed as one name=value pair.
 */
namespace Privito.Communication.Server
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ArgumentInfoAttribute : Attribute
    {
        public string Name { get; }

        public string Value { get; }

        public ArgumentInfoAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
