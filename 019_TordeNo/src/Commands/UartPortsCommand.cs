/*
 * Four commands, one per port kind (UART, I2C, Ethernet, ACMP). Each asks the host to refresh that
 * kind's port list and returns the resulting names. Each keeps the host given to its constructor
 * and makes a single call on it per Execute.
 */
using Privito.Communication;
using TordeNo.Core;

namespace TordeNo.Commands
{

  public class UartPortsCommand
  {
    private IHost _host;

    public UartPortsCommand(IHost host)
    {
      _host = host;
    }

    public PortName[] Execute()
    {
      return _host.RefreshUartPortNames();
    }
  }

  public class I2cPortsCommand
  {
    private IHost _host;

    public I2cPortsCommand(IHost host)
    {
      _host = host;
    }

    public PortName[] Execute()
    {
      return _host.RefreshI2cPortNames();
    }
  }

  public class EthernetPortsCommand
  {
    private IHost _host;

    public EthernetPortsCommand(IHost host)
    {
      _host = host;
    }

    public PortName[] Execute()
    {
      return _host.RefreshEthernetPortNames();
    }
  }

  public class AcmpPortsCommand
  {
    private IHost _host;

    public AcmpPortsCommand(IHost host)
    {
      _host = host;
    }

    public PortName[] Execute()
    {
      return _host.RefreshAcmpPortNames();
    }
  }
}
