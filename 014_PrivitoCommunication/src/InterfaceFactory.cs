/*
 * Keeps one open interface per port name and lists the ports of each kind the machine has.
 * GetInterface looks up the port under a lock and creates the interface through the virtual
 * CreateInterface only when none is stored, so later callers get the same instance. CloseInterface
 * removes the entry under the lock and then closes it, after which the next GetInterface creates a
 * fresh one. The listing methods pass through to each interface type's name lookup and wrap the
 * names in PortInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication.Acmp;
using Privito.Communication.APhyApp;
using Privito.Communication.Ethernet;
using Privito.Communication.Hid;
using Privito.Communication.I2c;
using Privito.Communication.Serial;
using Privito.Communication.Server;
using Privito.Communication.Sharing;

namespace Privito.Communication
{
    /// <summary>
    /// Opens one interface per port name and hands the same instance to every caller until it is
    /// closed; lists the ports of each kind this machine has.
    /// </summary>
    public class InterfaceFactory : IInterfaceFactory
    {
        /// <summary>
        /// Which names count as the same port is decided by PortName equality.
        /// </summary>
        private readonly Dictionary<PortName, IInterface> _interfaces = new Dictionary<PortName, IInterface>();

        /// <summary>
        /// Only subclasses can construct a factory, which lets them override CreateInterface.
        /// </summary>
        protected InterfaceFactory()
        {
        }

        public static InterfaceFactory Instance { get; } = new InterfaceFactory();

        public IInterface GetInterface(PortName port)
        {
            if (port == null)
            {
                throw new ArgumentNullException(nameof(port));
            }

            // The lock makes two threads that ask for one port get one instance; creation runs
            // inside the lock, so it holds up other lookups while it runs.
            lock (_interfaces)
            {
                if (!_interfaces.TryGetValue(port, out var @interface))
                {
                    // If creation throws, nothing is stored, and the next call tries again.
                    @interface = CreateInterface(port);
                    _interfaces[port] = @interface;
                }

                return @interface;
            }
        }

        /// <summary>
        /// Closes the port and forgets it; the next GetInterface opens it anew.
        /// </summary>
        public void CloseInterface(PortName port)
        {
            IInterface @interface;
            lock (_interfaces)
            {
                if (port == null || !_interfaces.TryGetValue(port, out @interface))
                {
                    return;
                }

                // The entry is removed under the lock, but Close runs outside it; callers that
                // still hold the instance keep the closed object.
                _interfaces.Remove(port);
            }

            @interface.Close();
        }

        public PortInfo[] GetUartPorts()
        {
            // Descriptions are matched by exact name; a port without a matching entry gets a null
            // description.
            var infos = SerialPort.GetPortsInfo();
            return UartInterface.GetAvailableNames()
                .Select(name => new PortInfo(name, infos.FirstOrDefault(x => x.Name == name)?.Description))
                .ToArray();
        }

        public PortInfo[] GetI2cPorts(byte[] addresses)
        {
            return I2cInterface.GetAvailableNames(addresses).Select(x => new PortInfo(x)).ToArray();
        }

        public PortInfo[] GetAPhyAppPorts(ushort[] ports)
        {
            return APhyAppInterface.GetAvailableNames(ports).Select(x => new PortInfo(x)).ToArray();
        }

        public PortInfo[] GetAcmpPorts()
        {
            return AcmpInterface.GetAvailableNames().Select(x => new PortInfo(x)).ToArray();
        }

        public PortInfo[] GetHidPorts(bool activate)
        {
            return HidInterface.GetAvailableNames(activate).Select(x => new PortInfo(x)).ToArray();
        }

        /// <summary>
        /// The names-only variants still run the full listing, so GetUartNames also queries the
        /// descriptions.
        /// </summary>
        public string[] GetUartNames() => GetUartPorts().Select(x => x.Name).ToArray();

        public string[] GetI2cNames(byte[] addresses) => GetI2cPorts(addresses).Select(x => x.Name).ToArray();

        public string[] GetHidNames(bool activate) => GetHidPorts(activate).Select(x => x.Name).ToArray();

        protected virtual IInterface CreateInterface(PortName port)
        {
            // Cases are tried from top to bottom; I2C, Ethernet, server and share ports are passed
            // as their typed names, the others as the base PortName, and any unlisted type throws
            // NotSupportedException.
            switch ((object)port)
            {
                case UartPortName _:
                    return new UartInterface(port);
                case I2cPortName i2c:
                    return new I2cInterface(i2c);
                case AcmpPortName _:
                    return new AcmpInterface(port);
                case AcmpOverTerminalAPhyHostPortName _:
                    return new AcmpOverTerminalAPhyHostInterface(port);
                case HidPortName _:
                    return new HidInterface(port);
                case EthernetPortName ethernet:
                    return new EthernetInterface(ethernet);
                case APhyAppPortName _:
                    return new APhyAppInterface(port);
                case APhyAppSingleSocketPortName _:
                    return new APhyAppSingleSocketInterface(port);
                case ServerPortName server:
                    return new ServerInterface(server);
                case SharePortName share:
                    return new ShareInterface(share);
                default:
                    throw new NotSupportedException($"No interface for port '{port}'.");
            }
        }
    }
}
