/*
 * Counters view model for one CSI port. Init wraps each monitor counter and groups the
 * General-category counters into one block. Reset, freeze and unfreeze then act on every block in
 * CounterBlocks from a background task, so CounterBlocks must be set by Init before they are
 * called. The commands only wrap the public methods, so a parent view can call the methods
 * directly.
 */
#region Imports

using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Business;
using Privito.Abstractions;

#endregion

namespace ValUE.ViewModels {
    public class CsiPortCountersViewModel : PortCountersViewModel {
        public CsiPortCountersViewModel(CsiCountersMonitor monitor) : base(monitor) { }
        /// <summary>
        /// This protected constructor lets subclasses pass a CountersMonitor of another type, such
        /// as the A2i monitor.
        /// </summary>
        protected CsiPortCountersViewModel(CountersMonitor monitor) : base(monitor) { }

        /// <summary>
        /// A hard cast: it throws InvalidCastException when Monitor is not a CsiCountersMonitor.
        /// </summary>
        public CsiCountersMonitor CsiMonitor => (CsiCountersMonitor)Monitor;

        public ObservableCollection<CsiCountersBlockViewModel> CounterBlocks { get; protected set; }

        protected override void Init() {
            Counters = Monitor.Counters.Select(x => new CsiCounterViewModel(x)).OfType<CounterViewModel>().ToObservableCollection();
            // A lazy LINQ query; it is evaluated only when the block enumerates it, over whatever
            // Counters holds at that time.
            var generalCounters = Counters.OfType<CsiCounterViewModel>().Where(x => x.Category == CounterCategory.General);
            CounterBlocks = new ObservableCollection<CsiCountersBlockViewModel>() {
                new CsiAllCountersBlockViewModel(CsiMonitor, generalCounters)
            };
        }

        public ICommand ResetCommand {
            get {
                return new RelayCommand(() => {
                    ResetCounters();
                });
            }
        }

        public ICommand FreezeCountersCommand {
            get {
                return new RelayCommand(() => {
                    FreezeCounters();
                });
            }
        }

        public ICommand UnFreezeCountersCommand {
            get {
                return new RelayCommand(() => {
                    UnFreezeCounters();
                });
            }
        }
        /// <summary>
        /// Reset is done as a freeze followed by an unfreeze on each block. A block is unfrozen
        /// only when its FreezeCounters returned true. The call returns before the task finishes.
        /// </summary>
        public void ResetCounters() {
            Task.Run(() => {
                foreach (var cb in CounterBlocks) {
                    if (cb.FreezeCounters()) {
                        cb.UnfreezeCounters();
                    }
                }
            });
        }

        public void FreezeCounters() {
            Task.Run(() => {
                foreach (var cb in CounterBlocks) {
                    cb.FreezeCounters();
                }
            });
        }

        public void UnFreezeCounters() {
            Task.Run(() => {
                foreach (var cb in CounterBlocks) {
                    cb.UnfreezeCounters();
                }
            });
        }
    }
}
