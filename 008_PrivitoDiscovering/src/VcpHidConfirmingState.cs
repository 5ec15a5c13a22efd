/*
 * HID VCP confirming state. It runs the same probe as HID detection but with UseRetry turned on.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class VcpHidConfirmingState : VcpHidDetectingState
    {
        public VcpHidConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }
}
