/*
 * Resting state after a probe; it adds nothing beyond logging on enter and exit.
 */
namespace Privito.Discovering
{
    public class LocalDetectedState : LocalDetectorState
    {
        public LocalDetectedState(LocalDetector detector) : base(detector)
        {
        }
    }
}
