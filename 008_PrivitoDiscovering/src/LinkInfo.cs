/*
 * Describes one link between two network addresses, with a port on each end and a link type. The
 * order of the ends gives a direction, which IsBetween ignores and Swap reverses.
 */
using System;
using Privito.Communication;
using Privito.Common;
using Privito.Abstractions;

namespace Privito.Discovering
{
    public class LinkInfo
    {
        public NetworkAddress From { get; set; }
        public ushort FromPortID { get; set; }

        public NetworkAddress To { get; set; }
        public ushort ToPortID { get; set; }

        public LinkType Type { get; set; }

        /// <summary>
        /// Both port ids default to zero.
        /// </summary>
        public LinkInfo(NetworkAddress from, NetworkAddress to, LinkType type)
            : this(from, 0, to, 0, type) { }

        public LinkInfo(NetworkAddress from, ushort fromPort, NetworkAddress to, ushort toPort, LinkType type)
        {
            From = from;
            FromPortID = fromPort;
            To = to;
            ToPortID = toPort;
            Type = type;
        }

        /// <summary>
        /// Matches either orientation, so a link from A to B also returns true for (B, A).
        /// </summary>
        public bool IsBetween(NetworkAddress address1, NetworkAddress address2)
        {
            return ((From == address1 && To == address2) || (From == address2 && To == address1));
        }

        /// <summary>
        /// Each port must match together with its own address. For example, (A,1,B,2) matches A
        /// port 1 to B port 2, or B port 2 to A port 1, but not A port 2 to B port 1.
        /// </summary>
        public bool IsBetween(NetworkAddress address1, ushort port1, NetworkAddress address2, ushort port2)
        {
            return ((From == address1 && FromPortID == port1 && To == address2 && ToPortID == port2) ||
                 (From == address2 && FromPortID == port2 && To == address1 && ToPortID == port1));
        }

        /// <summary>
        /// Exchanges the two ends as address/port pairs and leaves Type unchanged.
        /// </summary>
        public void Swap()
        {
            var tempAddr = this.From;
            var tempPort = FromPortID;

            this.From = this.To;
            this.FromPortID = ToPortID;
            this.To = tempAddr;
            this.ToPortID = tempPort;
        }
    }
}
