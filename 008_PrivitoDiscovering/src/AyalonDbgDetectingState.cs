/*
 * Points the Ayalon probe at the HIF transport; all of the detection logic comes from
 * AyalonDetectingState.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class AyalonDbgDetectingState : AyalonDetectingState
    {
        public AyalonDbgDetectingState(LocalDetector detector) : base(detector)
        {
        }

        public override ProtocolType Protocol => ProtocolType.Hif;
    }
}
