/*
 * Caches one lazily resolved IPv4 address per host name, with names compared ignoring case; an IP
 * literal is returned as parsed, without a lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Privito.Communication
{
    /// <summary>
    /// Resolves host names to IPv4 addresses once per host, on first use.
    /// </summary>
    public static class DnsResolver
    {
        private static readonly ConcurrentDictionary<string, Lazy<IPAddress>> _cache = new ConcurrentDictionary<string, Lazy<IPAddress>>(StringComparer.OrdinalIgnoreCase);

        public static Lazy<IPAddress> ResolveIPAddressLazy(string host)
        {
            // PublicationOnly does not cache an exception, so a failed lookup is tried again on
            // the next Value read; concurrent first reads may each resolve, and one result is
            // kept.
            return _cache.GetOrAdd(host, x => new Lazy<IPAddress>(() => Resolve(x), System.Threading.LazyThreadSafetyMode.PublicationOnly));
        }

        private static IPAddress Resolve(string host)
        {
            if (IPAddress.TryParse(host, out var address))
            {
                return address;
            }

            return Dns.GetHostAddresses(host).FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork)
                ?? throw new ArgumentException($"Failed to resolve IPv4 address of host '{host}'.");
        }
    }
}
