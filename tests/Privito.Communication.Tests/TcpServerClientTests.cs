/*
 * Plays a TCP server with a listener that reads request frames ending in the end-of-message
 * marker, parses each as a command, and replies through a handler. The tests check how the client
 * sends ports, exchange and statistics commands and reads the replies, and that an error in a
 * reply becomes an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Privito.Common;
using Privito.Communication.Server;
using Privito.Communication.Server.Commands;
using Privito.Communication.Server.Tcp;

namespace Privito.Communication.Tests;

/// <summary>
/// The server end is played by the test with the same command classes TordeNo answers with.
/// </summary>
public class TcpServerClientTests
{
    [Fact]
    public void CommandsTravelAsJsonFramesAndRepliesAreRead()
    {
        // Requests are recorded in arrival order, so GetPorts is index 0 and Exchange is index 1.
        var requests = new List<ServerCommandRequest>();
        using var server = new FakeServer(request =>
        {
            requests.Add(request);
            switch (request)
            {
                case UartPortsRequest _:
                    return new PortsResponse { Names = new[] { "COM3" }, Descriptions = new[] { new PortDescription { Name = "COM3", Description = "chip" } } };
                case ExchangeRequest exchange:
                    var response = new ExchangeResponse();
                    // Replies with the payload bytes reversed: 010203 comes back as 030201.
                    response.SetPayload(HexString.ToHex(HexString.ToBytes(exchange.Payload).Reverse().ToArray()));
                    return response;
                case GetStatisticsRequest _:
                    var statistics = new GetStatisticsResponse();
                    // SupportsHif1PassThrough below is answered from this statistics snapshot.
                    statistics.SetSnapshot(new StatisticsSnapshot { Version = "2.23.0" });
                    return statistics;
                default:
                    throw new InvalidOperationException("unexpected " + request.Command);
            }
        });
        var client = new TcpServerClient(new ServerUri($"tcp://127.0.0.1:{server.Port}"));
        try
        {
            var port = Assert.Single(client.GetPorts(InterfaceType.Uart));
            // Exchange is given an index, port, protocol, payload, expected length 5 and a null
            // rate.
            var reply = client.Exchange(1, "COM3", "vcp", new byte[] { 1, 2, 3 }, 5, null);

            Assert.Equal("COM3", port.Name);
            Assert.Equal("chip", port.Description);
            Assert.Equal(new byte[] { 3, 2, 1 }, reply);
            Assert.True(client.SupportsHif1PassThrough());

            var exchange = Assert.IsType<ExchangeRequest>(requests[1]);
            // On the wire the payload is hex text and the expected length is the string "5".
            Assert.Equal(("COM3", "vcp", "010203", "5", null), (exchange.Port, exchange.Protocol, exchange.Payload, exchange.ExpectedResponseLength, exchange.Rate));
        }
        finally
        {
            client.Close();
        }
    }

    [Fact]
    public void ErrorsInTheReplyAreThrown()
    {
        using var server = new FakeServer(request =>
        {
            // Every request gets a response that carries only an error.
            var response = new ServerCommandResponse(request.Command);
            response.AddError("Port COM9 not found");
            return response;
        });
        var client = new TcpServerClient(new ServerUri($"tcp://127.0.0.1:{server.Port}"));
        try
        {
            var error = Assert.ThrowsAny<Exception>(() => client.GetFwLogsLastTimestamp("COM9"));
            // The error text from the reply reaches the exception message.
            Assert.Contains("Port COM9 not found", error.Message);
        }
        finally
        {
            client.Close();
        }
    }

    /// <summary>
    /// Answers each "&lt;EOM&gt;"-framed request of one connection.
    /// </summary>
    private sealed class FakeServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which Port reads back once the listener is started.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public FakeServer(Func<ServerCommandRequest, ServerCommandResponse> handle)
        {
            _listener.Start();
            Task.Run(() =>
            {
                // Only the first connection is accepted.
                using var socket = _listener.AcceptSocket();
                var text = new StringBuilder();
                var buffer = new byte[1024];
                int count;
                // Runs until the client closes the connection and Receive returns 0.
                while ((count = socket.Receive(buffer)) > 0)
                {
                    text.Append(Encoding.UTF8.GetString(buffer, 0, count));
                    var all = text.ToString();
                    var end = all.IndexOf(ServerCommandContainer.END_OF_MESSAGE, StringComparison.Ordinal);
                    // No full message yet; keep receiving.
                    if (end < 0)
                        continue;
                    // Drops the consumed message and its marker from the buffer.
                    text.Remove(0, end + ServerCommandContainer.END_OF_MESSAGE.Length);
                    var request = ServerCommandRequest.Parse(ServerCommandContainer.Parse(all).Payload);
                    // Each reply is sent as compact JSON wrapped in a container frame.
                    socket.Send(new ServerCommandContainer(handle(request).ToJson(withIndents: false)).ToBytes());
                }
            });
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Stopping the listener does not wait for the background task.
        /// </summary>
        public void Dispose() => _listener.Stop();
    }
}
