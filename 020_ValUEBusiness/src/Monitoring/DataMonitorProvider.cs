/*
 * Base class for the monitoring providers that writes failure warnings to the logger named after
 * the chip's port. LogGetDataFailed formats a resource message with the chip's full name, while
 * the other helpers prefix the given text with "Device", the full name and a colon.
 */
using System;
using ValUE.Business.Resources;
using ValUE.Common.Logging;
using Privito.Common.Logging;

namespace ValUE.Business.Monitoring
{
    public class DataMonitorProvider
    {
        public void LogGetDataFailed(Chip chip, Exception ex)
        {
            Logs.Get(chip.PortName).Warn(format => format(MonitoringResources.DataMonitor_GetData_Error, (object)chip.FullName), ex);
        }

        public void LogGetLeafFailed(Chip chip, Exception ex)
        {
            LogFailed("Performance monitoring failed to get leaf.", chip, ex);
        }

        public void LogSetLeafFailed(Chip chip, Exception ex)
        {
            LogFailed("Performance monitoring failed to set leaf.", chip, ex);
        }

        public void LogFailed(string error, Chip chip, Exception ex)
        {
            string message = "Device " + chip.FullName + ": " + error;
            Logs.Get(chip.PortName).Warn(message, ex);
        }
    }
}
