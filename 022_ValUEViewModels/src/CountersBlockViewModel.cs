/*
 * Counter blocks that show one table of CSI counters and freeze or unfreeze them through a
 * monitor. The base keeps the monitor and builds Tables from the constructor's counters, and its
 * freeze and unfreeze only return true. The all-counters block chooses the source or sink reset
 * call by the port's side, and the A2i block calls the A2i reset. Passing true freezes and passing
 * false unfreezes.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using ValUE.Business;
using Privito.Images;

namespace ValUE.ViewModels
{
	public abstract class CsiCountersBlockViewModel : ViewModelBaseExtended
	{
		#region Constructor

		protected CountersMonitor Monitor { get; }

		public CsiCountersBlockViewModel(CountersMonitor monitor, IEnumerable<CsiCounterViewModel> counters)
		{
			Monitor = monitor;
			Init(counters);
		}

		#endregion

		#region Properties
		public IEnumerable<CountersTableViewModel> Tables { get; private set; }
		public virtual bool FreezeCounters()
		{
			return true;
		}

		public virtual bool UnfreezeCounters()
		{
			return true;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Replaces Tables with a single table over the given counters.
		/// </summary>
		protected void Init(IEnumerable<CsiCounterViewModel> counters)
		{
			Tables = new List<CountersTableViewModel>
			{
				new CountersTableViewModel(counters)
			};
		}
		#endregion

	}

	public class CsiAllCountersBlockViewModel : CsiCountersBlockViewModel
	{
		public CsiAllCountersBlockViewModel(CsiCountersMonitor monitor, IEnumerable<CsiCounterViewModel> counters) : base(monitor, counters)
		{
		}

		/// <summary>
		/// The cast holds because the only constructor takes a CsiCountersMonitor.
		/// </summary>
		private CsiCountersMonitor CsiMonitor => (CsiCountersMonitor)Monitor;

		public override bool FreezeCounters()
		{
			switch (CsiMonitor.CsiPort.Side)
			{
				case PortSide.Source:
					return CsiMonitor.ResetSrcCounters(true);

				case PortSide.Sink:
					return CsiMonitor.ResetSnkAllCounters(true); 

				default:
					// Any side other than Source or Sink throws rather than returning false.
					throw new InvalidOperationException($"Unexpected port side: {CsiMonitor.CsiPort.Side}.");
			}
		}

		public override bool UnfreezeCounters()
		{
			switch (CsiMonitor.CsiPort.Side)
			{
				case PortSide.Source:
					return CsiMonitor.ResetSrcCounters(false);

				case PortSide.Sink:
					return CsiMonitor.ResetSnkAllCounters(false);
				
				default:
					throw new InvalidOperationException($"Unexpected port side: {CsiMonitor.CsiPort.Side}.");
			}
		}
	}

	public class CsiA2iCountersBlockViewModel : CsiCountersBlockViewModel
	{
		public CsiA2iCountersBlockViewModel(CsiA2iCountersMonitor mon, IEnumerable<CsiCounterViewModel> counters) : base(mon, counters) { }

		private CsiA2iCountersMonitor CsiA2iMonitor => (CsiA2iCountersMonitor)Monitor;

		public override bool FreezeCounters()
		{
			return CsiA2iMonitor.ResetA2iCounters(true);
		}

		public override bool UnfreezeCounters()
		{
			return CsiA2iMonitor.ResetA2iCounters(false);
		}
	}
}
