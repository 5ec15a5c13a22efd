/*
 * Runs discovery for one port on a single background task that takes items from a linked list in
 * order and discovers them. Each discovered item's children are queued at the back. The task
 * starts with the first enqueue and blocks on an auto-reset event while the list is empty; each
 * enqueue sets that event. Pause makes the worker wait a fixed time once the running item has
 * finished. A failed item causes every queued item with the same port name to be dropped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privito.Discovering {
	public class DiscoveryQueue {
		public string PortName { get; private set; }
		/// <summary>
		/// Auto-reset, so one Set releases one wait; a Set while the worker is busy is kept, and
		/// the worker's next wait returns at once.
		/// </summary>
		private AutoResetEvent _wakeupEvent = new AutoResetEvent(false);
		private bool _stopRequested;
		private Task _task;

		private int? _pausePeriod;
		private Stopwatch _pauseStopwatch;

		private readonly LinkedList<IDiscoverable> _list = new LinkedList<IDiscoverable>();

		/// <summary>
		/// The item being discovered, or null between items; Enqueue ignores this item and Pause
		/// polls it.
		/// </summary>
		private IDiscoverable _current;

		public DiscoveryQueue(string portName) {
			PortName = portName;
		}

		public void Enqueue(IDiscoverable discoverable) {
			Enqueue(discoverable, false);
		}

		public void EnqueueFirst(IDiscoverable discoverable) {
			Enqueue(discoverable, true);
		}

		private void Enqueue(IDiscoverable discoverable, bool makeFirst) {
			if (discoverable.PortName != PortName) {
				throw new ArgumentException($"Could not enqueue discoverable with port name {discoverable.PortName} to DiscoveryQueue {PortName}.");
			}

			// An item that is running now is not queued again.
			if (_current == discoverable) {
				return;
			}

			lock (_list) {
				EnsureRunning();

				// Front insertion moves an item that is already queued to the head. Back insertion
				// leaves an already queued item where it is. In both cases each item appears in
				// the list at most once.
				if (makeFirst) {
					if (_list.Contains(discoverable)) {
						_list.Remove(discoverable);
					}

					_list.AddFirst(discoverable);
				} else {
					if (!_list.Contains(discoverable)) {
						_list.AddLast(discoverable);
					}
				}

				_wakeupEvent.Set();
			}
		}

		/// <summary>
		/// Blocks the caller, polling every 50 ms, until the running item finishes, and only then
		/// starts the stopwatch.
		/// </summary>
		public void Pause(int period) {
			if (_pausePeriod != null) {
				//since the mechanics of pausing don't support pausing multiple times
				//(because they rely on stopwatch that has a fixed start and stop period), 
				//just log, and skip
				Logs.Get(PortName).Info(new DiscoveryLogMessage($"Could not pause DiscoveryQueue {PortName} because it is already paused."));
				return;
			}

			_pausePeriod = period;

			var current = _current;
			if (current != null) {
				Logs.Get(PortName).Info(new DiscoveryLogMessage($"DiscoveryQueue {PortName} waiting {current.Name} discovering to complete..."));
				while (_current != null) {
					Thread.Sleep(50);
				}
			}

			_pauseStopwatch = Stopwatch.StartNew();
			Logs.Get(PortName).Info(new DiscoveryLogMessage($"DiscoveryQueue {PortName} paused for {period} ms."));
		}

		/// <summary>
		/// Setting the event ends a wait on an empty list; the task then gets up to 2 s to exit,
		/// and if it has not, this is only logged. Once the flag is set, EnsureRunning never starts
		/// a task.
		/// </summary>
		public void Stop() {
			_stopRequested = true;
			_wakeupEvent.Set();
			if (_task != null && !_task.Wait(2000)) {
				Logs.Default.Debug($"Failed to finish DiscoveryQueue {PortName} thread.");
			}
		}

		private IDiscoverable Dequeue() {
			lock (_list) {
				if (_list.Count > 0) {
					var first = _list.First;
					_list.RemoveFirst();
					return first.Value;
				}

				return null;
			}
		}

		/// <summary>
		/// Called only under the list lock from Enqueue, so each queue creates at most one worker
		/// task.
		/// </summary>
		private void EnsureRunning() {
			if (_task == null && !_stopRequested) {
				_task = new Task(DiscoveryWorker);
				_task.Start();
			}
		}

		private void DiscoveryWorker() {
			while (!_stopRequested) {
				if (_pausePeriod != null) {
					// The stopwatch stays null while Pause waits for the running item, so the
					// worker keeps sleeping until Pause starts it; for example, Pause(5000) holds
					// the worker for at least 5000 ms from then, checked every 100 ms.
					while (_pauseStopwatch == null || _pauseStopwatch.Elapsed.TotalMilliseconds < _pausePeriod.Value) {
						Thread.Sleep(100);
					}

					_pausePeriod = null;
					_pauseStopwatch.Stop();
					_pauseStopwatch = null;
				}

				// Cleared in finally, so Enqueue and Pause see the item as finished even when
				// Discover throws.
				_current = Dequeue();
				if (_current != null) {
					try {
						Discover(_current);
					} finally {
						_current = null;
					}
				} else {
					_wakeupEvent.WaitOne();
				}
			}
		}

		private void Discover(IDiscoverable discoverable) {
			// An item whose CanDiscover is false is only logged as skipped; its children are not
			// queued.
			if (discoverable.CanDiscover) {
				Logs.Get(PortName).Info(new DiscoveryLogMessage("Discovering " + discoverable.Name + " started."));
				var success = true;
				try {
					discoverable.Discover();
					// Children go to the back, behind the items already waiting.
					foreach (var child in discoverable.Children) {
						Enqueue(child);
					}
				} catch (Exception ex) {
					Logs.Get(PortName).Debug("Discovery failed.", ex);
					Logs.Get(PortName).Warn(new DiscoveryLogMessage("Error discovering " + discoverable.Name + "."), ex);
					success = false;

					HandleFailed(discoverable);
				}

				if (success) {
					Logs.Get(PortName).Info(new DiscoveryLogMessage("Discovering " + discoverable.Name + " completed."));
				}
			} else {
				Logs.Get(PortName).Info(new DiscoveryLogMessage("Discovering " + discoverable.Name + " skipped."));
			}
		}

		/// <summary>
		/// Returns early for a null port name. Otherwise it removes every queued item with that
		/// port name; since Enqueue admits only items with this queue's port, this empties the
		/// list.
		/// </summary>
		private void HandleFailed(IDiscoverable discoverable) {
			var portName = discoverable.PortName;
			if (portName == null) {
				return;
			}

			lock (_list) {
				foreach (var element in _list.Where(x => x.PortName == portName).ToArray()) {
					_list.Remove(element);
				}
			}
		}
	}
}
