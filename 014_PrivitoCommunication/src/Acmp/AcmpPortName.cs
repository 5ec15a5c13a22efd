/*
 * Parses and prints I2C-<n> bus names; the string constructor throws on a bad name, while Parse
 * returns null instead.
 */
using System;
using System.Text.RegularExpressions;

namespace Privito.Communication
{
    /// <summary>
    /// An I2C bus driven through the aPhy SDK (ACMP): <c>I2C-&lt;bus number&gt;</c>, e.g.
    /// <c>I2C-1</c> for /dev/i2c-1.
    /// </summary>
    public class AcmpPortName : PortName
    {
        /// <summary>
        /// One to nine digits keep the number below uint.MaxValue, so uint.Parse in the constructor
        /// cannot overflow.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^I2C-(?<bus>\d{1,9})$", RegexOptions.IgnoreCase);

        public AcmpPortName(string name)
        {
            var match = Pattern.Match(name ?? string.Empty);
            if (!match.Success)
            {
                throw new ArgumentException($"Invalid ACMP port name '{name}'.");
            }

            BusId = uint.Parse(match.Groups["bus"].Value);
        }

        public AcmpPortName(uint busId)
        {
            BusId = busId;
        }

        public AcmpPortName(byte busId)
            : this((uint)busId)
        {
        }

        public uint BusId { get; }

        public override InterfaceType Interface => InterfaceType.Acmp;

        /// <summary>
        /// Printing drops leading zeros and normalises case: i2c-007 parses to BusId 7 and prints
        /// I2C-7.
        /// </summary>
        public override string ToString() => $"I2C-{BusId}";

        internal static AcmpPortName Parse(string name)
        {
            return name != null && Pattern.IsMatch(name) ? new AcmpPortName(name) : null;
        }
    }
}
