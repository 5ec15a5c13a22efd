/*
 * HID VCP detecting state. It runs the shared VCP probe over the VCPHID protocol transport.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class VcpHidDetectingState : VcpDetectingState
    {
        public VcpHidDetectingState(LocalDetector detector) : base(detector)
        {
        }

        public override ProtocolType Protocol => ProtocolType.VCPHID;
    }
}
