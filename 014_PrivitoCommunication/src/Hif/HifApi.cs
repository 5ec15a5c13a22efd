using System.Linq;
using Privito.Communication.Vcp;

namespace Privito.Communication.Hif
{
    /// <summary>
    /// HIF leaf access over VCP at byte level: a leaf address and size, data or a parameter. The
    /// leaf-level calls are extensions in Privito.Discovering.
    /// </summary>
    public class HifApi : Api
    {
        /// <summary>
        /// A transport that is not VCP framing already (a VCP carrier, a server transport) gets a
        /// VcpTransport on top.
        /// </summary>
        public HifApi(ITransport transport)
            : base(transport)
        {
            Hif = new HifTransport(transport as VcpTransport ?? new VcpTransport(transport));
            Context = TransportContext.Create().ApplyCommunicationOptions(transport.PortDefinition);
        }

        public HifTransport Hif { get; }

        /// <summary>
        /// The context of every exchange of this API.
        /// </summary>
        public TransportContext Context { get; }

        public byte[] Get(VcpAddress address, uint leaf, ushort size)
        {
            return Exchange(address, HifPacket.CreateGetRequest(leaf, size)).LeafData;
        }

        public byte[] GetP(VcpAddress address, uint leaf, ushort size, byte[] parameter)
        {
            return Exchange(address, HifPacket.CreateGetPRequest(leaf, size, parameter)).LeafData;
        }

        public byte[] Set(VcpAddress address, uint leaf, byte[] data)
        {
            return Exchange(address, HifPacket.CreateSetRequest(leaf, data)).LeafData;
        }

        public HifPacket Exchange(VcpAddress address, HifPacket request)
        {
            return Hif.Exchange(address, new[] { request }, Context)[0];
        }

        public void RunTransaction(VcpAddress address, HifTransaction transaction)
        {
            var responses = Hif.Exchange(address, transaction.Exchanges.Select(x => x.Request).ToArray(), Context);
            for (var i = 0; i < responses.Length; i++)
            {
                transaction.Exchanges[i].Response = responses[i];
            }
        }

        public static HifApi Create(string port)
        {
            return TransportHub.GetOrCreate(port).CreateHifApi();
        }
    }
}
