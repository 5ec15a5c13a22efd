/*
 * Builds one BIST link view model per monitor of a physical link, and names the link by its two
 * endpoints. Each BIST link pairs the Tx and Rx view models of one monitor, forwards start, stop,
 * refresh and reset to them or the monitor, and re-raises its command-enable flags on the UI
 * thread whenever a matching property, task or config-loaded event is published.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValUE.Business;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Tools.Mvvm;
using Privito.Common.PubSubEvents;
using Privito.Common.Notifying;

namespace ValUE.ViewModels
{
    #region #### APhyLinkViewModel ################################

    public class APhyLinkViewModel : ViewModelBaseExtended
    {
        private Link _link;
        private bool _isExpanded = true;

        public APhyLinkViewModel(Link link)
        {
            _link = link;
            // Built once from the link's monitors at construction.
            APhyBistLinks = new ObservableCollection<APhyBistLinkViewModel>(link.APhyBistMonitors.Select(x => new APhyBistLinkViewModel(x)));
        }

        public ObservableCollection<APhyBistLinkViewModel> APhyBistLinks { get; }

        public string Name
        {
            get
            {
                // Reads as the chip name followed by the port on each side, joined by " <--> ".
                var from = $"{_link.From.Chip.Name} {_link.From}";
                var to = $"{_link.To.Chip.Name} {_link.To}";

                return from + " <--> " + to;
            }
        }

        public Link APhyLink => _link;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }
        
    }
    #endregion

    #region #### APhyBistLinkViewModel ################################

    public class APhyBistLinkViewModel : ViewModelBaseExtended
    {
        private APhyBistMonitor _monitor;
        public APhyBistLinkViewModel(APhyBistMonitor monitor)
        {
            _monitor = monitor;
            BistTx = new APhyBistTxViewModel(_monitor);
            BistRx = new APhyBistRxViewModel(_monitor);

            // These filters match property changes or config loads from either bist of this
            // monitor, and task start or finish of the monitor itself; all of them only refresh
            // the enable flags.
            EventAggregator.Subscribe<BistAPhyPropertyChanged>(x => _monitor.Contains(x.Source.Bist), m => UpdateUI());
            EventAggregator.Subscribe<TaskStartedEvent>(x => x.Task as APhyBistMonitor == _monitor, x => UpdateUI());
            EventAggregator.Subscribe<TaskFinishedEvent>(x => x.Task as APhyBistMonitor == _monitor, x => UpdateUI());
            EventAggregator.Subscribe<APhyBistConfigLoaded>(x => _monitor.Contains(x.APhyBist), x => UpdateUI());
        }

        public APhyBistTxViewModel BistTx { get; }
        public APhyBistRxViewModel BistRx { get; }
        public bool IsDownLink => _monitor.IsDownLink;
        public bool IsUpLink => _monitor.IsUpLink;
        public bool IsRunning => _monitor.IsRunning;

        #region ///// Commands ////////////////////////////

        /// <summary>
        /// Each read creates a new command; its enabled state is exposed separately and refreshed
        /// by UpdateUI.
        /// </summary>
        public ICommand StartCommand => new RelayCommand(() => { StartBist(); });
        /// <summary>
        /// Starting needs both sides free of validation errors, the monitor idle and a Tx mode
        /// chosen.
        /// </summary>
        public bool IsStartCommandEnabled => BistRx.HasErrors == false && BistTx.HasErrors == false && !IsRunning && BistTx.Mode != null;

        public ICommand StopCommand => new RelayCommand(() => { StopBist(); });
        public bool IsStopCommandEnabled => IsRunning;

        public ICommand RefreshCommand => new RelayCommand(() => { Refresh(); });
        public ICommand ResetCommand => new RelayCommand(() => { Reset(); });
        public bool IsRefreshCommandEnabled => !IsRunning;

        #endregion

        #region ///// Methods /////////////////////////////

        private async void StartBist()
        {
            // Errors from the start are shown to the user.
            try
            {
                // Both configurations are built from the text fields as they are at the moment of
                // the click.
                await _monitor.StartAsync(BistTx.GetConfig(), BistRx.GetConfig());
            }
            catch (Exception ex)
            {
                DialogBox.AlertError(ex.Message);
            }
        }

        private void StopBist()
        {
            // Stop runs on a background task, so the command returns without waiting for it.
            Task.Run(() =>
            {
                _monitor.Stop();
            });
        }

        private void Refresh()
        {
            // Both loads return at once; each publishes APhyBistConfigLoaded when it finishes,
            // which triggers UpdateUI.
            BistRx.LoadConfig();
            BistTx.LoadConfig();
        }

        private void Reset()
        {
            BistTx.Reset();
            BistRx.Reset();
        }

        #endregion

        #region /// Events Handler ///////////////////

        private void UpdateUI()
        {
            // The triggering events can come from task threads, such as the LoadConfig
            // continuations, so the notifications are raised through InvokeUI.
            InvokeUI(() =>
            {
                RaisePropertyChanged(nameof(IsStartCommandEnabled));
                RaisePropertyChanged(nameof(IsStopCommandEnabled));
                RaisePropertyChanged(nameof(IsRefreshCommandEnabled));
            });
        }

        #endregion
    }
    #endregion
}
