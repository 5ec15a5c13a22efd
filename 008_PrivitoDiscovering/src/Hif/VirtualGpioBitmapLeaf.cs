/*
 * Reverses all of Data before BitConverter reads four bytes. On a little-endian host, a four-byte
 * record is therefore read big-endian: 00 00 01 02 gives 0x102.
 */
using System;
using System.Linq;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class VirtualGpioBitmapLeaf : Leaf
    {
        public VirtualGpioBitmapLeaf()
            : base(LeafAddresses.VirtualGpioBitmap)
        { }

        public UInt32 GpioBitmap
        {
            get
            {
                CheckIsValid();

                return BitConverter.ToUInt32(Data.Reverse().ToArray(), 0);
            }
        }
    }
}
