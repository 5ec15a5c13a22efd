/*
 * Runs a background polling loop for one port that pulls event messages from the transport and
 * passes them to two places. One is the EventsAll blocking collection, which receives each message
 * immediately. The other is a per-session batch that is published through the event aggregator at
 * most about every 100 ms. Start launches the worker and blocks until the session exists, so
 * Cancel can then reach its token. When the worker ends by cancellation, failure or completion, a
 * continuation closes EventsAll, drops the session and releases the running guard so Start can run
 * again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privito.Common.PubSubEvents;
using Privito.Common.Threading;
using Privito.Communication;

namespace ValUE.Business
{
    public class APhyEventManager : ITask
    {
        public APhyEventManager(Port port)
        {
            Port = port;
        }

        public Port Port { get; }

        public bool IsRunning => _runningGuard.IsLocked;

        private APhyEventManagerSession _session = null;
        private readonly ThreadSafeGuard _runningGuard = new ThreadSafeGuard();
        private AutoResetEvent _started = new AutoResetEvent(false);

        /// <summary>
        /// Unbounded and shared between the worker and its consumers. A consumer that holds the
        /// previous collection after a restart keeps seeing that collection as completed.
        /// </summary>
        public BlockingCollection<Privito.Communication.APhyApp.APhyAppEventMessage> EventsAll { get; private set; } = new BlockingCollection<Privito.Communication.APhyApp.APhyAppEventMessage>();

        public void Start()
        {
            // A second Start while the worker is running fails to take the lock and returns
            // without doing anything.
            if (_runningGuard.TryLock())
            {
                _started.Reset();
                if (EventsAll.IsAddingCompleted)
                {
                    EventsAll = new BlockingCollection<Privito.Communication.APhyApp.APhyAppEventMessage>();
                }
                Task
                    .Run(() =>
                    {
                        
                        _session = new APhyEventManagerSession(Port);
                        this.LogStarted();
                        // Signals only after _session is assigned, which is what the WaitOne in
                        // Start waits for.
                        _started.Set();
                        
                        try
                        {
                            Run();
                        }
                        catch (OperationCanceledException)
                        {
                            this.LogStopped();
                            return;
                        }
                        catch (Exception e)
                        {
                            this.LogFailed(e);
                            return;
                        }

                        this.LogCompleted();
                    })
                    .ContinueWith(task =>
                    {
                        // EventsAll is completed when the worker ends; the next Start replaces it
                        // with a new collection.
                        EventsAll.CompleteAdding();
                        // Cleared after CompleteAdding so that a Cancel issued after this point
                        // has no session to act on.
                        _session = null;
                        _runningGuard.Unlock();
                        ((ITask)this).OnProgressChanged?.Invoke(this);
                    });
                
                // Blocks the caller until the worker task has built its session and logged the
                // start.
                _started.WaitOne();
            }
        }

        private void Run()
        {
            var api = Privito.Communication.APhyApp.APhyAppTransport.GetOrCreate(Port.Interface);
            // Polling resumes from the transport's latest timestamp, so events already stored
            // before Start are not delivered again.
            var timestamp = api.GetLastTimestamp();
            
            while (true)
            {
                _session.Cancellation.Token.ThrowIfCancellationRequested();
                
                var events = api.GetEvents(timestamp);
                
                if (events.Length > 0)
                {
                    foreach (var ev in events)
                    {
                        _session.Events.Add(ev);
                        EventsAll.Add(ev);
                    }
                    // Moves the poll position to the timestamp of the last message in this batch,
                    // which relies on the transport returning messages in time order.
                    timestamp = events.Last().Timestamp;
                }

                var ts = _session.Timer.ElapsedMilliseconds;
                
                // LastNotified starts at 0, so the first publish happens only after the stopwatch
                // passes 100 ms. Events that arrive within the window stay in the session list,
                // and the whole list is published as one array and then cleared.
                if ((ts - _session.LastNotified > 100) && (_session.Events.Count > 0))
                {
                    var msg = new APhyEventManagerEventsReceivedEvent(Port, _session.Events.ToArray());
                    this.LogAction($"publishing {msg.Events.Length} event(s)");
                    EventAggregator.Publish(msg);
                    ((ITask)this).OnProgressChanged?.Invoke(this);
                    _session.Events.Clear();
                    _session.LastNotified = ts;
                }
                else if (events.Length == 0)
                {
                    // The 10 ms sleep happens only when nothing was received and nothing was
                    // published, so a steady stream of events is read without pausing.
                    Thread.Sleep(10);
                }
            }
        }

        public void Cancel()
        {
            // A no-op before the session exists or after the continuation has cleared it.
            _session?.Cancellation?.Cancel();
        }


        public static bool IsSupported(Port port)
        {
            return port.Type.IsAPhyApp();
        }

        object ITask.Owner => Port;
        string ITask.Name => "Event Manager";
        bool ITask.IsService => true;
        bool ITask.IsEnabled => true;
        bool ITask.IsRunning => IsRunning;
        byte? ITask.Progress => null;
        string ITask.ProgressDetails => string.Empty;
        Action<ITask> ITask.OnProgressChanged { get; set; }

        void ITask.Stop()
        {
            Cancel();
        }
    }

    public class APhyEventManagerEventsReceivedEvent
    {
        public APhyEventManagerEventsReceivedEvent(Port port, Privito.Communication.APhyApp.APhyAppEventMessage[] events)
        {
            Port = port;
            Events = events;
        }

        public Port Port { get; }
        public Privito.Communication.APhyApp.APhyAppEventMessage[] Events { get; }
    }


    public class APhyEventManagerSession
    {
        public APhyEventManagerSession(Port port)
        {
            Port = port;
        }

        public Port Port { get; }
        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();
        public Stopwatch Timer { get; } = Stopwatch.StartNew();
        public long LastNotified { get; set; }
        /// <summary>
        /// Batch of events waiting for the next throttled publish. Only the worker thread touches
        /// it.
        /// </summary>
        public List<Privito.Communication.APhyApp.APhyAppEventMessage> Events { get; } = new List<Privito.Communication.APhyApp.APhyAppEventMessage>();
    }
}
