/*
 * Reuses the counter layout and parsing of RxPacketCounterLeaf, but resets Address to the error
 * counter after the base constructor runs.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RxErrorPacketCounterLeaf : RxPacketCounterLeaf
    {
        public RxErrorPacketCounterLeaf()
        {
            Address = (LeafAddress)LeafAddresses.RxErrorPacketCounter;
        }

        public RxErrorPacketCounterLeaf(PType packetType)
            : base(packetType)
        {
            Address = (LeafAddress)LeafAddresses.RxErrorPacketCounter;
        }
    }
}
