/*
 * Exposes an ACMP port whose traffic is carried by a serial interface. The constructor parses the
 * port name and fetches that serial interface from InterfaceFactory. Send, Receive and Close are
 * forwarded to it unchanged, and the type is always Acmp.
 */
using System;

namespace Privito.Communication.Acmp
{
    public class AcmpOverTerminalAPhyHostInterface : IInterface
    {
        public AcmpOverTerminalAPhyHostInterface(string name)
        {
            // A name that does not parse as this port kind throws before any serial interface is
            // looked up.
            if (AcmpOverTerminalAPhyHostPortName.TryCreate(name, out var def) == false)
            {
                throw new Exception($"{nameof(AcmpOverTerminalAPhyHostPortName)} expected.");
            }

            _def = def;
            _uart = InterfaceFactory.Instance.GetInterface(_def.SerialName);
        }

        AcmpOverTerminalAPhyHostPortName _def;
        IInterface _uart;

        public PortName Definition => _def;

        public InterfaceType Type => InterfaceType.Acmp;

        public string Name => _def;

        public string Alias => _def;

        public void Send(byte[] buffer, TransportContext context)
        {
            _uart.Send(buffer, context);
        }

        public byte[] Receive(TransportContext context)
        {
            return _uart.Receive(context);
        }

        public void Close()
        {
            _uart.Close();
        }
    }
}
