/*
 * Runs the debug-transport chip probe with retry enabled; otherwise it is identical to
 * DbgDetectingState.
 */
namespace Privito.Discovering
{
    public class DbgConfirmingState : DbgDetectingState
    {
        public DbgConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }
}
