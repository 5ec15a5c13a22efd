/*
 * Decides whether a client IP may connect. Localhost servers and lists holding no ranges allow
 * every IP, and a matching range allows that IP. Otherwise an exception is thrown,
 * NotSupportedException for http.
 */
using System;
using System.Linq;
using System.Net;

namespace TordeNo.Config
{
    public static class IConfigProviderExtentions
    {
        public static void CheckIpv4Access(this IConfigProvider configProvider, IPAddress ip)
        {
            if (configProvider.ActiveServerAddress.IsLocalhost)
                return;

            if (configProvider.Config.Ipv4WhiteList.All(x => x == null))
                return;

            if (configProvider.Config.Ipv4WhiteList.Any(x => x?.Contains(ip) ?? false))
                return;

            if (configProvider.ActiveServerAddress.Scheme == "http")
                throw new NotSupportedException();

            throw new Exception($"Access denied for ip address - '{ip}'");
        }
    }
}
