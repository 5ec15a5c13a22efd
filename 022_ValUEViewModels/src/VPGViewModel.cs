/*
 * Base view model for one CSI port's video pattern generator. It holds the chosen pattern and
 * virtual channel, expand state and running status, and offers start, stop, apply and refresh
 * commands backed by the port's VpgManager. ApplyConfig and RefreshConfig do nothing here; the Rx
 * and Tx subclasses override them. Refresh reads status and then config. RefreshStatus can run on
 * a background task because its notifications are raised on the UI thread. A missing pattern or
 * channel counts as an error, which disables Apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Csi;
using Privito.Abstractions;

namespace ValUE.ViewModels
{
    public class VPGViewModel : ViewModelBaseExtended
    {
        #region Fields

        protected CsiPort _port;
        protected VpgManager _vpgManager;
        private VpgPattern? _currentPattern;
        private ObservableCollection<VirtualChannelViewModel> _virtualChannels;
        private VirtualChannelViewModel _currentVC;
        private bool _isExpanded;
        /// <summary>
        /// Shown until the first RefreshStatus replaces it with Running, Stopped or Error.
        /// </summary>
        private string _status = "Refreshing...";
        private bool? _isRunning;

        #endregion Fields

        #region Constructors

        public VPGViewModel(CsiPort port)
        {
            _port = port;
            _vpgManager = _port.VpgManager;
            _isExpanded = true;

            // Every value of the VpgPattern enum, offered as selectable choices.
            PatternTypes = Enum.GetValues(typeof(VpgPattern)).OfType<VpgPattern>();

            // Channels are read once here; nothing else in this class reloads them.
            RefreshVirtualChannels();
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<VpgPattern> PatternTypes { get; }


        public VpgPattern? CurrentPattern
        {
            get => _currentPattern;
            set => SetProperty(ref _currentPattern, value);
        }

        public ObservableCollection<VirtualChannelViewModel> VirtualChannels
        {
            get => _virtualChannels;
            set => SetProperty(ref _virtualChannels, value);
        }

        public VirtualChannelViewModel CurrentVC
        {
            get => _currentVC;
            set
            {
                SetProperty(ref _currentVC, value);
                // Raised so validation consumers recheck HasErrors, which depends on CurrentVC not
                // being null.
                RaiseErrorsChanged(nameof(CurrentVC));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public virtual string Name => _port.VpgManager.GeneratorName;

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        #endregion Properties

        #region Validation

        /// <summary>
        /// Besides base validation, having no pattern or no channel selected is an error.
        /// </summary>
        public override bool HasErrors => base.HasErrors || !CurrentPattern.HasValue || CurrentVC == null;

        #endregion Validation

        #region Buttons

        /// <summary>
        /// A null IsRunning counts as not running, so Start stays enabled after a status error.
        /// </summary>
        public bool IsStartButtonEnabled => !IsRunning.GetValueOrDefault();
        public bool IsApplyButtonEnabled => !HasErrors && !IsRunning.GetValueOrDefault();

        public bool? IsRunning
        {
            get => _isRunning;
            // RefreshStatus writes the field directly rather than using this setter.
            protected set => SetProperty(ref _isRunning, value);
        }

        #endregion Buttons

        #region Commands

        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(() => RefreshAsync());
            }
        }

        public ICommand StartCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Start runs on the caller's thread; status is then reread so the buttons
                    // follow.
                    _vpgManager.StartGenerator();
                    RefreshStatus();
                });
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ApplyConfig();
                });
            }
        }

        public ICommand StopCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    _vpgManager.StopGenerator();
                    RefreshStatus();
                });
            }
        }

        #endregion Commands

        #region Methods

        public virtual void ApplyConfig()
        {
        }

        public void Refresh()
        {
            RefreshStatus();
            RefreshConfig();
        }

        public virtual void RefreshConfig()
        {
        }

        public void RefreshStatus()
        {
            // The fields are set directly, without SetProperty, so the notifications are raised
            // only in the UI block below.
            _isRunning = _vpgManager.IsRunning();
            // A null reply means the state could not be read and shows as Error.
            if (_isRunning.HasValue)
            {
                _status = _isRunning.Value ? "Running" : "Stopped";
            }
            else
            {
                _status = "Error";
            }

            InvokeUI(() => {
                RaisePropertyChanged(nameof(IsRunning));
                RaisePropertyChanged(nameof(Status));
                RaisePropertyChanged(nameof(IsStartButtonEnabled));
                RaisePropertyChanged(nameof(IsApplyButtonEnabled));
            });
        }

        protected override void ValidateProperty([CallerMemberName] string propertyName = null)
        {
            base.ValidateProperty(propertyName);
            // Apply's enabled state depends on HasErrors, so it is re-raised after each property
            // validation.
            RaisePropertyChanged(nameof(IsApplyButtonEnabled));
        }

        private void RefreshAsync()
        {
            // Runs Refresh on a pool thread without the list's refresh guard.
            Task.Run(() =>
            {
                Refresh();
            });
        }

        private void RefreshVirtualChannels()
        {
            // Only VCRoutesManager targets that are VirtualChannel instances become entries.
            VirtualChannels = _port.VCRoutesManager.Targets.OfType<VirtualChannel>().Select(x => new VirtualChannelViewModel(x)).ToObservableCollection();
        }

        #endregion Methods
    }
}
