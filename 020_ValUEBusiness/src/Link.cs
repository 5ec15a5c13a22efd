/*
 * Pairs two chip ports of one link type into a link and derives what depends on the pair. The
 * constructor rejects null or mismatched ports, then builds the GPIO route manager and fills the
 * BIST monitors. APhyGpioI2cReset drives the I2C reset handshake between the APhyTx and APhyRx
 * chips of the link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Communication.APhy;
using ValUE.Common.Logging;
using EnDisStateEnum = Privito.Communication.APhy.EnDisStateEnum;

namespace ValUE.Business
{
	public class Link
	{
		public ChipPort From { get; }

		public ChipPort To { get; }

		public IEnumerable<APhyBistMonitor> APhyBistMonitors { get; private set; } = Enumerable.Empty<APhyBistMonitor>();

		public bool IsMixed => From.Chip.Family != To.Chip.Family;

		public GpioRoutesManager GpioRoutesManager { get; }

		public Link(ChipPort from, ChipPort to)
		{
			From = from ?? throw new ArgumentNullException("from");
			To = to ?? throw new ArgumentNullException("to");
			// Type returns From.Type alone, which is valid only because this check makes both
			// ports agree.
			if (From.Type != To.Type)
			{
				throw new ArgumentException(string.Format("Expected same types for {0} and {1}, but got {2} and {3}", "From", "To", From.Type, To.Type));
			}
			GpioRoutesManager = new GpioRoutesManager(this);
			ResolveAPhyBistLinks();
		}

		public bool ContainsFamily(ChipFamily family)
		{
			if (From.Chip.Family != family)
			{
				return To.Chip.Family == family;
			}
			return true;
		}

		public LinkType Type => From.Type;

		/// <summary>
		/// A new two-element array is built on each read, From first.
		/// </summary>
		public ChipPort[] Ports => new ChipPort[2] { From, To };

		public bool IsGpioRoutesSupported => Type == LinkType.Mipi;

		public void APhyGpioI2cReset()
		{
			try
			{
				// Either order of From and To works, since each role is looked up by chip family;
				// without one of each, nothing happens.
				ChipPort txPort = Ports.FirstOrDefault((ChipPort x) => x.Chip.Family == ChipFamily.APhyTx);
				ChipPort rxPort = Ports.FirstOrDefault((ChipPort x) => x.Chip.Family.In(ChipFamily.APhyRx));
				if (txPort != null && rxPort != null)
				{
					GpioManager txGpioManager = txPort.Chip.GpioManager;
					GpioManager rxGpioManager = rxPort.Chip.GpioManager;
					if (txGpioManager != null && rxGpioManager != null)
					{
						rxGpioManager.ResetI2c((byte)rxPort.Id, EnDisStateEnum.Enable);
						// The I2C reset on the Rx side is held enabled for 5 ms before it is
						// released and the Tx side is notified.
						Thread.Sleep(5);
						rxGpioManager.ResetI2c((byte)rxPort.Id, EnDisStateEnum.Disable);
						txGpioManager.I2cNotifyResetDone((byte)txPort.Id);
						rxGpioManager.I2cRemoteInitReset((byte)rxPort.Id, EnDisStateEnum.Enable);
					}
				}
			}
			catch (Exception exception)
			{
				// Any failure is logged as a warning and not rethrown, so callers cannot tell
				// whether the reset ran.
				Logs.Default.Warn("Failed to Execute I2C Reset Flow", exception);
			}
		}

		public void ResolveAPhyBistLinks()
		{
			// If either port is not an APhyPort, the monitors stay as they were, empty by default.
			if (!(From is APhyPort fromPort) || !(To is APhyPort toPort))
			{
				return;
			}
			// With From on APhyTx, the first monitor reads From's BIST Tx into To's BIST Rx; with
			// From on APhyRx, it reads To's BIST Tx into From's BIST Rx; any other family leaves
			// the list unchanged.
			if (From.Chip.Family == ChipFamily.APhyTx)
			{
				APhyBistMonitors = new List<APhyBistMonitor>
				{
					new APhyBistMonitor(fromPort.APhyBistTx, toPort.APhyBistRx),
					new APhyBistMonitor(toPort.APhyBistTx, fromPort.APhyBistRx)
				};
			}
			else if (From.Chip.Family == ChipFamily.APhyRx)
			{
				APhyBistMonitors = new List<APhyBistMonitor>
				{
					new APhyBistMonitor(toPort.APhyBistTx, fromPort.APhyBistRx),
					new APhyBistMonitor(fromPort.APhyBistTx, toPort.APhyBistRx)
				};
			}
		}
	}
}
