/*
 * Builds an IServerClient for the server at a given ServerUri.
 */
namespace Privito.Communication.Server
{
    public interface IServerClientFactory
    {
        IServerClient Create(ServerUri uri);
    }
}
