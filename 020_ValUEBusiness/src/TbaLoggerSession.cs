namespace ValUE.Business
{
	using System.Diagnostics;
	using System.Threading;
	using Privito.Common.Bytes;
	using Privito.Communication.Hif;
	using ValUE.Common;

	/// <summary>
	/// A class that wraps stateful tasks currently being executed, which record Tba data to file.
	/// </summary>
	public class TbaLoggerSession {
		/// <summary>
		/// The chip on which to run the logger.
		/// </summary>
		public Chip Chip { get; }

		/// <summary>
		/// The filename to write data to.
		/// </summary>
		public string Filename { get; }

		/// <summary>
		/// The API to access VA
		/// </summary>
		public HifApi Api { get; }

		/// <summary>
		/// The condition is checked after each polling cycle. 
		/// As soon as it equals true, the tasks are finished.
		/// </summary>
		public ITbaContinuationCondition ContinuationCondition { get; }

		/// <summary>
		/// The cancellation token.
		/// </summary>
		public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

		/// <summary>
		/// The interval between cycles, so that hif requests can be buffered.
		/// </summary>
		public uint IntervalMilliseconds { get; }
		private Stopwatch _stopwatch = new Stopwatch();

		/// <summary>
		/// Settable by callers; nothing in this class updates it.
		/// </summary>
		public int BytesRead { get; set; }

		public TbaLoggerSession(Chip chip, string filename, ITbaContinuationCondition continuationCondition, uint interval) {
			this.Chip = chip;
			this.Filename = filename;
			// The API is bound to the transport that is active when the session is created.
			this.Api = new HifApi(this.Chip.ActiveTransport);
			this.ContinuationCondition = continuationCondition;
			this.IntervalMilliseconds = interval;
		}


		/// <summary>
		/// Just check for cancelation and restart a stop watch
		/// </summary>
		public void StartPollingCycle() {
			// Throws OperationCanceledException once Cancellation is cancelled, so a cancelled
			// session stops at the start of the next cycle.
			Cancellation.Token.ThrowIfCancellationRequested();
			_stopwatch.Restart();
		}

		/// <summary>
		/// Wait until the appropreate amount of time has passed in this polling cycle
		/// </summary>
		public void EndPollingCycle() {
			// Both values are cast to int, so an overrun gives a negative result and no sleep. For
			// example, an interval of 100 with 30 ms elapsed sleeps 70 ms; with 130 ms elapsed it
			// does not sleep.
			var sleep = (int)IntervalMilliseconds - (int)_stopwatch.ElapsedMilliseconds;
			if(sleep > 0) {
				Thread.Sleep(sleep);
			}
		}
	}
}
