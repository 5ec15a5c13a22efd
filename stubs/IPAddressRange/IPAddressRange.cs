// Stands in for NetTools.IPAddressRange from the NuGet package IPAddressRange, which is not served here.
// Only what TordeNo calls: Parse of "a.b.c.d", "a.b.c.d-N" (last octet) and "a.b.c.d-e.f.g.h"; Contains; value equality.
using System;
using System.Net;

namespace NetTools
{
    public class IPAddressRange : IEquatable<IPAddressRange>
    {
        public IPAddress Begin { get; }
        public IPAddress End { get; }

        public IPAddressRange(IPAddress begin, IPAddress end)
        {
            if (ToUInt(begin) > ToUInt(end)) throw new ArgumentException($"Begin {begin} must not be after end {end}");
            Begin = begin;
            End = end;
        }

        public static IPAddressRange Parse(string ipRangeString)
        {
            if (ipRangeString == null) throw new ArgumentNullException(nameof(ipRangeString));
            // Only IPv4 forms parse in this stub. The real IPAddressRange also accepts CIDR
            // ("a.b.c.d/n") and IPv6, which throw FormatException here.
            var parts = ipRangeString.Trim().Split('-');
            if (parts.Length > 2) throw new FormatException($"Unknown IP range string - '{ipRangeString}'");
            var begin = ParseIPv4(parts[0]);
            if (parts.Length == 1) return new IPAddressRange(begin, begin);

            var endText = parts[1].Trim();
            if (byte.TryParse(endText, out byte lastOctet))
            {
                var bytes = begin.GetAddressBytes();
                bytes[3] = lastOctet;
                return new IPAddressRange(begin, new IPAddress(bytes));
            }
            return new IPAddressRange(begin, ParseIPv4(endText));
        }

        public bool Contains(IPAddress ipaddress)
        {
            if (ipaddress.IsIPv4MappedToIPv6) ipaddress = ipaddress.MapToIPv4();
            if (ipaddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) return false;
            var value = ToUInt(ipaddress);
            return ToUInt(Begin) <= value && value <= ToUInt(End);
        }

        public bool Equals(IPAddressRange other) => other != null && Begin.Equals(other.Begin) && End.Equals(other.End);

        public override bool Equals(object obj) => Equals(obj as IPAddressRange);

        public override int GetHashCode() => Begin.GetHashCode() * 31 + End.GetHashCode();

        public override string ToString() => Begin.Equals(End) ? Begin.ToString() : $"{Begin}-{End}";

        private static IPAddress ParseIPv4(string text)
        {
            text = text.Trim();
            if (text.Split('.').Length != 4 || !IPAddress.TryParse(text, out IPAddress address)
                || address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                throw new FormatException($"Unknown IPv4 address - '{text}'");
            return address;
        }

        private static uint ToUInt(IPAddress address)
        {
            var b = address.GetAddressBytes();
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }
    }
}
