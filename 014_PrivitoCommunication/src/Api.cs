using System;
using Privito.Common.Diagnostics;
using Privito.Common.Threading;

namespace Privito.Communication
{
    /// <summary>
    /// Base of the protocol APIs: the transport they talk through, the services used for waits
    /// and timing (swappable in tests), and retries of single operations.
    /// </summary>
    public abstract class Api
    {
        protected Api(ITransport transport)
            : this(transport, new ThreadService(), new StopwatchService())
        {
        }

        protected Api(ITransport transport, IThreadService thread, IStopwatchService stopwatch)
        {
            Transport = transport ?? throw new ArgumentNullException(nameof(transport));
            Thread = thread ?? throw new ArgumentNullException(nameof(thread));
            Stopwatch = stopwatch ?? throw new ArgumentNullException(nameof(stopwatch));
        }

        public ITransport Transport { get; }

        public string PortName => Transport.PortName;

        public IThreadService Thread { get; }

        public IStopwatchService Stopwatch { get; }

        /// <summary>
        /// Decides which failures ExecuteWithRetry tries again; null retries every failure.
        /// </summary>
        public RetryPolicy RetryPolicy { get; set; }

        /// <summary>
        /// Runs the function up to count times, waiting delayMs between tries. The last failure,
        /// or one the policy refuses, is thrown.
        /// </summary>
        public T ExecuteWithRetry<T>(Func<T> function, int count, int delayMs)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return function();
                }
                catch (Exception ex) when (attempt < count && (RetryPolicy == null || RetryPolicy(ex)))
                {
                    Logs.Get(PortName).Debug($"Attempt {attempt} of {count} failed, retrying in {delayMs} ms: {ex.Message}");
                    Thread.Sleep(delayMs);
                }
            }
        }

        public void ExecuteWithRetry(Action action, int count, int delayMs)
        {
            ExecuteWithRetry(() =>
            {
                action();
                return true;
            }, count, delayMs);
        }
    }
}
