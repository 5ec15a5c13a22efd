/*
 * Contract for a named port: byte-level Send and Receive, both taking a TransportContext, plus
 * Close.
 */
namespace Privito.Communication
{
    public interface IInterface
    {
        PortName Definition { get; }
        InterfaceType Type { get; }
        string Name { get; }
        string Alias { get; }

        void Send(byte[] buffer, TransportContext context);
        byte[] Receive(TransportContext context);
        void Close();
    }
}
