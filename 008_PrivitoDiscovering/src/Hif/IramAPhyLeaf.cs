/*
 * Builds IRAM commands for the APhy leaf address. Every payload is an opcode, a zero byte, a
 * ushort length and a uint address (both through ByteConverter), with write data appended at the
 * end.
 */
using System.Collections.Generic;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class IramAPhyLeaf : Leaf
    {
        /// <summary>
        /// The implicit values are Init 0, Write 1 and Activate 2, and they are written as the
        /// first payload byte.
        /// </summary>
        private enum Opcode : byte
        {
            Init,
            Write,
            Activate
        }

        public IramAPhyLeaf()
            : base(LeafAddresses.IramAPhy)
        {
        }

        public void InitIramInit(uint address)
        {
            List<byte> byteList = new List<byte>();
            byteList.Add((byte)Opcode.Init);
            byteList.Add(0);
            // Init carries no data, so its length field is zero.
            byteList.AddRange(Common.Bytes.ByteConverter.GetBytes((ushort)0));
            byteList.AddRange(Common.Bytes.ByteConverter.GetBytes(address));
            Data = byteList.ToArray();
        }

        public void InitIramWrite(uint address, byte[] data)
        {
            List<byte> byteList = new List<byte>();
            byteList.Add((byte)Opcode.Write);
            byteList.Add(0);
            // The length field is a ushort, so one write carries at most 65535 bytes.
            byteList.AddRange(Common.Bytes.ByteConverter.GetBytes((ushort)data.Length));
            byteList.AddRange(Common.Bytes.ByteConverter.GetBytes(address));
            byteList.AddRange(data);
            Data = byteList.ToArray();
        }

        public void InitIramActivate()
        {
            List<byte> byteList = new List<byte>();
            byteList.Add((byte)Opcode.Activate);
            byteList.Add(0);
            byteList.AddRange(Common.Bytes.ByteConverter.GetBytes((ushort)0));
            byteList.AddRange(Common.Bytes.ByteConverter.GetBytes(0x00000001u));
            Data = byteList.ToArray();
        }

        public void InitIramRevert()
        {
            List<byte> byteList = new List<byte>();
            // Revert reuses the Activate opcode and differs from InitIramActivate only in its
            // trailing value, 3 instead of 1.
            byteList.Add((byte)Opcode.Activate);
            byteList.Add(0);
            byteList.AddRange(Common.Bytes.ByteConverter.GetBytes((ushort)0));
            byteList.AddRange(Common.Bytes.ByteConverter.GetBytes(0x00000003u));
            Data = byteList.ToArray();
        }
    }
}
