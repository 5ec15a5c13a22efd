/*
 * Supplies firmware log messages for one named port, selected by timestamp.
 */
using System;

namespace Privito.Communication.Logger
{
    public interface IFirmwareLogsProvider
    {
        string PortName { get; }

        DateTime GetLastTimestamp();
        FirmwareLogMessage[] GetLogs(DateTime timestamp);
    }
}
