using System;
using System.Collections.Generic;

namespace Privito.Communication
{
    /// <summary>
    /// The name of a port. One text grammar covers every kind; each kind prints a canonical form
    /// that Create parses back to an equal name:
    /// <list type="bullet">
    /// <item>UART: <c>COM3</c>, <c>ttyUSB0</c>, <c>ttyS1</c>, <c>pts/4</c> (a leading <c>/dev/</c> is dropped)</item>
    /// <item>I2C slave: <c>I2C-&lt;adapter hex&gt;-0x&lt;slave hex&gt;</c>, e.g. <c>I2C-7F3A-0x28</c></item>
    /// <item>ACMP bus: <c>I2C-&lt;bus&gt;</c>, e.g. <c>I2C-1</c></item>
    /// <item>ACMP over an aphy_host console: <c>APHYHOST:&lt;uart&gt;:&lt;i2c bus&gt;:&lt;aphy_host path&gt;</c></item>
    /// <item>HID: <c>HID:&lt;native device path&gt;</c></item>
    /// <item>Ethernet: <c>ETH-&lt;local mac&gt;-&lt;remote mac&gt;</c>, 12 hex digits each</item>
    /// <item>aPhy app: <c>aphy://[user@]host[:udp port]</c></item>
    /// <item>aPhy app single socket: <c>aphy&lt;device&gt;[@host[:udp port]]</c>, e.g. <c>aphy0</c></item>
    /// <item>server: <c>tcp://host:port/&lt;port&gt;</c> or <c>https://host:port/&lt;port&gt;</c></item>
    /// <item>share: <c>&lt;scheme&gt;://host:port/&lt;session&gt;[/&lt;port&gt;]</c></item>
    /// </list>
    /// </summary>
    public abstract class PortName : IEquatable<PortName>, IComparable<PortName>
    {
        /// <summary>
        /// Parsers tried in order; the first that accepts the text wins.
        /// </summary>
        private static readonly List<Func<string, PortName>> Parsers = new List<Func<string, PortName>>
        {
            x => ServerPortName.Parse(x),
            x => SharePortName.Parse(x),
            x => APhyAppPortName.Parse(x),
            x => APhyAppSingleSocketPortName.Parse(x),
            x => AcmpOverTerminalAPhyHostPortName.Parse(x),
            x => HidPortName.Parse(x),
            x => EthernetPortName.Parse(x),
            x => I2cPortName.Parse(x),
            x => AcmpPortName.Parse(x),
            x => UartPortName.Parse(x),
        };

        public abstract InterfaceType Interface { get; }

        public virtual bool IsServer => false;

        public virtual bool IsShare => false;

        public bool IsLocal => !IsServer && !IsShare;

        public bool IsServerOrShare => IsServer || IsShare;

        public abstract override string ToString();

        public static PortName Create(string name)
        {
            if (TryCreate(name, out var port))
            {
                return port;
            }

            throw new ArgumentException($"Invalid port name '{name}'.");
        }

        public static bool TryCreate(string name, out PortName port)
        {
            port = null;
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            foreach (var parser in Parsers)
            {
                port = parser(name.Trim());
                if (port != null)
                {
                    return true;
                }
            }

            return false;
        }

        public static int Compare(PortName a, PortName b)
        {
            return string.Compare(a?.ToString(), b?.ToString(), StringComparison.Ordinal);
        }

        public int CompareTo(PortName other)
        {
            return Compare(this, other);
        }

        public bool Equals(PortName other)
        {
            return other is not null && string.Equals(ToString(), other.ToString(), StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PortName);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(PortName left, PortName right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(PortName left, PortName right)
        {
            return !(left == right);
        }

        public static implicit operator string(PortName name)
        {
            return name?.ToString();
        }

        public static implicit operator PortName(string name)
        {
            return name == null ? null : Create(name);
        }
    }
}
