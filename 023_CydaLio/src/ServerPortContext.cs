/*
 * Parses a server port argument of the form [tcp:]host[:port]/device into a server address and a
 * device port description. Parse first rewrites the host part into a four-part split that later
 * steps index. It then classifies the device by its lowercase prefix and fills the fields for that
 * interface. DevicePortName rebuilds a canonical name from those fields, and MakePortName joins it
 * with the address. Names starting with ua, ia or ea count as autodetection and leave their
 * number, address and MAC fields unparsed.
 */
using System;
using Privito.Communication;
using Privito.Communication.Server;

namespace CydaLio {

    public class ServerPortContext {

        #region Properties

        public bool IsAutodetection => (_devPortName.StartsWith("ua") ||
                                        _devPortName.StartsWith("ia") ||
                                        _devPortName.StartsWith("ea"));

        public ServerAddress ServerAddress { get; private set; }
        public InterfaceType DeviceInterface { get; private set; }

        public byte UartPortNumber;

        public byte I2cSlaveAddress;

        public bool I2cAdapterIndexExists { get; private set; } = false;
        public int I2cAdapterIndex { get; private set; } = 0;

        public MacAddress HostMac { get; private set; } = null;
        public MacAddress DeviceMac { get; private set; } = null;
        public bool EthAdapterIndexExists { get; private set; } = false;
        public int EthAdapterIndex { get; private set; } = 0;

        private string _devPortName;

        public string DevicePortName {
            get {
                switch (DeviceInterface) {

                    case InterfaceType.Uart:
                        // Both u and com names map to a COM name built from the parsed number, so
                        // u3 and com3 each give COM3.
                        if (_devPortName.StartsWith("u") || _devPortName.StartsWith("com"))
                            return string.Format("COM{0}", UartPortNumber);
                        else if (_devPortName.StartsWith("ttyusb"))
                            return string.Format("ttyUSB{0}", UartPortNumber);
                        else if (_devPortName.StartsWith("ttys"))
                            return string.Format("ttyS{0}", UartPortNumber);
                        else 
                            //for future UART interfaces 
                            return (_devPortName ?? "");
                    case InterfaceType.I2c:
                        // Formats the slave address as two hex digits plus the adapter index, so
                        // slave 0x28 on adapter 0 gives i28-0; without an index, the lowercased
                        // input name is returned.
                        if (I2cAdapterIndexExists)
                            return string.Format("i{0:X2}-{1}", I2cSlaveAddress, I2cAdapterIndex);
                        else
                            return _devPortName;
                    case InterfaceType.Ethernet:
                        var hmac = HostMac?.ToString().Replace("-", "");
                        var dmac = DeviceMac.ToString().Replace("-", "");
                        if (EthAdapterIndexExists)
                            return string.Format("e{0}-{1}", EthAdapterIndex, dmac);
                        else
                            return "ETH-" + hmac + "-" + dmac;

                    default:
                        throw new ArgumentException("Invalid Server Interface - '" + DeviceInterface.ToString() + "'");
                }
            }
        }

        #endregion

        #region Public

        public ServerPortContext(string argument) {
            Parse(argument);
        }

        public string MakePortName() {
            return ServerPortName.Make(ServerAddress, DevicePortName);
        }

        public void Parse(string arg) {

            var parts = arg.Split('/');

            // [tcp:]ip[:port]/id -> [tcp:]//ip:port/id
            if (parts.Length == 2) {
                // Strips an optional case-insensitive tcp: prefix, then rebuilds the argument with
                // the TCP prefix, adding port 11000 when no port is given: localhost/u3 becomes
                // localhost:11000/u3 behind that prefix.
                var host = parts[0].StartsWith(ServerAddress.TCP + ":", StringComparison.OrdinalIgnoreCase)
                    ? parts[0].Substring(ServerAddress.TCP.Length + 1) : parts[0];
                if (host.Contains(":")) //ip:port
                    parts = (ServerAddress.TcpPrefix + host + "/" + parts[1]).Split('/');
                else //ip
                    parts = string.Format("{0}{1}:{2}/{3}", ServerAddress.TcpPrefix, host, 11000, parts[1]).Split('/');
            }
            
            // [tcp:]//host/id -> [tcp:]//host:port/id
            else if (parts.Length == 4) {
                if (!parts[2].Contains(":"))
                    parts = string.Format("{0}//{1}:{2}/{3}", parts[0], parts[2], 11000, parts[3]).Split('/');
            }

            //unexpected form
            else
                throw new ArgumentException("Invalid Server Port argument '" + arg + "'");

            // Lowercasing makes every later prefix test case-insensitive, and splitting on dashes
            // yields the index or MAC parts.
            _devPortName = parts[3].ToLower();
            var parts2 = _devPortName.Split('-');
            // [tcp:]//host:port/id
            ServerAddress = new ServerAddress(parts[0] + "//" + parts[2]);
            // No UART prefix starts with i or e, so the test order does not change the result; any
            // other name becomes Undefined and reaches the CommandLineException below.
            DeviceInterface =
                    _devPortName.StartsWith("i") ?
    	            InterfaceType.I2c:
                    ((_devPortName.StartsWith("u") || _devPortName.StartsWith("com") 
                    || _devPortName.StartsWith("ttyusb") || _devPortName.StartsWith("ttys")) ? 
                    InterfaceType.Uart :
                    (_devPortName.StartsWith("e")?
                    InterfaceType.Ethernet:
                    InterfaceType.Undefined));
    
            // Only a name with exactly one dash, such as i28-0, records an adapter index;
            // Convert.ToInt32 throws FormatException if the text after the dash is not a number.
            if (DeviceInterface == InterfaceType.I2c)
                if (parts2.Length == 2) {
                    I2cAdapterIndexExists = true;
                    I2cAdapterIndex = Convert.ToInt32(parts2[1]);
                }

            if (DeviceInterface == InterfaceType.Uart) {
                if (!IsAutodetection)
                    UartPortNumber = PortNameUtils.ParseUartPortNumber(_devPortName);
            }
            else if (DeviceInterface == InterfaceType.I2c) {
                if (!IsAutodetection)
                    I2cSlaveAddress = PortNameUtils.ParseI2cSlaveAddress(_devPortName);
            }
            else if (DeviceInterface == InterfaceType.Ethernet) {
                if (!IsAutodetection) {
                    // Three parts mean eth-hostmac-devicemac; any other count is read as
                    // e<index>-devicemac, so e1-... gives index 1, and int.Parse throws
                    // FormatException when the text after the first letter is not digits.
                    if (parts2.Length == 3) {
                        HostMac = new MacAddress(parts2[1]);
                        DeviceMac = new MacAddress(parts2[2]);
                    }
                    else { 
                        EthAdapterIndexExists = true;
                        EthAdapterIndex = int.Parse(parts2[0].Substring(1));
                        DeviceMac = new MacAddress(parts2[1]);
                    }
                }
            }
            else
                throw new CommandLineException("Not Supported Server Interface. Expected: Uart, I2c, Ethernet");
        }

        /// <summary>
        /// Returns true for the TCP prefix, localhost, the loopback prefix, or any colon or slash,
        /// so a plain device name like u3 returns false.
        /// </summary>
        public static bool IsServerSpecific(string arg) {
            foreach (var prefix in new[] { PortPrefix.TCP, "localhost","127.0.0.1" })
                if (arg.StartsWith(prefix))
                    return true;
            return arg.Contains(":") || arg.Contains("/");
        }

        #endregion
    }
}
