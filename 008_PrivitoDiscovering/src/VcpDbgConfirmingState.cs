/*
 * Same VCP debug probe as VcpDbgDetectingState, but with retry enabled.
 */
namespace Privito.Discovering
{
    public class VcpDbgConfirmingState : VcpDbgDetectingState
    {
        public VcpDbgConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }
}
