/*
 * Maps the one-byte AutoLppf leaf onto the AutoLPPFMode enum after validation.
 */
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class AutoLppfLeaf : Leaf
    {
        public AutoLppfLeaf() : base(LeafAddresses.AutoLppf, 1) { }

        public AutoLPPFMode AutoLPPFMode
        {
            get
            {
                CheckIsValid();
                // Only 0 and 1 are mapped explicitly; any other byte, such as 2 or 255, reads as
                // Standard instead of throwing.
                switch (Data[0])
                {
                    case 0: return AutoLPPFMode.ExtendedGatingMode;
                    case 1: return AutoLPPFMode.Automatic;
                    default: return AutoLPPFMode.Standard;
                }
            }
        }
    }
}
