/*
 * Caches one client per ServerUri; the client is created through ServerClientFactory.Instance on
 * first request and reused for any later equal URI. A lock on the dictionary serialises creating
 * and closing across threads.
 */
namespace Privito.Communication.Server
{
    using System.Collections.Generic;

    public static class ServerClients
    {
        private static readonly Dictionary<ServerUri, IServerClient> _clients = new Dictionary<ServerUri, IServerClient>();

        public static IServerClient GetClient(ServerUri uri)
        {
            lock (_clients)
            {
                if (!_clients.ContainsKey(uri))
                {
                    var client = ServerClientFactory.Instance.Create(uri);
                    _clients.Add(uri, client);
                }

                return _clients[uri];
            }
        }

        public static void CloseClient(ServerUri uri)
        {
            lock (_clients)
            {
                if (_clients.ContainsKey(uri))
                {
                    // The closed client keeps its cache entry; a URI without an entry is ignored.
                    _clients[uri].Close();
                }
            }
        }
    }
}
