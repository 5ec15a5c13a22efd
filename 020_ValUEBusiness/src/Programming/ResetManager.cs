/*
 * Holds back reset operations on a network until every chip that is still programming has reached
 * its reset, then releases them together. Each arriving reset, and each programming completion on
 * the network, rechecks whether the number of waiting resets equals the number of running
 * programmers. When it does, the network's delayed-reset order decides which resets run and in
 * what order.
 */
using System.Collections.Generic;
using System.Linq;
using ValUE.Common.Logging;
using ValUE.Business.Resources;
using Privito.Common.PubSubEvents;

namespace ValUE.Business.Programming {
    public class ResetManager {

        private List<ResetOperation> _resets = new List<ResetOperation>();

        public ResetManager(Network network) {
            Network = network;

            // A programmer finishing lowers the running count, which may let the resets already
            // waiting go ahead.
            EventAggregator.Subscribe<ChipProgrammingCompletedEvent>(data => data.Chip.Unit.Network == Network, data => {
                CheckDelayCompleted();
            });
        }

        public Network Network { get; }

        public void CheckForDelay(ResetOperation reset) {

            lock (_resets) {
                _resets.Add(reset);

                CheckDelayCompleted();

                // The list is still non-empty after the check only if this reset has to wait for
                // other programmers.
                if (_resets.Count > 0) {
                    Logs.Get(Network.Port.Name).Info(string.Format(ProgrammingMessages.ResetDelayed, reset.Chip.FullName));
                }

            }
        }
        private void CheckDelayCompleted() {
            lock (_resets) {
                var chipsRunning = Network.Units.SelectMany(x => x.Chips).Where(x => x.Programmer.IsRunning).Count();
                if (_resets.Count == chipsRunning) {
                    var toBeReset = Network.GetDelayedResetOrder(_resets.Select(x => x.Chip).ToArray()).Select(GetResetOperation).ToArray();

                    // Waiting resets left out of the order are released with SkipAfterDelay set.
                    var skipResets = _resets.Where(x => !toBeReset.Contains(x)).ToArray();
                    foreach (var skipReset in skipResets) {
                        skipReset.SkipAfterDelay = true;
                        skipReset.DelayCompletedEvent.Set();
                    }

                    var i = 0;
                    foreach (var reset in toBeReset) {
                        // Resets in the order are staggered 2000 ms apart: the first sleeps 0 ms,
                        // the second 2000 ms, the third 4000 ms.
                        reset.SleepAfterDelayMilliseconds = i;
                        reset.DelayCompletedEvent.Set();
                        i += 2000;
                    }
                    _resets.Clear();
                }
            }
        }

        private ResetOperation GetResetOperation(Chip c) {
            return _resets.Single(r => r.Chip == c);
        }
    }
}
