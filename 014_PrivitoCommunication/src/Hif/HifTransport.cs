using System.Linq;
using Privito.Communication.Vcp;

namespace Privito.Communication.Hif
{
    /// <summary>
    /// HIF packets to and from one chip, carried in VCP frames.
    /// </summary>
    public class HifTransport
    {
        public HifTransport(VcpTransport vcp)
        {
            Vcp = vcp;
        }

        public VcpTransport Vcp { get; }

        /// <summary>
        /// Sends the requests in one frame and returns the replies in order. A failing VCP or HIF
        /// return code throws.
        /// </summary>
        public HifPacket[] Exchange(VcpAddress address, HifPacket[] requests, TransportContext context)
        {
            var response = Vcp.Exchange(Vcp.CreateFrame(address, requests, context), context);
            response.Header.ThrowIfRetCodeIsNegative();
            if (response.Tlvs.Count != requests.Length)
            {
                throw new VcpParseException($"Expected {requests.Length} HIF replies, got {response.Tlvs.Count}.", response.Bytes);
            }

            var packets = response.Tlvs.Select(x => new HifPacket(x.Bytes)).ToArray();
            foreach (var packet in packets)
            {
                packet.ThrowIfRetCodeIsNegative();
            }

            return packets;
        }
    }
}
