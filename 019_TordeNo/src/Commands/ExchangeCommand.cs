/*
 * Forwards one exchange request to a port: Execute finds or creates the port named in
 * ExchangeInfo.Port through the host, hands it the whole ExchangeInfo, and returns the bytes the
 * port's Exchange call gives back.
 */
using TordeNo.Core;

namespace TordeNo.Commands
{
  public class ExchangeInfo
  {
    public int Version { get; set; }
    public string Port { get; set; }
    public string Protocol { get; set; }

    public byte[] Payload { get; set; }

    public int? ExpectedResponseLength { get; set; }

    public int? Rate { get; set; }
  }

  public class ExchangeCommand
  {
    private IHost _host;

    public ExchangeCommand(IHost host)
    {
      _host = host;
    }

    public byte[] Execute(ExchangeInfo exchange)
    {
      return _host.GetOrCreatePort(exchange.Port).Exchange(exchange);
    }
  }

}
