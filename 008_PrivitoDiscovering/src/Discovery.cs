/*
 * Routes discoverable items to one DiscoveryQueue per port name, so items on different ports are
 * worked through by separate queues. A queue is created on first use and kept in a shared
 * dictionary. A root is discovered on a thread-pool task, and its children are then queued by
 * their own port names. Pause and Stop are forwarded to the queues; items whose port name is null
 * or blank are dropped without notice.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Privito.Discovering {
	public static class Discovery {
		/// <summary>
		/// Keyed by port name; no entry is ever removed, so a queue, once created, stays for the
		/// life of the process.
		/// </summary>
		private static readonly Dictionary<string, DiscoveryQueue> _queues = new Dictionary<string, DiscoveryQueue>();

		/// <summary>
		/// Returns at once; an exception from Discover or from enqueuing a child is logged as a
		/// warning and not rethrown, so the caller never sees it.
		/// </summary>
		public static void StartCycleAsync(IDiscoveryRoot root) {
			Task.Run(() => {
				try {
					root.Discover();

					foreach (var child in root.Children) {
						Enqueue(child);
					}
				} catch (Exception ex) {
					Logs.Default.Warn(new DiscoveryLogMessage("Discovering " + root.Name + " failed."), ex);
				}
			});
		}

		public static void Enqueue(IDiscoverable discoverable) {
			// A null item or a blank port name gives no queue, so the call does nothing.
			GetOrCreateQueue(discoverable?.PortName)?.Enqueue(discoverable);
		}

		public static void EnqueueFirst(IDiscoverable discoverable) {
			GetOrCreateQueue(discoverable?.PortName)?.EnqueueFirst(discoverable);
		}

		/// <summary>
		/// The period is in milliseconds, 5 s unless given.
		/// </summary>
		public static void Pause(string portName, int period = 5000) {
			GetOrCreateQueue(portName)?.Pause(period);
		}

		public static void Stop() {
			foreach (var queue in _queues.Values) {
				queue.Stop();
			}
		}

		/// <summary>
		/// Creation happens under the lock, so two callers asking for the same new port get one
		/// shared queue.
		/// </summary>
		private static DiscoveryQueue GetOrCreateQueue(string name) {
			if (string.IsNullOrWhiteSpace(name)) {
				return null;
			}

			lock (_queues) {
				if (!_queues.ContainsKey(name)) {
					_queues.Add(name, new DiscoveryQueue(name));
				}

				return _queues[name];
			}
		}

		/// <summary>
		/// Sets the minimum worker thread count to portsCount
		/// if portsCount >= minThreadsComputed * 1.25
		/// or
		/// minThreadsComputed - portsCount >= CPUCount
		/// </summary>
		/// <param name="portsCount">amount of ports</param>
		public static void OptimizeThreadPool(int portsCount) {
			var cpuCount = Environment.ProcessorCount;
			ThreadPool.GetMinThreads(out var minThreadsComputed, out var minIoThreads);

			// Example: with a computed minimum of 8 threads, 10 ports (8 × 1.25 = 10) raises the
			// minimum to 10, while 9 ports falls through to the next check.
			if (portsCount >= minThreadsComputed * 1.25) {
				ThreadPool.SetMinThreads(portsCount, minIoThreads);
				return;
			}

			// Example: a minimum of 16 on 4 CPUs with 12 or fewer ports lowers the minimum to the
			// port count; the I/O thread minimum is kept in both branches.
			if (minThreadsComputed - portsCount >= cpuCount) {
				ThreadPool.SetMinThreads(portsCount, minIoThreads);
			}
		}
	}
}
