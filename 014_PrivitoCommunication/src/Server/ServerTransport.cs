/*
 * Serves a port behind a server as a transport. Each Exchange serialises the protocol name and
 * sends the payload to the remote port through the client shared for that server URI. It uses
 * request version 1 and passes any expected length and rate taken from the context.
 */
namespace Privito.Communication.Server
{
    using System;

    public class ServerTransport : ITransport
    {
        private ServerInterface _interface;
        private IServerClient _client;

        public ProtocolType Protocol { get; }

        public ServerTransport(IInterface @interface, ProtocolType protocol)
        {
            // Only ServerInterface instances are accepted; the Uri of their port name selects the
            // cached client.
            _interface = @interface as ServerInterface
                ?? throw new ArgumentException("ServerInterface expected");
            _client = ServerClients.GetClient(_interface.ServerDefinition.Uri);
            Protocol = protocol;
        }

        public string PortName
        {
            get { return _interface.Name; }
        }

        public PortName PortDefinition
        {
            get { return _interface.Definition; }
        }

        /// <summary>
        /// True when the server reports version 2.22.4 or higher.
        /// </summary>
        public bool SupportsHif1PassThrough
        {
            get { return _client.SupportsHif1PassThrough(); }
        }

        public byte[] Exchange(byte[] payload, TransportContext context)
        {
            // A null context skips this check, and the Exchange call below then sends no
            // options.
            if (!Protocol.SupportsVcp() && context != null)
            {
                // GEN 1.0 Chips does not support VCP protocol on TordeNo yet.
                if (context.Options.Vcp.Address != null)
                {
                    throw new NotSupportedException("VCP management for GEN 1.0 Chips is not supported by TordeNo");
                }
            }

            // The cast cannot fail, since a ServerInterface's Definition is its ServerPortName.
            var definition = ((ServerPortName)_interface.Definition).RemotePort;
            // VCP protocols other than VcpOverDbg are sent as the generic vcp name, which
            // ParseProtocol maps back by interface type.
            var protocol = ServerUtils.SerializeProtocol(Protocol);
            return _client.Exchange(
                version: 1,
                port: definition,
                protocol: protocol,
                payload: payload,
                expectedResponseLength: context?.Options.ExpectedResponseLength,
                rate: context?.Options.Rate);
        }
    }
}
