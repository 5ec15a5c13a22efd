/*
 * Client for a remote server. It lists ports, forwards a payload exchange to a named port and
 * protocol, reads firmware logs, and gets or replaces settings. Close ends its use.
 */
using System;
using System.Collections.Generic;

namespace Privito.Communication.Server
{
    public interface IServerClient
    {
        Version Version { get; }

        PortInfo[] GetPorts(InterfaceType type);
        PortInfo[] GetAllPorts();

        byte[] Exchange(int version, string port, string protocol, byte[] payload, int? expectedResponseLength, int? rate);

        DateTime GetFwLogsLastTimestamp(string port);
        Logger.FirmwareLogMessage[] GetFwLogs(string port, DateTime timestamp);

        Dictionary<string, string> GetSettings();
        Dictionary<string, string> SetSettings(Dictionary<string, string> settings);

        void Close();
    }
}
