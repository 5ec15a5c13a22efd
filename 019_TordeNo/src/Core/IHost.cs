/*
 * Port registry contract: refresh name lists per port kind, fetch or create a port by name, and
 * close ports.
 */
using Privito.Communication;

namespace TordeNo.Core
{
  public interface IHost
  {
    PortName[] RefreshUartPortNames();
    PortName[] RefreshI2cPortNames();
    PortName[] RefreshEthernetPortNames();
    PortName[] RefreshAcmpPortNames();

    Port GetOrCreatePort(string name);

    void ClosePorts();
  }
}
