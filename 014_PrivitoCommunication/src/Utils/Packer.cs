/*
 * Reads and writes unsigned integers and byte runs at offsets in byte arrays, big-endian by
 * default. The LE variants pass the value through ByteConverter.ReverseBytes around the big-endian
 * routines. The 32-bit routines are built from the 16-bit ones, and those are built from single
 * bytes.
 */
using System;
using Privito.Common.Bytes;

namespace Privito.Communication.Utils
{
	public static class Packer
	{
		public static byte GetByte(byte[] buffer, int offset)
		{
			return buffer[offset];
		}

		public static void PutByte(byte value, byte[] buffer, int offset)
		{
			buffer[offset] = value;
		}

		public static ushort GetUInt16(byte[] buffer, int offset)
		{
			// The high byte comes first: bytes 0x12 and 0x34 at the offset give 0x1234, and
			// reading past the end throws IndexOutOfRangeException.
			return (ushort)(GetByte(buffer, offset) << 8 | GetByte(buffer, offset + 1));
		}

		public static void PutUInt16(ushort value, byte[] buffer, int offset)
		{
			PutByte((byte)((value >> 8) & 0xFF), buffer, offset + 0);
			PutByte((byte)((value >> 0) & 0xFF), buffer, offset + 1);
		}

		public static uint GetUInt32(byte[] buffer, int offset)
		{
			// The shift happens in int, so a top half of 0xFFFF turns negative before the uint
			// cast restores the bits; bytes 12 34 56 78 give 0x12345678.
			return (uint)(GetUInt16(buffer, offset) << 16 | GetUInt16(buffer, offset + 2));
		}

		public static void PutUInt32(uint value, byte[] buffer, int offset)
		{
			PutUInt16((ushort)((value >> 16) & 0xFFFF), buffer, offset + 0);
			PutUInt16((ushort)((value >> 0) & 0xFFFF), buffer, offset + 2);
		}

		public static void PutUInt16LE(ushort value, byte[] buffer, int offset)
		{
			PutUInt16(ByteConverter.ReverseBytes(value), buffer, offset);
		}

		public static ushort GetUInt16LE(byte[] buffer, int offset)
		{
			return ByteConverter.ReverseBytes(GetUInt16(buffer, offset));
		}

		public static void PutUInt32LE(uint value, byte[] buffer, int offset)
		{
			PutUInt32(ByteConverter.ReverseBytes(value), buffer, offset);
		}

		public static uint GetUInt32LE(byte[] buffer, int offset)
		{
			return ByteConverter.ReverseBytes(GetUInt32(buffer, offset));
		}

		public static byte[] GetBytes(byte[] buffer, int offset, int length)
		{
			byte[] bytes = new byte[length];
			// Array.Copy throws when offset plus length runs past either array.
			Array.Copy(buffer, offset, bytes, 0, length);
			return bytes;
		}

		public static void PutBytes(byte[] bytes, byte[] buffer, int offset)
		{
			Array.Copy(bytes, 0, buffer, offset, bytes.Length);
		}

		public static byte[] GetBytes(ushort value)
		{
			return new byte[] { (byte)((value >> 8) & 0xFF), (byte)((value >> 0) & 0xFF) };
		}

		public static byte[] GetBytes(uint value)
		{
			return new byte[] { (byte)((value >> 24) & 0xFF), (byte)((value >> 16) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)((value >> 0) & 0xFF) };
		}
	}
}
