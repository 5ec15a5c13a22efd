/*
 * UART VCP confirming state. It uses the VCPUART transport with retries and derives directly from
 * the shared probe, so it skips baud rate scanning.
 */
using Privito.Communication;
using Privito.Communication.Hif;

namespace Privito.Discovering
{
    public class VcpRifConfirmingState : VcpDetectingState
    {
        public VcpRifConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override ProtocolType Protocol => ProtocolType.VCPUART;

        public override bool UseRetry => true;
    }
}
