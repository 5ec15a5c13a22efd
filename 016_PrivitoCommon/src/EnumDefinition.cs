/*
 * Holds an ordered list of uint value and name pairs plus one shared format that controls how
 * values are rendered and how text is split. Parse splits the text into elements, lets EnumElement
 * parse each one, requires a single value format across all elements and rejects repeated values.
 * ToString joins the elements with the same element separator, so parsed text can be written back
 * in the same shape. Each element keeps a reference to its definition, so later changes to Format
 * change how it renders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common
{
	public class EnumDefinitionFormat
	{
		/// <summary>
		/// An empty string means decimal; EnumElement also understands "b" for binary and "0x" or
		/// "h" for hex.
		/// </summary>
		public string ValueFormat { get; set; } = "";
		public string ValueNameSeparator { get; set; } = " ";
		public string ElementsSeparator { get; set; } = Environment.NewLine;

		public EnumDefinitionFormat() { }
	}

	public class EnumDefinition : IEnumerable<EnumElement>
	{
		public IEnumerable<EnumElement> Elements { get => _elements; }

		public bool IsEmpty { get => _elements.Count == 0; }

		public EnumDefinitionFormat Format { get; } = new EnumDefinitionFormat();

		private List<EnumElement> _elements = new List<EnumElement>();

		public EnumDefinition() { }

		/// <summary>
		/// Copies the format values and re-adds each element, so the new elements point back at
		/// this definition and follow its Format rather than the source's.
		/// </summary>
		public EnumDefinition(EnumDefinition definition)
        {
			Format.ValueFormat = definition.Format.ValueFormat;
			Format.ValueNameSeparator = definition.Format.ValueNameSeparator;
			Format.ElementsSeparator = definition.Format.ElementsSeparator;
			foreach (var element in definition.Elements)
				Add(element.Value, element.Name);
		}

		public IEnumerable<uint> Values { get => _elements.Select(x => x.Value); }
		public IEnumerable<string> Names { get => _elements.Select(x => x.Name); }

		public void Add(uint value)
		{
			_elements.Add(new EnumElement(this, value));
		}

		/// <summary>
		/// No duplicate check is made here; only Parse rejects repeated values, and the lookups
		/// return the first match.
		/// </summary>
		public void Add(uint value, string name)
		{
			_elements.Add(new EnumElement(this, value, name));
		}

		public bool ContainsValue(uint value)
		{
			return _elements.Any(x => x.Value == value);
		}

		public bool ContainsName(string name)
		{
			return _elements.Any(x => x.Name == name);
		}

		public uint GetValue(string name)
		{
			foreach (var e in this)
			{
				if (e.Name == name)
					return e.Value;
			}
			throw new ArgumentException($"EnumDefinition does not contain element with name \"{name}\".");
		}

		public string GetName(uint value)
		{
			foreach (var e in this)
			{
				if (e.Value == value)
					return e.Name;
			}
			throw new ArgumentException(string.Format("EnumDefinition does not contain element with value {0}.", value));
		}

		public string GetNameOrDefault(uint value, string @default)
		{
			foreach (var e in this)
			{
				if (e.Value == value)
					return e.Name;
			}
			return @default;
		}

		public override string ToString()
		{
			return string.Join(Format.ElementsSeparator, _elements.Select(e => e.ToString()));
		}

		public static bool TryParse(string text, out EnumDefinition result)
		{
			// On failure result stays a new empty definition, and any exception is swallowed.
			result = new EnumDefinition();
			try
			{
				result = Parse(text);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static EnumDefinition Parse(string text)
		{
			return Parse(text, " ", Environment.NewLine);
		}

		public static EnumDefinition Parse(string text, string sep1, string sep2)
		{
			var def = new EnumDefinition();
			def.Format.ValueNameSeparator = sep1;
			def.Format.ElementsSeparator = sep2;
			// Splits on each character of sep2 rather than on the whole string, so "\r\n" leaves
			// an empty piece between the two characters, which the whitespace check then drops;
			// null text yields an empty definition.
			foreach (var elementText in text?.Split(sep2.ToCharArray()) ?? new string[] { })
			{
				if (!string.IsNullOrWhiteSpace(elementText))
				{
					EnumElement.Parse(elementText, sep1, out string valueFormat, out uint value, out string name);
					// The first element fixes ValueFormat; for example "0x1 A" followed by "2 B"
					// throws, because "" differs from "0x".
					if (def.Elements.Count() == 0)
						def.Format.ValueFormat = valueFormat;
					else if (def.Format.ValueFormat != valueFormat)
						throw new Exception("Enum elements must have same value format");
					if (!def.ContainsValue(value))
						def.Add(value, name);
					else
						throw new Exception(string.Format("Enum already contains element with value {0}", value));
				}
			}
			return def;
		}

		public IEnumerator<EnumElement> GetEnumerator()
		{
			return _elements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _elements.GetEnumerator();
		}
	}
}
