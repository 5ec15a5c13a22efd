/*
 * Wraps a HID device path given with or without the HID: prefix and keeps only the path; ToString
 * always puts the prefix back, so HID:x and x print alike.
 */
using System;

namespace Privito.Communication
{
    /// <summary>
    /// A HID device: <c>HID:&lt;native device path&gt;</c>. A bare native path (as the OS lists it)
    /// is accepted by the constructor too.
    /// </summary>
    public class HidPortName : PortName
    {
        private const string Prefix = "HID:";

        public HidPortName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"Invalid HID port name '{name}'.");
            }

            // The prefix is stripped ignoring case, e.g. hid:/dev/hidraw0 keeps /dev/hidraw0; a
            // name that is only HID: leaves an empty path and is refused below.
            NativeName = name.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase) ? name.Substring(Prefix.Length) : name;
            if (NativeName.Length == 0)
            {
                throw new ArgumentException($"Invalid HID port name '{name}'.");
            }
        }

        public string NativeName { get; }

        public override InterfaceType Interface => InterfaceType.Hid;

        public override string ToString() => Prefix + NativeName;

        internal static HidPortName Parse(string name)
        {
            return TryCreate(name, out var port) ? port : null;
        }

        public static bool TryCreate(string name, out HidPortName port)
        {
            // Unlike the constructor, TryCreate needs the prefix plus at least one more character,
            // so a bare path is not accepted here.
            port = name != null && name.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase) && name.Length > Prefix.Length
                ? new HidPortName(name)
                : null;
            return port != null;
        }
    }
}
