/*
 * Four-byte leaf for interrupt source selection whose three flags each read a single bit; the uint
 * constructor prefills Data through ByteConverter.
 */
using System;
using System.Collections;
using System.Linq;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class InterruptSourceSelectionLeaf : Leaf
    {
        public InterruptSourceSelectionLeaf()
            : base(LeafAddresses.InterruptSourceSelection, 4)
        {
        }

        public InterruptSourceSelectionLeaf(uint value)
            : base(LeafAddresses.InterruptSourceSelection, 4)
        {
            Data = Privito.Common.Bytes.ByteConverter.GetBytes(value);
        }

        public bool AssertIfError
        {
            get
            {
                CheckIsValid();
                // BitArray numbers bits from the lowest bit of its first byte, and after the
                // reverse that byte is Data[3]. Index 16 is therefore the lowest bit of Data[1],
                // and 17 and 18 are the next two bits. For example, Data 00 01 00 00 sets only
                // AssertIfError.
                var bits = new BitArray(Data.Reverse().ToArray());
                return bits.Get(16);
            }
        }

        public bool AssertIfLost
        {
            get
            {
                CheckIsValid();
                var bits = new BitArray(Data.Reverse().ToArray());
                return bits.Get(17);
            }
        }

        public bool AssertIfRetransmission
        {
            get
            {
                CheckIsValid();
                var bits = new BitArray(Data.Reverse().ToArray());
                return bits.Get(18);
            }
        }
    }
}
