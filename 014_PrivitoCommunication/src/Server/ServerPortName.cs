using System;
using Privito.Communication.Server;

namespace Privito.Communication
{
    /// <summary>
    /// A port shared by a TordeNo server: the server URI followed by the remote port's own name,
    /// e.g. <c>tcp://127.0.0.1:11000/COM3</c>.
    /// </summary>
    public class ServerPortName : PortName
    {
        public ServerPortName(string name)
            : this(new ServerUri(name))
        {
        }

        public ServerPortName(ServerUri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            if (uri.RemotePort == null)
            {
                throw new ArgumentException($"Server port name '{uri}' names no port.");
            }
        }

        public ServerUri Uri { get; }

        public PortName RemotePort => Uri.RemotePort;

        public override InterfaceType Interface => RemotePort.Interface;

        public override bool IsServer => true;

        public override string ToString() => Uri.ToString();

        /// <summary>
        /// The name of the remote port on the given server.
        /// </summary>
        public static string Make(ServerAddress address, string port)
        {
            return new ServerPortName(address.ToServerUri(port));
        }

        internal static ServerPortName Parse(string name)
        {
            return ServerUri.TryCreate(name, out var uri) && uri.RemotePort != null ? new ServerPortName(uri) : null;
        }
    }
}
