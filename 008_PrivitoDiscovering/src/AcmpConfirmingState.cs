/*
 * Runs the same ACMP probes as the detecting state, with retry enabled.
 */
namespace Privito.Discovering
{
    public class AcmpConfirmingState : AcmpDetectingState
    {
        public AcmpConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }
}
