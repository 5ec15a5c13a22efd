/*
 * Converts between the transport's detailed protocol types and the coarser share protocol names
 * sent between peers. The initiator drops the carrier interface, and the follower restores it from
 * its own port's interface. The names of the ShareProtocolType members therefore act as the wire
 * format.
 */
using System;

namespace Privito.Communication.Sharing
{
	public static class ShareUtils
	{
		public static ShareProtocolType ParseProtocol(string value)
		{
			// Enum.Parse is case-sensitive, throws ArgumentException for unknown names and also
			// accepts numeric strings.
			return (ShareProtocolType)Enum.Parse(typeof(ShareProtocolType), value);
		}

		public static ShareProtocolType ToShareProtocol(this ProtocolType protocol)
		{
			switch (protocol)
			{
				case ProtocolType.Dbg:
					return ShareProtocolType.Dbg;

				case ProtocolType.Hif1OverDbg:
				case ProtocolType.Hif1OverI2c:
					return ShareProtocolType.Hif1;

				case ProtocolType.VcpOverRif:
				case ProtocolType.VcpOverI2c:
				case ProtocolType.VcpOverHid:
				case ProtocolType.VcpOverEthernet:
					return ShareProtocolType.Vcp;

				case ProtocolType.VcpOverDbg:
					return ShareProtocolType.VcpOverDbg;

				case ProtocolType.Acmp:
					return ShareProtocolType.Acmp;

				default:
					throw new ArgumentException($"Could not map transport protocol to share protocol: {protocol}.");
			}
		}

		/// <summary>
		/// In a round trip, VcpOverI2c becomes Vcp, and a follower whose port is on I2c maps Vcp
		/// back to VcpOverI2c. Dbg, VcpOverDbg and Acmp ignore the interface, while Hif1 and Vcp
		/// throw for interfaces that have no case.
		/// </summary>
		public static ProtocolType ToTransportProtocol(this ShareProtocolType protocol, InterfaceType @interface)
		{
			switch (protocol)
			{
				case ShareProtocolType.Dbg:
					return ProtocolType.Dbg;

				case ShareProtocolType.Hif1:
					switch (@interface)
					{
						case InterfaceType.Uart:
							return ProtocolType.Hif1OverDbg;

						case InterfaceType.I2c:
							return ProtocolType.Hif1OverI2c;

						default:
							throw new ArgumentException($"Could not map share protocol to transport protocol: {@interface}/{protocol}.");
					}

				case ShareProtocolType.Vcp:
					switch (@interface)
					{
						case InterfaceType.Uart:
							return ProtocolType.VcpOverRif;

						case InterfaceType.I2c:
							return ProtocolType.VcpOverI2c;

						case InterfaceType.Hid:
							return ProtocolType.VcpOverHid;

						case InterfaceType.Ethernet:
							return ProtocolType.VcpOverEthernet;

						default:
							throw new ArgumentException($"Could not map share protocol to transport protocol: {@interface}/{protocol}.");
					}

				case ShareProtocolType.VcpOverDbg:
					return ProtocolType.VcpOverDbg;

				case ShareProtocolType.Acmp:
					return ProtocolType.Acmp;

				default:
					throw new ArgumentException($"Could not map share protocol to transport protocol: {@interface}/{protocol}.");
			}
		}
	}
}
