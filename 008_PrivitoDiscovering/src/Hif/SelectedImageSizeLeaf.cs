using System;
using System.Linq;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SelectedImageSizeLeaf : Leaf
    {
        public SelectedImageSizeLeaf()
            : base((LeafAddress)LeafAddresses.SelectedImageSize, 4)
        {
        }

        public uint ImageSize
        {
            get
            {
                CheckIsValid();
                // The four bytes are big-endian, so they are reversed before BitConverter.
                var reversed_data = Data.Reverse().ToArray();   // Convert endianess because the HIF interface is big endian and C#/DAN are little endian
                // Integer division into kB drops the remainder, e.g. 5000 bytes gives 4.
                var val = BitConverter.ToUInt32(reversed_data, 0) / 1024;  // kB are displayed in DAN UI
                return val;
            }
        }
    }
}
