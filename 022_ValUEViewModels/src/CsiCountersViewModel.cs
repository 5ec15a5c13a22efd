/*
 * Builds one counters entry per CSI monitor of a chip and passes each toolbar action (refresh,
 * reset, start, stop, freeze, unfreeze, expand, collapse) on to every entry, mostly on background
 * tasks. The constructor fills Counters from the chip's monitors and adds an A2i entry for Va7044
 * chips. It then subscribes to toolbar and chip-change events and starts a first refresh.
 * IsAvailable gates refreshing, and when the chip is in the SW protocol state it also sets
 * BlockedMessage. A chip change can stop running counters, and both events re-raise IsRunning and
 * IsAvailable on the UI thread.
 */
#region Imports

using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Business;
using Privito.Common.Threading;
using Privito.Discovering;

#endregion

namespace ValUE.ViewModels {
    public class CsiCountersViewModel : ViewModelBaseExtended {
        private Chip _chip;
        /// <summary>
        /// Lets only one refresh pass run at a time; a refresh requested while one is running is
        /// dropped, not queued.
        /// </summary>
        private readonly ThreadSafeGuard _refreshingGuard;
        private string _blockedMessage = string.Empty;
        private ObservableCollection<CsiPortCountersViewModel> _counters = new ObservableCollection<CsiPortCountersViewModel>();

        public CsiCountersViewModel(Chip chip) {
            _chip = chip;
            _refreshingGuard = new ThreadSafeGuard();
            // One child per CSI counters monitor, kept in the chip's monitor order.
            Counters = _chip.CsiCountersMonitors.Select(x => new CsiPortCountersViewModel(x)).ToObservableCollection();
            if (_chip.IsVa7044()) {
                // The A2i entry derives from CsiPortCountersViewModel, so it sits in the same
                // collection and receives every command passed down below.
                Counters.Add(new CsiPortA2iCountersViewModel(_chip.CsiA2iCountersMonitor));
            }
            // The filter passes only toolbar updates whose entity is one of this view's children.
            Privito.Common.PubSubEvents.EventAggregator.Subscribe<UpdateToolBar>(x => Counters.Contains(x.Entity), m => UpdateUI());
            // The filter ignores chip-change events that are about any other chip.
            Privito.Common.PubSubEvents.EventAggregator.Subscribe<ChipChangedEvent>(x => x.Chip == _chip, HandleChipChanged);
            // The refresh work runs in a Task, so the constructor returns before any child has
            // refreshed.
            RefreshCommand.Execute(null);
        }

        public bool IsAvailable {
            // Reading this getter has a side effect: it sets BlockedMessage when the chip is in SW
            // protocol. Returning true leaves BlockedMessage as it was.
            get {
                if (_chip.IsVa7044InSwProtocol()) {
                    BlockedMessage = Common.Resources.CommonStrings.DisableGuiMessage_FeatureIsNotSupported_DeviceInSwProtocolState;
                    return false;
                }
                return true;
            }
        }

        public string BlockedMessage {
            get => _blockedMessage;
            set => SetProperty(ref _blockedMessage, value);
        }

        public ObservableCollection<CsiPortCountersViewModel> Counters {
            get => _counters;
            set => SetProperty(ref _counters, value);
        }
        
        /// <summary>
        /// True when at least one child runs; an empty Counters gives false.
        /// </summary>
        public bool IsRunning => Counters.Any(x => x.IsRunning);

        public ICommand RefreshCommand {
            get {
                return new RelayCommand(() => {
                    Task.Run(() => {
                        // Availability is checked inside the task, so BlockedMessage can be set
                        // from a background thread.
                        if (!IsAvailable) {
                            return;
                        }
                        // TryLock fails while another pass holds the guard, and this request then
                        // does nothing. The finally block releases the guard even if a child's
                        // refresh throws.
                        if (_refreshingGuard.TryLock()) {
                            try {
                                foreach (var c in Counters) {
                                    c.RefreshCommand.Execute(null);
                                }
                            } finally {
                                _refreshingGuard.Unlock();
                            }
                        }
                    });
                    
                });
            }
        }

        public ICommand ResetCommand {
            get {
                return new RelayCommand(() => {
                    Task.Run(() => {
                        // Reset checks neither IsAvailable nor the guard, and each child's
                        // ResetCounters queues its own task, so this loop ends before the resets
                        // do.
                        foreach (var c in Counters) {
                            c.ResetCounters();
                        }
                    });
                });
            }
        }

        public ICommand StartCommand {
            get {
                return new RelayCommand(() => {
                    Task.Run(() => {
                        foreach (var c in Counters) {
                            c.StartCommand.Execute(null);
                        }
                    });
                });
            }
        }

        public ICommand StopCommand {
            get {
                return new RelayCommand(() => {
                    Task.Run(() => {
                        foreach (var c in Counters) {
                            c.StopCommand.Execute(null);
                        }
                    });
                });
            }
        }

        public ICommand FreezeCountersCommand {
            get {
                return new RelayCommand(() => {
                    Task.Run(() => {
                        foreach (var c in Counters) {
                            c.FreezeCounters();
                        }
                    });
                });
            }
        }

        public ICommand UnFreezeCountersCommand {
            get {
                return new RelayCommand(() => {
                    Task.Run(() => {
                        foreach (var c in Counters) {
                            c.UnFreezeCounters();
                        }
                    });
                });
            }
        }

        public ICommand ExpandCommand {
            get {
                return new RelayCommand(() => {
                    Expand(true);
                });
            }
        }

        public ICommand CollapseCommand {
            get {
                return new RelayCommand(() => {
                    Expand(false);
                });
            }
        }

        private void Expand(bool isExpand) {
            foreach (var counter in Counters) {
                counter.IsExpanded = isExpand;
            }
        }

        private void HandleChipChanged(ChipChangedEvent obj) {
            // Children are stopped only when the chip is in SW protocol and at least one counter
            // is still running.
            if (_chip.IsVa7044InSwProtocol() && IsRunning) {
                StopCommand?.Execute(null);
            }
            UpdateUI();
        }
        
        private void UpdateUI() {
            // Raising these on the UI thread makes bindings read IsAvailable again, which re-runs
            // its getter and may update BlockedMessage.
            InvokeUI(() => {
                RaisePropertyChanged(nameof(IsRunning));
                RaisePropertyChanged(nameof(IsAvailable));
            });
        }
    }
}
