/*
 * Names a raw Ethernet port by its local adapter MAC and its remote device MAC. The string
 * constructor throws on a bad name, Parse returns null instead, and ToString joins both addresses
 * after ETH-.
 */
using System;
using System.Text.RegularExpressions;

namespace Privito.Communication
{
    /// <summary>
    /// A device reached by raw Ethernet frames: <c>ETH-&lt;local mac&gt;-&lt;remote mac&gt;</c>,
    /// 12 hex digits each, e.g. <c>ETH-00155D010203-0050C2FFFFFF</c>.
    /// </summary>
    public class EthernetPortName : PortName
    {
        /// <summary>
        /// Hex digits and the prefix match in either case, so eth-00155d010203-... is accepted;
        /// each address must have exactly 12 digits, with no separators.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^ETH-(?<local>[0-9A-F]{12})-(?<remote>[0-9A-F]{12})$", RegexOptions.IgnoreCase);

        public EthernetPortName(string name)
        {
            var match = Pattern.Match(name ?? string.Empty);
            if (!match.Success)
            {
                throw new ArgumentException($"Invalid Ethernet port name '{name}'.");
            }

            LocalMac = new MacAddress(match.Groups["local"].Value);
            RemoteMac = new MacAddress(match.Groups["remote"].Value);
        }

        public EthernetPortName(MacAddress localMac, MacAddress remoteMac)
        {
            // Null addresses are refused, so LocalMac and RemoteMac are non-null whichever
            // constructor built the object.
            LocalMac = localMac ?? throw new ArgumentNullException(nameof(localMac));
            RemoteMac = remoteMac ?? throw new ArgumentNullException(nameof(remoteMac));
        }

        public MacAddress LocalMac { get; }

        public MacAddress RemoteMac { get; }

        public override InterfaceType Interface => InterfaceType.Ethernet;

        public override string ToString() => $"ETH-{LocalMac.ToString("")}-{RemoteMac.ToString("")}";

        internal static EthernetPortName Parse(string name)
        {
            return name != null && Pattern.IsMatch(name) ? new EthernetPortName(name) : null;
        }
    }
}
