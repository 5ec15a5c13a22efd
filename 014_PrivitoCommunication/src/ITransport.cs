/*
 * Request and response exchange of raw bytes over a port, tagged with a protocol type.
 */
namespace Privito.Communication
{
    public interface ITransport
    {
        ProtocolType Protocol { get; }
        string PortName { get; }
        PortName PortDefinition { get; }

        byte[] Exchange(byte[] request, TransportContext context);
    }
}
