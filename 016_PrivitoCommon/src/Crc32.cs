/*
 * Computes a table-driven, reflected CRC-32. The public overloads fill in the default seed and
 * polynomial, get a 256-entry lookup table and run the byte loop. Because the seed is inverted on
 * the way in and the result on the way out, passing an earlier result as the seed continues that
 * checksum over the next buffer.
 */
using System.Collections.Generic;

namespace Privito.Common
{
	public class Crc32
	{
		public const uint DefaultPoly = 0xedb88320;
		public const uint DefaultSeed = 0x00000000;
		static uint[] _defaultTable;

		public static uint Calculate(byte[] buffer)
		{
			return Calculate(DefaultSeed, buffer);
		}

		public static uint Calculate(uint seed, byte[] buffer)
		{
			return Calculate(DefaultPoly, seed, buffer);
		}

		public static uint Calculate(uint poly, uint seed, byte[] buffer)
		{
			return Calculate(InitTable(poly), seed, buffer, 0, buffer.Length);
		}

		private static uint[] InitTable(uint poly)
		{
			// Only the default polynomial's table is cached, so any other polynomial rebuilds its
			// 256 entries on every call.
			if (poly == DefaultPoly && _defaultTable != null)
				return _defaultTable;

			uint[] createTable = new uint[256];
			for (int i = 0; i < 256; i++)
			{
				uint entry = (uint)i;
				for (int j = 0; j < 8; j++)
				{
					if ((entry & 1) == 1)
						entry = (entry >> 1) ^ poly;
					else
						entry = entry >> 1;
				}
				createTable[i] = entry;
			}

			if (poly == DefaultPoly)
				_defaultTable = createTable;
			return createTable;
		}

		private static uint Calculate(uint[] table, uint seed, IList<byte> buffer, int start, int size)
		{
			uint crc = seed;
			crc ^= uint.MaxValue;
			for (int i = start; i < size - start; i++)
			{
				// The table index is the low byte of the running CRC XORed with the input byte.
				crc = (crc >> 8) ^ table[buffer[i] ^ ((int)crc & 0xff)];
			}
			crc ^= uint.MaxValue;
			return crc;
		}
	}
}
