using System;
using System.Diagnostics;
using System.Threading;

namespace Privito.Communication
{
    /// <summary>
    /// One pending request of a background transport: the caller waits on Completed; the worker
    /// sends, times the reply and calls Finish with the response or the error.
    /// </summary>
    public class TransportExchange<T>
    {
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);

        public TransportExchange(T request, int responseTimeout, TransportContext context)
        {
            Request = request;
            ResponseTimeout = responseTimeout;
            Context = context;
        }

        public T Request { get; }

        public T Response { get; private set; }

        public TransportContext Context { get; }

        public Exception Error { get; private set; }

        public WaitHandle Completed => _completed;

        /// <summary>
        /// Runs from the start of the exchange until the request is written.
        /// </summary>
        public Stopwatch RequestStopwatch { get; } = new Stopwatch();

        /// <summary>
        /// Runs from the moment the request is written until the reply or the error.
        /// </summary>
        public Stopwatch ResponseStopwatch { get; } = new Stopwatch();

        /// <summary>
        /// Milliseconds allowed for the reply once the request is written.
        /// </summary>
        public int ResponseTimeout { get; }

        public bool TimeoutExpired => ResponseStopwatch.ElapsedMilliseconds > ResponseTimeout;

        public void Finish(T response)
        {
            Response = response;
            Complete();
        }

        public void Finish(Exception error)
        {
            Error = error;
            Complete();
        }

        private void Complete()
        {
            RequestStopwatch.Stop();
            ResponseStopwatch.Stop();
            _completed.Set();
        }
    }
}
