/*
 * Holds the values of several registers as four big-endian bytes each, paired by position with an
 * address list set through Init.
 */
using System;
using System.Linq;
using Privito.Leaves;
using Privito.Regs;

namespace Privito.Discovering.Hif
{
    public class MultiregDataLeaf : Leaf
    {
        public uint[] Addresses { get; private set; }

        public MultiregDataLeaf()
            : base(LeafAddresses.MultiregData)
        {
            Init(Array.Empty<uint>());
        }

        public void Init(uint[] addresses)
        {
            Addresses = addresses;
            // Size is four bytes per address, so three addresses give 12.
            Size = GetSize(addresses);
        }

        public void Init(uint[] addresses, uint[] values)
        {
            Addresses = addresses;
            // Each value is written big-endian on a little-endian host, which matches the reversal
            // Registers applies when reading it back.
            Data = values
                .SelectMany(x => BitConverter.GetBytes(x).Reverse())
                .ToArray();
            Size = GetSize(addresses);
        }

        public Reg[] Registers
        {
            get
            {
                CheckIsValid();
                var result = new Reg[Addresses.Length];
                for (var i = 0; i < Addresses.Length; i++)
                {
                    var address = Addresses[i];
                    // Register i takes bytes 4i to 4i+3 of Data, and reversing them undoes the
                    // big-endian layout before conversion.
                    var bytes = Data.Skip(i * 4).Take(4).ToArray();
                    Array.Reverse(bytes);
                    var data = BitConverter.ToUInt32(bytes, 0);
                    result[i] = new Reg(address, data);
                }
                return result;
            }
        }

        private static ushort GetSize(uint[] addresses)
        {
            return (ushort)(addresses.Length * 4);
        }
    }
}
