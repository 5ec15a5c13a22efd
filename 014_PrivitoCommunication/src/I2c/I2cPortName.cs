/*
 * Parses and formats I2C port names made of an adapter id and a slave address, both in hex.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Privito.Communication
{
    /// <summary>
    /// A slave on an I2C adapter: <c>I2C-&lt;adapter id, hex&gt;-0x&lt;slave, hex&gt;</c>, e.g.
    /// <c>I2C-7F3A-0x28</c>.
    /// </summary>
    public class I2cPortName : PortName
    {
        private static readonly Regex Pattern = new Regex(@"^I2C-(?<bus>[0-9A-F]{1,8})-0x(?<slave>[0-9A-F]{1,2})$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Matching ignores case: "i2c-7f3a-0x28" gives BusId 0x7F3A and SlaveAddress 0x28; a name
        /// that does not match throws ArgumentException.
        /// </summary>
        public I2cPortName(string name)
        {
            var match = Pattern.Match(name ?? string.Empty);
            if (!match.Success)
            {
                throw new ArgumentException($"Invalid I2C port name '{name}'.");
            }

            // Up to eight hex digits are parsed as uint and cast to int, so "FFFFFFFF" becomes -1,
            // which ToString prints back as FFFFFFFF.
            BusId = (int)uint.Parse(match.Groups["bus"].Value, NumberStyles.HexNumber);
            SlaveAddress = byte.Parse(match.Groups["slave"].Value, NumberStyles.HexNumber);
        }

        public I2cPortName(int busId, byte slaveAddress)
        {
            BusId = busId;
            SlaveAddress = slaveAddress;
        }

        public int BusId { get; }

        public byte SlaveAddress { get; }

        public override InterfaceType Interface => InterfaceType.I2c;

        /// <summary>
        /// The bus id is printed without leading zeros and the slave as two digits, so
        /// "i2c-007f3a-0x8" comes back as I2C-7F3A-0x08.
        /// </summary>
        public override string ToString() => $"I2C-{BusId:X}-0x{SlaveAddress:X2}";

        internal static I2cPortName Parse(string name)
        {
            return TryCreate(name, out var port) ? port : null;
        }

        /// <summary>
        /// Checks the pattern before constructing, so null or a bad name gives false and a null
        /// port instead of an exception.
        /// </summary>
        public static bool TryCreate(string name, out I2cPortName port)
        {
            port = name != null && Pattern.IsMatch(name) ? new I2cPortName(name) : null;
            return port != null;
        }
    }
}
