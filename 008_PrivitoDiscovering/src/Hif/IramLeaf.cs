/*
 * Builds IRAM commands at the Iram leaf address. Init and Activate are a single opcode byte, while
 * Write adds a bank, a ushort length and a uint address through Packer, followed by the data.
 */
using System.Collections.Generic;
using Privito.Communication.Utils;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class IramLeaf : Leaf
    {
        public IramLeaf()
            : base(LeafAddresses.Iram)
        {
        }

        public void InitIramInit()
        {
            Data = new byte[] { (byte)IramOpcode.Init };
        }

        public void InitIramActivate()
        {
            Data = new byte[] { (byte)IramOpcode.Activate };
        }

        public void InitIramWrite(byte bank, uint address, byte[] data)
        {
            var list = new List<byte>();
            list.Add((byte)IramOpcode.Write);
            list.Add(bank);
            // The length field is a ushort, so one write carries at most 65535 bytes.
            list.AddRange(Packer.GetBytes((ushort)data.Length));
            list.AddRange(Packer.GetBytes(address));
            list.AddRange(data);
            Data = list.ToArray();
        }

        /// <summary>
        /// Init, Write and Activate take the implicit values 0, 1 and 2, which become the first
        /// payload byte.
        /// </summary>
        public enum IramOpcode : byte
        {
            Init,
            Write,
            Activate
        }
    }
}
