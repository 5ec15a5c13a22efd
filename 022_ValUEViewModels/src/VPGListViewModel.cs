/*
 * Builds one generator view model per CSI port of a chip, picking the Rx, Tx or plain variant by
 * port side, and refreshes them all on a background task. Both refresh methods share one
 * ThreadSafeGuard; a refresh whose TryLock fails skips its work. Reading IsAvailable can set
 * BlockedMessage. IsAvailable is re-raised on the UI thread when a ChipChangedEvent for this chip
 * arrives.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;
using Privito.Common.Threading;
using Privito.Discovering;
using ValUE.Common.Resources;

namespace ValUE.ViewModels
{
    public class VPGListViewModel : ViewModelBaseExtended
    {
        #region Fields

        private Chip _chip;

        private string _blockedMessage = string.Empty;

        private ThreadSafeGuard _refreshingGuard;

        #endregion Fields

        #region Constructors

        public VPGListViewModel(Chip chip)
        {
            _chip = chip;
            _refreshingGuard = new ThreadSafeGuard();
            VpgItems = _chip.CsiPorts.Select(x =>
            {
                switch (x.Side)
                {
                    case Privito.Abstractions.PortSide.Rx: return new VpgRxViewModel(x);
                    case Privito.Abstractions.PortSide.Tx: return new VpgTxViewModel(x);
                    // The cast gives all switch arms the base type, so the lambda returns
                    // VPGViewModel.
                    default: return (VPGViewModel) new VPGViewModel(x);
                }
            }).OfType<VPGViewModel>().ToList();

            // The filter limits handling to events about this view model's own chip.
            EventAggregator.Subscribe<ChipChangedEvent>(x => x.Chip == _chip, HandleChipChanged);
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<VPGViewModel> VpgItems { get; }

        public string BlockedMessage
        {
            get
            {
                return _blockedMessage;
            }
            set
            {
                SetProperty(ref _blockedMessage, value);
            }
        }

        public bool IsAvailable
        {
            get
            {
                // Reading this getter also sets BlockedMessage, so the message is in place
                // whenever the view sees false.
                if (_chip.IsVa7044InSwProtocol())
                {
                    BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported_DeviceInSwProtocolState;
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion Properties

        #region Commands

        public ICommand RefreshCommand
        {
            get
            {
                // RefreshAsync returns at once; the work runs on a pool thread.
                return new RelayCommand(() => RefreshAsync());
            }
        }

        public ICommand ExpandAllCommand
        {
            get
            {
                return new RelayCommand(() => Expand());
            }
        }

        public ICommand CollapseAllCommand
        {
            get
            {
                return new RelayCommand(() => Expand(false));
            }
        }

        #endregion Commands

        #region Methods

        /// <summary>
        /// Unlike RefreshAsync, this calls Refresh on each item, so config is read for running
        /// generators too.
        /// </summary>
        public void ForceRefreshAllAsync()
        {
            // Both lambdas capture locked. The continuation runs after the task ends, including
            // the early return and a thrown exception, and unlocks only if this call took the
            // guard.
            bool locked = false;
            System.Threading.Tasks.Task.Run(() =>
            {
                locked = _refreshingGuard.TryLock();
                if (locked)
                {
                    if (!IsAvailable)
                        return;

                    foreach (VPGViewModel vpg in VpgItems)
                    {
                        vpg.Refresh();
                    }
                }
            }).ContinueWith(t =>
            {
                if (locked)
                    _refreshingGuard.Unlock();
            });
        }

        public void RefreshAsync()
        {
            bool locked = false;
            System.Threading.Tasks.Task.Run(() =>
            {
                locked = _refreshingGuard.TryLock();
                if (locked)
                {
                    if (!IsAvailable)
                        return;

                    foreach (VPGViewModel vpg in VpgItems)
                    {
                        vpg.RefreshStatus();
                        // A null IsRunning, meaning the status read failed, counts as not running,
                        // so config is still read.
                        if (!vpg.IsRunning.GetValueOrDefault())
                            vpg.RefreshConfig();
                    }
                }
            }).ContinueWith(t =>
            {
                if (locked)
                    _refreshingGuard.Unlock();
            });
        }

        private void Expand(bool shouldExpand = true)
        {
            foreach (VPGViewModel vpg in VpgItems)
            {
                vpg.IsExpanded = shouldExpand;
            }
        }

        private void HandleChipChanged(ChipChangedEvent obj)
        {
            // Raised on the UI thread so bound views re-read IsAvailable there.
            InvokeUI(() =>
            {
                RaisePropertyChanged(nameof(IsAvailable));
            });
        }
        
        #endregion Methods
    }
}
