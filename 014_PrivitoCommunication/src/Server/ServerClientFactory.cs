/*
 * Chooses the client implementation from the URI's scheme: tcp gets a TCP client, https gets a
 * gRPC client, and any other scheme throws, including http, which ServerUri accepts. The static
 * Instance can be replaced with Configure, and subclasses may override Create.
 */
namespace Privito.Communication.Server
{
    using System;
    using Privito.Communication.Server.Grpc;
    using Privito.Communication.Server.Tcp;

    public class ServerClientFactory : IServerClientFactory
    {
        protected ServerClientFactory() { }

        public static IServerClientFactory Instance { get; private set; } = new ServerClientFactory();

        public static void Configure(IServerClientFactory factory)
        {
            Instance = factory;
        }

        public virtual IServerClient Create(ServerUri uri)
        {
            if (uri.Server.Scheme == ServerAddress.TCP)
            {
                return new TcpServerClient(uri);
            }

            if (uri.Server.Scheme == ServerAddress.HTTPS)
            {
                return new GrpcServerClient(uri);
            }

            throw new ArgumentException("Unsupported scheme: " + uri.Server.Scheme);
        }
    }
}
