/*
 * Represents one value and name pair. The name is trimmed, and a null or blank name is stored as
 * an empty string. Rendering reads the format and the separator from the owning definition at call
 * time, and falls back to decimal and a space when there is no owner. Parse splits the text at the
 * first separator, and the value's prefix decides its base and its format.
 */
using System;

namespace Privito.Common
{
	public class EnumElement
	{
		public EnumDefinition Enum { get; }
		public uint Value { get; }
		public string Name { get; }

		public EnumElement(uint value) : this(null, value) { }
		public EnumElement(uint value, string name) : this(null, value, name) { }

		public EnumElement(EnumDefinition @enum, uint value) : this(@enum, value, string.Empty) { }

		public EnumElement(EnumDefinition @enum, uint value, string name)
		{
			Enum = @enum;
			Value = value;
			// An empty name is how ToString knows to render the value alone.
			Name = !string.IsNullOrWhiteSpace(name) ? name.Trim() : string.Empty;
		}

		public string ValueFormat { get => Enum?.Format?.ValueFormat ?? ""; }
		public string ValueNameSeparator { get => Enum?.Format?.ValueNameSeparator ?? " "; }
		public string ValueFormatted
		{
			get
			{
				// For Value 10, "b" gives "b1010", "" gives "10", and "h" or "0x" gives "0xA"; an
				// unknown format throws only when rendering.
				if (ValueFormat == "b")
					return "b" + Convert.ToString(Value, 2);
				else if (ValueFormat == "")
					return Value.ToString();
				else if (ValueFormat == "h" || ValueFormat == "0x")
					return string.Format("0x{0:X}", Value);
				else
					throw new ArgumentException("Unknown format: " + ValueFormat);
			}
		}

		public override string ToString()
		{
			if (Name != string.Empty)
				return ValueFormatted + ValueNameSeparator + Name;
			return ValueFormatted;
		}

		public static void Parse(string text, string separator, out string format, out uint value, out string name)
		{
			text = text?.Trim();
			if (string.IsNullOrWhiteSpace(text))
				throw new ArgumentException("text");

			var separatorIndex = text.IndexOf(separator);
			// A separator at index 0, or no separator at all, leaves the whole text as the value;
			// with " ", "0x1F  Alpha" splits at index 4 into 31 with format "0x" and name "Alpha".
			var valueText = separatorIndex > 0 ? text.Substring(0, separatorIndex) : text;
			value = ParseValue(valueText, out format);
			name = separatorIndex > 0 ? text.Substring(separatorIndex + separator.Length, text.Length - separatorIndex - separator.Length).Trim() : string.Empty;
		}

		private static uint ParseValue(string value, out string format)
		{
			// The prefix alone picks the base, and parsing never yields "h" even though rendering
			// accepts it.
			if (value.StartsWith("b"))
			{
				format = "b";
				return Convert.ToUInt32(value.Substring(1, value.Length - 1), 2);
			}
			else if (value.StartsWith("0x"))
			{
				format = "0x";
				return Convert.ToUInt32(value.Substring(2, value.Length - 2), 16);
			}
			else
			{
				format = "";
				return Convert.ToUInt32(value);
			}
		}

		public static uint ParseValue(string value)
		{
			var format = "";
			return ParseValue(value, out format);
		}
	}
}
