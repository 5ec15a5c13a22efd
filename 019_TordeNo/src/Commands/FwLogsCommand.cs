/*
 * Two commands that read firmware logs from a port the host finds or creates by name. One returns
 * the port's last log timestamp, and the other passes a timestamp to the port's GetLogs and
 * returns the messages.
 */
using System;
using Privito.Communication.Logger;
using TordeNo.Core;

namespace TordeNo.Commands
{
  public class FwLogsCommand
  {
    private IHost _host;

    public FwLogsCommand(IHost host)
    {
      _host = host;
    }

    public FirmwareLogMessage[] Execute(string portName, DateTime timestamp)
    {
      return _host.GetOrCreatePort(portName).GetLogs(timestamp);
    }
  }

  public class FwLogsTimestampCommand
  {
    private IHost _host;

    public FwLogsTimestampCommand(IHost host)
    {
      _host = host;
    }

    public DateTime Execute(string portName)
    {
      return _host.GetOrCreatePort(portName).GetLastTimestamp();
    }
  }
}
