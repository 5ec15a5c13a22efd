/*
 * View model for editing one CSI port's settings and state. The constructor calls Init, which must
 * fill the lookup sources (PhyTypes, CSIStates, NumberOfLanes, CsiIfWidths), and then starts a
 * guarded background refresh. The refresh reads config and state from the port, writes the backing
 * fields and raises change notifications on the UI thread. The apply commands send the selected
 * state, or the lane speed and lane count, to the port on background tasks. The Enabled flags are
 * worked out from the current selections and validation.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Csi;
using ValUE.Common;
using ValUE.ViewModels.Validators;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Common.Threading;
using Privito.Discovering;

#endregion

namespace ValUE.ViewModels {
    public partial class CsiPortPropertiesViewModel : ViewModelBaseExtended {
        private CsiPort _csiPort;
        /// <summary>
        /// Keeps RefreshAsync calls from overlapping.
        /// </summary>
        private ThreadSafeGuard _refreshingGuard;
        private KeyValuePair<CsiPhyTypeEnum, string> _selectedPhyType;
        /// <summary>
        /// Nullable: while it is null, ApplyState does nothing and both the state and settings
        /// apply flags are false.
        /// </summary>
        private KeyValuePair<CsiStateEnum, string>? _selectedState;
        private byte? _selectedNumberOfLanes;
        private string _laneSpeed;
        private KeyValuePair<CsiIfWidthEnum, string> _selectedWidth;
        private IEnumerable<CsiLanePinMappingViewModel> _lanePinMappings;

        /// <summary>
        /// Init must run before RefreshAsync, because ReadCsiSettings looks up values in the
        /// collections that Init sets up.
        /// </summary>
        public CsiPortPropertiesViewModel(CsiPort port) {
            _refreshingGuard = new ThreadSafeGuard();
            _csiPort = port;
            Init();
            RefreshAsync();
        }

        public Dictionary<CsiPhyTypeEnum, string> PhyTypes { get; private set; }

        public KeyValuePair<CsiPhyTypeEnum, string> SelectedPhyType {
            get => _selectedPhyType;
            set {
                // SelectedPhyTypeValue is derived from this key, so a change here must be raised
                // for it too.
                if (SetProperty(ref _selectedPhyType, value)) {
                    RaisePropertyChanged(nameof(SelectedPhyTypeValue));
                }
            }
        }

        public CsiPhyTypeEnum SelectedPhyTypeValue => SelectedPhyType.Key;

        public Dictionary<CsiStateEnum, string> CSIStates { get; private set; }

        public KeyValuePair<CsiStateEnum, string>? SelectedState {
            get => _selectedState;
            set {
                if(SetProperty(ref _selectedState, value)) {
                    RaisePropertyChanged(nameof(IsApplyStateEnabled));
                    RaisePropertyChanged(nameof(IsEditSettingsEnabled));
                    RaisePropertyChanged(nameof(IsApplySettingsEnabled));
                }
            }
        }

        public ObservableCollection<byte?> NumberOfLanes { get; private set; }

        public byte? SelectedNumberOfLanes {
            get => _selectedNumberOfLanes;
            set {
                if (SetProperty(ref _selectedNumberOfLanes, value)) {
                    RaisePropertyChanged(nameof(IsApplySettingsEnabled));
                }
            }
        }

        /// <summary>
        /// The attribute bounds the accepted text between 80 and 2500. ApplyConfig still parses the
        /// text itself with UInt16.TryParse.
        /// </summary>
        [UIntStringValidator(80, 2500)]
        public string LaneSpeed {
            get => _laneSpeed;
            set {
                if (SetProperty(ref _laneSpeed, value)) {
                    RaisePropertyChanged(nameof(IsApplySettingsEnabled));
                }
            }
        }

        /// <summary>
        /// Shown only on chips of the VA16X4 family.
        /// </summary>
        public bool IsMipiFusaFormattingVisible => _csiPort.Chip.Family.In(ChipFamily.VA16X4);
        /// <summary>
        /// Shown only for ports on the Down side.
        /// </summary>
        public bool IsPhyTypeVisible  => _csiPort.Side == PortSide.Down;

        public Dictionary<CsiIfWidthEnum, string> CsiIfWidths { get; private set; }

        public KeyValuePair<CsiIfWidthEnum, string> SelectedWidth {
            get => _selectedWidth;
            set => SetProperty(ref _selectedWidth, value);
        }

        public bool IsCsiIfWidthVisible => ValUEEnv.Edition.IsRnD();
        
        public IEnumerable<CsiLanePinMappingViewModel> LanePinMappings {
            get => _lanePinMappings;
            set => SetProperty(ref _lanePinMappings, value);
        }

        public bool IsApplyStateEnabled => SelectedState.HasValue;

        public bool IsApplySettingsEnabled {
            get {
                // All of these must hold: non-blank speed text, a chosen lane count and no
                // validation errors; the result then also depends on editing being allowed.
                // Example: valid input with state Enable still gives false.
                if (!string.IsNullOrWhiteSpace(LaneSpeed) && SelectedNumberOfLanes.HasValue && !HasErrors) {
                    return IsEditSettingsEnabled;
                }
                return false;
            }
        }

        public bool IsEditSettingsEnabled {
            get {
                // Editing is allowed only when a state is selected and that state is not Enable;
                // with no state it is false.
                if (SelectedState.HasValue) {
                    return SelectedState.Value.Key != CsiStateEnum.Enable;
                }
                return false;
            }
        }

        public ICommand ApplyStateCommand {
            get {
                return new RelayCommand(() => {
                    Task.Run(() => {
                        // The state is read back from the port right after applying, but only
                        // UpdateSciState copies it into SelectedState.
                        ApplyState();
                        ReadCsiState();
                    });
                });
            }
        }

        public ICommand ApplySettingsCommand {
            get {
                return new RelayCommand(() => {
                    Task.Run(() => {
                        // Nothing is read back after the config is applied.
                        ApplyConfig();
                    });
                });
            }
        }

        public void Start() {
            try {
                // A failure is logged as a warning under the port's chip name and is not rethrown.
                new CsiApi(_csiPort).StartCsi();
            }
            catch(Exception e) {
                Logs.Get(_csiPort.ChipPortName).Warn($"Failed to Start {_csiPort}", e);
            }
        }

        public void Refresh() {
            ReadCsiSettings();
            ReadCsiState();
        }

        public void RefreshAsync() {
            bool locked = false;
            // locked is shared by both lambdas and becomes true only when TryLock succeeds, so the
            // continuation releases only a guard this call took. ContinueWith runs even if Refresh
            // throws, so the guard is still released.
            Task.Run(() => {
                if (_refreshingGuard.TryLock()) {
                    locked = true;
                    Refresh();
                }
            }).ContinueWith(x => { if (locked) { _refreshingGuard.Unlock(); } });
        }

        public void ApplyConfig() {
            ushort laneSpeed;
            // Text that does not parse as a ushort, such as "abc" or "70000", applies nothing and
            // reports nothing. SelectedNumberOfLanes.Value throws if no lane count is chosen;
            // IsApplySettingsEnabled requires one.
            if (UInt16.TryParse(LaneSpeed, out laneSpeed)) {
                _csiPort.ApplyConfig(new CsiPortSettings() { LaneSpeed = laneSpeed, NumberOfLanes = SelectedNumberOfLanes.Value });
            }
        }

        public void ApplyState() {
            if (_selectedState.HasValue) {
                _csiPort.ApplyState(_selectedState.Value.Key);
            }
        }

        private void UpdateSciState() {
            InvokeUI(() => {
                // The field is written directly and the notifications are raised by hand. When no
                // entry matches, FirstOrDefault gives a default pair (zero-valued key, null text),
                // so SelectedState still has a value.
                _selectedState = CSIStates.FirstOrDefault(x => x.Key == _csiPort.State);
                RaisePropertyChanged(nameof(SelectedState));
                RaisePropertyChanged(nameof(IsApplyStateEnabled));
                RaisePropertyChanged(nameof(IsEditSettingsEnabled));
                RaisePropertyChanged(nameof(IsApplySettingsEnabled));
            });
        }

        private void ReadCsiSettings() {
            // ReadConfig must run before Settings is read. If Settings is null, no field changes
            // and no notification is raised.
            _csiPort.ReadConfig();
            CsiPortSettings csiPortSettings = _csiPort.Settings;
            if (csiPortSettings != null) {
                // The fields are set on the calling thread, while the notifications below are
                // raised on the UI thread.
                _selectedNumberOfLanes = NumberOfLanes.FirstOrDefault(x => x == csiPortSettings.NumberOfLanes);
                _selectedPhyType = PhyTypes.FirstOrDefault(x => x.Key == csiPortSettings.PhyType);
                _selectedWidth = CsiIfWidths.FirstOrDefault(x => x.Key == csiPortSettings.IfWidth);
                // The number becomes its text for the bound field, for example 1500 becomes
                // "1500".
                _laneSpeed = csiPortSettings.LaneSpeed.ToString();
                InvokeUI(() => {
                    RaisePropertyChanged(nameof(SelectedNumberOfLanes));
                    RaisePropertyChanged(nameof(SelectedPhyType));
                    RaisePropertyChanged(nameof(SelectedWidth));
                    RaisePropertyChanged(nameof(LaneSpeed));
                    RaisePropertyChanged(nameof(IsApplySettingsEnabled));
                    RaisePropertyChanged(nameof(IsEditSettingsEnabled));
                    // The pin-mapping list is replaced through its setter, which raises its own
                    // change notification.
                    UpdateLanePinMappings(csiPortSettings.PinMappings);
                });
            }
        }

        private void ReadCsiState() {
            _csiPort.ReadState();
        }

        private void UpdateLanePinMappings(IEnumerable<KeyValuePair<byte, CsiPinMapEnum>> pinMappings) {
            // ToList takes a fixed snapshot, with one entry per lane id and mapping pair.
            LanePinMappings = pinMappings.Select(x => new CsiLanePinMappingViewModel(x.Key, x.Value)).ToList();
        }

        private void OnChipPortChanged(ChipPortChangedEvent obj) {
            InvokeUI(() => {
                UpdateSciState();
            });
        }
    }
}
