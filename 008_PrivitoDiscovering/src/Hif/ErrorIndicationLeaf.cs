/*
 * One-byte leaf for the error pin output type; the byte constructor prefills Data for a write.
 */
using System;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class ErrorIndicationLeaf : Leaf
    {
        public ErrorIndicationLeaf()
            : base(LeafAddresses.ErrorIndication, 1)
        {
        }

        public ErrorIndicationLeaf(byte value)
            : base(LeafAddresses.ErrorIndication, 1)
        {
            Data = new byte[] { value };
        }

        public ErrorPinOutputType Mode
        {
            get
            {
                CheckIsValid();
                // 0 is Sink, 1 is Source and 2 is HighImpedance. Any other value throws a plain
                // Exception naming the byte, for example "Unexpected error indication: 3.".
                switch (Data[0])
                {
                    case 0: return ErrorPinOutputType.Sink;
                    case 1: return ErrorPinOutputType.Source;
                    case 2: return ErrorPinOutputType.HighImpedance;
                    default: throw new Exception(string.Format("Unexpected error indication: {0}.", Data[0]));
                }
            }
        }
    }
}
