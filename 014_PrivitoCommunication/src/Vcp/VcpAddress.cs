using System;
using System.Globalization;
using System.Linq;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// Where a VCP frame goes: chip MAC, TPG (port) and subsystem id. Text form is
    /// "&lt;mac, 12 hex&gt;-&lt;tpg, hex&gt;[-&lt;subsystem, hex&gt;]" ('-', ':' or blanks between the
    /// parts, the MAC may carry its own separators); a missing subsystem id is 0xFFFF.
    /// </summary>
    public struct VcpAddress : IEquatable<VcpAddress>
    {
        public const ushort DefaultSubsystemId = 0xFFFF;

        public VcpAddress(MacAddress mac, ushort tpg, ushort subsystemId)
        {
            Mac = mac;
            Tpg = tpg;
            SubsystemId = subsystemId;
        }

        public MacAddress Mac { get; }

        public ushort Tpg { get; }

        public ushort SubsystemId { get; }

        public static VcpAddress Parse(string text)
        {
            var parts = (text ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
            {
                // One token: a MAC written with its own separators takes the first six items.
                var items = parts[0].Replace(":", "-").Split('-');
                parts = items.Length >= 7 ? new[] { string.Concat(items.Take(6)) }.Concat(items.Skip(6)).ToArray() : items;
            }

            if (parts.Length < 2 || parts.Length > 3)
            {
                throw new FormatException($"Invalid VCP address '{text}'. Expected MAC-TPG[-SUBSYSTEM].");
            }

            try
            {
                var mac = new MacAddress(parts[0]);
                var tpg = ushort.Parse(parts[1], NumberStyles.HexNumber);
                var subsystem = parts.Length == 3 ? ushort.Parse(parts[2], NumberStyles.HexNumber) : DefaultSubsystemId;
                return new VcpAddress(mac, tpg, subsystem);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException)
            {
                throw new FormatException($"Invalid VCP address '{text}'. Expected MAC-TPG[-SUBSYSTEM].", ex);
            }
        }

        public override string ToString() => $"{Mac?.ToString("")}-{Tpg:X4}-{SubsystemId:X4}";

        public bool Equals(VcpAddress other) => Mac == other.Mac && Tpg == other.Tpg && SubsystemId == other.SubsystemId;

        public override bool Equals(object obj) => obj is VcpAddress other && Equals(other);

        public override int GetHashCode() => ((Mac?.GetHashCode() ?? 0) * 31 + Tpg) * 31 + SubsystemId;

        public static bool operator ==(VcpAddress left, VcpAddress right) => left.Equals(right);

        public static bool operator !=(VcpAddress left, VcpAddress right) => !left.Equals(right);
    }
}
