/*
 * Turns the first byte of the PAM VA leaf into a PamMode, using the same codes as the plain PAM
 * leaf but without Ternary.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class PamVaLeaf : Leaf
    {
        public PamVaLeaf()
            : base(LeafAddresses.PamVa, 1)
        {
        }

        public PamMode Pam
        {
            get
            {
                CheckIsValid();
                switch (Data[0])
                {
                    case 0:
                        return PamMode.On;
                    case 1:
                        return PamMode.Gated;
                    case 2:
                        return PamMode.Swing;
                    default:
                        // Byte 3, which means Ternary in the plain PAM leaf, lands here as
                        // NotAvailable.
                        return PamMode.NotAvailable;
                }
            }
        }
    }
}
