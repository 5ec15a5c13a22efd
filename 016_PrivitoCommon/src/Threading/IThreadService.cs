/*
 * Puts a millisecond sleep behind an interface, so callers can receive any implementation.
 */
namespace Privito.Common.Threading
{
    public interface IThreadService
    {
        void Sleep(int millisecondsTimeout);
    }
}
