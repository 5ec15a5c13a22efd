/*
 * Base class for command features. It holds the app and the parsed parameters, builds the device
 * network address and port argument, and offers helpers that find devices and build HIF or debug
 * APIs over a transport chosen by port interface and protocol. The constructor may start a local
 * communication server when the port points at localhost. The helpers depend on the port argument,
 * which exists only when a port parameter was given.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Acmp;
using Privito.Communication.Dbg;
using Privito.Communication.Ethernet;
using Privito.Communication.Hif;
using Privito.Communication.Server;
using Privito.Communication.Vcp;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Communication.Utils;
using Tools.Scripting;
using SystemCmd = System.Console;
using CydaLio.Exceptions;

namespace CydaLio
{
    public abstract class Feature
    {
		protected readonly PortArgument _portArgument;

		public abstract void Execute();

		/// <summary>
		/// Gets value
		/// </summary>
		public CydaLioApp App { get; }

		/// <summary>
		/// Gets value
		/// </summary>
		protected FeatureParameters Parameters { get; }

		/// <summary>
		/// Gets value
		/// </summary>
		public CommandId Command => Parameters.Command;

		/// <summary>
		/// Gets value
		/// </summary>
		public string CommandName => Command.ToString().ToUpper();

		/// <summary>
		/// Gets value
		/// </summary>
		public virtual string FeatureName => CommandName;

		/// <summary>
		/// Gets value
		/// </summary>
		protected string PortMask => _portArgument.PortMask;

		/// <summary>
		/// Gets value
		/// </summary>
		protected NetworkAddress Address { get; }

		protected Feature(CydaLioApp app, FeatureParameters parameters)
		{
			App = app;
			Parameters = parameters;
			
			if (Parameters != null)
			{
				// Defaults apply when a value is not given: an empty MAC, TPG 0 and subsystem id
				// 0xFFFF.
				var macAddress = Parameters.GetCustomOrDefault(ParameterId.Mac, x => new MacAddress(x), MacAddress.Empty);
                var tpg = Parameters.GetHexAsUshortOrDefault(ParameterId.Tpg, 0);
				var subsystemId = Parameters.GetHexAsUshortOrDefault(ParameterId.SubsystemId, 0xFFFF);

				// Without a port parameter, _portArgument and Address stay null, and PortMask and
				// the device helpers cannot be used.
				if (Parameters[ParameterId.Port] != string.Empty)
				{
					_portArgument = new PortArgument(Parameters[ParameterId.Port]);
					Address = new VcpNetworkAddress(macAddress, tpg, subsystemId);
				}

                // Only a server context pointing at localhost is checked. A local server already
                // running on a non-localhost address is an error, and if none is found, one is
                // started on the default TCP address.
                if (_portArgument != null && _portArgument.ServerContext != null && _portArgument.ServerContext.ServerAddress.IsLocalhost)
                {
                    if (ServerUtils.TryGetLocalAddress(out var runningAddress))
                    {
                        if (!runningAddress.IsLocalhost)
                        {
                            throw new System.Exception($"TordeNo is already running on '{runningAddress}'");
                        }
                    }
                    else
                    {
                        ServerUtils.StartServer(ServerUtils.DefaultPath, ServerAddress.DEFAULT_ADDRESS_TCP);
                    }
                }
            }
		}
		
		/// <summary>
		/// Resolves list of DeviceBarebones by port mask.
		/// </summary>
		protected List<DeviceBarebone> ResolveDeviceList()
		{
			var portNames = DeviceDetector.GetPortNamesByArgPrefix(PortMask, this);

			// Autodetection probes every matching port; otherwise one device on the first matching
			// port is assumed without probing.
			return _portArgument.IsAutodetection
				? DeviceDetector.DetectDevices(Address, portNames, this).ToList()
				: new List<DeviceBarebone> { new DeviceBarebone(Address) { PortName = portNames.First() } };
		}

        protected List<DeviceBarebone> DetectDevices()
        {
            var portNames = DeviceDetector.GetPortNamesByArgPrefix(PortMask, this);

            // Force mode wraps every matching port as a device without probing, so none of them
            // has a discovery error.
            if (CydaLioSettings.Current.ForceModeEnabled)
            {
                return portNames.Select(x => new DeviceBarebone(Address) { PortName = x }).ToList();
            }

            return DeviceDetector.DetectDevices(Address, portNames, this).ToList();
        }
        
        protected virtual DeviceBarebone ValidateDevices(List<DeviceBarebone> devices)
        {
            var portNames = string.Join(", ", devices.Select(x => x.PortName));
            var devicesInitialCount = devices.Count();
            // An empty list also lands here, since removing 0 of 0 equals the initial count.
            // Example: 3 ports with 2 errors leave one device, which is returned, while two good
            // devices throw below.
            if (devices.RemoveAll(x => x.DiscoveryError != null) == devicesInitialCount)
            {
                throw new NoSuitableDeviceFound($"{devicesInitialCount} ports scanned ({portNames}). No such device found.");
            }
            if (devices.Count() > 1)
            {
                throw new NoSuitableDeviceFound("Please make sure PC is connected to 1 device only");
            }
            return devices.First();
        }

        public HifApi CreateHifApi(string portName)
        {
            var transport = CreateVcpTransport(portName);
            var api = new HifApi(transport);
            if (Address is VcpNetworkAddress vcpAddress)
            {
                // For port id 0, any nonzero setting means the subsystem id is sent; for other
                // ports, only the Use value does.
                var subsystemIdExists = vcpAddress.PortId == 0
                                            ? (int)CydaLioSettings.Current.SubSystemBitValue != 0
                                            : CydaLioSettings.Current.SubSystemBitValue == SubSystemBitValues.Use;
                api.Context.Options.Vcp.SubsystemIdExists = subsystemIdExists;
            }
            api.Context.ApplyCommunicationOptions(api.Transport.PortDefinition);
            return api;
        }

		public DbgApi CreateDbgApi(string portName)
		{
			var transport = CreateDbgTransport(portName);
			return new DbgApi(transport);
		}

		private ITransport CreateVcpTransport(string portName)
		{
			var protocol = ParseVcpProtocol(portName);
			var port = App.PortFactory.GetInterface(portName);
			// A null port from the factory becomes an error naming the port.
			if (port == null)
			{
				throw new System.Exception("Failed to create port '" + portName + "'");
			}
			return new VcpTransport(CreateTransport(port, protocol));
		}

		private ITransport CreateDbgTransport(string portName)
		{
			// Debug access is built only on VCP-interface ports; other interfaces throw.
			if (PortName.Create(portName).Interface == InterfaceType.Vcp)
			{
				var port = App.PortFactory.GetInterface(portName);
				if (port == null)
				{
					throw new System.Exception("Failed to create port '" + portName + "'");
				}
				return CreateTransport(port, ProtocolType.Dbg);
			}

			throw new System.Exception("Unsupported interface type");
		}

		protected ITransport CreateTransport(IInterface port, ProtocolType protocol)
		{
			// A server-hosted port always gets a server transport, whatever the protocol.
			if (port.Definition.IsServer)
			{
				return new ServerTransport(port, protocol);
			}

			switch (protocol)
			{
				case ProtocolType.Dbg: return new DbgTransport(port);
				// VcpDbg is layered on a plain Dbg transport built by this same method.
				case ProtocolType.VcpDbg: return new VcpDbgTransport(CreateTransport(port, ProtocolType.Dbg));
				// The global background-thread option picks between the threaded and the lite RIF
				// transport.
				case ProtocolType.VcpRif: return CommunicationOptions.RifBackgroundThreadEnabled ? (ITransport)new VcpRifTransport(port) : new VcpRifLiteTransport(port);
				case ProtocolType.VcpI2c: return new VcpI2cTransport(port);
				case ProtocolType.VcpEthernet: return new VcpEthernetTransport(port);
				case ProtocolType.VcpAcmp: return new AcmpTransport(port);
				default: throw new System.ArgumentException("Invalid ProtocolType: " + protocol.ToString());
			}
		}

		protected ProtocolType ParseVcpProtocol(string portName)
		{
			var type = PortName.Create(portName).Interface;

			switch (type)
			{
				case InterfaceType.I2C: return ProtocolType.VcpI2c;
				case InterfaceType.Vcp: return ProtocolType.VcpRif;
				// Choosing Ethernet also sets a flag on the shared Ethernet manager, a side effect
				// that outlasts this call.
				case InterfaceType.Ethernet: EthernetManager.Instance.AllowUnicastResponseForBroadcastRequest = true;
					return ProtocolType.VcpEthernet;
				default: throw new System.Exception("Unsupported Interface type");
			}
		}
    }
}
