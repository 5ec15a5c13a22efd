/*
 * Wraps a VcpAddress as a network address and exposes its MAC, port and subsystem. Equality is
 * decided by the wrapped address, and an implicit conversion gives the VcpAddress back.
 */
using Privito.Communication;
using Privito.Communication.Vcp;
using Privito.Discovering;

namespace Privito.Discovering
{
    public class VcpNetworkAddress : NetworkAddress
    {
        /// <summary>
        /// Local and Remote share an empty MAC and subsystem 0xFFFF, and differ only in port: 0 for
        /// Local and 1 for Remote.
        /// </summary>
        public static readonly VcpNetworkAddress Local = new VcpNetworkAddress(MacAddress.Empty, 0, 0xFFFF);
        public static readonly VcpNetworkAddress Remote = new VcpNetworkAddress(MacAddress.Empty, 1, 0xFFFF);

        public VcpAddress VcpAddress { get; }
        public MacAddress Mac { get { return VcpAddress.Mac; } }
        /// <summary>
        /// The port is read from the Tpg field of the wrapped address.
        /// </summary>
        public ushort PortId { get { return VcpAddress.Tpg; } }
        public ushort SubsystemId { get { return VcpAddress.SubsystemId; } }

        /// <summary>
        /// The shorter constructors set the MAC to empty and the port to 0 before delegating.
        /// </summary>
        public VcpNetworkAddress(ushort subsystemId)
            : this(MacAddress.Empty, subsystemId)
        {
        }
        public VcpNetworkAddress(MacAddress mac, ushort subsystemId)
            : this(mac, 0, subsystemId)
        {
        }
        public VcpNetworkAddress(MacAddress mac, ushort portId, ushort subsystemId)
            : this(new VcpAddress(mac, portId, subsystemId))
        {
        }
        public VcpNetworkAddress(VcpAddress address)
        {
            VcpAddress = address;
        }

        /// <summary>
        /// Matches any VcpNetworkAddress whose wrapped address compares equal under VcpAddress's ==
        /// operator. Null and other types never match.
        /// </summary>
        public override bool Equals(object obj)
        {
            var address = obj as VcpNetworkAddress;
            return address != null &&
                   address.VcpAddress == VcpAddress;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                // The runtime type's hash is mixed in before the wrapped address's hash, using the
                // same 17/23 scheme.
                hash = hash * 23 + GetType().GetHashCode();
                hash = hash * 23 + VcpAddress.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return $"{VcpAddress}";
        }

        /// <summary>
        /// A null argument throws NullReferenceException, because the property is read without a
        /// check.
        /// </summary>
        public static implicit operator VcpAddress(VcpNetworkAddress address)
        {
            return address.VcpAddress;
        }
    }
}
