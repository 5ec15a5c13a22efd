/*
 * Presents the CSI ports of one chip and keeps them current. The constructor fills CsiPorts with
 * one view model per port, but only for APhy-family chips. It also subscribes to changes of this
 * chip and to discoveries on its port that altered or replaced the topology. Either event can
 * reach UpdateGUI, which rebuilds the port list on the UI thread and then refreshes it. The
 * refresh runs on a worker and is skipped while the chip is in the software protocol state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Business;
using Privito.Abstractions;
using Privito.Common.Threading;
using ValUE.Common.Resources;
using Privito.Discovering;
using Tools.Common;
using Privito.Common.PubSubEvents;

namespace ValUE.ViewModels
{
    public class CsiViewModel : ViewModelBaseExtended
    {
        Chip _chip;

        /// <summary>
        /// Every RefreshCommand instance the getter hands out shares this guard, so a refresh
        /// started from any of them blocks overlapping ones.
        /// </summary>
        ThreadSafeGuard _refreshingGuard;

        public CsiViewModel(Chip chip)
        {
            this._chip = chip;
            _refreshingGuard = new ThreadSafeGuard();
            InitCsiPorts();
            // Events for other chips are filtered out by reference to the chip passed to the
            // constructor.
            EventAggregator.Subscribe<ChipChangedEvent>(x => x.Chip == _chip, OnChipChanged);
            // Only discoveries on this chip's port that changed or replaced the topology trigger a
            // rebuild; other completions are ignored.
            EventAggregator.Subscribe<NetworkDiscoveryCompletedEvent>(x => x.Network.Port == _chip.Port && (x.TopologyChanged || x.TopologyReplaced), OnDiscoveryComleted);
        }

        #region CsiPorts Property

        ObservableCollection<CSIPortViewModel> csiPorts = new ObservableCollection<CSIPortViewModel>();

        public ObservableCollection<CSIPortViewModel> CsiPorts
        {
            get { return csiPorts; }
            set { SetProperty(ref csiPorts, value); }
        }

        #endregion

        #region BlockedMessage Property

        string _blockedMessage = string.Empty;
        public string BlockedMessage
        {
            get { return _blockedMessage; }
            set { SetProperty(ref _blockedMessage, value); }
        }

        #endregion

        #region IsAvailable Property

        public bool IsAvailable
        {
            get
            {
                // Reading this property also sets BlockedMessage, so the message is ready whenever
                // the feature is reported unavailable.
                if (_chip.IsVa7044InSwProtocol())
                {
                    BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported_DeviceInSwProtocolState;
                    return false;
                }
                return true;
            }
        }

        #endregion

        #region Methods

        void InitCsiPorts()
        {
            // Starting from an empty collection means chips outside the APhy family show no ports
            // instead of a stale list.
            CsiPorts = new ObservableCollection<CSIPortViewModel>();
            if (_chip.Family.IsAPhy())
            {
                CsiPorts = _chip.CsiPorts.Select(x => new CSIPortViewModel(x)).ToObservableCollection();
            }
        }

        #endregion

        #region Commands

        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    bool locked = false;
                    Task.Run(() =>
                    {
                        // Overlapping refreshes are dropped, not queued; the unlock in the
                        // continuation releases the guard that this refresh took.
                        locked = _refreshingGuard.TryLock();
                        if (locked)
                        {
                            if (!IsAvailable)
                                return;
                            foreach (var port in CsiPorts)
                            {
                                // Each port refresh returns at once and runs on its own worker, so
                                // this guard is released before the port refreshes finish; each
                                // port guards itself.
                                port.RefreshAsync();
                            }
                        }
                    })
                    .ContinueWith(x =>
                    {
                        if (locked)
                            _refreshingGuard.Unlock();
                    });
                });
            }
        }

        public ICommand ExpandCommand
        {
            get
            {
                return new RelayCommand(() =>
                    InvokeUI(() =>
                    {
                        foreach (var port in CsiPorts)
                        {
                            port.IsExpanded = true;
                        }
                    }));
            }
        }

        public ICommand CollapseCommand
        {
            get
            {
                return new RelayCommand(() =>
                    InvokeUI(() =>
                    {
                        foreach (var port in CsiPorts)
                        {
                            port.IsExpanded = false;
                        }
                    }));
            }
        }

        #endregion

        void OnChipChanged(ChipChangedEvent e)
        {
            // Availability is re-evaluated on every change of this chip, while the port list is
            // rebuilt only when the CsiPorts property changed.
            InvokeUI(() => RaisePropertyChanged("IsAvailable"));
            if (e.Property == "CsiPorts")
                UpdateGUI();
        }

        void OnDiscoveryComleted(NetworkDiscoveryCompletedEvent obj)
        {
            UpdateGUI();
        }
    
        void UpdateGUI()
        {
            InvokeUI(() =>
            {
                // Rebuilding before refreshing makes the refresh work on the new port view models.
                InitCsiPorts();
                RefreshCommand.Execute(null);
            });
        }
    }
}
