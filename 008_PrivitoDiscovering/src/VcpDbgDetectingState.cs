/*
 * Runs the VCP probe over the VcpDbg protocol, but only when the VCP debug discovery option is on.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class VcpDbgDetectingState : VcpDetectingState
    {
        public VcpDbgDetectingState(LocalDetector detector) : base(detector)
        {
        }

        public override ProtocolType Protocol => ProtocolType.VcpDbg;

        protected override LocalDetectorFsmTrigger DetectInternal()
        {
            // With the option off, the state reports No without calling the base probe.
            if (!DiscoveringOptions.VcpDbgDiscoveryEnabled)
            {
                return LocalDetectorFsmTrigger.No;
            }

            return base.DetectInternal();
        }
    }
}
