/*
 * Paces a plugin's monitoring loop by running its optional Monitoring_Start,
 * Monitoring_CycleStart, Monitoring_CycleEnd and Monitoring_End actions, each skipped if absent.
 * EndCycle sleeps out whatever remains of a one-second cycle, measured by the stopwatch StartCycle
 * restarts, so each EndCycle should follow its StartCycle.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Privito.Common;
using Privito.Common.Threading;

namespace ValUE.Business.Plugins
{
	public class PluginMonitoringSession
	{
		public PluginMonitoringSession(Plugin plugin, uint? minutes)
		{
			Plugin = plugin;
			// A null minutes value means no time limit, so EndTime is DateTime.MaxValue.
			EndTime = minutes.HasValue ? DateTime.Now.AddMinutes(minutes.Value) : DateTime.MaxValue;

			_start = Plugin.Actions.FirstOrDefault(x => x.Name == "Monitoring_Start");
			_startCycle = Plugin.Actions.FirstOrDefault(x => x.Name == "Monitoring_CycleStart");
			_endCycle = Plugin.Actions.FirstOrDefault(x => x.Name == "Monitoring_CycleEnd");
			_end = Plugin.Actions.FirstOrDefault(x => x.Name == "Monitoring_End");
		}

		private const int MonitoringInterval = 1000;
		private PluginAction _start;
		private PluginAction _startCycle;
		private PluginAction _endCycle;
		private PluginAction _end;
		private Stopwatch _stopwatch = new Stopwatch();

		public Plugin Plugin { get; }
		public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();
		public DateTime EndTime { get; }

		public void StartMonitoring()
		{
			_start?.Execute();
		}

		public void StartCycle()
		{
			// Cancellation is checked only here, as an OperationCanceledException thrown before a
			// new cycle begins.
			Cancellation.Token.ThrowIfCancellationRequested();
			_stopwatch.Restart();
			_startCycle?.Execute();
		}

		public void EndCycle()
		{
			_endCycle?.Execute();

			// A 300 ms cycle sleeps 700 ms; a 1200 ms cycle gives -200 and does not sleep.
			var remaining = MonitoringInterval - (int)_stopwatch.ElapsedMilliseconds;
			if (remaining > 0)
			{
				Thread.Sleep(remaining);
			}
		}

		public void EndMonitoring()
		{
			_end?.Execute();
		}
	}
}
