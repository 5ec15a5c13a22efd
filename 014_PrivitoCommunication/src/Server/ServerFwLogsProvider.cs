/*
 * Reads firmware log timestamps and messages for a port reached through a server. Each call is
 * forwarded, with the port's remote part, to the shared client from ServerClients.
 */
namespace Privito.Communication.Server
{
    using System;

    using Privito.Communication.Logger;

    public class ServerFwLogsProvider : IFirmwareLogsProvider
    {
        private ServerPortName _port;
        private IServerClient _client;

        public ServerFwLogsProvider(string portName)
            : this(InterfaceFactory.Instance.GetInterface(portName))
        { }

        public ServerFwLogsProvider(IInterface @interface)
        {
            // Only interfaces whose definition is a ServerPortName are accepted; any other
            // definition throws ArgumentException.
            _port = (@interface.Definition as ServerPortName)
                ?? throw new ArgumentException("ServerPortName expected.");
            _client = ServerClients.GetClient(_port.Uri);
        }

        public string PortName => _port;

        public DateTime GetLastTimestamp()
        {
            return _client.GetFwLogsLastTimestamp(_port.RemotePort);
        }

        public FirmwareLogMessage[] GetLogs(DateTime timestamp)
        {
            return _client.GetFwLogs(_port.RemotePort, timestamp);
        }
    }
}
