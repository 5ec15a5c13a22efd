/*
 * Groups server helpers: converting protocols to and from the names sent to the server, listing
 * local IPv4 endpoints, launching the server process, and talking to a locally running server over
 * its control pipe. TryGetLocalAddress and TryStopLocal send their requests through
 * LocalServerPipe and report any failure as false. IsLocal compares an address with the one the
 * local server reports.
 */
namespace Privito.Communication.Server
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Collections.Generic;

    using Privito.Common.Platform;

    using AddressFamily = System.Net.Sockets.AddressFamily;

    public static class ServerUtils
    {
        public static string DefaultPath => PlatformInfo.IsWin ? @".\TordeNo.exe" : "./TordeNo"; // Path in release package

        public static string DebugPath => @"..\..\..\..\Privito\output\Debug\TordeNo\net48\TordeNo.exe"; // Path on Debug version

        public static string VCP => "vcp";

        public static string SerializeProtocol(ProtocolType protocol)
        {
            // VcpOverDbg is left out here and sent under its enum name; other VCP protocols share
            // one name, which ParseProtocol expands back by interface.
            if (protocol.SupportsVcp() && protocol != ProtocolType.VcpOverDbg)
            {
                // In order to support different interfaces, VCP needs to be generically serialized
                return VCP;
            }

            if (protocol == ProtocolType.Hif1OverDbg)
            {
                return "AyalonOverDbg";
            }

            if (protocol == ProtocolType.Hif1OverI2c)
            {
                return "AyalonOverI2c";
            }

            return protocol.ToString();
        }

        public static ProtocolType ParseProtocol(InterfaceType @interface, string protocol)
        {
            // This match is case-sensitive, while the names below compare case-insensitively.
            // Example: vcp with InterfaceType.I2c gives VcpOverI2c; an interface not listed gives
            // ProtocolType.None rather than an error.
            if (protocol == VCP)
            {
                // In order to support different interfaces, VCP needs to be generically deserialized
                switch (@interface)
                {
                    case InterfaceType.Uart:
                        return ProtocolType.VcpOverRif;
                    case InterfaceType.I2c:
                        return ProtocolType.VcpOverI2c;
                    case InterfaceType.Hid:
                        return ProtocolType.VcpOverHid;
                    case InterfaceType.Ethernet:
                        return ProtocolType.VcpOverEthernet;
                    default:
                        return ProtocolType.None;
                }
            }

            if (protocol.ToLower() == "AyalonOverDbg".ToLower())
            {
                return ProtocolType.Hif1OverDbg;
            }

            if (protocol.ToLower() == "AyalonOverI2c".ToLower())
            {
                return ProtocolType.Hif1OverI2c;
            }

            // Other names fall back to case-insensitive enum parsing; a name that fails here
            // throws.
            if (Enum.TryParse(protocol, true, out ProtocolType value))
            {
                return value;
            }

            throw new Exception("Invalid protocol: " + protocol);
        }

        public static List<ServerAddress> GetAvailableAddresses(int port)
        {
            // Each IPv4 unicast address on an interface that is up becomes a tcp address with the
            // given port; loopback is included when its interface is up.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                .Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(x => new ServerAddress($"{ServerAddress.TcpPrefix}{x.Address}:{port}"))
                .ToList();
        }

        public static bool TryGetLocalAddress(out ServerAddress address)
        {
            try
            {
                var response = LocalServerPipe.RunRequest(ServerPipeMessage.GET_ADDRESS_REQUEST);
                // An empty reply, sent when the server has no address set, fails ServerAddress
                // parsing and leads to false.
                address = new ServerAddress(response);
                return true;
            }
            catch (Exception exception)
            {
                Logs.Default.Debug("Failed to get Local Address. Reason: " + exception.Message);
            }

            address = null;
            return false;
        }

        public static void StartServer(string path, string address)
        {
            var fullPath = Path.GetFullPath(path);
            var dir = Path.GetDirectoryName(fullPath);
            // The address is passed in quotes after --address, and the working directory is the
            // executable's folder; the call does not wait for the process.
            var processStartInfo = new ProcessStartInfo(fullPath, "--address \"" + address + "\"")
            {
                WorkingDirectory = dir,
                WindowStyle = ProcessWindowStyle.Minimized,
            };

            try
            {
                Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to run \"" + processStartInfo.FileName + " " + processStartInfo.Arguments + "\"", ex);
            }
        }

        public static bool TryStopLocal()
        {
            try
            {
                // True means the stop request got its reply, not that the server process has
                // exited.
                LocalServerPipe.RunRequest(ServerPipeMessage.STOP_REQUEST);
                return true;
            }
            catch (Exception exception)
            {
                Logs.Default.Debug($"Failed to Stop Local Server.", exception);
            }

            return false;
        }

        public static bool IsLocal(ServerAddress address)
        {
            try
            {
                IPAddress ipAddress = null;
                // Check if the Host is resolved. If the provided address is an IP 
                // address it's resolved. Otherwise it always host name
                if (!IPAddress.TryParse(address.Host, out ipAddress))
                {
                    var ipAddresses = Dns.GetHostAddresses(address.Host)
                        .Where(x => x.AddressFamily == AddressFamily.InterNetwork)
                        .ToArray();
                    if (ipAddresses.Length == 0)
                    {
                        return false;
                    }

                    if (!TryGetLocalAddress(out ServerAddress local))
                    {
                        return false;
                    }

                    if (local.Port != address.Port)
                    {
                        return false;
                    }

                    // Domain name could be matched with one of many IpAddresses
                    return ipAddresses.Any(x => x.ToString() == local.Host);
                }

                // Fast check against known Host IP address
                if (TryGetLocalAddress(out ServerAddress localAddress))
                {
                    return localAddress.Host == address.Host && localAddress.Port == address.Port;
                }
            }
            catch (Exception ex)
            {
                // Errors such as a failed DNS lookup are logged and count as not local.
                Logs.Default.Warn($"Error checking local server address '{address}'", ex);
            }

            return false;
        }
    }
}
