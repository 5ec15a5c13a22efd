/*
 * True when the client's reported version is 2.22.4 or higher.
 */
namespace Privito.Communication.Server
{
    using System;

    public static class IServerClientExtensions
    {
        public static bool SupportsHif1PassThrough(this IServerClient client)
        {
            return client.Version >= new Version(2, 22, 4);
        }
    }
}
