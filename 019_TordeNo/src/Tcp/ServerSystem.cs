/*
 * Owns the server's client list and drives request handling one pass at a time. AddConnection
 * queues new sockets. Each HandleConnections pass moves queued sockets into ActiveClients and
 * starts a background task for each idle client with pending data. It also probes quiet clients,
 * refreshes rates and drops dead clients, returning totals that the caller uses for pacing. A
 * request task reads up to the message terminator, passes the parsed command to CommandHandler and
 * sends the reply. InProcessing stays set while it runs, so passes leave that client alone. A
 * one-second timer computes CPU usage for GetSnapshot, and Shutdown closes the remaining sockets
 * and stops it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privito.Common.Threading;
using Privito.Communication.Server.Commands;
using TordeNo.Config;
using TordeNo.Core;
using TordeNo.Logging;

namespace TordeNo.Tcp
{
    public class ServerSystem : IServerSystem
    {
        private CommandHandler _commandHandler;
        private Process _process;

        private List<ClientContext> ActiveClients = new List<ClientContext>();
        private Queue<ClientContext> AcceptedConnections = new Queue<ClientContext>();

        /// <summary>
        /// Baselines of the current CPU interval: wall-clock start and process CPU time, plus the
        /// last computed percentage.
        /// </summary>
        private DateTime _checkCpuUsageStartTime;
        private TimeSpan _cpuUsageStart;
        private double _cpuUsage;

        private NonoverlayTimer _timer;
        private IConfigProvider _configProvider;

        public ServerSystem(IConfigProvider configProvider, IHost host)
        {
            _configProvider = configProvider;
            _commandHandler = new CommandHandler(this, _configProvider, host);
            _process = Process.GetCurrentProcess();
            _checkCpuUsageStartTime = DateTime.UtcNow;
            _cpuUsageStart = _process.TotalProcessorTime;

            // now we can wait 1000ms to update Cpu Usage
            _timer = new NonoverlayTimer(CalcCpuUsage, 1000);
            _timer.Start();
        }

        public void Shutdown()
        {
            // Closes clients one at a time from the front. A socket still judged alive is shut
            // down both ways before closing, and a failure is only logged, so the client is
            // removed either way.
            while (ActiveClients.Count > 0)
            {
                var client = ActiveClients.FirstOrDefault();
                if (client == null)
                {
                    continue;
                }

                var clientAddress = client.Address;

                try
                {
                    client.CheckConnection();
                    if (client.IsAlive)
                    {
                        client.Socket.Shutdown(SocketShutdown.Both);
                        client.Socket.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logs.Default.Debug($"Failed to close Connection - {ex.Message}");
                }

                ActiveClients.Remove(client);
                Logs.Default.Debug($"Connection '{clientAddress}' removed; Active Connections: {ActiveClients.Count}");
            }

            _timer.Stop();
        }

        public StatisticsSnapshot GetSnapshot()
        {
            var snapshot = new StatisticsSnapshot
            {
                Version = Bootstrapper.AppVersion,
                MemoryUsage = _process.WorkingSet64,
                CpuUsage = _cpuUsage,
                WorkTime = (int)(DateTime.Now - _process.StartTime).TotalSeconds
            };

            snapshot.Connections.AddRange(ActiveClients.Select(x => new ConnectionInfo
            {
                Address = x.Address,
                ConnectionTime = x.Statistics.ConnectionTime,
                RequestsPerSecond = x.Statistics.RequestsPerSecond
            }).ToArray());

            return snapshot;
        }

        private void CalcCpuUsage()
        {
            var now = DateTime.UtcNow;
            var endTime = _process.TotalProcessorTime;

            var cpuPeriodExecutionTimeMs = (endTime - _cpuUsageStart).TotalMilliseconds;
            var cpuPeriodMs = (now - _checkCpuUsageStartTime).TotalMilliseconds;
            // CPU time divided by wall time times core count gives a share of total capacity. For
            // example, 400 ms of CPU over 1000 ms on 4 cores gives 400 / 4000 = 0.1, stored as 10.
            var usage = cpuPeriodExecutionTimeMs / (Environment.ProcessorCount * cpuPeriodMs);

            _checkCpuUsageStartTime = now;
            _cpuUsageStart = endTime;
            _cpuUsage = Math.Round(usage * 100, 2);
        }

        public void AddConnection(Socket socket)
        {
            AcceptedConnections.Enqueue(new ClientContext(socket));
        }

        /// <summary>
        /// Alternative pass that finds readable sockets with Socket.Select instead of checking
        /// Available per client; every idle client due for a probe is probed, with or without data.
        /// </summary>
        public HandlingStatus HandleConnections_Test()
        {
            var status = new HandlingStatus();

            while (AcceptedConnections.Any())
            {
                var accepted = AcceptedConnections.Dequeue();
                ActiveClients.Add(accepted);
                Logs.Default.Debug($"Connection '{accepted.Address}' accepted; Active Connections: {ActiveClients.Count}");
            }

            List<Socket> clientsToSelect = new List<Socket>();

            foreach (var client in ActiveClients)
            {
                if (!client.InProcessing)
                {
                    clientsToSelect.Add(client.Socket);
                    if (client.ShouldBeChecked())
                    {
                        client.CheckConnection();
                    }
                }

                client.Statistics.RefreshRps();

                status.CountOfClients++;
                status.CommonRPS += client.Statistics.RequestsPerSecond;
            }

            if (clientsToSelect.Count > 0)
            {
                // Select waits up to 10 microseconds and trims the list to readable sockets. The
                // filter below then starts tasks only for idle clients left in it.
                Socket.Select(clientsToSelect, null, null, 10);

                foreach (var client in ActiveClients.Where(x => !x.InProcessing && clientsToSelect.Contains(x.Socket)))
                {
                    HandleClientAsync(client);
                }
            }
            else
            {
                // When no client is idle, a 1 ms sleep keeps the caller's loop from spinning.
                Thread.Sleep(1);
            }

            // clean-up unproductive connections
            while (ActiveClients.Any(x => !x.IsAlive))
            {
                var client = ActiveClients.FirstOrDefault(x => !x.IsAlive);
                if (client != null)
                {
                    ActiveClients.Remove(client);
                    Logs.Default.Debug($"Connection '{client.Address}' removed; Active Connections: {ActiveClients.Count}");
                }
            }

            return status;
        }

        public HandlingStatus HandleConnections()
        {
            var status = new HandlingStatus();

            while (AcceptedConnections.Any())
            {
                var accepted = AcceptedConnections.Dequeue();
                ActiveClients.Add(accepted);
                Logs.Default.Debug($"Connection '{accepted.Address}' accepted; Active Connections: {ActiveClients.Count}");
            }

            foreach (var client in ActiveClients)
            {
                // Busy clients are skipped for reading and probing, so a second task is not
                // started on a socket already being read.
                if (!client.InProcessing)
                {
                    // Waiting data is handled first; the probe runs only on quiet clients, at most
                    // every five seconds.
                    if (client.HasRequest)
                    {
                        HandleClientAsync(client);
                    }
                    else if (client.ShouldBeChecked())
                    {
                        client.CheckConnection();
                    }
                }

                // Rates refresh for every client, busy or not. The totals include clients that are
                // about to be removed below.
                client.Statistics.RefreshRps();

                status.CountOfClients++;
                status.CommonRPS += client.Statistics.RequestsPerSecond;
            }

            // Removal happens after the foreach, so the list is not modified while enumerated; it
            // repeats until no dead client is left.
            while (ActiveClients.Any(x => !x.IsAlive))
            {
                var client = ActiveClients.FirstOrDefault(x => !x.IsAlive);
                if (client != null)
                {
                    ActiveClients.Remove(client);
                    Logs.Default.Debug($"Connection '{client.Address}' removed; Active Connections: {ActiveClients.Count}");
                }
            }

            return status;
        }

        /// <summary>
        /// Marks the client busy and counts the request before the task starts, so the next pass
        /// already sees it in processing. Callers do not await the task, and errors are logged
        /// inside it.
        /// </summary>
        private Task HandleClientAsync(ClientContext client)
        {
            client.InProcessing = true;
            client.Statistics.AddRequest();

            return Task.Run(() =>
            {
                var requestProcessingTimer = new Stopwatch();
                try
                {
                    requestProcessingTimer.Start();

                    var receivedBuffer = new byte[1024];
                    var requestBuilder = new StringBuilder();

                    while (true)
                    {
                        // The timeout covers the whole request, not each read. For example, with a
                        // 5000 ms ClientRequestTimeout and 3200 ms already spent, the next Receive
                        // gets 1800 ms.
                        var remainingMs = _configProvider.Config.ClientRequestTimeout - requestProcessingTimer.ElapsedMilliseconds;
                        if (remainingMs <= 0)
                        {
                            requestProcessingTimer.Stop();

                            throw new Exception($"Timeout {requestProcessingTimer.ElapsedMilliseconds} ms reached while receiving request from {client.Address}");
                        }

                        client.Socket.ReceiveTimeout = (int)remainingMs;
                        var bytesReceived = client.Socket.Receive(receivedBuffer);
                        // Zero bytes means the peer closed, so the client is marked dead and
                        // removed on a later pass.
                        if (bytesReceived == 0)
                        {
                            client.IsAlive = false;
                            throw new Exception($"Connection '{client.Address}' closed while receiving request");
                        }

                        // Searches only the tail that could hold a terminator split across the
                        // previous and new chunks. With a 2-char terminator and 10 chars buffered,
                        // the search starts at index 9.
                        var searchFrom = Math.Max(0, requestBuilder.Length - ServerCommandContainer.END_OF_MESSAGE.Length + 1);
                        requestBuilder.Append(Encoding.UTF8.GetString(receivedBuffer, 0, bytesReceived));

                        if (requestBuilder.ToString(searchFrom, requestBuilder.Length - searchFrom).IndexOf(ServerCommandContainer.END_OF_MESSAGE) <= -1)
                        {
                            continue;
                        }

                        break;
                    }

                    var request = requestBuilder.ToString();

                    var requestContainer = ServerCommandContainer.Parse(request);

                    if (Logs.Default.IsTraceEnabled)
                    {
                        Logs.Default.Trace($"<<<< {requestContainer.Payload}");
                    }

                    var responseContainer = _commandHandler.HandleClient(client, requestContainer);

                    // The reply is sent on this task, before finally clears InProcessing.
                    client.Socket.Send(responseContainer.ToBytes());

                    if (Logs.Default.IsTraceEnabled)
                    {
                        Logs.Default.Trace($">>>> {responseContainer.Payload}");
                    }
                }
                catch (Exception ex)
                {
                    // Timeouts, closed connections and handler errors all end here. The client
                    // stays in the list unless IsAlive was cleared.
                    Logs.Default.Error($"Failed to handle request from '{client.Address}'", ex);
                }
                finally
                {
                    requestProcessingTimer.Stop();
                    // Clearing the flag in finally returns the client to the pass whatever the
                    // outcome.
                    client.InProcessing = false;
                    Logs.Default.Debug($"The Handling of '{client.Address}' finished. Processing time, ms: {requestProcessingTimer.ElapsedMilliseconds}");
                }
            });
        }
    }
}
