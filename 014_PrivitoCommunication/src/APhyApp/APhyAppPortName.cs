using System;
using System.Text.RegularExpressions;
using Privito.Communication.APhy;

namespace Privito.Communication
{
    /// <summary>
    /// An aPhy host reached over UDP app sockets: <c>aphy://[user@]host[:udp port]</c>. Without a
    /// port the VA7044 app's static port is meant. The user is the SSH login of a remote host.
    /// </summary>
    public class APhyAppPortName : PortName
    {
        private const string Scheme = "aphy://";
        /// <summary>
        /// User and host exclude '@', '/' and ':', so the first ':' after the host can only start
        /// the port.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^aphy://(?:(?<user>[^@/:]+)@)?(?<host>[^@/:]+)(?::(?<port>\d{1,5}))?$", RegexOptions.IgnoreCase);

        private readonly bool _portGiven;

        public APhyAppPortName(string name)
        {
            var match = Pattern.Match(name ?? string.Empty);
            if (!match.Success || (match.Groups["port"].Success && !ushort.TryParse(match.Groups["port"].Value, out _)))
            {
                throw new ArgumentException($"Invalid aPhy app port name '{name}'.");
            }

            User = match.Groups["user"].Success ? match.Groups["user"].Value : null;
            Host = match.Groups["host"].Value;
            _portGiven = match.Groups["port"].Success;
            Port = _portGiven ? ushort.Parse(match.Groups["port"].Value) : CyletraProcIdEnum.PROC_VA7044.ToStaticUdpPort();
        }

        public string User { get; }

        public string Host { get; }

        public ushort Port { get; }

        /// <summary>
        /// True unless the host is this machine.
        /// </summary>
        public bool IsSocketRemote => !IsLoopback(Host);

        public override InterfaceType Interface => InterfaceType.APhyApp;

        public override string ToString()
        {
            return Scheme + (User != null ? User + "@" : string.Empty) + Host + (_portGiven ? ":" + Port : string.Empty);
        }

        public static APhyAppPortName Create(string user, string host)
        {
            return new APhyAppPortName(Scheme + (user != null ? user + "@" : string.Empty) + host);
        }

        public static APhyAppPortName Create(string user, string host, ushort port)
        {
            return new APhyAppPortName(Scheme + (user != null ? user + "@" : string.Empty) + host + ":" + port);
        }

        internal static APhyAppPortName Parse(string name)
        {
            try
            {
                // Both regex mismatches and out-of-range ports yield null here rather than an
                // exception.
                return name != null && Pattern.IsMatch(name) ? new APhyAppPortName(name) : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        internal static bool IsLoopback(string host)
        {
            return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || (System.Net.IPAddress.TryParse(host, out var ip) && System.Net.IPAddress.IsLoopback(ip));
        }
    }
}
