/*
 * Wraps a ServerPortName as an IInterface. Its name, alias and definition all come from that port
 * name, and its type comes from the remote port.
 */
namespace Privito.Communication.Server
{
    using System;

    public class ServerInterface : IInterface
    {
        public ServerPortName ServerDefinition { get; }

        public ServerInterface(ServerPortName name)
        {
            ServerDefinition = name;
        }

        public PortName Definition
        {
            get { return ServerDefinition; }
        }

        public InterfaceType Type
        {
            get { return ServerDefinition.RemotePort.Interface; }
        }

        public string Name
        {
            get { return ServerDefinition; }
        }

        public string Alias
        {
            get { return ServerDefinition; }
        }

        /// <summary>
        /// Byte-level send and receive are not offered; ServerTransport exchanges payloads through
        /// the server client instead.
        /// </summary>
        public void Send(byte[] buffer, TransportContext context)
        {
            throw new NotSupportedException();
        }

        public byte[] Receive(TransportContext context)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Nothing to release here; the server client is owned by ServerClients.
        /// </summary>
        public void Close()
        {
        }
    }
}
