/*
 * Runs the Ayalon probe over the HIF protocol, as its base does, but with retry enabled.
 */
namespace Privito.Discovering
{
    public class AyalonDbgConfirmingState : AyalonDbgDetectingState
    {
        public AyalonDbgConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }
}
