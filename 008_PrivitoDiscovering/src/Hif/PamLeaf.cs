/*
 * Turns the first byte of the PAM leaf into a PamMode, accepting values 0 to 3.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class PamLeaf : Leaf
    {
        public PamLeaf()
            : base(LeafAddresses.Pam, 1)
        {
        }

        public PamMode Value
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
                    case 3:
                        return PamMode.Ternary;
                    default:
                        // Any byte above 3 yields NotAvailable rather than an exception, so
                        // callers must check for that value.
                        return PamMode.NotAvailable;
                }
            }
        }
    }
}
