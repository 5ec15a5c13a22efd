/*
 * ReadRequest and WriteRequest build the bytes that RegistersLeaf sends, and ResponseParser
 * decodes the reply against the leaf's recorded Addresses. Every request starts with a mode byte
 * (1 list read, 2 range read, 3 list write, 4 range write), a count byte and two zero bytes. These
 * are followed by 32-bit words, with every address XORed with the leaf's ADDRESS_MASK. A reply
 * repeats mode and count, then holds a failure bitmask in 32-bit words and, for reads, one value
 * per register.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication.Utils;
using Privito.Leaves;
using Privito.Regs;

namespace Privito.Discovering.Hif
{
    internal class ReadRequest
    {
        public RegistersLeaf Leaf { get; }
        public byte ReadMode { get; private set; }
        public uint[] Addresses { get; private set; }

        public ReadRequest(RegistersLeaf leaf, uint first, uint last)
		{
            this.Leaf = leaf;
			Addresses = new uint[] { first, last };
			ReadMode = 0x2;   // Read range
		}

		public ReadRequest(RegistersLeaf leaf, uint[] addresses)
		{
            this.Leaf = leaf;
			Addresses = addresses;
			ReadMode = 0x1;  // Read list
		}

		/// <summary>
		/// A list read counts its addresses; a range read sends only first and last, so its count
		/// is always 2.
		/// </summary>
		public int Size => ReadMode == 0x1 ? Addresses.Length : 2;

		public byte[] Serialize()
		{
			var parameterList = new List<byte>
			{
				ReadMode,
				(byte)Size,
			};

			parameterList.AddRange(new byte[2]); //Reserved bytes are filled with zeros

			foreach (var a in Addresses)
			{
				parameterList.AddRange(ByteConverter.GetBytes(a ^ Leaf.ADDRESS_MASK));
            }

			return parameterList.ToArray();
		}
	}

	internal class WriteRequest
    {
        public RegistersLeaf Leaf { get; }
        public byte WriteMode { get; private set; }
		public Reg[] Registers { get; private set; }
		public uint StartAddress { get; private set; }

		public WriteRequest(RegistersLeaf leaf, Reg[] registers)
		{
            this.Leaf = leaf;
			Registers = registers;
			WriteMode = 0x03;    // Write ad hoc list
		}

		public WriteRequest(RegistersLeaf leaf, uint startAddress, Reg[] registers)
		{
			Leaf = leaf;
			StartAddress = startAddress;
			Registers = registers;
			WriteMode = 0x04;    // Write range
		}

		/// <summary>
		/// A list write sends an address and a value per register, so 3 registers count 6 words; a
		/// range write sends one start address plus the values, so 3 registers count 4.
		/// </summary>
		public int Size => WriteMode == 0x03 ? 2 * Registers.Length : 1 + Registers.Length;

		public byte[] Serialize()
		{
			var parameterList = new List<byte>();
			parameterList.Add(WriteMode);
			parameterList.Add((byte) Size);
			parameterList.AddRange(new byte[2]); //Reserved bytes are filled with zeros

			if (WriteMode == 0x03) //write random address
			{
				foreach (var reg in Registers)
				{
					parameterList.AddRange(ByteConverter.GetBytes(reg.Address ^ Leaf.ADDRESS_MASK));
					parameterList.AddRange(ByteConverter.GetBytes(reg.Value));
				}
			}
			else
			{
				// Only the start address is sent in range mode, so the Address of each Reg is not
				// serialized.
				parameterList.AddRange(ByteConverter.GetBytes(StartAddress ^ Leaf.ADDRESS_MASK));

				foreach (var reg in Registers)
				{
					parameterList.AddRange(ByteConverter.GetBytes(reg.Value));
				}
			}

			return parameterList.ToArray();
		}
	}

	internal class ResponseParser
	{
		private const int REGISTERS_PER_MASK = 32;
		private const int BYTES_PER_MASK = 4;
		private const int BITS_PER_BYTE = 8;

		private class Header
		{
			public byte Mode;
			public int Size;
			public byte[] Reserved;
			public BitArray BitMask;
		}

		private Header ParseHeader(ByteReader reader)
		{
			var mode = reader.ReadByte();
			var size = reader.ReadByte();
			var reserved = reader.ReadBytes(2);

			// Each 32-bit mask covers 32 registers, rounded up: size 33 needs 2 masks (8 bytes),
			// and size 32 needs 1.
			var eqAddresses = size / REGISTERS_PER_MASK;
			var noOfMasks = size % REGISTERS_PER_MASK == 0 ? eqAddresses : eqAddresses + 1;

			var bitMaskLst = new List<byte>();

			for (var i = 0; i < noOfMasks; ++i)
			{
				bitMaskLst.AddRange(reader.ReadBytes(BYTES_PER_MASK));
			}

			var bitMask = new BitArray(bitMaskLst.ToArray());

			// BitArray numbers bits from the least significant bit of each byte. Swapping pairs
			// (0,7), (1,6), (2,5) and (3,4) in every byte makes index i count from the most
			// significant bit, so a first byte of 0x80 flags register 0 and 0x01 flags register 7.
			for (var i = 0; i < bitMask.Length; i += BITS_PER_BYTE)
			{
				var first = i;
				var second = i + BITS_PER_BYTE - 1;

				while (first < i + BYTES_PER_MASK)
				{
					var tmp = bitMask[first];
					bitMask[first] = bitMask[second];
					bitMask[second] = tmp;
					++first;
					--second;
				}
			}

			var header = new Header
			{
				Mode = mode,
				Size = size,
				Reserved = reserved,
				BitMask = bitMask
			};

			return header;
		}

		public (Reg[] regs, uint[] failedAddresses) ParseReadResult(byte[] data, uint[] addresses)
		{
			var reader = new ByteReader(data);
			var header = ParseHeader(reader);

			if (header.Mode != 0x1 && header.Mode != 0x2)
			{
				throw new ArgumentException(string.Format("Not supported read registers response mode - '0x{0:X2}'", header.Mode));
			}

			var regs = new List<Reg>();
			var missing = new List<uint>();

			// The reply's Size drives the loop, and a value is read even for failed registers,
			// which keeps later values aligned with their addresses.
			for (var i = 0; i < header.Size; ++i)
			{
				var address = addresses[i];
				var value = reader.ReadUInt32();

				if (header.BitMask[i])
				{
					missing.Add(address);
				}
				else
				{
					regs.Add(new Reg(address, value));
				}
			}

			return (regs.ToArray(), missing.ToArray());
		}

		public uint[] ParseWriteResult(byte[] data, uint[] addresses)
		{
			var reader = new ByteReader(data);
			var header = ParseHeader(reader);

			if (header.Mode != 0x03 && header.Mode != 0x04)
			{
				throw new ArgumentException(string.Format("Not supported write registers response mode - '0x{0:X2}'", header.Mode));
			}

			var missing = new List<uint>();

			for (var i = 0; i < header.Size; ++i)
			{
				if (header.BitMask[i])
				{
					missing.Add(addresses[i]);
				}
			}

			return missing.ToArray();
		}
	}
}
