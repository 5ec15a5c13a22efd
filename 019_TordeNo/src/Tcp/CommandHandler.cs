/*
 * Turns each client request container into a response container for the TCP server. The payload is
 * parsed into a typed request, its command is looked up in a fixed table of handler methods, the
 * client IP is passed to the configured IPv4 access check, and the matching handler builds the
 * response. Most handlers wrap a command object over the shared host and convert hex-string fields
 * to bytes and back. The configuration handlers read from or override the shared provider.
 * Exceptions never leave HandleClient: they become an error response that is still serialized as
 * compact JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Logger;
using Privito.Communication.Server;
using Privito.Communication.Server.Commands;
using TordeNo.Config;
using TordeNo.Core;
using TordeNo.Commands;

namespace TordeNo.Tcp
{
    public class CommandHandler
    {
        /// <summary>
        /// Feeds the help text built in GetHelp and is independent of _handlers, so adding a
        /// command means updating both.
        /// </summary>
        public static List<Type> SupportedRequests { get; private set; } = new List<Type>()
        {
            typeof(HelpCommandRequest),
            typeof(ExchangeRequest),
            typeof(FwLogsTimestampRequest),
            typeof(FwLogsRequest),
            typeof(UartPortsRequest),
            typeof(I2cPortsRequest),
            typeof(EthernetPortsRequest),
            typeof(GetConfigRequest),
            typeof(SetConfigRequest),
            typeof(GetStatisticsRequest)
        };

        private IServerSystem _serverSystem;
        private IConfigProvider _configProvider;
        private IHost _host;

        /// <summary>
        /// Maps each parsed command to its handler method; a command missing here is rejected
        /// before the access check runs.
        /// </summary>
        private Dictionary<ServerCommand, Func<ClientContext, ServerCommandRequest, ServerCommandResponse>> _handlers;

        public CommandHandler(IServerSystem serverSystem, IConfigProvider configProvider, IHost host)
        {
            _serverSystem = serverSystem;
            _configProvider = configProvider;
            _host = host;

            _handlers = new Dictionary<ServerCommand, Func<ClientContext, ServerCommandRequest, ServerCommandResponse>>()
            {
                { ServerCommand.Ports, GetPortsInfo },
                { ServerCommand.Exchange, RunExchange },
                { ServerCommand.FwLogsLastTimestamp, GetFwLogsLastTimestamp },
                { ServerCommand.FwLogs, GetFwLogs },
                { ServerCommand.GetStatistics, GetStatistics },
                { ServerCommand.GetConfig, GetConfig },
                { ServerCommand.SetConfig, SetConfig },
                { ServerCommand.Help, GetHelp }
            };
        }

        public ServerCommandContainer HandleClient(ClientContext client, ServerCommandContainer requestContainer)
        {
            ServerCommandRequest request = null;
            ServerCommandResponse response = null;
            try
            {
                // Set request command by client
                request = ServerCommandRequest.Parse(requestContainer.Payload);
                // Validation
                if (!_handlers.ContainsKey(request.Command))
                {
                    throw new ArgumentException($"Handler could not found for command '{request.Command}'.");
                }
                // Sits between the lookup and the handler call, so its outcome decides whether the
                // handler runs.
                _configProvider.CheckIpv4Access(client.Ip); // Access validation by configuration
                // Run command handler
                response = _handlers[request.Command].Invoke(client, request);
            }
            catch (Exception e)
            {
                // A parsed request keeps its command so the client can match the reply; otherwise
                // RequestParseFailure is used and the raw payload is echoed ahead of the exception
                // message.
                if (request != null) // Request command has been parsed
                {
                    response = new ServerCommandResponse(request.Command);
                }
                else
                {
                    response = new ServerCommandResponse(ServerCommand.RequestParseFailure);
                    response.AddError($"Failed to parse request message - '{requestContainer.Payload}'");
                }
                response.AddError(e.Message);
            }

            // Written without indents, so each response is a single compact JSON string.
            return new ServerCommandContainer(response.ToJson(withIndents: false));
        }

        private ServerCommandResponse GetPortsInfo(ClientContext client, ServerCommandRequest request)
        {
            // Query ports
            PortsRequest portsRequest = request as PortsRequest;
            // Starts empty, but every case either assigns a result or throws, so an unknown
            // interface type never yields a port list.
            PortName[] ports = new PortName[0];
            switch (portsRequest.Type)
            {
                case InterfaceType.Uart:
                    UartPortsCommand uart = new UartPortsCommand(_host);
                    ports = uart.Execute();
                    break;
                case InterfaceType.I2c:
                    I2cPortsCommand i2c = new I2cPortsCommand(_host);
                    ports = i2c.Execute();
                    break;
                case InterfaceType.Ethernet:
                    EthernetPortsCommand eth = new EthernetPortsCommand(_host);
                    ports = eth.Execute();
                    break;
                case InterfaceType.Acmp:
                    AcmpPortsCommand acmp = new AcmpPortsCommand(_host);
                    ports = acmp.Execute();
                    break;
                default: throw new ArgumentException($"Not supported interface type - '{portsRequest.Type}'");
            }

            // Set query result
            string[] names = ports.Select(x => x.ToString()).ToArray();
            return new PortsResponse()
            {
                Names = names,
                Descriptions = _configProvider.Config.GetRelevantDescriptions(names).Select(x => new PortDescription()
                {
                    Name = x.Key,
                    Description = x.Value
                }).ToArray()
            };
        }

        private ServerCommandResponse RunExchange(ClientContext client, ServerCommandRequest request)
        {
            ExchangeRequest exchangeRequest = request as ExchangeRequest;

            // Run communication exchange
            byte[] exchangeResponse;
            ExchangeCommand command = new ExchangeCommand(_host);
            // Numeric fields arrive as strings: an unparsable Version becomes 0, while an
            // unparsable expected length or Rate becomes null, so Rate "400" gives 400 and Rate
            // "abc" gives null.
            ExchangeInfo info = new ExchangeInfo()
            {
                Version = Int32.TryParse(exchangeRequest.Version, out int version) ? version : 0,
                Port = exchangeRequest.Port,
                Protocol = exchangeRequest.Protocol,
                Payload = HexString.ToBytes(exchangeRequest.Payload),
                ExpectedResponseLength = Int32.TryParse(exchangeRequest.ExpectedResponseLength, out int expectedResponseLength) ? expectedResponseLength : default(int?),
                Rate = Int32.TryParse(exchangeRequest.Rate, out int rate) ? rate : default(int?)
            };
            exchangeResponse = command.Execute(info);

            // Set exchange response
            ExchangeResponse response = new ExchangeResponse();
            // The raw device bytes go back as a hex string, matching the hex payload the client
            // sent.
            response.SetPayload(HexString.ToHex(exchangeResponse));

            return response;
        }

        private ServerCommandResponse GetFwLogsLastTimestamp(ClientContext client, ServerCommandRequest request)
        {
            FwLogsTimestampRequest timestampRequest = request as FwLogsTimestampRequest;

            // Execute firmware logs
            FwLogsTimestampCommand command = new FwLogsTimestampCommand(_host);
            // The command reads the port's firmware log timestamp, which is then placed in the
            // response.
            DateTime timestamp = command.Execute(timestampRequest.Port);

            // Set fw logs response
            FwLogsTimestampResponse response = new FwLogsTimestampResponse();
            response.Set(timestamp);

            return response;
        }

        private ServerCommandResponse GetFwLogs(ClientContext client, ServerCommandRequest request)
        {
            FwLogsRequest fwLogsRequest = request as FwLogsRequest;

            // The client sends the timestamp as hex; it is decoded to bytes, then to a DateTime,
            // which is passed with the port to the log query.
            DateTime timestamp = FirmwareLogMessage.DeserializeTimestamp(HexString.ToBytes(fwLogsRequest.Timestamp));
            FwLogsCommand command = new FwLogsCommand(_host);
            FirmwareLogMessage[] logs = command.Execute(fwLogsRequest.Port, timestamp);

            // Set fw logs response
            FwLogsResponse response = new FwLogsResponse();
            response.Set(logs);

            return response;
        }

        private ServerCommandResponse GetStatistics(ClientContext client, ServerCommandRequest request)
        {
            GetStatisticsResponse response = new GetStatisticsResponse();
            // Reports a snapshot of the server system's state at the moment of the call.
            response.SetSnapshot(_serverSystem.GetSnapshot());
            return response;
        }

        private ServerCommandResponse GetConfig(ClientContext client, ServerCommandRequest request)
        {
            // The log-file key is written into the returned dictionary, replacing any entry with
            // that name, so clients see the resolved path.
            Dictionary<string, string> configParams = _configProvider.Config.Context.Get();
            // Append log file path
            configParams["log-file"] = _configProvider.Config.LogFilePath;
            return new GetConfigResponse()
            {
                Config = configParams
            };
        }

        private ServerCommandResponse SetConfig(ClientContext client, ServerCommandRequest request)
        {
            // Set new configuration

            SetConfigRequest setRequest = request as SetConfigRequest;
            // Each argument value goes through ToString before the override, and the reply carries
            // only the command, with none of the new values.
            _configProvider.Override(
                setRequest.Args.ToDictionary(x => x.Key, x => x.Value.ToString())
                );

            // Notify client
            return new ServerCommandResponse(request.Command);
        }

        private ServerCommandResponse GetHelp(ClientContext client, ServerCommandRequest request)
        {
            HelpCommandRequest helpRequest = request as HelpCommandRequest;

            // A Format supplied by the client becomes the command identifier in the help text;
            // without one, a default naming the active server address is used.
            string commandId = helpRequest.Format ?? $"CydaLio server {_configProvider.ActiveServerAddress}";
            HelpCommandResponse response = new HelpCommandResponse();
            // Help is built from SupportedRequests and the application version, not from the
            // handler table.
            response.Set(
                CommandsHelpBuilder.Build(SupportedRequests, Bootstrapper.AppVersion, commandId)
                );

            return response;
        }
    }
}
