/*
 * Keeps one Port object per port name, shared across interface types, and keeps the map in step
 * with the hardware. Each Refresh method asks one interface for its available names, subject to
 * the config's filters and enable flags. RefreshPorts then adds newly seen ports and removes and
 * closes ports of that type that have disappeared. GetOrCreatePort hands out a port by name,
 * creating it on demand, and ClosePorts empties the map.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Platform;
using Privito.Communication;
using Privito.Communication.Acmp;
using Privito.Communication.Ethernet;
using Privito.Communication.I2c;
using Privito.Communication.Serial;
using TordeNo.Config;

namespace TordeNo.Core
{
    public class Host : IHost
    {
        private IConfigProvider _configProvider;
        /// <summary>
        /// Guarded by locking on the dictionary itself in GetOrCreatePort and RefreshPorts.
        /// </summary>
        private Dictionary<PortName, Port> _ports;

        public Host(IConfigProvider configProvider)
        {
            _configProvider = configProvider;
            _ports = new Dictionary<PortName, Port>();
        }

        public PortName[] RefreshUartPortNames()
        {
            var names = UartInterface.GetAvailableNames();

            // Names are filtered through the config before they become ports.
            var portNames = _configProvider.Config.FilterUartNames(names)
                .Select(x => PortName.Create(x))
                .ToArray();
            RefreshPorts(InterfaceType.Uart, portNames);
            return portNames;
        }

        public PortName[] RefreshI2cPortNames()
        {
            // Returning early skips RefreshPorts, so I2C ports already in the map are left in
            // place.
            if (!_configProvider.Config.I2cEnabled)
                return new I2cPortName[0];

            var names = I2cInterface.GetAvailableNames(_configProvider.Config.I2cSlaves);

            var ports = names
                .Select(x => PortName.Create(x))
                .Cast<I2cPortName>()
                .ToArray();
            RefreshPorts(InterfaceType.I2c, ports);
            return ports;
        }

        public PortName[] RefreshEthernetPortNames()
        {
            // Ethernet ports are listed only on Windows; elsewhere an empty array comes back and
            // nothing is refreshed.
            if (PlatformInfo.IsWin)
            {
                if (_configProvider.Config.EthernetEnabled)
                {
                    EthernetManager.Instance.StartDispatcher();

                    var names = EthernetInterface.GetAvailableNames();

                    var ports = names
                        .Select(x => PortName.Create(x))
                        .ToArray();
                    RefreshPorts(InterfaceType.Ethernet, ports);
                    return ports;
                }
                else
                {
                    // Disabling ethernet stops the dispatcher but does not remove existing
                    // Ethernet ports.
                    EthernetManager.Instance.StopDispatcher();
                }
            }
            return new EthernetPortName[0];
        }

        public PortName[] RefreshAcmpPortNames()
        {
            if (!_configProvider.Config.AcmpEnabled)
                return new AcmpPortName[0];

            var names = AcmpInterface.GetAvailableNames();

            var ports = names
                .Select(x => PortName.Create(x))
                .Cast<AcmpPortName>()
                .ToArray();
            RefreshPorts(InterfaceType.Acmp, ports);
            return ports;
        }

        public Port GetOrCreatePort(string name)
        {
            lock (_ports)
            {
                var portName = PortName.Create(name);
                if (!_ports.ContainsKey(portName))
                {
                    // A port is created closed, and its interface is opened on first use.
                    _ports.Add(portName, new Port((string)portName));
                }
                return _ports[portName];
            }
        }

        public void ClosePorts()
        {
            // The values are copied first because entries are removed from the dictionary inside
            // the loop.
            foreach (var port in _ports.Values.ToArray())
            {
                _ports.Remove(port.Name);
                port.Close();
            }
        }

        private void RefreshPorts(InterfaceType type, PortName[] activePorts)
        {
            lock (_ports)
            {
                foreach (var name in activePorts)
                {
                    if (!_ports.ContainsKey(name))
                    {
                        var port = new Port((string)name);
                        _ports.Add(port.Name, port);
                    }
                }

                // Only ports of the refreshed type are removed, so a UART refresh never closes I2C
                // or Ethernet ports.
                foreach (var port in _ports.Values.Where(x => x.Type == type).ToArray())
                {
                    if (!activePorts.Contains(port.Name))
                    {
                        _ports.Remove(port.Name);
                        port.Close();
                    }
                }
            }
        }
    }
}
