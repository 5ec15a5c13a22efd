/*
 * Ethernet VCP detecting state. It runs the shared VCP probe over the ETHERNET protocol transport.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class VcpEthernetDetectingState : VcpDetectingState
    {
        public VcpEthernetDetectingState(LocalDetector detector) : base(detector)
        {
        }

        public override ProtocolType Protocol => ProtocolType.ETHERNET;
    }
}
