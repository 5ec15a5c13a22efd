using System;
using System.Linq;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class ProductTypeLeaf : Leaf
    {
        public ProductTypeLeaf()
            : base((LeafAddress)LeafAddresses.ProductType, 2)
        {
        }

        public ProductType ProductType
        {
            get
            {
                CheckIsValid();
                // Reversing turns the two big-endian bytes into the order BitConverter expects,
                // e.g. {0x12,0x34} gives 0x1234.
                var reversed_data = Data.Reverse().ToArray();    // Convert endianess because the HIF interface is big endian and C# is little endian
                return (ProductType) BitConverter.ToUInt16(reversed_data, 0);
            }
        }
    }
}
