/*
 * Provides a single port container for ports attached to this machine, whose enabled state is kept
 * in ValUESettings. GetPorts builds the port list in stages: UART, I2C, Ethernet, ACMP and
 * ACMP-over-terminal sessions. Each stage has its own try block, so a failing stage is logged and
 * the stages after it still run. The edition and discovery settings decide which stages add ports.
 */
using Privito.Communication;
using Privito.Communication.Ethernet;
using Privito.Communication.I2c;
using ValUE.Common;
using ValUE.Common.Logging;
using ValUE.Common.Settings;
using APhySdk = Privito.Communication.APhy.APhySdk;

namespace ValUE.Business
{
	public class LocalPortHost : PortContainer
	{
		/// <summary>
		/// The private constructor and this static field make Instance the only object of this
		/// type.
		/// </summary>
		private static readonly LocalPortHost _instance = new LocalPortHost();

		public static LocalPortHost Instance => _instance;

		private LocalPortHost()
		{
		}

		public override string Name => "Local Ports";

		public override bool IsEnabled => ValUESettings.LocalPortsEnabled;

		public override void Enable()
		{
			ValUESettings.LocalPortsEnabled = true;
		}

		public override void Disable()
		{
			ValUESettings.LocalPortsEnabled = false;
		}

		protected override PortInfo[] GetPorts()
		{
			// When disabled, an empty array is returned and no discovery side effects run,
			// including the Ethernet dispatcher stop below.
			if (IsDisabled)
			{
				return new PortInfo[0];
			}
			System.Collections.Generic.List<PortInfo> list = new System.Collections.Generic.List<PortInfo>();
			try
			{
				if (!ValUEEnv.Edition.IsAPhy())
				{
					list.AddRange(InterfaceFactory.Instance.GetUartPorts());
				}
			}
			catch (System.Exception exception)
			{
				Logs.Default.Warn("Failed to discover UART ports.", exception);
			}
			try
			{
				if (ValUESettings.I2cDiscoveryEnabled && !ValUEEnv.Edition.IsAPhy())
				{
					if (ValUEEnv.IsWin)
					{
						// On Windows, the Aardvark SDK is initialized before I2C ports are
						// enumerated; the ACMP stage does the same.
						AardvarkSdk.EnsureInitialized();
					}
					list.AddRange(InterfaceFactory.Instance.GetI2cPorts(ValUESettings.I2cAddresses));
				}
			}
			catch (System.Exception exception)
			{
				Logs.Default.Warn("Failed to discover I2C ports.", exception);
			}
			try
			{
				if (ValUESettings.EthernetDiscoveryEnabled && !ValUEEnv.Edition.IsAPhy())
				{
					// Discovery also starts or stops the Ethernet dispatcher, so each call to
					// GetPorts switches it to match the current setting.
					EthernetManager.Instance.StartDispatcher();
					list.AddRange(System.Linq.Enumerable.Select(EthernetInterface.GetAvailableNames(), (string x) => new PortInfo(x)));
				}
				else
				{
					EthernetManager.Instance.StopDispatcher();
				}
			}
			catch (System.Exception exception)
			{
				Logs.Default.Warn("Failed to discover Ethernet ports.", exception);
			}
			try
			{
				if (APhySdk.Initialized && ValUESettings.APhyAcmpDiscoveryEnabled)
				{
					if (ValUEEnv.IsWin)
					{
						AardvarkSdk.EnsureInitialized();
					}
					// Only Auto and Custom add ports; with Custom, one ACMP port is created per
					// configured bus byte.
					switch (ValUESettings.APhyAcmpBusSource)
					{
					case APhyAcmpBusSource.Auto:
						list.AddRange(InterfaceFactory.Instance.GetAcmpPorts());
						break;
					case APhyAcmpBusSource.Custom:
					{
						System.Collections.Generic.IEnumerable<PortInfo> customPorts = System.Linq.Enumerable.Select(ValUESettings.APhyAcmpCustomBuses, (byte x) => new PortInfo((PortName)new AcmpPortName(x)));
						list.AddRange(customPorts);
						break;
					}
					}
				}
			}
			catch (System.Exception exception)
			{
				Logs.Default.Warn("Failed to discover ACMP ports.", exception);
			}
			try
			{
				if (APhyAcmpOverTerminalManager.IsSupported)
				{
					foreach (AcmpOverTerminalAPhyHostPortName session in APhyAcmpOverTerminalManager.Instance.GetSessions())
					{
						// A terminal session replaces any discovered port with the same serial
						// name. SingleOrDefault throws if two entries match, and the catch below
						// then skips the remaining sessions.
						PortInfo portInfo = System.Linq.Enumerable.SingleOrDefault(list, (PortInfo x) => x.Name == session.SerialName);
						if (portInfo != null)
						{
							list.Remove(portInfo);
						}
						list.Add(new PortInfo((PortName)session));
					}
				}
			}
			catch (System.Exception exception)
			{
				Logs.Default.Warn("Failed to discover ACMP over terminal ports.", exception);
			}
			return list.ToArray();
		}
	}
}
