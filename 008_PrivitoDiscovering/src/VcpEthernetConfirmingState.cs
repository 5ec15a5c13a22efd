/*
 * Ethernet VCP confirming state. It runs the same probe as Ethernet detection but turns UseRetry
 * on for its queries.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class VcpEthernetConfirmingState : VcpEthernetDetectingState
    {
        public VcpEthernetConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }
}
