/*
 * Runs the TCP listener and the request processing loop on one background task. TryStartListen
 * binds to the configured address and starts listening. Run then repeatedly begins an asynchronous
 * accept and runs ServerSystem handling passes while it waits. StopAndWaitForFinished cancels the
 * loop, which closes the listener and all clients, and waits a bounded time.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TordeNo.Config;
using TordeNo.Core;
using TordeNo.Logging;

namespace TordeNo.Tcp
{
    public class TcpServer : IServer
    {
        private IConfigProvider _configProvider;

        private ServerSystem _system;

        private Task _processingTask;
        private CancellationTokenSource _cancelSource;

        private const string _name = "TordeNo";
        private Socket _listener;

        private readonly int DEFAULT_WAIT_TIMEOUT;
        private readonly int IDLE_WAIT_TIMEOUT = 5;

        private int _waitTimeoutMs;

        /// <summary>
        /// Signalled by the accept callback. The loop waits on it with the current timeout, which
        /// also paces the handling passes.
        /// </summary>
        private ManualResetEvent _connectionAccepted = new ManualResetEvent(false);

        public TcpServer(IConfigProvider configProvider, IHost host)
        {
            _configProvider = configProvider;
            _waitTimeoutMs = IDLE_WAIT_TIMEOUT;

            _system = new ServerSystem(configProvider, host);
        }

        public bool TryStartListen()
        {
            try
            {
                // The host must parse as an IPv4 address, not a name; otherwise the error is
                // logged and false is returned.
                var ep = new IPEndPoint(IPAddress.Parse(_configProvider.ActiveServerAddress.Host), _configProvider.ActiveServerAddress.Port);

                _listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _listener.Bind(ep);
                _listener.Listen(_configProvider.Config.MaxPendingConnections);

                Logs.Default.Info($"{_name} listener started on {_configProvider.ActiveServerAddress}");
                Logs.Default.Info("TordeNo started. Press Ctrl+C to shut down.");

                return true;
            }
            catch (Exception ex)
            {
                Logs.Default.Error("Failed to start server listener", ex);
            }

            return false;
        }

        public void Run()
        {
            _cancelSource = new CancellationTokenSource();
            _processingTask = Task.Run(() =>
            {
                while (true)
                {
                    try
                    {
                        // Reset before BeginAccept so a signal from the previous accept does not
                        // count for this one.
                        _connectionAccepted.Reset();
                        var pendingResult = _listener.BeginAccept(AcceptConnectionCallback, _listener);

                        while (true)
                        {
                            // Checked once per wait, so a stop is noticed within one wait interval
                            // and one pass.
                            _cancelSource.Token.ThrowIfCancellationRequested();
                            if (_connectionAccepted.WaitOne(_waitTimeoutMs))
                            {
                                if (_listener == null)
                                {
                                    break;
                                }

                                // The accepted socket is queued, and a pass runs at once so it
                                // joins the active list without delay.
                                var client = _listener.EndAccept(pendingResult);
                                _system.AddConnection(client);

                                HandleConnections();
                                break;
                            }

                            // A timed-out wait still runs a pass, so clients are served while no
                            // connection arrives.
                            HandleConnections();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Cancellation is the only exit: it closes the listener and clients and
                        // ends the task. Any other error is logged, and a new accept starts.
                        if (ex is OperationCanceledException)
                        {
                            _listener?.Close();
                            _listener = null;
                            _system.Shutdown();

                            Logs.Default.Info($"TordeNo processing task finished...");
                            break;
                        }

                        Logs.Default.Info("TordeNo Failed to handle request", ex);
                    }
                }
            });
        }

        public void StopAndWaitForFinished()
        {
            var tasks = new Task[] { _processingTask };
            if (tasks.Any(x => x != null))
            {
                _cancelSource.Cancel();
                // The wait is bounded by the client request timeout plus the device response
                // timeout.
                if (!Task.WaitAll(tasks, _configProvider.Config.ClientRequestTimeout + _configProvider.Config.DeviceResponseTimeout))
                {
                    Logs.Default.Error("Failed to wait for stop TordeNo tasks");
                }
            }

            Logs.Default.Info("TordeNo finished");
        }

        private void HandleConnections()
        {
            var status = _system.HandleConnections();
            // An idle status selects the short idle wait; otherwise DEFAULT_WAIT_TIMEOUT is used.
            _waitTimeoutMs = status.IsIdle ? IDLE_WAIT_TIMEOUT : DEFAULT_WAIT_TIMEOUT;
        }

        private void AcceptConnectionCallback(IAsyncResult result)
        {
            // Only signals; EndAccept runs on the processing task, which takes the socket there.
            _connectionAccepted.Set();
        }
    }
}
