/*
 * Turns a user port argument into concrete port names and probes each port for a device.
 * GetPortNamesByArgPrefix sends the lowercased argument to a UART, I2C, Ethernet or server
 * resolver based on its prefix. Each resolver may expand an "a" (all) form into several names.
 * DetectDevices then calls DetectDevice on each name. DetectDevice asks the feature's HIF API for
 * firmware info and fills in the device. A failure is stored on the device instead of being
 * thrown, so one silent port does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Ethernet;
using Privito.Communication.I2c;
using Privito.Communication.Server;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Programming;

namespace CydaLio
{
    public static class DeviceDetector
    {
        /// <summary>
        /// Returns one device per port, in port order. This includes ports where detection failed;
        /// those devices carry their DiscoveryError.
        /// </summary>
        public static IEnumerable<DeviceBarebone> DetectDevices(NetworkAddress address, string[] ports, Feature feature)
        {
            var detectedDevices = new List<DeviceBarebone>();
            foreach (var port in ports)
            {
                var detectedDevice = DetectDevice(address, port, feature);
                detectedDevices.Add(detectedDevice);
            }

            return detectedDevices;
        }

        public static DeviceBarebone DetectDevice(NetworkAddress address, string port, Feature feature)
        {
            // The HIF API comes from the feature, so the feature decides how the port is opened
            // and spoken to.
            var hif = feature.CreateHifApi(port);

            var device = new DeviceBarebone(address) { PortName = port };
            try
            {
                // On success, the chip family and side are copied from the firmware info. Flash
                // gets an empty FlashInfo for that family.
                var firmware = hif.GetFirmwareInfo(device, false);
                device.Firmware = firmware;
                device.ChipFamily = firmware.Family;
                device.ChipSide = firmware.Side;
                device.Flash = FlashInfo.Empty(firmware.Family);

                // A side is printed only for families that have sides. Trim removes the trailing
                // space left when the side is empty.
                var side = device.ChipFamily.HasSides() ? device.ChipSide.ToString() : string.Empty;
                Console.WriteLine((port + " - " + device.ChipFamily.GetOfficialName() + " " + side).Trim());
            }
            catch (Exception ex)
            {
                // The exception is kept on the device and its message printed; it is not rethrown.
                device.DiscoveryError = ex;
                Console.WriteLine(port + " - nothing detected (" + ex.Message + ")");
            }

            return device;
        }

        public static string[] GetPortNamesByArgPrefix(string argument, Feature feature)
        {
            // The lowercasing happens here, so "COM3" resolves like "com3", and the hex patterns
            // below never see uppercase letters.
            argument = argument.ToLower();

            // The UART, I2C and Ethernet prefixes are checked before the server check. A server
            // argument that starts with one of those letters is never seen as a server argument.
            if (argument.StartsWith("u") || argument.StartsWith("com") || argument.StartsWith("ttyusb") || argument.StartsWith("ttys"))
            {
                return GetUartPortNames(argument, feature);
            }
            
            if (argument.StartsWith("i"))
            {
                return GetI2cPortNames(argument, feature);
            }
            
            if (argument.StartsWith("e"))
            {
                return GetEthernetPortNames(argument);
            }

            if (ServerPortContext.IsServerSpecific(argument))
            {
                return GetServerPortNames(argument);
            }

            throw new ArgumentException("Invalid port argument '" + argument + "'");
        }

        static string[] GetUartPortNames(string argument, Feature feature)
        {
            // For example, "com3" gives prefix "com" and number "3". "ttys0" matches because
            // "ttyusb" fails and "ttys" is tried next. Groups 1 and 2 are the named groups prefix
            // and number.
            var match = Regex.Match(argument.ToLower(), @"^(?<prefix>u|com|ttyusb|ttys)(?<number>a|\d+)$");
            if (match.Success)
            {
                var prefix = match.Groups[1].Value;
                var number = match.Groups[2].Value;

                // Only "ua" lists every UART. "coma" or "ttysa" match the pattern but pass both
                // checks and reach the exception.
                if (prefix == "u" && number == "a")
                {
                    return feature.App.PortFactory.GetUartNames();
                }

                if (number != "a")
                {
                    // The typed prefix is swapped for the effective UART prefix before the number
                    // is added.
                    var uartPrefix = PortPrefix.GetEffectiveUartPrefix(prefix);
                    return new[] { uartPrefix + number };
                }
            }

            throw new ArgumentException("Invalid UART port argument " + argument);
        }

        static string[] GetI2cPortNames(string argument, Feature feature)
        {
            I2cPortName portName;
            // A string that already parses as a full I2C port name is returned as it is, with no
            // bus lookup.
            if (I2cPortName.TryCreate(argument, out portName))
            {
                return new[] { argument };
            }

            // The traditional form is "i" plus a two-digit hex slave address or "a". For example,
            // "i50" means slave 0x50, and "ia" means every address in the settings.
            var matchTraditional = Regex.Match(argument.ToLower(), @"^i(?<slave>a|[0-9a-f]{2})$");
            var matchAardvarkSpecific = Regex.Match(argument.ToLower(), @"^i(?<slave>a|[0-9a-f]{2})-(?<adapter>\d+)$");

            if (matchTraditional.Success)
            {
                if (matchTraditional.Groups["slave"].Value == "a")
                {
                    return I2cInterface.GetAvailableNames(CydaLioSettings.Current.I2cAddresses);
                }

                var slaveAddress = Convert.ToByte(matchTraditional.Groups["slave"].Value, 16);

                var availableNames = I2cInterface.GetAvailableNames(new[] { slaveAddress });

                //  If no Aardvark is connected, just return placeholder name with 0 adapter ID
                if (availableNames.Length == 0)
                {
                    return new[] { (string)new I2cPortName(0, slaveAddress) };
                }
                //  If Aardvark(s) are connected, take the first
                else
                {
                    return availableNames.Take(1).ToArray();
                }
            }

            if (matchAardvarkSpecific.Success)
            {
                // For example, "ia-1" uses the configured addresses and picks adapter index 1, the
                // second adapter found. Only available names whose BusId equals that adapter's
                // serial number are kept.
                var slaveAddresses = new byte[0];

                if (matchAardvarkSpecific.Groups["slave"].Value == "a")
                {
                    slaveAddresses = CydaLioSettings.Current.I2cAddresses;
                }
                else
                {
                    var slaveAddress = Convert.ToByte(matchAardvarkSpecific.Groups["slave"].Value, 16);
                    slaveAddresses = new[] { slaveAddress };
                }

                int adapter = Convert.ToInt32(matchAardvarkSpecific.Groups["adapter"].Value);
                var adapters = AardvarkAdapter.FindAdapters().ToArray();

                if (adapters.Length > 0 && adapter < adapters.Length)
                {
                    var id = adapters[adapter].SerialNumber;
                    return I2cInterface.GetAvailableNames(slaveAddresses).Select(x => new I2cPortName(x)).Where(x => x.BusId == id).Select(x => x.ToString()).ToArray();
                }
                else
                {
                    // With no adapters, or an index past the end, a placeholder with adapter 0 and
                    // the first address is returned. First throws if the configured address list
                    // is empty.
                    return new[] { (string)new I2cPortName(0, slaveAddresses.First()) };
                }
            }

            throw new ArgumentException("Invalid I2C port argument " + argument);
        }

        static string[] GetEthernetPortNames(string argument)
        {
            // The traditional form is "e<index or a>-<12 hex digits of remote MAC>". The full form
            // names both local and remote MACs.
            var matchTraditional = Regex.Match(argument, @"^e(?<interfaceIndex>a|\d+)-(?<remoteMac>[0-9a-f]{12})$");
            var matchFull = Regex.Match(argument, @"^eth-(?<localMac>[0-9a-f]{12})-(?<remoteMac>[0-9a-f]{12})$");

            // "ea" asks every interface for the broadcast MAC.
            if (argument.Equals("ea"))
            {
                return EthernetInterface.GetAvailableNames(new[] { MacAddress.Broadcast }).ToArray();
            }
            
            if (matchTraditional.Success)
            {
                var remoteMac = new MacAddress(matchTraditional.Groups["remoteMac"].Value);
                var names = EthernetInterface.GetAvailableNames(new[] { remoteMac });

                if (matchTraditional.Groups["interfaceIndex"].Value == "a")
                {
                    return names.ToArray();
                }

                int interfaceIndex = int.Parse(matchTraditional.Groups["interfaceIndex"].Value);
                // The index picks a position in the list of names found. An index out of range
                // gives an empty array, not an error.
                return names.Where((x, index) => index == interfaceIndex).ToArray();
            }
            
            if (matchFull.Success)
            {
                var localMac = new MacAddress(matchFull.Groups["localMac"].Value);
                var remoteMac = new MacAddress(matchFull.Groups["remoteMac"].Value);

                // The local device list is refreshed first. The full form resolves only if the
                // given local MAC belongs to a present adapter.
                var localDevices = EthernetManager.Instance.RefreshLocalEthernetDevices();
                var localDevice = localDevices.FirstOrDefault(x => x.Mac == localMac);

                if (localDevice != null)
                {
                    var portName = new EthernetPortName(localDevice.Mac, remoteMac);
                    return new[] { (string)portName };
                }
            }

            // Ethernet arguments that match nothing return an empty array, while the UART and I2C
            // resolvers throw.
            return new string[0];
        }

        static string[] GetServerPortNames(string argument)
        {
            // The server address, interface, autodetection flag, adapter indexes and device
            // details all come from parsing the argument.
            var context = new ServerPortContext(argument);
            var serverUri = new ServerUri(context.ServerAddress);
            IServerClient serverClient = null;

            try
            {
                serverClient = ServerClients.GetClient(serverUri);
                
                //  If not autodetection, return specific ServerPortName
                if (!context.IsAutodetection)
                {
                    // For UART the port name is built straight from the argument, without asking
                    // the server.
                    if (context.DeviceInterface == InterfaceType.Uart)
                    {
                        var portName = context.MakePortName();
                        return new[] { portName };
                    }
                    else if (context.DeviceInterface == InterfaceType.I2c)
                    {
                        var ports = serverClient.GetPorts(InterfaceType.I2c)
                            .Select(x => new I2cPortName(x.Name))
                            .Where(y => y.SlaveAddress == context.I2cSlaveAddress);

                        // The adapter index counts only among ports with the requested slave
                        // address.
                        if (context.I2cAdapterIndexExists)
                        {
                            ports = ports.Where((x, index) => index == context.I2cAdapterIndex);
                        }

                        return ports.Select(x => ServerPortName.Make(context.ServerAddress, x)).ToArray();
                    }
                    else if (context.DeviceInterface == InterfaceType.Ethernet)
                    {
                        if (context.EthAdapterIndexExists)
                        {
                            // Here the index is the position in the server's full Ethernet list,
                            // counted before the remote-MAC filter, unlike the I2C case.
                            var ports = serverClient.GetPorts(InterfaceType.Ethernet)
                                .Select((x, index) => new { Index = index, Name = new EthernetPortName(x.Name) })
                                .Where(x => x.Index == context.EthAdapterIndex && x.Name.RemoteMac == context.DeviceMac);
                            return ports.Select(x => ServerPortName.Make(context.ServerAddress, x.Name.ToString())).ToArray();
                        }
                        else
                        {
                            return new[] { context.MakePortName() };
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Not supported Server Interface");
                    }
                }
                else
                {
                    // Autodetection returns every server port of the requested interface, each
                    // wrapped with the server address.
                    var names = serverClient.GetPorts(context.DeviceInterface)
                        .Select(y => y)
                        .Select(x => ServerPortName.Make(context.ServerAddress, x.Name)).ToArray();
                    return names;
                }
            }
            catch
            {
            }
            finally 
            {
                // The client is closed on every path. The empty catch above also swallows the
                // unsupported-interface ArgumentException, which then ends in an empty result.
                if (serverClient != null)
                {
                    serverClient.Close();
                }
            }

            return new string[0];
        }
    }
}
