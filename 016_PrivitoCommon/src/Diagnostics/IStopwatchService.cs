/*
 * Puts timing behind interfaces, so stopwatches come from a service instead of being constructed.
 */
namespace Privito.Common.Diagnostics
{
    public interface IStopwatchService
    {
        IStopwatch StartNew();
    }

    public interface IStopwatch
    {
        long ElapsedMilliseconds { get; }
        void Stop();
    }
}
