/*
 * Runs the Ayalon probe over the HIF1 protocol, as its base does, but with retry enabled.
 */
namespace Privito.Discovering
{
    public class AyalonI2cConfirmingState : AyalonI2cDetectingState
    {
        public AyalonI2cConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }
}
