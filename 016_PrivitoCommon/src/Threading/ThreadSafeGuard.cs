/*
 * Non-blocking flag lock. TryLock atomically sets the state to locked and succeeds only for the
 * caller that found it unlocked. Unlock resets the state without checking which caller held it.
 */
using System.Threading;

namespace Privito.Common.Threading
{
    public class ThreadSafeGuard
    {
        private static int UNLOCKED = 0;
        private static int LOCKED = 1;
        private int _state = UNLOCKED;
        public bool IsLocked => _state == LOCKED;

        public bool TryLock()
        {
            return Interlocked.Exchange(ref _state, LOCKED) == UNLOCKED;
        }

        public void Unlock()
        {
            Interlocked.Exchange(ref _state, UNLOCKED);
        }
    }
}
