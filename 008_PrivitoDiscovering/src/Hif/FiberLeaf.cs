/*
 * Reads the one-byte fiber port status.
 */
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class FiberLeaf : Leaf
    {
        public FiberLeaf()
            : base(LeafAddresses.Fiber, 1)
        {
        }

        public FiberPortStatus Status
        {
            get
            {
                CheckIsValid();
                // 0, 1 and 2 map to OFF, Operational and NoPhase. Unknown values also give OFF
                // instead of throwing, unlike the mode leaves nearby.
                switch (Data[0])
                {
                    case 0: return FiberPortStatus.OFF;
                    case 1: return FiberPortStatus.Operational;
                    case 2: return FiberPortStatus.NoPhase;
                    default: return FiberPortStatus.OFF;
                }
            }
        }
    }
}
