/*
 * Implements IServerClient over a gRPC channel opened for the server part of the URI. Each call
 * builds a protobuf request, makes a blocking call on the generated client and converts the reply
 * to the shared types: port lists become PortInfo arrays, payloads become byte arrays and settings
 * maps become dictionaries. Version and GetSettings both read GetConfig.
 */
namespace Privito.Communication.Server.Grpc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Google.Protobuf;
    using global::Grpc.Net.Client;
    using Privito.Communication.Logger;

    /// <summary>
    /// Talks to a TordeNo server over gRPC (https). The service has no firmware log calls, so
    /// those are refused.
    /// </summary>
    public class GrpcServerClient : IServerClient
    {
        private readonly GrpcChannel _channel;
        private readonly TordeNoGrpc.TordeNoGrpcClient _client;
        /// <summary>
        /// Cached server version; stays null until Version is first read.
        /// </summary>
        private Version _version;

        public GrpcServerClient(ServerUri uri)
        {
            _channel = GrpcChannel.ForAddress(uri.Server.ToString());
            _client = new TordeNoGrpc.TordeNoGrpcClient(_channel);
        }

        /// <summary>
        /// The version the server reports with its configuration, asked once.
        /// </summary>
        public Version Version => _version ?? (_version = Version.Parse(_client.GetConfig(new GetConfig_Request()).Version));

        public PortInfo[] GetPorts(InterfaceType type)
        {
            // The interface type is sent as its enum name, e.g. "Uart".
            return GetPorts(type.ToString());
        }

        public PortInfo[] GetAllPorts()
        {
            // Sends an empty type string instead of looping over interface types.
            return GetPorts(string.Empty);
        }

        public byte[] Exchange(int version, string port, string protocol, byte[] payload, int? expectedResponseLength, int? rate)
        {
            var request = new Exchange_Request
            {
                Version = version,
                Port = port,
                Protocol = protocol,
                Payload = ByteString.CopyFrom(payload),
            };
            // Erl and Rate are assigned only when a value is given; otherwise they keep the
            // request's defaults.
            if (expectedResponseLength.HasValue)
            {
                request.Erl = expectedResponseLength.Value;
            }

            if (rate.HasValue)
            {
                request.Rate = rate.Value;
            }

            // ByteString.CopyFrom copies the caller's payload, and ToByteArray returns a new array
            // for the reply.
            return _client.Exchange(request).Payload.ToByteArray();
        }

        public DateTime GetFwLogsLastTimestamp(string port)
        {
            throw new NotSupportedException("Firmware logs are not served over gRPC; use a tcp:// server address.");
        }

        public FirmwareLogMessage[] GetFwLogs(string port, DateTime timestamp)
        {
            throw new NotSupportedException("Firmware logs are not served over gRPC; use a tcp:// server address.");
        }

        public Dictionary<string, string> GetSettings()
        {
            return _client.GetConfig(new GetConfig_Request()).Settings.ToDictionary(x => x.Key, x => x.Value);
        }

        public Dictionary<string, string> SetSettings(Dictionary<string, string> settings)
        {
            var request = new SetConfig_Request();
            // Copies every dictionary entry into the request's map; the method returns the
            // settings map from the reply, not the input.
            request.Settings.Add(settings);
            return _client.SetConfig(request).Settings.ToDictionary(x => x.Key, x => x.Value);
        }

        public void Close()
        {
            _channel.Dispose();
        }

        private PortInfo[] GetPorts(string type)
        {
            return _client.GetPorts(new GetPorts_Request { Type = type }).Ports
                .Select(x => new PortInfo(x.Name, x.Description))
                .ToArray();
        }
    }
}
