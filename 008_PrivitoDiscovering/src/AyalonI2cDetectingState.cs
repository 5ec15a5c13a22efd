/*
 * Points the Ayalon probe at the HIF1 transport; all of the detection logic comes from
 * AyalonDetectingState.
 */
using Privito.Communication;

namespace Privito.Discovering
{
    public class AyalonI2cDetectingState : AyalonDetectingState
    {
        public AyalonI2cDetectingState(LocalDetector detector) : base(detector)
        {
        }

        public override ProtocolType Protocol => ProtocolType.Hif1;
    }
}
