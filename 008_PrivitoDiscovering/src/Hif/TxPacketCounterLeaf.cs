/*
 * Reuses RxPacketCounterLeaf for the transmit counter. Each constructor runs the base constructor
 * first and then replaces Address with TxPacketCounter, so the transmit address is the one that
 * remains.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class TxPacketCounterLeaf : RxPacketCounterLeaf
    {
        public TxPacketCounterLeaf()
        {
            Address = (LeafAddress)(UInt32)LeafAddresses.TxPacketCounter;
        }

        public TxPacketCounterLeaf(PType packetType)
            : base(packetType)
        {
            Address = (LeafAddress)(UInt32)LeafAddresses.TxPacketCounter;
        }
    }
}
