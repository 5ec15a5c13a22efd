/*
 * Passes ACMP request bytes straight through to the underlying interface: it sends the request,
 * then returns whatever a single Receive call yields, with no framing or parsing.
 */
namespace Privito.Communication.Acmp
{
    public class AcmpTransport : ITransport
    {
        private IInterface _port;


        public AcmpTransport(IInterface port)
        {
            _port = port;
        }
         
        public ProtocolType Protocol => ProtocolType.Acmp;
        public string PortName => _port.Name;
        public PortName PortDefinition => _port.Definition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            _port.Send(request, context);

            return _port.Receive(context);
        }
    }
}
