/*
 * Parses and prints the four-part APHYHOST port name by splitting it with one regex and passing
 * the serial part to UartPortName for its own check; TryCreate does the work and Parse wraps it to
 * return null on failure.
 */
using System;
using System.Text.RegularExpressions;

namespace Privito.Communication
{
    /// <summary>
    /// ACMP reached by running aphy_host on a board behind a serial console:
    /// <c>APHYHOST:&lt;uart&gt;:&lt;i2c bus&gt;:&lt;aphy_host path&gt;</c>, e.g.
    /// <c>APHYHOST:ttyUSB0:1:/usr/bin/aphy_host</c>.
    /// </summary>
    public class AcmpOverTerminalAPhyHostPortName : PortName
    {
        private const string Prefix = "APHYHOST:";
        /// <summary>
        /// Serial and bus stop at the first colons, while path takes the rest of the string, colons
        /// included; e.g. APHYHOST:ttyUSB0:1:/a:b yields path /a:b. The prefix is matched ignoring
        /// case, but ToString prints it in upper case.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^APHYHOST:(?<serial>[^:]+):(?<bus>[^:]+):(?<path>.+)$", RegexOptions.IgnoreCase);

        public AcmpOverTerminalAPhyHostPortName(UartPortName serialName, string i2cBus, string aphyHostPath)
        {
            SerialName = serialName ?? throw new ArgumentNullException(nameof(serialName));
            I2cBus = i2cBus;
            APhyHostPath = aphyHostPath;
        }

        public UartPortName SerialName { get; }

        public string I2cBus { get; }

        public string APhyHostPath { get; }

        public override InterfaceType Interface => InterfaceType.Acmp;

        public override string ToString() => $"{Prefix}{SerialName}:{I2cBus}:{APhyHostPath}";

        internal static AcmpOverTerminalAPhyHostPortName Parse(string name)
        {
            return TryCreate(name, out var port) ? port : null;
        }

        public static bool TryCreate(string name, out AcmpOverTerminalAPhyHostPortName port)
        {
            port = null;
            var match = Pattern.Match(name ?? string.Empty);
            // A name that matches but whose serial part UartPortName rejects leaves port null, so
            // the result is false rather than an exception.
            if (match.Success && UartPortName.TryCreate(match.Groups["serial"].Value, out var serial))
            {
                port = new AcmpOverTerminalAPhyHostPortName(serial, match.Groups["bus"].Value, match.Groups["path"].Value);
            }

            return port != null;
        }
    }
}
