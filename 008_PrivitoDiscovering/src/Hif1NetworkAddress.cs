/*
 * There are two fixed addresses, Local and Remote. The private constructor allows no others, so
 * equality is by reference.
 */
using System;

namespace Privito.Discovering
{
    public class Hif1NetworkAddress : NetworkAddress
    {
        private Hif1NetworkAddress() { }

        public static readonly Hif1NetworkAddress Local = new Hif1NetworkAddress();
        public static readonly Hif1NetworkAddress Remote = new Hif1NetworkAddress();

        public Communication.Vcp.VcpAddress ToVcpAddress()
        {
            // Only Remote converts, to an empty MAC with port 0 and subsystem 0. Local throws
            // InvalidOperationException.
            if (this == Remote)
            {
                return new Communication.Vcp.VcpAddress(Communication.MacAddress.Empty, 0, 0);
            }
            throw new InvalidOperationException();
        }
        public override string ToString()
        {
            return this == Local ? "Local" : "Remote";
        }
    }
}
