/*
 * Parses and prints serial port names with one regular expression: an optional /dev/ prefix, then
 * either COM in any letter case or a tty or pts/ prefix, then a decimal number. The prefix and the
 * number are stored separately and joined again by ToString, so "com03" prints as "COM3" and
 * "/dev/ttyUSB0" prints as "ttyUSB0".
 */
using System.Text.RegularExpressions;

namespace Privito.Communication
{
    /// <summary>
    /// A serial port: <c>COM&lt;n&gt;</c> on Windows, a /dev entry such as <c>ttyUSB0</c> or
    /// <c>pts/4</c> elsewhere. COM is printed upper-case; tty names keep their case.
    /// </summary>
    public class UartPortName : PortName
    {
        private static readonly Regex Pattern = new Regex(@"^(?:/dev/)?(?:(?<com>[Cc][Oo][Mm])|(?<prefix>tty[A-Za-z]*|pts/))(?<number>\d+)$");

        private readonly string _prefix;

        public UartPortName(string name)
        {
            var match = Pattern.Match(name ?? string.Empty);
            if (!match.Success)
            {
                throw new System.ArgumentException($"Invalid UART port name '{name}'.");
            }

            _prefix = match.Groups["com"].Success ? "COM" : match.Groups["prefix"].Value;
            Number = int.Parse(match.Groups["number"].Value);
        }

        public int Number { get; }

        public override InterfaceType Interface => InterfaceType.Uart;

        public override string ToString() => _prefix + Number;

        internal static UartPortName Parse(string name)
        {
            return TryCreate(name, out var port) ? port : null;
        }

        public static bool TryCreate(string name, out UartPortName port)
        {
            // Tests the pattern before constructing, so Parse returns null for names of other
            // kinds instead of throwing.
            port = name != null && Pattern.IsMatch(name) ? new UartPortName(name) : null;
            return port != null;
        }
    }
}
