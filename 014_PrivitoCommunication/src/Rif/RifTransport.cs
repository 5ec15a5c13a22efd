/*
 * Runs one background worker per port interface, and that worker does all reads and writes on the
 * port. Exchange wraps a payload in a Vcp message, places it in the single _current slot and
 * waits. The worker sends it, feeds received bytes to a RifParser and completes the exchange with
 * the first Vcp frame arriving after the send, or with an error or timeout. Log frames go into a
 * bounded list read by GetLogs. Pause parks the worker, and Unpause resumes it with a reset
 * parser.
 */
using Privito.Communication.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privito.Communication.Rif
{
    public class RifTransport : ITransport, IFirmwareLogsProvider
    {
        /// <summary>
        /// One transport per interface; GetOrCreate and Clear access this registry under its lock.
        /// </summary>
        private static Dictionary<IInterface, RifTransport> _instances = new Dictionary<IInterface, RifTransport>();

        private IInterface _port;

        private TransportContext _context = TransportContext.Create(null);

        private RifParser _parser = new RifParser();

        private Task _task;

        private bool _stopRequested = false;
        /// <summary>
        /// An int so Interlocked.CompareExchange can hand the pause request to the worker: Pause
        /// sets it from 0 to 1, the worker takes it from 1 back to 0.
        /// </summary>
        private int _pauseRequested = 0;
        private bool _paused = false;

        // Sync with Rif
        private AutoResetEvent _taskStarted = new AutoResetEvent(false);
        private AutoResetEvent _unpause = new AutoResetEvent(false);
        private AutoResetEvent _newrequest = new AutoResetEvent(false);

        public const int LogBufferLimit = 512;
        private LinkedList<FirmwareLogMessage> _logs = new LinkedList<FirmwareLogMessage>();

        private TransportExchange<RifMessage> _current = null;

        private RifTransport(IInterface port)
        {
            if (!CommunicationOptions.RifBackgroundThreadEnabled)
            {
                throw new InvalidOperationException("Can not create RifTransport instance when RifBackgroundThreadEnabled setting is set to false.");
            }

            _port = port;
            _task = Task.Run(() => RifWorker());
            // The constructor blocks until the worker has signalled that it is running.
            _taskStarted.WaitOne();
        }

        public string PortName => _port.Name;
        
        public PortName PortDefinition => _port.Definition;

        public ProtocolType Protocol => ProtocolType.Rif;

        public byte[] Exchange(byte[] payload, TransportContext context)
        {
            Unpause();

            _newrequest.Set();
            var request = new RifMessage(RifMessageType.Vcp, payload);
            var exchange = PendRequest(request, context);
            // With a ResponseTimeout of 2000 ms the caller waits up to 12000 ms before throwing.
            int transactionWaitTimeout = 10_000 + exchange.ResponseTimeout;

            if (!exchange.Completed.WaitOne(transactionWaitTimeout))
                throw new InvalidOperationException($"RifExchange was not completed within {transactionWaitTimeout} ms. Sending request: {exchange.RequestStopwatch.Elapsed.TotalMilliseconds} ms. Waiting response: {exchange.ResponseStopwatch.Elapsed.TotalMilliseconds} ms.");
            // Errors set by the worker, such as send or receive failures and RifTimeoutException,
            // are rethrown on the caller's thread.
            if (exchange.Error != null)
                throw exchange.Error;
            return exchange.Response.Payload;
        }

        public void Pause()
        {
            if (_task == null || _paused)
                return;
            // Polls every 10 ms until the worker has taken the request flag or reports itself
            // paused; returns at once when already paused or when no worker exists.
            Interlocked.CompareExchange(ref _pauseRequested, 1, 0);
            while (_pauseRequested == 1 && !_paused)
                Thread.Sleep(10);
        }

        public void Unpause()
        {
            if (_paused)
                _unpause.Set();
        }

        public void Stop()
        {
            // Releasing a paused worker first lets it reach the loop check and see the stop flag;
            // the wait gives up after 2000 ms and only logs.
            Unpause();
            _stopRequested = true;
            if (_task != null)
            {
                if (_task.Wait(2000) == false)
                    Logs.Get(PortName).Debug("Failed to stop RifTransport thread.");
            }
        }

        private TransportExchange<RifMessage> PendRequest(RifMessage request, TransportContext context)
        {
            var exchange = new TransportExchange<RifMessage>(request, CommunicationOptions.DeviceResponseTimeout, context);
            exchange.RequestStopwatch.Start();
            // Only one exchange may be pending: the atomic swap fails when _current is already
            // set, and the new request is rejected.
            if (Interlocked.CompareExchange(ref _current, exchange, null) != null)
            {
                throw new InvalidOperationException("Could not send new request while previous is being processed.");
            }

            return exchange;
        }

        private void FinishCurrent(Exception error)
        {
            // _current is cleared before Finish runs, so the slot is already free for the next
            // PendRequest.
            var exchange = _current;
            _current = null;
            exchange.Finish(error);
        }

        private void FinishCurrent(RifMessage response)
        {
            var exchange = _current;
            _current = null;
            exchange.Finish(response);
        }

        private void RifWorker()
        {
            _taskStarted.Set();
            while (!_stopRequested)
            {
                // Taking the pause flag parks the thread until Unpause; the parser is reset
                // afterwards so a partial frame from before the pause is not joined with bytes
                // arriving after it.
                if (Interlocked.CompareExchange(ref _pauseRequested, 0, 1) == 1)
                {
                    _paused = true;
                    _unpause.WaitOne();
                    _parser.Reset();
                    _paused = false;
                }

                // A running response stopwatch marks a request already sent, so each request is
                // sent once; a send failure fails the exchange and skips this pass's receive.
                if (_current != null && !_current.ResponseStopwatch.IsRunning)
                {
                    byte[] request = RifSerializer.Serialize(_current.Request);
                    try
                    {
                        _port.Send(request, _current.Context);
                        _current.RequestStopwatch.Stop();
                    }
                    catch (Exception ex)
                    {
                        FinishCurrent(new TransportFailedException("Error sending RIF request.", ex));
                        continue;
                    }
                    _current.ResponseStopwatch.Start();
                }

                byte[] buffer = Array.Empty<byte>();
                // Receives use the pending request's context or, when idle, the shared default
                // context refreshed with the port's communication options.
                TransportContext context = _current?.Context;
                if (context == null)
                {
                    _context.ApplyCommunicationOptions(PortDefinition);
                    context = _context;
                }
                try
                {
                    buffer = _port.Receive(context);
                }
                catch (Exception ex)
                {
                    if (_current != null)
                    {
                        FinishCurrent(new TransportFailedException("Error receiving RIF response.", ex));
                    }
                    else
                    {
                        Logs.Get(PortName).Debug("Error receiving RIF message.", ex);
                    }
                    continue;
                }

                // With no data and no pending request the thread waits up to 1 ms on _newrequest,
                // which Exchange sets to end that wait early.
                if (buffer.Length > 0)
                {
                    _parser.AppendBytes(buffer);
                }
                else if (_current == null)
                {
                    // Currently nothing to send or receive - suspend this thread
                    _newrequest.WaitOne(1);
                }

                // A Vcp frame completes the pending exchange only once its request has been sent;
                // otherwise it is logged and dropped. Log frames are stored and other types
                // ignored with a warning.
                foreach (RifMessage resptype in _parser.Parse())
                {
                    // Async request (broadcast) from RIF
                    if (resptype.Type == RifMessageType.Vcp)
                    {
                        // Response to request
                        if (_current != null && _current.ResponseStopwatch.IsRunning)
                        {
                            FinishCurrent(resptype);
                        }
                        else
                        {
                            Logs.Get(PortName).Debug("Received RIF response without request.");
                        }
                    }
                    // Logging messages
                    else if (resptype.Type == RifMessageType.Log)
                    {
                        // The lock keeps appends and trims from racing GetLogs reading the last
                        // node.
                        lock (_logs)
                        {
                            _logs.AddLast(new FirmwareLogMessage(resptype.Payload));

                            while (_logs.Count > LogBufferLimit)
                            {
                                _logs.RemoveFirst();
                            }
                        }
                    }
                    else
                    {
                        Logs.Get(PortName).Warn($"Received message with type {resptype.Type} was ignored");
                    }
                }

                // A response parsed in this pass has already cleared _current, so the timeout
                // check cannot fail an exchange that just completed.
                if (_current != null && _current.TimeoutExpired)
                {
                    FinishCurrent(new RifTimeoutException("No valid RIF response received within timeout", (int)_current.ResponseStopwatch.ElapsedMilliseconds));
                }
            }
        }

        #region IFirmwareLogsProvider members

        public DateTime GetLastTimestamp()
        {
            // Reading logs also resumes a paused worker; with no logs held, the current time is
            // returned.
            Unpause();
            return _logs.Last?.Value?.Timestamp ?? DateTime.Now;
        }

        public FirmwareLogMessage[] GetLogs(DateTime timestamp)
        {
            Unpause();
            List<FirmwareLogMessage> logs = new List<FirmwareLogMessage>();
            LinkedListNode<FirmwareLogMessage> current;
            // Only the last node is taken under the lock; the walk goes backwards collecting
            // entries newer than timestamp, then reverses them into arrival order, so logs at t1 <
            // t2 < t3 with argument t1 give t2, t3.
            lock (_logs)
            {
                current = _logs.Last;
            }
            while (current != null && current.Value.Timestamp > timestamp)
            {
                logs.Add(current.Value);
                current = current.Previous;
            }
            logs.Reverse();
            return logs.ToArray();
        }

        #endregion

        #region Static API

        public static RifTransport GetOrCreate(string name)
        {
            return GetOrCreate(Privito.Communication.PortName.Create(name));
        }

        public static RifTransport GetOrCreate(PortName name)
        {
            return GetOrCreate(InterfaceFactory.Instance.GetInterface(name));
        }

        public static RifTransport GetOrCreate(IInterface @interface)
        {
            lock (_instances)
            {
                // The first call for an interface creates the transport and starts its worker
                // while holding the lock; later calls return that same instance.
                if (!_instances.ContainsKey(@interface))
                {
                    RifTransport transport = new RifTransport(@interface);
                    _instances[@interface] = transport;
                }
                return _instances[@interface];
            }
        }

        /// <summary>
        /// Stops every worker and empties the registry, so a later GetOrCreate starts a fresh
        /// worker.
        /// </summary>
        public static void Clear()
        {
            lock (_instances)
            {
                foreach (var instance in _instances.Values)
                {
                    instance.Stop();
                }
                _instances.Clear();
            }
        }

        /// <summary>
        /// Returns false when no transport exists for the interface, without creating one.
        /// </summary>
        public static bool TryPause(IInterface @interface)
        {
            if (_instances.ContainsKey(@interface))
            {
                _instances[@interface].Pause();
                return true;
            }
            return false;
        }

        public static bool TryUnpause(IInterface @interface)
        {
            if (_instances.ContainsKey(@interface))
            {
                _instances[@interface].Unpause();
                return true;
            }
            return false;
        }

        #endregion
    }
}
