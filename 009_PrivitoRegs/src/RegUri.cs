using System;

namespace Privito.Regs
{
    /// <summary>
    /// Names a register, or one field of it: "register" or "register.field". Register names
    /// hold no '.', so the first '.' separates the field.
    /// </summary>
    public class RegUri
    {
        private RegUri(string register, string field)
        {
            Register = register;
            Field = field;
        }

        public string Register { get; }
        public string Field { get; }
        public bool FieldExists => Field != null;

        public static RegUri Parse(string text)
        {
            var parts = (text ?? throw new ArgumentNullException(nameof(text))).Trim().Split(new[] { '.' }, 2);
            var register = parts[0].Trim();
            var field = parts.Length > 1 ? parts[1].Trim() : null;
            if (register.Length == 0 || field?.Length == 0)
                throw new FormatException($"Invalid register path \"{text}\". Expected \"register\" or \"register.field\".");
            return new RegUri(register, field);
        }

        /// <summary>
        /// Same as Parse, but the field part is required.
        /// </summary>
        public static RegUri ParseField(string text)
        {
            var uri = Parse(text);
            if (!uri.FieldExists)
                throw new FormatException($"Invalid field path \"{text}\". Expected \"register.field\".");
            return uri;
        }

        public override string ToString() => FieldExists ? $"{Register}.{Field}" : Register;
    }
}
