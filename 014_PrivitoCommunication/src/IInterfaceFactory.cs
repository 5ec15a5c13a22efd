using Privito.Communication.APhy;

namespace Privito.Communication
{
    /// <summary>
    /// Source of bus interfaces by port name; the transport gets its port through this.
    /// </summary>
    public interface IInterfaceFactory
    {
        IInterface GetInterface(PortName port);
        void CloseInterface(PortName port);
        PortInfo[] GetUartPorts();
        PortInfo[] GetI2cPorts(byte[] addresses);
        /// <summary>
        /// Finds the ports for the given numbers; the result length may not equal the input length.
        /// </summary>
        PortInfo[] GetAPhyAppPorts(ushort[] ports);
        PortInfo[] GetAcmpPorts();

        /// <summary>
        /// The names of the ports the matching Get...Ports call lists.
        /// </summary>
        string[] GetUartNames();
        string[] GetI2cNames(byte[] addresses);
        string[] GetHidNames(bool activate);
    }
}
