/*
 * Contract for creating an interface from a port string and for listing UART, I2C, HID and ACMP
 * ports.
 */
namespace Privito.Communication
{
    public interface IInterfaceFactoryExtension
    {
        bool TryCreateInterface(string port, out IInterface @interface);
        PortInfo[] GetUartPorts();
        PortInfo[] GetI2cPorts(byte[] addresses);
        PortInfo[] GetHidPorts(bool activate);
        PortInfo[] GetAcmpPorts();
    }
}
