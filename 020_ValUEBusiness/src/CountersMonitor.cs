using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Privito.Abstractions;
using Privito.Common.Threading;

namespace ValUE.Business
{
    /// <summary>
    /// Represents a counters monitor.
    /// </summary>
    public abstract class CountersMonitor : ITask
    {

        /// <summary>
        /// Creates a new counters monitor.
        /// </summary>
        public CountersMonitor(ChipPort port)
        {
            _port = port;
            _target = CreateTarget();
        }

        /// <summary>
        /// Raised when a new sample is received.
        /// </summary>
        public event Action<CountersSample> SampleReceived;


        /// <summary>
        /// The port to monitor counters of.
        /// </summary>
        public ChipPort Port { get { return _port; } }

        protected ChipPort _port;

        /// <summary>
        /// Target to monitor.
        /// </summary>
        protected ICountersMonitorTarget _target;

        /// <summary>
        /// Session params; defined when running.
        /// </summary>
        public CountersMonitorSession Session { get { return _session; } }

        protected CountersMonitorSession _session;

        public abstract string Name { get; }

        /// <summary>
        /// Is the monitor enabled?
        /// </summary>
        public bool IsEnabled { get { return _port.Chip.Family.IsAPhy(); } }

        /// <summary>
        /// Is the monitor running?
        /// </summary>
        public bool IsRunning { get { return _runningGuard.IsLocked; } }

        private readonly Privito.Common.Threading.ThreadSafeGuard _runningGuard = new Privito.Common.Threading.ThreadSafeGuard();

        /// <summary>
        /// Returns the list of monitored counters.
        /// </summary>
        public IEnumerable<Counter> Counters { get { return _target.Counters; } }


        /// <summary>
        /// Runs the monitor in the background.
        /// If runOnce is true, performs only one cycle (read counters).
        /// Otherwise, performs cycles until the monitor is cancelled.
        /// </summary>
        public void Start(bool runOnce = false)
        {
            // Only one run at a time: a second Start while the guard is held does nothing.
            if (_runningGuard.TryLock())
            {
                Task.Run(() =>
                {
                    // One-shot reads are not logged or published as a start, stop or completion;
                    // only the finish is published.
                    if (!runOnce)
                    {
                        this.LogStarted();
                        this.PublishStarted();
                    }
                    try
                    {
                        Run(runOnce);
                    }
                    catch (OperationCanceledException)
                    {
                        if (!runOnce)
                        {
                            this.LogStopped();
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged and swallowed here, so they never reach the
                        // continuation as a faulted task.
                        this.LogFailed(ex);
                        return;
                    }
                    if (!runOnce)
                    {
                        this.LogCompleted();
                    }
                }).ContinueWith((task) =>
                {
                    _runningGuard.Unlock();
                    ((ITask)this).OnProgressChanged?.Invoke(this);
                    this.PublishFinished();
                });
            }
        }

        /// <summary>
        /// When called directly, once=false loops until cancellation, which surfaces as
        /// OperationCanceledException, never as a return value.
        /// </summary>
        public CountersMonitorSession Run(bool once = false)
        {
            // A fresh session, and so a fresh cancellation source, for every run; Cancel only
            // reaches the current one.
            _session = new CountersMonitorSession();
            try
            {
                // Do cycles
                do
                {
                    // Cancellation is checked only at the start of a cycle, so a pending Cancel
                    // takes effect after the current sample and sleep finish.
                    _session.StartCycle();
                    CountersSample sample = _session.LastSample = GetSample();
                    OnSampleReceived(sample);
                    // Also sleeps after the single cycle of a one-shot run, delaying its return by
                    // the full interval.
                    _session.EndCycle();

                    ((ITask)this).OnProgressChanged?.Invoke(this);
                }
                while (!once);

                return _session;
            }
            finally
            {
                // Cleared even on failure or cancellation, so Session is null whenever no run is
                // active.
                _session = null;
            }
        }

     
        /// <summary>
        /// Creates a target which can be monitored using this monitor.
        /// </summary>
        protected abstract ICountersMonitorTarget CreateTarget();

        /// <summary>
        /// Returns a new counters sample.
        /// </summary>
        public CountersSample GetSample()
        {

            CountersSample sample = _target.GetSample();
            // Runs only after the sample has been read; a failing read skips it.
            _target.AfterGetSample();
            return sample;
        }


         /// <summary>
        /// Cancels the current monitoring session, if running.
        /// </summary>
        public void Cancel()
        {
            // IsRunning and _session are set at different moments, so _session can still be null
            // here just after Start or just before the guard unlocks.
            CountersMonitorSession session = _session;
            if (IsRunning && session != null)
            {
                session.Cancellation.Cancel();
            }
        }

        /// <summary>
        /// Raised by this object when a new report is received.
        /// </summary>
        public void OnSampleReceived(CountersSample sample)
        {
            // Handlers run on the monitoring thread; an exception in one ends the run as a
            // failure.
            SampleReceived?.Invoke(sample);
        }

            
           
        #region ITask

        object ITask.Owner { get { return _port.Chip; } }

        string ITask.Name { get { return Name; } }

        bool ITask.IsService { get { return false; } }

        bool ITask.IsEnabled { get { return IsEnabled; } }

        bool ITask.IsRunning { get { return IsRunning; } }

        byte? ITask.Progress { get { return null; } }

        string ITask.ProgressDetails { get { return null; } }

        Action<ITask> ITask.OnProgressChanged { get; set; }

        void ITask.Stop()
        {
            Cancel();
        }

        #endregion

    }







    /// <summary>
    /// Holds session-specific properties of a counters monitor.
    /// </summary>
    public class CountersMonitorSession
    {

        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

        public CountersSample LastSample { get; set; }
        private Stopwatch _stopwatch = new Stopwatch();

        /// <summary>
        /// Milliseconds slept after each cycle, on top of the time the sample itself takes.
        /// </summary>
        private const int MonitoringInterval = 1000;

        /// <summary>
        /// Called to indicate beginning of monitoring cycle.
        /// Throws OperationCanceledException if cancelled.
        /// </summary>
        public void StartCycle()
        {
            Cancellation.Token.ThrowIfCancellationRequested();
            // Restarted every cycle but never read in the code shown.
            _stopwatch.Restart();
        }

        /// <summary>
        /// Called to wait the monitoring interval before the next monitoring cycle.
        /// </summary>
        public void EndCycle()
        {
            System.Threading.Thread.Sleep(MonitoringInterval);
            
        }
    }

    /// <summary>
    /// Represents a report which monitor can receive at each cycle.
    /// </summary> 
    public class CountersSample
    {


        public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();

        public CountersSample()
        {

        }

        public DateTime TimeStamp { get; set; }



        
    }

}
