/*
 * Implements IServerClient over a TCP channel. Each typed request is serialized to JSON, wrapped
 * in a ServerCommandContainer and sent, and bytes are then read until the reply ends with the
 * end-of-message marker. Run parses and validates the reply, and Content turns its body into the
 * type each method expects, whether the parser left it typed or as a JToken. One lock covers each
 * send-and-receive pair as well as Close, and any failure during an exchange closes the channel.
 */
namespace Privito.Communication.Server.Tcp
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json.Linq;
    using Privito.Common;
    using Privito.Communication.Logger;
    using Privito.Communication.Server.Commands;

    /// <summary>
    /// Talks to a TordeNo server over TCP: each call sends one JSON command framed by "&lt;EOM&gt;"
    /// and waits for the one response frame.
    /// </summary>
    public class TcpServerClient : IServerClient
    {
        /// <summary>
        /// Time the server is given on top of the device response timeout.
        /// </summary>
        private const int ServerResponseMarginMs = 10_000;

        /// <summary>
        /// ReceiveFrame compares these raw UTF-8 bytes, so the end of a frame is found before any
        /// text is decoded.
        /// </summary>
        private static readonly byte[] EndOfMessage = Encoding.UTF8.GetBytes(ServerCommandContainer.END_OF_MESSAGE);

        /// <summary>
        /// Held for the whole send and receive, so each reply is read by the caller that sent the
        /// matching request.
        /// </summary>
        private readonly object _lock = new object();
        private readonly TcpServerChannel _channel;
        private Version _version;

        public TcpServerClient(ServerUri uri)
            : this(uri.Server)
        {
        }

        public TcpServerClient(ServerAddress address)
        {
            _channel = new TcpServerChannel(address);
        }

        /// <summary>
        /// The server's version, asked once with get-statistics.
        /// </summary>
        public Version Version
        {
            get
            {
                // If this request or the parse fails, _version stays null, so the next read asks
                // the server again.
                if (_version == null)
                {
                    var snapshot = Content<StatisticsSnapshot>(Run(new GetStatisticsRequest()));
                    _version = Version.Parse(snapshot.Version);
                }

                return _version;
            }
        }

        public PortInfo[] GetPorts(InterfaceType type)
        {
            // The interface's enum name goes under the TYPE key, e.g. "Uart".
            var request = PortsRequest.Create(new Dictionary<string, string> { [PortsRequest.TYPE] = type.ToString() });
            var response = new PortsResponse { Response = Content<PortsContent>(Run(request)) };
            return response.Get().ToArray();
        }

        /// <summary>
        /// Every kind of port a TordeNo server shares.
        /// </summary>
        public PortInfo[] GetAllPorts()
        {
            // Sends one request per listed type and concatenates the results in this order; an
            // exception on any type propagates, so no partial list is returned.
            return new[] { InterfaceType.Uart, InterfaceType.I2c, InterfaceType.Ethernet, InterfaceType.Acmp }
                .SelectMany(GetPorts)
                .ToArray();
        }

        public byte[] Exchange(int version, string port, string protocol, byte[] payload, int? expectedResponseLength, int? rate)
        {
            // Numbers travel as decimal strings and the payload as hex text produced by HexString.
            var request = new ExchangeRequest
            {
                Version = version.ToString(),
                Port = port,
                Protocol = protocol,
                Payload = HexString.ToHex(payload),
            };
            // Optional fields are assigned only when a value is given.
            if (expectedResponseLength.HasValue)
            {
                request.ExpectedResponseLength = expectedResponseLength.Value.ToString();
            }

            if (rate.HasValue)
            {
                request.Rate = rate.Value.ToString();
            }

            var response = new ExchangeResponse { Response = Content<Dictionary<string, string>>(Run(request)) };
            // The reply payload is hex text and is turned back into bytes here.
            return HexString.ToBytes(response.GetPayload());
        }

        public DateTime GetFwLogsLastTimestamp(string port)
        {
            var response = new FwLogsTimestampResponse { Response = Content<FwLogsTimestampContent>(Run(new FwLogsTimestampRequest { Port = port })) };
            return response.Get();
        }

        public FirmwareLogMessage[] GetFwLogs(string port, DateTime timestamp)
        {
            // The timestamp uses the same 8-byte DateTime.ToBinary form that prefixes a serialized
            // FirmwareLogMessage, written as hex.
            var request = new FwLogsRequest
            {
                Port = port,
                Timestamp = HexString.ToHex(FirmwareLogMessage.SerializeTimestamp(timestamp)),
            };
            var response = new FwLogsResponse { Response = Content<FwLogsContent>(Run(request)) };
            return response.Get();
        }

        public Dictionary<string, string> GetSettings()
        {
            // A null body gives an empty dictionary, so callers never receive null.
            return Content<Dictionary<string, string>>(Run(new GetConfigRequest())) ?? new Dictionary<string, string>();
        }

        public Dictionary<string, string> SetSettings(Dictionary<string, string> settings)
        {
            return Content<Dictionary<string, string>>(Run(new SetConfigRequest(settings))) ?? new Dictionary<string, string>();
        }

        public void Close()
        {
            lock (_lock)
            {
                _channel.Close();
            }
        }

        /// <summary>
        /// Sends the request and returns the validated response; a response with errors throws.
        /// </summary>
        private ServerCommandResponse Run(ServerCommandRequest request)
        {
            // The request JSON becomes the container's payload, and the reply container's payload
            // is parsed as a command response.
            var reply = RunCommand(new ServerCommandContainer(request.ToJson(withIndents: false)));
            var response = ServerCommandResponse.Parse(reply.Payload);
            response.Validate();
            return response;
        }

        /// <summary>
        /// Sends one framed command as it is and returns the server's framed reply unchecked.
        /// </summary>
        public ServerCommandContainer RunCommand(ServerCommandContainer command)
        {
            lock (_lock)
            {
                try
                {
                    // Sending and receiving both happen under the lock, so replies pair with
                    // requests in order.
                    _channel.Send(command.ToBytes());
                    return ServerCommandContainer.Parse(ReceiveFrame());
                }
                catch
                {
                    // A late reply must not be taken for the next request's, so the connection is
                    // dropped and opened again on the next send.
                    _channel.Close();
                    // Rethrows the original exception, with its stack trace, after the channel has
                    // been closed.
                    throw;
                }
            }
        }

        private string ReceiveFrame()
        {
            // The allowed wait is the device timeout plus 10 s, e.g. a 5000 ms device timeout
            // gives 15000 ms; the stopwatch is never reset when bytes arrive, so the limit applies
            // to the whole frame.
            var timeout = CommunicationOptions.DeviceResponseTimeout + ServerResponseMarginMs;
            var watch = Stopwatch.StartNew();
            var received = new List<byte>();
            var buffer = new byte[4096];
            // Only the tail of the received bytes is checked, so the marker must be the last bytes
            // read.
            while (!EndsWithEndOfMessage(received))
            {
                // Polls Available instead of blocking in Receive, so the timeout can be checked
                // between reads; the 1 ms sleep keeps the loop from spinning.
                if (_channel.Available > 0)
                {
                    var count = _channel.Receive(buffer);
                    // Keeps only the count bytes that this read filled.
                    received.AddRange(buffer.Take(count));
                }
                else if (watch.ElapsedMilliseconds > timeout)
                {
                    throw new TransportTimeoutException($"No response from server '{_channel.Address}'", (int)watch.ElapsedMilliseconds);
                }
                else
                {
                    Thread.Sleep(1);
                }
            }

            // Decoding runs once the whole frame has arrived, so a multi-byte UTF-8 character
            // split across two reads stays intact.
            return Encoding.UTF8.GetString(received.ToArray());
        }

        private static bool EndsWithEndOfMessage(List<byte> received)
        {
            // With N the marker length, the last N received bytes are compared to the marker;
            // fewer than N bytes can never match.
            if (received.Count < EndOfMessage.Length)
            {
                return false;
            }

            for (int i = 0; i < EndOfMessage.Length; i++)
            {
                if (received[received.Count - EndOfMessage.Length + i] != EndOfMessage[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The response body as the type the command carries; Parse leaves it as raw JSON.
        /// </summary>
        private static T Content<T>(ServerCommandResponse response)
            where T : class
        {
            // A null body is passed through so callers can substitute defaults, a body already of
            // type T is returned as it is, and a JToken is converted with ToObject.
            switch (response.Response)
            {
                case null:
                    return null;
                case T content:
                    return content;
                case JToken token:
                    return token.ToObject<T>();
                default:
                    // Any other body type means the response was parsed into a class other than
                    // the one this call expects.
                    throw new InvalidOperationException($"Unexpected response content {response.Response.GetType().Name} for '{response.Command}'.");
            }
        }
    }
}
