using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Common
{
	public static class EnumExtensions
	{
		/// <summary>
		/// Returns all flags this enum contains. Works also for enums without FlagsAttribute.
		/// </summary>
		public static T[] GetFlags<T>(this T @enum) where T : Enum
		{
			// A zero-valued member is always returned, because HasFlag with zero is true. Combined
			// members are returned too.
			return Enum.GetValues(typeof(T)).Cast<T>().Where(flag => @enum.HasFlag(flag)).ToArray();
		}

		/// <summary>
		/// Returns all unique flags this enum contains. Works for enums both with or without FlagsAttribute.
		/// </summary>
		public static IEnumerable<T> GetUniqueFlags<T>(this T flags) where T : Enum
		{
			// Returns only members whose value is a single bit, so zero and combinations are
			// skipped. GetValues yields ascending values, so flag only needs to grow.
			ulong flag = 1;
			foreach (var value in Enum.GetValues(flags.GetType()).Cast<T>())
			{
				ulong bits = Convert.ToUInt64(value);
				while (flag < bits)
				{
					flag <<= 1;
				}

				if (flag == bits && flags.HasFlag(value))
				{
					yield return value;
				}
			}
		}

		/// <summary>
		/// Trim prefix (all characters before the last '_' character) from enum and remove 'E' suffix.
		/// </summary>
		/// <typeparam name="T">Type of the value must be enum.</typeparam>
		public static string Trim<T>(this T @enum) where T : Enum
		{
			return Converter.TrimEnum(@enum);
		}
	}
}
