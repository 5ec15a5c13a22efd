/*
 * Turns strings into values of a type chosen at runtime, by reflection, and also shortens enum
 * names. Convert(value, type) does all parsing: it picks a branch from the target type and calls
 * itself for the element, key and value types of arrays, List<T> and Dictionary<K,V>, using
 * CreateArray and ParseKeyValueString as helpers. The generic Convert and TryConvert only wrap it.
 * TrimEnum cuts the shared underscore prefix that FindCommonPrefix finds across an enum's names.
 * No state is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Privito.Common
{
	public static class Converter
	{
		/// <summary>
		/// Catches every exception from Convert, null arguments included, so any failure gives
		/// false with result set to default.
		/// </summary>
		public static bool TryConvert<T>(string value, out T result)
		{
			try
			{
				result = Convert<T>(value);
				return true;
			}
			catch
			{
				result = default;
				return false;
			}
		}

		public static T Convert<T>(string value)
		{
			return (T)Convert(value, typeof(T));
		}

		public static object Convert(string value, Type type)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			if (type == null)
				throw new ArgumentNullException("type");

			// By-ref types such as int& are unwrapped, so they convert like int.
			if (type.IsByRef)
			{
				var elementType = type.GetElementType();
				return Convert(value, elementType);
			}
			else if (type == typeof(string))
				return value;
			else if (type == typeof(byte[]) && HexString.IsHex(value, ""))
				return HexString.ToBytes(value, "");

			else if (type.IsArray)
			{
				// Items are split on commas, trimmed and converted one by one, and empty entries
				// are dropped, so "1,,2" to int[] gives {1, 2}; a byte[] that HexString.IsHex
				// rejects also lands here and is read per byte, e.g. "1, 2" gives {1, 2}.
				var elementType = type.GetElementType();
				var elements = new List<object>();
				foreach (var elementString in value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
				{
					var element = Convert(elementString.Trim(), elementType);
					elements.Add(element);
				}
				return CreateArray(elementType, elements);
			}

			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var elementType = type.GetGenericArguments()[0];
				IList list = null;
				if (elementType == typeof(string))
					list = new List<string>();
				else
					list = (IList)Activator.CreateInstance(type);

				foreach (var elementString in value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
				{
					var element = Convert(elementString.Trim(), elementType);
					list.Add(element);
				}
				return list;
			}

			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				var keyType = type.GetGenericArguments()[0];
				var valueType = type.GetGenericArguments()[1];

				IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);

				// A leading ',', '.' or ';' picks the entry separator, e.g. ";a=1;b=2" splits on
				// ';'; as empty entries are dropped, that leading mark adds no entry.
				var separatorCandidates = new string[] { ",", ".", ";" };
				var separator = separatorCandidates[0];
				if (value.Length > 0)
				{
					if (separatorCandidates.Contains(value[0].ToString()))
						separator = value[0].ToString();
				}
				foreach (var elementString in value.Split(separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
				{
					// An entry without '=' gets an empty value string, which throws for
					// non-nullable numbers; when a key repeats, the later entry wins through the
					// indexer.
					ParseKeyValueString(elementString, "=", out string keyString, out string valueString);
					var key = Convert(keyString, keyType);
					var val = Convert(valueString, valueType);
					dictionary[key] = val;
				}
				return dictionary;
			}

			// Only nullable targets turn a blank string into null; other types go on and parse it.
			var underlyingType = Nullable.GetUnderlyingType(type);
			if (underlyingType != null)
			{
				if (string.IsNullOrWhiteSpace(value))
					return null;
			}

			if (type == typeof(bool) || type == typeof(bool?))
				return bool.Parse(value.ToLower());

			else if (type == typeof(sbyte) || type == typeof(sbyte?) || type == typeof(short) || type == typeof(short?) || type == typeof(int) || type == typeof(int?) || type == typeof(long) || type == typeof(long?) || type == typeof(nint))
			{
				// Signed text is read as a decimal long and then narrowed, so "200" to sbyte
				// throws OverflowException.
				long result = System.Convert.ToInt64(value);
				if (type == typeof(nint))
					return (IntPtr)result;
				return System.Convert.ChangeType(result, underlyingType ?? type);
			}

			else if (type == typeof(byte) || type == typeof(byte?) || type == typeof(ushort) || type == typeof(ushort?) || type == typeof(uint) || type == typeof(uint?) || type == typeof(ulong) || type == typeof(ulong?) || type == typeof(nuint))
			{
				var fromBase = 10;
				// Only a lowercase "0x" prefix switches to base 16, e.g. "0xFF" gives 255.
				if (value.StartsWith("0x"))
				{
					value = value.Substring(2);
					fromBase = 16;
				}
				ulong result = System.Convert.ToUInt64(value, fromBase);
				if (type == typeof(nuint))
					return (UIntPtr)result;
				return System.Convert.ChangeType(result, underlyingType ?? type);
			}

			else if (type == typeof(float) || type == typeof(float?) || type == typeof(double) || type == typeof(double?) || type == typeof(decimal) || type == typeof(decimal?))
			{
				// Decimal is parsed directly to keep its precision; float and double go through
				// double, and the invariant culture makes '.' the decimal mark.
				object result = (underlyingType ?? type) == typeof(decimal) ? (object)System.Convert.ToDecimal(value, CultureInfo.InvariantCulture) : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return System.Convert.ChangeType(result, underlyingType ?? type);
			}
			else if (type == typeof(string))
			{
				return value;
			}

			else if (type.IsEnum)
			{
				// Enum names match case-insensitively.
				return Enum.Parse(type, value, true);
			}

			// Reached by any type that none of the branches above handle.
			throw new InvalidOperationException($"Could not convert string \"{value}\" to {type.Name}.");
		}

		public static Array CreateArray(Type elementType)
		{
			return CreateArray(elementType, Enumerable.Empty<object>());
		}
		public static Array CreateArray(Type elementType, IEnumerable<object> values)
		{
			// The values are enumerated twice, once by Count and once by the loop.
			var array = Array.CreateInstance(elementType, values.Count());
			int i = 0;
			foreach (var val in values)
			{
				array.SetValue(val, i);
				i++;
			}
			return array;
		}

		public static void ParseKeyValueString(string text, string separator, out string key, out string value)
		{
			var separatorIndex = text.IndexOf(separator);
			// A separator at index 0 counts as absent, so "=5" gives key "=5" and an empty value,
			// while "a = b" gives "a" and "b".
			var keyString = (separatorIndex > 0 ? text.Substring(0, separatorIndex) : text).Trim();
			var valueString = separatorIndex > 0 ? text.Substring(separatorIndex + separator.Length, text.Length - separatorIndex - separator.Length).Trim() : string.Empty;

			key = keyString;
			value = valueString;
		}


		/// <summary>
		/// Trim prefix (all characters before the last '_' character) from enum and remove 'E' suffix.
		/// </summary>
		/// <param name="enum">Type of the value must be of enum.</param>
		public static string TrimEnum(object @enum)
		{
			if (!@enum.GetType().IsEnum)
				throw new Exception("Enum type expected.");

			// Example: for names MODE_FAST_E and MODE_SLOW_E the prefix is "MODE_", so MODE_FAST_E
			// becomes "FAST_E", then "FAST_", and then "FAST".
			var name = @enum.ToString();
			var prefix = FindCommonPrefix(Enum.GetNames(@enum.GetType()));

			if (!string.IsNullOrEmpty(prefix) && name.StartsWith(prefix))
			{
				var trimmed = name.Substring(prefix.Length);
				return (trimmed.EndsWith("_E") ? trimmed.Substring(0, trimmed.Length - 1) : trimmed).TrimEnd(new[] { '_' });
			}
			return name;
		}

		/// <summary>
		/// Find common prefix of the items in string array.
		/// </summary>
		private static string FindCommonPrefix(string[] value)
		{
			if (value.Length == 0)
				return string.Empty;

			var prefix = value[0];

			// The prefix shrinks to what each name shares and stops early once nothing is left.
			for (var i = 1; i < value.Length; i++)
			{
				int j;
				for (j = 0; j < prefix.Length && j < value[i].Length && prefix[j] == value[i][j]; j++) ;
				prefix = prefix.Substring(0, j);
				if (string.IsNullOrEmpty(prefix))
					break;
			}

			// Cutting back to the last underscore keeps whole words, so "AB_CAT" and "AB_CAR" give
			// "AB_" and not "AB_CA"; an underscore at index 0 gives no prefix.
			var prefixDelimiterIndex = prefix.LastIndexOf('_');
			if (prefixDelimiterIndex > 0)
				return prefix.Substring(0, prefixDelimiterIndex + 1);

			return string.Empty;
		}
	}
}
