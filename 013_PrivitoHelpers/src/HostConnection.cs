/*
 * Models a host whose port connections each hold chips. Discover builds ports from the enabled
 * interface types in the order UART, I2C, HID, ACMP, replaces Ports, and optionally lets each port
 * discover its chips. It is refused when an owner host was given, which is proxy mode. Chips
 * flattens every port's chips into a new collection on each access, and AddPort replaces Ports
 * with an extended copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication;
using Privito.Communication.Acmp;
using Privito.Discovering;
using IChip = Privito.Discovering.IChipConnection;

namespace Privito.Helpers {
  public class HostConnection {
    public IHostConnection Owner { get; }
    public bool IsProxyMode => Owner != null;
    public PortConnectionCollection Ports { get; private set; }
    /// <summary>
    /// Each get builds a new collection, so aliases added to one result are gone on the next
    /// access, though the chips in it are the same instances.
    /// </summary>
    public ChipConnectionCollection Chips => new ChipConnectionCollection(from x in Ports from y in x.Chips select y);

    /// <summary>
    /// Creates a Host (based) connection.
    /// </summary>
    public HostConnection() : this(null) { }

    /// <summary>
    /// Creates a Proxy (based) connection.
    /// </summary>
    /// <param name="host">Host instance to proxy.</param>
    public HostConnection(IHostConnection host) {
      Owner = host;
      Ports = new PortConnectionCollection();
    }

    /// <summary>
    /// Discovers connected devices.
    /// </summary>
    public void Discover() {
      // This overload leaves HID and ACMP off and uses the default I2C addresses.
      HostConnectionDiscoveryOptions options = new HostConnectionDiscoveryOptions() { Recursive = true, UartEnabled = true, I2cEnabled = true };
      Discover(options);
    }

    /// <summary>
    /// Discovers connected devices.
    /// </summary>
    /// <param name="options">Options for discovery.</param>
    public void Discover(HostConnectionDiscoveryOptions options) {
      if(IsProxyMode) throw new InvalidOperationException("Can not run Discover in Proxy mode.");

      List<PortConnection> newPorts = new List<PortConnection>();
      if(options.UartEnabled) {
        foreach(string name in Uart.GetPortNames()) {
          PortConnection o = new PortConnection(name);
          newPorts.Add(o);
        }
      }
      if(options.I2cEnabled) {
        foreach(string name in I2c.GetPortNames(options.I2cAddresses)) {
          PortConnection o = new PortConnection(name);
          newPorts.Add(o);
        }
      }
      if(options.HidEnabled) {
        foreach(string name in Hid.GetPortNames()) {
          PortConnection o = new PortConnection(name);
          newPorts.Add(o);
        }
      }
      if(options.AcmpEnabled) {
        foreach(string name in AcmpInterface.GetAvailableNames()) {
          PortConnection o = new PortConnection(name);
          newPorts.Add(o);
        }
      }
      // Existing PortConnection objects are dropped rather than merged, so any state held on them
      // is lost.
      Ports = new PortConnectionCollection(newPorts);

      if(options.Recursive) {
        foreach(PortConnection p in Ports) {
          p.Discover();
        }
      }
    }

    /// <summary>
    /// Creates a port connection.
    /// </summary>
    /// <param name="name">Port to create the connection with.</param>
    /// <returns>Formed port connection.</returns>
    public PortConnection AddPort(string name) {
      PortConnection res = new PortConnection(name);
      // No duplicate-name check is made here; adding the same name twice creates two port
      // connections.
      Ports = new PortConnectionCollection(Ports.Concat(new PortConnection[] { res }));
      return res;
    }
  }
}
