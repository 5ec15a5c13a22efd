/*
 * Runs one request/response channel per A-PHY port on a background worker and buffers the
 * unsolicited events arriving on it. Exchange puts its request in the single _current slot through
 * PendRequest and blocks; the worker sends it, polls the port, returns a command-type reply
 * through FinishCurrent, and files event-type messages into a bounded buffer and any registered
 * awaiters. Instances come from the static GetOrCreate registry, one per port, and exist only once
 * their worker runs. Stop and Clear set the stop flag and give each worker up to two seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Privito.Common;
using Privito.Common.Logging;
using Privito.Communication.APhy;
using Privito.Communication.Rif;

namespace Privito.Communication.APhyApp
{
    public class APhyAppTransport : ITransport, IAPhyAppEventProvider
    {
        /// <summary>
        /// After each event is added the oldest are dropped while the count exceeds this, so the
        /// buffer holds at most 512 and the 513th event evicts the first.
        /// </summary>
        public const int EventBufferLimit = 512;

        /// <summary>
        /// Set by the worker as its first step; the constructor waits on it so the loop is running
        /// before the instance is handed out.
        /// </summary>
        private AutoResetEvent _started = new(false);
        /// <summary>
        /// Shortens the idle worker's 1 ms wait when a request comes in.
        /// </summary>
        private AutoResetEvent _newrequest = new(false);

        private IInterface _port;
        private Task _task;
        /// <summary>
        /// Read by the worker on every pass; once true the loop ends and Exchange refuses new work.
        /// Nothing shown sets it back.
        /// </summary>
        private bool _stopRequested;

        /// <summary>
        /// The one exchange in flight. PendRequest fills it under _pendLock; the worker sends it
        /// and empties it through FinishCurrent, which is what lets the next caller in.
        /// </summary>
        private TransportExchange<APhyAppMessage> _current;
        private readonly object _pendLock = new object();
        private TransportContext _defaultContext = TransportContext.Create(null);

        private LinkedList<APhyAppEventMessage> _events = new();
        /// <summary>
        /// Weak references, so an awaiter its caller no longer holds can be collected; the worker
        /// removes such entries the next time it walks the list.
        /// </summary>
        private LinkedList<WeakReference<APhyEventAwaiter>> _awaiters = new();

        /// <summary>
        /// One transport per port, guarded by locking the dictionary itself.
        /// </summary>
        private static Dictionary<string, APhyAppTransport> _instances = new();

        private APhyAppTransport(IInterface port)
        {
            _port = port;
            _task = Task.Run(APhyWorker);
            _started.WaitOne(); // wait until task is started
        }

        public ProtocolType Protocol => ProtocolType.APhyApp;

        public string PortName => _port.Name;

        public PortName PortDefinition => _port.Definition;

        /// <summary>
        /// Sends one command and blocks until its response arrives. Only one exchange can run at a
        /// time; a concurrent call waits in PendRequest up to one response timeout, then throws.
        /// </summary>
        public byte[] Exchange(byte[] payload, TransportContext context)
        {
            if (_stopRequested) throw new InvalidOperationException($"Can not run exchange since APhyAppTransport is stopping or stopped.");
            // Only wakes the worker early; the request itself is placed later by PendRequest.
            _newrequest.Set(); // signal new request
            APhyAppId? app;
            app = context.Options.APhy.App;
            if (!app.HasValue) throw new Exception($"Can not run exchange since TransportContext.Options.APhy.App is not set.");
            var id = app.GetValueOrDefault();
            var request = APhyAppMessage.CreateCommandRequest(context.Options.APhy.Device, context.Options.APhy.SeqNum, context.Options.APhy.Command, payload);
            LogRequest(id, request);
            // Registered before the request is pended, so an event arriving while the exchange
            // runs, even before its response, is already offered to the awaiter.
            if (context.Options.APhy.EventAwaiter != null) lock (_awaiters) _awaiters.AddLast(new WeakReference<APhyEventAwaiter>(context.Options.APhy.EventAwaiter));
            var pending = PendRequest(request, context);
            // Ten seconds on top of the response timeout, giving the worker's own timeout check
            // time to finish the exchange first; with a 500 ms timeout the caller waits up to
            // 10,500 ms.
            var timeout = pending.ResponseTimeout + 10000;
            if (!pending.Completed.WaitOne(timeout))
                throw new InvalidOperationException($"APhyAppExchange was not completed within {timeout} ms. Sending request: {pending.RequestStopwatch.Elapsed.TotalMilliseconds} ms. Waiting response: {pending.ResponseStopwatch.Elapsed.TotalMilliseconds} ms.");
            if (pending.Error != null)
                throw pending.Error;
            LogResponse(id, pending.Response);
            // With PassThrough the payload is returned whatever the header status; otherwise any
            // status but HOST_STATUS_SUCCESS raises APhyAppNegativeResponseException.
            if (!context.Options.APhy.PassThrough)
                if (pending.Response.Header.Status != HostStatusEnum.HOST_STATUS_SUCCESS)
                    throw new APhyAppNegativeResponseException(pending.Response.Header.Status);
            return pending.Response.Payload;
        }

        public void Stop()
        {
            _stopRequested = true;
            // Waits at most 2000 ms for the worker to leave its loop and only logs if it has not;
            // the port is not closed here.
            if (_task != null && !_task.Wait(2000))
                Logs.Get(((ITransport)this).PortName).Debug(format => format($"Failed to stop {nameof(APhyAppTransport)} {{0}} thread.", ((ITransport)this).PortName));
        }

        private TransportExchange<APhyAppMessage> PendRequest(APhyAppMessage request, TransportContext context)
        {
            // Callers on other threads (discovery, the port's sync and event jobs) wait their turn,
            // up to one response timeout.
            lock (_pendLock)
            {
                // SpinUntil returns after the timeout even if the slot is still taken, so the slot
                // is checked again below.
                SpinWait.SpinUntil(() => _current == null, CommunicationOptions.APhyAppResponseTimeout);
                if (_current == null)
                {
                    _current = new TransportExchange<APhyAppMessage>(request, CommunicationOptions.APhyAppResponseTimeout, context);
                    // Timing starts here, so the request time includes the wait until the worker
                    // actually sends it.
                    _current.RequestStopwatch.Start();
                    return _current;
                }
                else throw new InvalidOperationException($"Could not send new request while previous is being processed.");
            }
        }

        /// <summary>
        /// _current is cleared before Finish wakes the caller, so a caller that pends another
        /// request at once finds the slot free.
        /// </summary>
        private void FinishCurrent(Exception error)
        {
            var current = _current;
            _current = null;
            current.Finish(error);
        }

        private void FinishCurrent(APhyAppMessage response)
        {
            var current = _current;
            _current = null;
            current.Finish(response);
        }

        private void LogRequest(APhyAppId app, APhyAppMessage request)
        {
            if (CommunicationOptions.APhyAppLoggingEnabled)
            {
                var msg = new APhyAppRequestLogMessage(app, request);
                Logs.Get(((ITransport)this).PortName).Info(msg);
            }
        }

        private void LogResponse(APhyAppId app, APhyAppMessage response)
        {
            if (CommunicationOptions.APhyAppLoggingEnabled)
            {
                var msg = new APhyAppResponseLogMessage(app, response);
                Logs.Get(((ITransport)this).PortName).Info(msg);
            }
        }

        private void LogEvent(APhyAppId app, APhyAppMessage @event)
        {
            if (CommunicationOptions.APhyAppLoggingEnabled)
            {
                var msg = new APhyAppEventLogMessage(app, @event);
                Logs.Get(((ITransport)this).PortName).Info(msg);
            }
        }

        private void APhyWorker()
        {
            _started.Set();
            var parser = new RifParser();
            while (!_stopRequested)
            {
                // A running response stopwatch marks the request as already sent, so each request
                // goes out once.
                if (_current != null && !_current.ResponseStopwatch.IsRunning) // start track respons time
                {
                    try
                    {
                        _port.Send(_current.Request.Bytes, _current.Context);
                        _current.RequestStopwatch.Stop();
                    }
                    catch (Exception e)
                    {
                        // unhandled exception which can not be recovered...
                        FinishCurrent(new TransportFailedException("Error sending APHY request.", e));
                        continue;
                    }
                    _current.ResponseStopwatch.Start(); // start tracking response time
                }

                // clear old app id since it can not be anymore valid
                var data = Array.Empty<byte>();
                _defaultContext.Options.APhy.App = null;
                // With an exchange pending the receive uses its context, otherwise the default
                // one; App is read back from the same context once data arrives.
                var stickycontext = (_current == null) ? _defaultContext : _current.Context;
                try
                {
                    // receive data from bus
                    data = _port.Receive(stickycontext);
                }
                catch (Exception e)
                {
                    if (_current != null) FinishCurrent(new TransportFailedException("Error receiving APHY response.", e));
                    else Logs.Get(((ITransport)this).PortName).Debug("Error receiving APHY message.", e);
                    continue;
                }
                if (data.Length != 0) // handle received packet
                {
                    var notnullapp = stickycontext.Options.APhy.App;
                    if (!notnullapp.HasValue) throw new Exception("Can not handle received data since TransportContext.Options.APhy.App was not set.");
                    var app = notnullapp.GetValueOrDefault();
                    if (APhyAppMessage.TryParse(data, out APhyAppMessage message))
                    {
                        if (message.Header.Type == AppMsgTypeEnum.APP_MSG_COMMAND)
                        {
                            // A reply completes the exchange only after its request has gone out;
                            // one arriving with no sent request is logged and dropped.
                            if (_current != null && _current.ResponseStopwatch.IsRunning) FinishCurrent(message);
                            else Logs.Get(((ITransport)this).PortName).Warn($"Received APHY response without request: {HexString.ToHex(message.Bytes)}.");
                        }
                        else if (message.Header.Type == AppMsgTypeEnum.APP_MSG_EVENT)
                        {
                            LogEvent(app, message);
                            lock (_events)
                            {
                                // The event is tagged with the Process of the app id taken from
                                // the receive context.
                                _events.AddLast(new APhyAppEventMessage(app.Process, message));
                                while (_events.Count > EventBufferLimit)
                                    _events.RemoveFirst();
                            }
                            // The worker walks the awaiter list under its lock, which Exchange
                            // takes to append; the next node is read first so that removing the
                            // current node does not end the walk.
                            lock (_awaiters)
                            {
                                var awaiter = _awaiters.First;
                                while (awaiter != null)
                                {
                                    var nextAwaiter = awaiter.Next;
                                    if (awaiter.Value.TryGetTarget(out var target))
                                    {
                                        // A null Filter yields null, which is not true, so such an
                                        // awaiter collects every event in AllEvents and is never
                                        // completed here.
                                        if (target.Filter?.Invoke(message) == true)
                                        {
                                            // A match completes the awaiter once: it leaves the
                                            // list, gets the event and has Done signalled.
                                            _awaiters.Remove(awaiter);
                                            target.Event = message;
                                            target.Done.Set();
                                        }
                                        else
                                        {
                                            target.AllEvents.Add(message);
                                        }
                                    }
                                    else
                                    {
                                        _awaiters.Remove(awaiter);
                                    }
                                    awaiter = nextAwaiter;
                                }
                            }
                        }
                        else
                        {
                            Logs.Get(((ITransport)this).PortName).Warn($"APHY message with type {message.Header.Type} was ignored: {HexString.ToHex(message.Bytes)}.");
                        }
                    }
                    else
                    {
                        Logs.Get(((ITransport)this).PortName).Warn($"Received data is not APHY message: {HexString.ToHex(data)}.");
                    }
                }
                else // wait new request
                {
                    // Only an idle worker that received nothing waits; after data, or while an
                    // exchange is pending, it polls again at once.
                    if (_current == null) _newrequest.WaitOne(1);
                }
                // Checked after sending and receiving on every pass, so a reply received in the
                // same pass completes the exchange before the timeout can.
                if (_current != null && _current.TimeoutExpired) // if request timeouts
                {
                    // if timeout is expired then stop response time tracking
                    FinishCurrent(new TransportTimeoutException($"No valid APHY response received within timeout", (int)_current.ResponseStopwatch.ElapsedMilliseconds));
                }
            }
        }

        public DateTime GetLastTimestamp()
        {
            // With no buffered events this returns the current time; reading the tail takes no
            // lock.
            return _events.Last?.Value?.Timestamp ?? DateTime.Now;
        }

        /// <summary>
        /// Returns buffered events strictly newer than timestamp, oldest first. The walk back from
        /// the tail runs under the lock, since the worker drops the oldest nodes as it adds events.
        /// </summary>
        public APhyAppEventMessage[] GetEvents(DateTime timestamp)
        {
            var events = new List<APhyAppEventMessage>();
            LinkedListNode<APhyAppEventMessage> newest;
            lock (_events)
            {
                newest = _events.Last;
                // The walk stops at the first event that is not newer, so it relies on arrival
                // order; with stored times 1, 2, 3 and timestamp 1 it collects 3 and 2, and
                // Reverse gives 2, 3.
                while (newest != null && newest.Value.Timestamp > timestamp)
                {
                    events.Add(newest.Value);
                    newest = newest.Previous;
                }
            }
            events.Reverse();
            return events.ToArray();
        }

        public static APhyAppTransport GetOrCreate(IInterface @interface)
        {
            // Only the interface's Definition is used: an existing transport for that port is
            // returned, otherwise one is built on the interface the factory gives for that name.
            return GetOrCreate(@interface.Definition);
        }

        public static APhyAppTransport GetOrCreate(PortName port)
        {
            lock (_instances)
            {
                if (!_instances.ContainsKey(port))
                {
                    // Built under the registry lock, and the constructor blocks until its worker
                    // starts, so concurrent callers for any port wait meanwhile.
                    var @interface = InterfaceFactory.Instance.GetInterface(port);
                    _instances[port] = new APhyAppTransport(@interface);
                }
                return _instances[port];
            }
        }

        public static void Clear()
        {
            lock (_instances)
            {
                foreach (var transport in _instances.Values)
                {
                    // Each Stop can take up to 2000 ms, all while the registry lock is held.
                    transport.Stop();
                }
                // With the registry empty, the next GetOrCreate for a port builds a fresh
                // transport and worker.
                _instances.Clear();
            }
        }
    }
}
