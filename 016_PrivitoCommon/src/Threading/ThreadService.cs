/*
 * Implements IThreadService by blocking the calling thread with Thread.Sleep.
 */
using System.Threading;

namespace Privito.Common.Threading
{
    public class ThreadService : IThreadService
    {
        public void Sleep(int millisecondsTimeout)
        {
            Thread.Sleep(millisecondsTimeout);
        }
    }
}
