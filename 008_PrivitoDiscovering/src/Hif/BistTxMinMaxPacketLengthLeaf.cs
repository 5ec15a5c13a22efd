/*
 * Reads or builds the BIST transmit packet length range as two bytes, minimum then maximum. The
 * built form can start with an instance byte.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistTxMinMaxPacketLengthLeaf : Leaf
    {
        public BistTxMinMaxPacketLengthLeaf() : base(LeafAddresses.BistTxPacketLengthMinMax, 2) { }

        public BistTxMinMaxPacketLengthLeaf(byte min, byte max, Nullable<byte> instance) :
            base(LeafAddresses.BistTxPacketLengthMinMax, 2)
        {
            if (instance == null)
                Data = new[] { min, max };
            else
                Data = new[] { (byte)instance, min, max };
        }

        /// <summary>
        /// Data[0] is the minimum and Data[1] the maximum, so bytes 28 C8 give 40 and 200.
        /// </summary>
        public byte MinPacketLength
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }

        public byte MaxPacketLength
        {
            get
            {
                CheckIsValid();
                return Data[1];
            }
        }
    }
}
