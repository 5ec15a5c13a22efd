/*
 * Drives the programming panel for one chip. It holds a ProgrammingContext built from the chip and
 * its protocol, and exposes that context's operation flags and config as bindable properties. User
 * commands become ProgrammingOperation arrays, which go to the chip's Programmer.ExecuteAsync.
 * Images picked from files are loaded into the context on a background task and then mirrored into
 * Images, while the chip's banks are mirrored into DeviceImages. Progress and completion come back
 * through event-aggregator subscriptions filtered to this chip. Most enable flags read
 * Programmer.IsRunning or _currentOperation, so UpdateOperationsControls is called after every
 * start and on every completion to refresh them.
 */
using Tools.Mvvm;
using System;
using System.Collections.ObjectModel;
using Tools.Scripting;
using Tools.Common;
using Privito.Common.PubSubEvents;
using ValUE.Common.Resources;
using Privito.Common.Threading;
using System.Threading.Tasks;
using ValUE.ViewModels.Validators;
using System.Linq;
using Privito.Discovering;
using ValUE.Common;
using ValUE.Common.Settings;
using System.Collections.Generic;
using Privito.Programming;
using ValUE.Business.Programming;
using Privito.Images;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;
using Privito.Common.Notifying;
using Privito.Abstractions;
using ValUE.Business;
using ValUE.Business.Programming.Operations;
using System.IO;
using System.Windows.Input;
using System.Globalization;

namespace ValUE.ViewModels
{
    /// <summary>
    /// Implements IDropable so that dropped file paths go through the same AddImagesAsync path as
    /// the add-image dialog.
    /// </summary>
    public class ProgrammerViewModel : ViewModelBaseExtended, IDropable
    {
        /// <summary>
        /// Held while a protocol switch runs on a background task. CanExecuteSwitchProtocolCommand
        /// reads it, so the command stays disabled until the task's continuation unlocks it.
        /// </summary>
        private readonly ThreadSafeGuard _switchingProtocolGuard = new ThreadSafeGuard();
        /// <summary>
        /// Held while images are loading. While it is locked, CanAddImages and CanRemoveImages are
        /// false and LoadingMessageVisible is true. A second AddImagesAsync call made in that time
        /// is dropped, not queued.
        /// </summary>
        private readonly ThreadSafeGuard _addImagesGuard = new ThreadSafeGuard();

        /// <summary>
        /// Stops UpdateBanks from overlapping itself. A bank update that arrives while a sync holds
        /// the lock is skipped, not deferred.
        /// </summary>
        private Privito.Common.Threading.ThreadSafeGuard _deviceImagesGuard = new Privito.Common.Threading.ThreadSafeGuard();


        private ValUE.Business.Chip _chip;
        /// <summary>
        /// Owns the loaded images, the selected operations and the config. Most properties in the
        /// ImagesGrid and APhy regions read and write straight through to it instead of keeping
        /// their own copy.
        /// </summary>
        private ProgrammingContext _context;
        /// <summary>
        /// Set when a programming or dump run starts and reset to None on completion.
        /// CanCancelProgramming and CanCancelDump each compare against it, so only the cancel
        /// command that matches the running kind is enabled.
        /// </summary>
        private CancellableOperation _currentOperation;

        private bool _isAdminMode;
        private bool _absoluteOffset;
        private int _progress;
        private string _progressString;
        /// <summary>
        /// Written as a side effect by the availability getters (IsAvailable,
        /// IsProgrammingAreaAvailable, IsProgrammingImagesGridAvailable, IsRibbonBarEnabled)
        /// whenever they return false.
        /// </summary>
        private string _blockedMessage = string.Empty;
        private OperationProgressStates _totalProgressState;
        private readonly ObservableCollection<DeviceImageViewModel> _deviceImages = new ObservableCollection<DeviceImageViewModel>();
        private ObservableCollection<DeviceImageViewModel> _selectedDeviceImages = new ObservableCollection<DeviceImageViewModel>();
        private DeviceImageViewModel _selectedDeviceImage;

        private ObservableCollection<ProgrammingImageViewModel> _images = new ObservableCollection<ProgrammingImageViewModel>();
        private ProgrammingImageViewModel _selectedImage;
        private ObservableCollection<ProgrammingImageViewModel> _selectedImages = new ObservableCollection<ProgrammingImageViewModel>();

        /// <summary>
        /// These three hold the raw text the user typed. If the text does not parse, it stays on
        /// screen while the numeric config keeps its last parsed value.
        /// </summary>
        private string _aphySpiBusText;
        private string _aphySpiSlaveText;
        private string _aphySpiRateText;
        /// <summary>
        /// Last file chosen in the add-image dialog. It is passed back to the dialog as its
        /// starting path next time.
        /// </summary>
        private string _prevPath = string.Empty;

        #region Construction

        public ProgrammerViewModel(ValUE.Business.Chip chip)
        {
            _chip = chip;
            // Must be created before the APhySpi text setters below run, because those setters
            // write into _context.Config and call OnOperationsChanged, which reads the context.
            _context = ProgrammingContext.Create(_chip, _chip.Protocol);

            // The slave text is parsed as hex and the other two as decimal, so these defaults set
            // bus 0, slave 0 and rate 4000.
            APhySpiBusText = "0";
            APhySpiRateText = "4000";
            APhySpiSlaveText = "0";

            // Sets MinValue 1 and MaxValue uint.MaxValue on the validator for APhySpiRateText. The
            // attribute on that property carries no range of its own.
            InitValidator<UIntStringValidatorAttribute>(nameof(APhySpiRateText), validator => { validator.MinValue = 1; validator.MaxValue = uint.MaxValue; });

            InitEvents();
            InitCommands();
            // Loads the erase, burn and verify defaults from settings into the context.
            // UpdateBanks then fills DeviceImages from the chip's current banks.
            DefaultOperations();
            UpdateBanks(_chip.Banks);
            UpdateUserMode(ValUEEnv.IsAdminMode);
            // Creates one checkbox view model per virtual GPIO index. For example, index 3 gives
            // the label "GPIO3" with Tag 3, and UpdateGpios later passes that tag to PinIsActive.
            var virtualGpios = Privito.Images.FlashHeader.GetVirtualUptGpios(_chip.Family);
            Gpios = virtualGpios.Select(x => new NameValueTagViewModel<bool, uint>($"GPIO{x}") { Tag = x }).ToList();
        }

        /// <summary>
        /// Each chip-scoped subscription filters on e.Chip == _chip, so events about other chips
        /// are ignored. User-mode changes and app closing are handled whatever chip they concern.
        /// </summary>
        private void InitEvents()
        {
            EventAggregator.Subscribe<ChipChangedEvent>(e => e.Chip == _chip, e => HandleChipChanged());
            // Progress events only move the total bar. Per-image rows change only on failure, in
            // HandleProgrammingCompleted.
            EventAggregator.Subscribe<ChipProgrammingProgressChangedEvent>(e => e.Chip == _chip, e => HandleProgrammingProgressChanged(e.TotalProgress));
            EventAggregator.Subscribe<ChipProgrammingCompletedEvent>(e => e.Chip == _chip, e => HandleProgrammingCompleted(e));

            EventAggregator.Subscribe<ChipBanksUpdatedEvent>(e => e.Chip == _chip, e => UpdateBanks(e.Chip.Banks));
            EventAggregator.Subscribe<UserModeChangedEvent>(e => UpdateUserMode(ValUEEnv.IsAdminMode));

            EventAggregator.Subscribe<AppClosingEvent>(e => HandleAppExit());

        }

        #endregion

        #region ImagesGrid

        /// <summary>
        /// Uses 27 per bank row of the first image only. For example, a first image with 3 banks
        /// gives 81, and an empty list gives 27.
        /// </summary>
        public int ImageGridRowHeight => Images.Count > 0 ? Images.First().Banks.Count * 27 : 27;

        public bool IsAdminMode
        {
            get => _isAdminMode;
            set
            {
                // IsUserMode is derived from this value, so it is re-raised only when SetProperty
                // reports that the value changed.
                if(SetProperty(ref _isAdminMode, value))
                    RaisePropertyChanged(nameof(IsUserMode));
            }
        }

        public bool IsUserMode => !IsAdminMode;

        public bool SafeBurnSupported => _chip.SupportsSafeBurn;

        public bool EraseEnabled => _context.EraseEnabled;

        public bool IsBlockedResetVisible => _chip.IsMixedHif1NoVcp() || _chip.IsVa7031A0APhyApp() || _chip.IsVa7044Acmp();

        public bool IsBlockedResetWaitForHostVisible => _chip.IsWaitForHost;

        /// <summary>
        /// Each operation toggle writes straight to the context and then calls OnOperationsChanged.
        /// That re-raises every operation flag and CanExecuteProgramming, since all of them are
        /// read from the context rather than stored here.
        /// </summary>
        public bool EraseSelected
        {
            get => _context.EraseSelected;
            set
            {
                _context.EraseSelected = value;
                OnOperationsChanged();
            }
        }

        public bool BurnEnabled => _context.BurnEnabled;

        public bool BurnSelected
        {
            get => _context.BurnSelected;
            set
            {
                _context.BurnSelected = value;
                OnOperationsChanged();
            }
        }

        public bool VerifyEnabled => _context.VerifyEnabled;

        public bool VerifySelected
        {
            get => _context.VerifySelected;
            set
            {
                _context.VerifySelected = value;
                OnOperationsChanged();
            }
        }

        public bool LoadVisible => _context.LoadVisible;

        public bool LoadEnabled => _context.LoadEnabled;

        public bool LoadSelected
        {
            get => _context.LoadSelected;
            set
            {
                _context.LoadSelected = value;
                OnOperationsChanged();
            }
        }

        public bool ResetEnabled => _context.ResetEnabled;

        public bool ResetSelected
        {
            get => _context.ResetSelected;
            set
            {
                _context.ResetSelected = value;
                OnOperationsChanged();
            }
        }

        /// <summary>
        /// The smart erase and burn switches live in _context.Config, so they are read when
        /// ProgrammingOperationBuilder is given that config in ExecuteProgramming.
        /// </summary>
        public bool UseSmartErase
        {
            get => _context.Config.UseSmartErase;
            set
            {
                _context.Config.UseSmartErase = value;
                OnOperationsChanged();
            }
        }

        public bool UseSmartBurn
        {
            get => _context.Config.UseSmartBurn;
            set
            {
                _context.Config.UseSmartBurn = value;
                OnOperationsChanged();
            }
        }


        /// <summary>
        /// Read only when a single-bank dump starts, where it picks DumpMode.AbsoluteOffset over
        /// DumpMode.GlobalOffset. Full dumps and view-UPT do not use it.
        /// </summary>
        public bool AbsoluteOffset
        {
            get => _absoluteOffset;
            set => SetProperty(ref _absoluteOffset, value);
        }

        /// <summary>
        /// Null means no block size is set in the config.
        /// </summary>
        public int? BlockSize
        {
            get => _context.Config.BlockSize;
            set
            {
                _context.Config.BlockSize = value;
                OnOperationsChanged();
            }
        }

        /// <summary>
        /// Blank or whitespace text clears BlockSize to null, and text that does not parse is
        /// ignored. For example, "512" gives 512, "" gives null and "abc" leaves the previous
        /// value. The getter shows an empty string when BlockSize is null, because
        /// Nullable.ToString returns "" for no value.
        /// </summary>
        public string BlockSizeText
        {
            get => BlockSize.ToString();
            set
            {
                if (int.TryParse(value, out var blockSize))
                {
                    BlockSize = blockSize;
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    BlockSize = null;
                }
            }
        }

        public int TotalProgress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public string TotalProgressString
        {
            get => _progressString;
            set => SetProperty(ref _progressString, value);
        }

        public bool ProgrammingOptionsEnabled => !_chip.Programmer.IsRunning;

        /// <summary>
        /// Needs the programmer idle, at least one selected bank, no selected bank with the default
        /// bank number, and the gen3 rule in IsEraseGen3BankAvailable.
        /// </summary>
        public bool CanEraseBank
        {
            get
            {
                if (!_chip.Programmer.IsRunning && SelectedDeviceImages.Count > 0)
                    return SelectedDeviceImages.All(x => x.Bank.Number != default) && IsEraseGen3BankAvailable();
                return false;
            }
        }

        /// <summary>
        /// Only HDBT gen3 chips have this rule: erasing is refused if any selected bank is the
        /// current User bank. For every other family it returns true.
        /// </summary>
        private bool IsEraseGen3BankAvailable()
        {
            if (!_chip.Family.IsHdbtGen3())
                return true;
            return !(SelectedDeviceImages.Any(x => x.Bank.IsCurrent && x.BankType == BankType.User));
        }

        /// <summary>
        /// Besides answering, the getter picks the BlockedMessage. HDBT chips in wait-for-host get
        /// the wait-for-host text, Va7044 chips outside SW protocol get the protocol-state text,
        /// and all others get the generic not-supported text. The message is written only when the
        /// result is false.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                if (!_chip.Programmer.IsEnabled)
                {
                    var message = CommonStrings.DisableGuiMessage_FeatureIsNotSupported;
                    if (_chip.Family.IsHdbt() && _chip.IsWaitForHost)
                    {
                        message = CommonStrings.DisableGuiMessage_FeatureIsNotSupported_DeviceInWaitForHostMode;
                    }
                    else if(_chip.IsVa7044NotInSwProtocol())
                    {
                        message = CommonStrings.DisableGuiMessage_FeatureIsNotSupported_DeviceNotInSwProtocolState;
                    }
                    BlockedMessage = message;
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns true when IsAvailable is false, so this level does not overwrite the message
        /// IsAvailable just set. It blocks, with the generic message, only when the chip runs from
        /// RAM.
        /// </summary>
        public bool IsProgrammingAreaAvailable
        {
            get
            {
                if (!IsAvailable)
                    return true;

                if(_chip.IsRunningFromRAM)
                {
                    BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported;
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Follows the same cascade as IsProgrammingAreaAvailable. It blocks only when both outer
        /// levels pass and a Va6k/ProAv chip on firmware 1.11.0 or later is neither flash master
        /// nor in a wait state.
        /// </summary>
        public bool IsProgrammingImagesGridAvailable
        {
            get
            {
                if (!IsAvailable || !IsProgrammingAreaAvailable)
                    return true;

                if(IsVa6kOrProAv && _chip.Firmware.Version >= FirmwareVersion.FW_1_11_0 && !_chip.IsFlashMaster && !_chip.Firmware.IsWaitState)
                {
                    BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported;
                    return false;
                }
                return true;
            }
        }

        public string BlockedMessage
        {
            get => _blockedMessage;
            set => SetProperty(ref _blockedMessage, value);
        }

        /// <summary>
        /// Enabled only for a local chip whose protocol supports VCP and whose firmware supports
        /// the RifDbgSelector leaf. The chip's selector must have a value, the programmer must be
        /// idle, and no switch may already be in progress.
        /// </summary>
        public bool CanExecuteSwitchProtocolCommand => !_switchingProtocolGuard.IsLocked && _chip.IsLocal && _chip.Protocol.SupportsVcp() && _chip.Firmware.Supports(Privito.Discovering.Hif.LeafAddresses.RifDbgSelector) && 
                                                       _chip.RifDbgSelector != default && !_chip.Programmer.IsRunning;
        /// <summary>
        /// Re-raises every command-enable and state property that depends on Programmer.IsRunning,
        /// _currentOperation or the guards. Call it after starting or ending any operation so that
        /// buttons match the new state.
        /// </summary>
        private void UpdateOperationsControls()
        {
            RaisePropertyChanged(nameof(CanExecuteProgramming));
            RaisePropertyChanged(nameof(CanCancelProgramming));
            RaisePropertyChanged(nameof(ProgrammingOptionsEnabled));
            RaisePropertyChanged(nameof(CanAddImages));
            RaisePropertyChanged(nameof(CanRemoveImages));
            RaisePropertyChanged(nameof(LoadingMessageVisible));

            RaisePropertyChanged(nameof(CanExecuteDumpCommand));
            RaisePropertyChanged(nameof(CanExecuteFullDumpCommand));
            RaisePropertyChanged(nameof(CanCancelDump));
            RaisePropertyChanged(nameof(CanExecuteViewUptCommand));
            RaisePropertyChanged(nameof(CanEraseBank));
            RaisePropertyChanged(nameof(CanExecuteResetCommand));
            RaisePropertyChanged(nameof(CanExecuteRevertCommand));
            RaisePropertyChanged(nameof(CanExecuteSwitchProtocolCommand));

            RaisePropertyChanged(nameof(IsRifProtocol));
            RaisePropertyChanged(nameof(IsBaseProtocol));

            RaisePropertyChanged(nameof(CanAddImages));
            RaisePropertyChanged(nameof(CanRemoveImages));

            RaisePropertyChanged(nameof(TotalProgressState));

            RaisePropertyChanged(nameof(IsReadGpioEnabled));
            RaisePropertyChanged(nameof(IsGpioAvaliable));

            foreach (var image in Images)
            {
                // The conditional binds last, so this reads as (running or not Va41xx) ? true :
                // SafeBurnSupported. For example, an idle Va41xx chip without safe burn gets bank
                // selection disabled, and every other case gets it enabled.
                var isBankSelectionEnabled = _chip.Programmer.IsRunning || _chip.Family != ChipFamily.Va41xx ? true : SafeBurnSupported;
                image.SetBankSelectEnabled(isBankSelectionEnabled);
            }
        }

        /// <summary>
        /// Needs an idle programmer, at least one image, a context that can execute and is valid,
        /// and no validation errors. HasErrors includes the APhy SPI text fields.
        /// </summary>
        public bool CanExecuteProgramming => !_chip.Programmer.IsRunning && Images.Count > 0 && _context.CanExecute && _context.IsValid && !HasErrors;

        public bool CanAddImages => !_addImagesGuard.IsLocked && !_chip.Programmer.IsRunning;

        public bool CanRemoveImages => !_addImagesGuard.IsLocked && SelectedImages.Count != 0 && !_chip.Programmer.IsRunning;

        public bool CanExecuteResetCommand => !_chip.Programmer.IsRunning && _chip.Family != ChipFamily.Va9121;

        public bool IsRevertVisible => ValUEEnv.Edition.IsRnD();

        public bool CanExecuteRevertCommand => !_chip.Programmer.IsRunning && _chip.IsVa7031B0;

        public bool IsRifProtocol => _chip.RifDbgSelector == RifDbgSelectorMode.Rif;

        public bool IsBaseProtocol => _chip.RifDbgSelector == RifDbgSelectorMode.Base;

        public OperationProgressStates TotalProgressState
        {
            get => _totalProgressState;
            set => SetProperty(ref _totalProgressState, value);
        }

        public bool LegendVisible => _chip.Family.IsHdbtGen3();

        #endregion

        #region Device Images

        public ObservableCollection<DeviceImageViewModel> DeviceImages => _deviceImages;

        /// <summary>
        /// The dependent command flags are raised here only when a new collection is assigned.
        /// </summary>
        public ObservableCollection<DeviceImageViewModel> SelectedDeviceImages
        {
            get => _selectedDeviceImages;
            set
            {
                if (SetProperty(ref _selectedDeviceImages, value))
                {
                    RaisePropertyChanged(nameof(CanEraseBank));
                    RaisePropertyChanged(nameof(CanExecuteDumpCommand));
                    RaisePropertyChanged(nameof(CanExecuteViewUptCommand));
                }
            }
        }

        /// <summary>
        /// Maps a single-row selection onto SelectedDeviceImages. A row is wrapped in a new
        /// one-item collection, which raises the dependent flags, while null clears the current
        /// collection in place.
        /// </summary>
        public DeviceImageViewModel SelectedDeviceImage
        {
            get => _selectedDeviceImage;
            set
            {
                SetProperty(ref _selectedDeviceImage, value);
                if (_selectedDeviceImage == null)
                {
                    SelectedDeviceImages.Clear();
                }
                else
                {
                    SelectedDeviceImages = new ObservableCollection<DeviceImageViewModel>
                    {
                        _selectedDeviceImage
                    };
                }
            }
        }

        #endregion

        #region Images

        public bool IsVa6kOrProAv => _chip.Family.IsVa6kOrProAv();

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this blocks in two cases: the Va6k/ProAv firmware
        /// condition alone, or an unavailable programming area. In both cases it then writes its
        /// own BlockedMessage (wait-for-host text or generic), replacing any message
        /// IsProgrammingAreaAvailable set.
        /// </summary>
        public bool IsRibbonBarEnabled
        {
            get
            {
                if (IsVa6kOrProAv && _chip.Firmware.Version >= FirmwareVersion.FW_1_11_0 && !_chip.IsFlashMaster && !_chip.Firmware.IsWaitState 
                    || !IsProgrammingAreaAvailable)
                {
                    BlockedMessage = _chip.IsWaitForHost ?
                        CommonStrings.DisableGuiMessage_FeatureIsNotSupported_DeviceInWaitForHostMode :
                        CommonStrings.DisableGuiMessage_FeatureIsNotSupported;

                    return false;
                }
                return true;
            }
        }

        public ObservableCollection<ProgrammingImageViewModel> Images => _images;

        /// <summary>
        /// Works like SelectedDeviceImage. A single selected image becomes a new one-item
        /// SelectedImages collection, and null clears the existing one in place.
        /// </summary>
        public ProgrammingImageViewModel SelectedImage
        {
            get => _selectedImage;
            set
            {
                SetProperty(ref _selectedImage, value);
                if (_selectedImage == null)
                {
                    SelectedImages.Clear();
                }
                else
                {
                    SelectedImages = new ObservableCollection<ProgrammingImageViewModel>
                    {
                        _selectedImage
                    };
                }
            }
        }

        public ObservableCollection<ProgrammingImageViewModel> SelectedImages
        {
            get => _selectedImages;
            set
            {
                if (SetProperty(ref _selectedImages, value))
                {
                    RaisePropertyChanged(nameof(CanAddImages));
                    RaisePropertyChanged(nameof(CanRemoveImages));
                    RaisePropertyChanged(nameof(CanExecuteProgramming));
                }
            }
        }

        #endregion

        #region APhy

        public bool IsAPhySpiVisible => _chip.Protocol.IsAPhyApp();

        /// <summary>
        /// After storing the flag, re-runs ValidatePropertyIf for the slave, bus and rate text
        /// fields with APhyUseSpi as the condition. Those text errors feed HasErrors and so
        /// CanExecuteProgramming.
        /// </summary>
        public bool APhyUseSpi
        {
            get => _context.Config.APhyUseSpi;
            set
            {
                _context.Config.APhyUseSpi = value;
                RaisePropertyChanged(nameof(APhyUseSpi));
                ValidatePropertyIf(() => APhyUseSpi, nameof(APhySpiSlaveText));
                ValidatePropertyIf(() => APhyUseSpi, nameof(APhySpiBusText));
                ValidatePropertyIf(() => APhyUseSpi, nameof(APhySpiRateText));
                OnOperationsChanged();
            }
        }

        public byte APhySpiBus
        {
            get => _context.Config.APhySpiBus;
            set
            {
                _context.Config.APhySpiBus = value;
                OnOperationsChanged();
            }
        }

        /// <summary>
        /// Parsed as decimal into a byte. For example, "12" gives 12. "300" and "-1" fail, so the
        /// bus keeps its previous value while the text stays as typed, and blank text sets 0.
        /// </summary>
        [UIntStringValidator(0,255)]
        public string APhySpiBusText
        {
            get => _aphySpiBusText;
            set
            {
                _aphySpiBusText = value;

                if (byte.TryParse(value, out var byteValue))
                {
                    APhySpiBus = byteValue;
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    APhySpiBus = 0;
                }

                ValidatePropertyIf(() => APhyUseSpi, nameof(APhySpiBusText));
                RaisePropertyChanged(nameof(APhySpiBusText));
                OnOperationsChanged();
            }
        }

        public byte APhySpiSlave
        {
            get => _context.Config.APhySpiSlave;
            set
            {
                _context.Config.APhySpiSlave = value;
                OnOperationsChanged();
            }
        }

        /// <summary>
        /// Parsed as hex with the invariant culture. For example, "1F" gives 31 and "ff" gives 255.
        /// "0x1F" fails because NumberStyles.HexNumber does not accept a prefix, which leaves the
        /// previous value; blank text sets 0.
        /// </summary>
        [UIntHexStringValidator(0,255)]
        public string APhySpiSlaveText
        {
            get => _aphySpiSlaveText;
            set
            {
                _aphySpiSlaveText = value;

                if (byte.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var byteValue))
                {
                    APhySpiSlave = byteValue;
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    APhySpiSlave = 0;
                }

                ValidatePropertyIf(() => APhyUseSpi, nameof(APhySpiSlaveText));
                RaisePropertyChanged(nameof(APhySpiSlaveText));
                OnOperationsChanged();
            }
        }

        public uint APhySpiRate
        {
            get => _context.Config.APhySpiRate;
            set
            {
                _context.Config.APhySpiRate = value;
                OnOperationsChanged();
            }
        }

        /// <summary>
        /// Parsed as decimal into a uint. For example, "4000" gives 4000 and "-1" fails, leaving
        /// the previous rate; blank text sets 0. The constructor's validator setup gives this field
        /// a minimum of 1.
        /// </summary>
        [UIntStringValidator]
        public string APhySpiRateText
        {
            get => _aphySpiRateText;
            set
            {
                _aphySpiRateText = value;

                if (uint.TryParse(value, out var uintValue))
                {
                    APhySpiRate = uintValue;
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    APhySpiRate = 0;
                }

                ValidatePropertyIf(() => APhyUseSpi, nameof(APhySpiRateText));
                RaisePropertyChanged(nameof(APhySpiRateText));
                OnOperationsChanged();
            }
        }

        #endregion

        #region GPIO

        public bool IsGpioVisible => _chip.Family.IsVa60xx();

        public bool IsGpioAvaliable => _chip.VirtualUptGpio != null;

        public bool IsReadGpioEnabled => !_chip.Programmer.IsRunning;

        public IEnumerable<NameValueTagViewModel<bool, uint>> Gpios { get; private set; }

        /// <summary>
        /// Called after each completed operation. With no VirtualUptGpio every checkbox goes to
        /// false; otherwise each shows PinIsActive for its tag index.
        /// </summary>
        private void UpdateGpios()
        {
            foreach (var gpio in Gpios)
            {
                var tag = gpio.Tag;
                gpio.Value = _chip.VirtualUptGpio?.PinIsActive(tag) ?? false;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// RemoveImageCommand is created once so it can observe CanRemoveImages. The other command
        /// properties are expression-bodied and build a new RelayCommand on each get.
        /// </summary>
        private void InitCommands()
        {
            this.RemoveImageCommand = new RelayCommand(RemoveSelectedImages).ObservesCanExecute(() => CanRemoveImages);
        }

        public ICommand ExecuteProgrammingCommand => new RelayCommand(ExecuteProgramming);

        /// <summary>
        /// Runs these checks in order: the fast-burn warning while monitoring, then the context's
        /// validation errors (each shown in its own alert), then the erase warning. Only after all
        /// of them pass does it build and start the operations.
        /// </summary>
        private void ExecuteProgramming()
        {
            // The warning appears only when the chip's port has monitoring running and the chip
            // supports fast burn; otherwise the run goes ahead silently.
            if (_chip.Unit.Network?.Port.HasRunningMonitoring ?? false)
            {
                if (_chip.SupportsFastBurn)
                {
                    var dr = DialogBox.Confirm("Can not start Fast burn during monitoring is running.\nBurn process will be slow.\nContinue?");
                    if (dr == DialogResult.No)
                        return;
                }
            }

            if (_context.IsValid == false)
            {
                foreach (var message in _context.Errors)
                {
                    DialogBox.AlertError(message);
                }

                return;
            }

            // The erase warning is shown only when erase is available but not selected and burn is
            // selected. Any answer other than Yes cancels the run.
            if(EraseEnabled && !EraseSelected && BurnSelected &&
                DialogBox.ConfirmWarning(CommonStrings.ProgrammingWithoutErase_Warning, DialogButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            // Select is deferred, so GetProgrammingImage runs for each image only when
            // CreateOperations enumerates the sequence inside the try below.
            var images = Images.Select(x => x.GetProgrammingImage());
            ProgrammingOperation[] operations;

            try
            {
                var builder = new ProgrammingOperationBuilder(_chip, _context.Options, _context.Config);
                operations = builder.CreateOperations(images);
                // Clears the previous run's results from the total bar and every image row before
                // the new run reports progress.
                InitProgressBars();

                _chip.Programmer.ExecuteAsync(operations);
                _currentOperation = CancellableOperation.Programming;
            }
            catch (Exception)
            {
                TotalProgressState = OperationProgressStates.Failure;
                TotalProgressString = CommonStrings.OperationFailed;
                TotalProgress = 100;
            }

            UpdateOperationsControls();
        }

        public ICommand CancelProgrammingCommand => new RelayCommand(CancelProgramming);

        public bool CanCancelProgramming => _chip.Programmer.IsRunning && _currentOperation == CancellableOperation.Programming;

        private void CancelProgramming()
        {
            if (CanCancelProgramming)
            {
                _chip.Programmer.Cancel();
            }
        }

        public bool LoadingMessageVisible => _addImagesGuard.IsLocked;

        /// <summary>
        /// A null result from the file dialog is treated as an empty array, so cancelling does
        /// nothing. The last chosen path seeds the dialog next time.
        /// </summary>
        public ICommand AddImageCommand => new RelayCommand(() =>
        {
            try
            {
                var paths = (DialogBox.ShowLoadMultipleFilesDialog(@"Firmware files and Update files (*.ihex; *.hex; *.upt; *.bin)|*.ihex; *.hex; *.upt; *.bin", _prevPath)) ?? Array.Empty<string>();

                if (paths.Length > 0)
                {
                    _prevPath = paths.Last();

                    // AddImagesAsync is async void and is not awaited; control returns here at its
                    // first await while loading continues.
                    AddImagesAsync(paths);
                }
            }
            catch (Exception e)
            {
                Logs.Default.Error(string.Empty, e);
                Logs.Default.Debug(format => format("Exception occured '{0}' in {1}", e.Message, e.StackTrace));
            }
        });


        /// <summary>
        /// Locks the guard, refreshes the controls so adding and removing are disabled and the
        /// loading message shows, then loads on a thread-pool task. The guard is unlocked before
        /// the refresh calls so that CanAddImages reads as enabled again. If the guard is already
        /// held, the call does nothing.
        /// </summary>
        private async void AddImagesAsync(string[] paths)
        {
            if (_addImagesGuard.TryLock())
            {
                UpdateOperationsControls();

                await Task.Run(() => LoadImages(paths));

                // LoadImages catches its own exceptions, so this unlock is reached after a failed
                // load too.
                _addImagesGuard.Unlock();

                OnOperationsChanged();
                UpdateImages();
                InitProgressBars();
                RaisePropertyChanged(nameof(Images));

                UpdateOperationsControls();
            }
        }

        /// <summary>
        /// Loading is all or nothing. If any path fails in Image.Load, the exception skips
        /// AddImages and the recent-files update, so no image from that batch is added and the
        /// error is shown once.
        /// </summary>
        private void LoadImages(string[] paths)
        {
            try
            {
                var images = new List<Image>();
                foreach (var path in paths)
                {
                    var image = Image.Load(path);
                    images.Add(image);
                }

                //Sort images, in case of dan images 

                if (images.All(x => x is DanImage))
                {
                    // OrderBy is stable, so DAN images with the same BankType keep the order they
                    // were chosen in. Lists that mix image kinds are added in selection order.
                    images = images.OrderBy(x => ((DanImage)x).BankType).ToList();
                }

                _context.AddImages(images.ToArray());
                ValUESettings.AddRecentImage(paths);
            }
            catch (Exception e)
            {
                DialogBox.AlertError(e.Message);
            }
        }

        /// <summary>
        /// Reconciles the Images view models with _context.Images, matching each image to a row
        /// with ==. Newly added Ayalon images on a safe-burn chip get bank selection enabled with
        /// bank 1 preselected. Single requires such a row to have exactly one bank entry and throws
        /// otherwise.
        /// </summary>
        private void UpdateImages()
        {
            var (added, _) = Sync(_context.Images, Images, (image, vm) => image == vm.Image, image => new ProgrammingImageViewModel(this, image));

            foreach (var item in added)
            {
                if (item.Image is AyalonImage && SafeBurnSupported)
                {
                    item.SetBankSelectEnabled(true);
                    item.Banks.Single().SelectedBank = 1;
                }
            }
            // Runs after the sync so that Images.Count reflects the new list.
            UpdateSelectedImages();

            RaisePropertyChanged(nameof(CanAddImages));
            RaisePropertyChanged(nameof(CanRemoveImages));
            RaisePropertyChanged(nameof(CanExecuteProgramming));
            RaisePropertyChanged(nameof(ImageGridRowHeight));
            OnOperationsChanged();
        }

        /// <summary>
        /// With exactly one image, that image is appended to SelectedImages in place. With none,
        /// the selection is cleared, and with two or more it is left as it was.
        /// </summary>
        private void UpdateSelectedImages()
        {
            if (Images.Count == 1)
            {
                SelectedImages.Add(Images.Last());
                return;
            }
            if (Images.Count == 0)
            {
                SelectedImages.Clear();
            }
        }

        public RecentImagesViewModel RecentImages { get; } = new RecentImagesViewModel();

        /// <summary>
        /// A recent entry is loaded through the same guarded path as a dialog pick, as a
        /// one-element path array.
        /// </summary>
        public ICommand AddRecentImageCommand => new RelayCommand<string>(x => AddImagesAsync(new string[1] { x }));

        public ICommand RemoveImageCommand { get; private set; }

        /// <summary>
        /// Removes each selected image from the context and then resyncs Images from it, so the
        /// view models follow the context. Failures are only logged.
        /// </summary>
        private void RemoveSelectedImages()
        {
            try
            {
                if (_selectedImages == null)
                    return;

                foreach (var image in SelectedImages)
                {
                    _context.RemoveImage(image.Image);
                }

                UpdateImages();
                InitProgressBars();
                RaisePropertyChanged(nameof(SelectedImages));
            }
            catch (Exception ex)
            {
                Logs.Default.Error("Failed to remove image.", ex);
            }
        }

        public ICommand SwitchProtocolCommand => new RelayCommand(SwitchProtocol);

        /// <summary>
        /// Toggles the chip between Base and Rif on a background task. Current Base gives Rif;
        /// current Rif, or any other value including the default returned when the selector is
        /// null, gives Base. ContinueWith runs whether or not the task faulted, so the guard is
        /// always unlocked and the controls refreshed.
        /// </summary>
        private void SwitchProtocol()
        {
            if (_switchingProtocolGuard.TryLock())
            {
                Task.Run(() =>
                {
                    UpdateOperationsControls();

                    var currentMode = _chip.RifDbgSelector.GetValueOrDefault();
                    var targetMode = (currentMode == RifDbgSelectorMode.Base ? RifDbgSelectorMode.Rif : RifDbgSelectorMode.Base);

                    var api = new HifApi(_chip.ActiveTransport);
                    Exception error = null;

                    try
                    {
                        api.SetRifDbgSelectorMode(_chip, targetMode);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }

                    // A transport timeout counts as success here: the chip's selector is updated
                    // and, in auto discovery mode, its port is queued first for rediscovery. Any
                    // other error is logged and leaves the selector as it was.
                    if (error is null || error.ContainsTransportTimeout())
                    {
                        _chip.RifDbgSelector = targetMode;

                        if (ValUESettings.AutoDiscoveryMode == AutoDiscoveryMode.Auto)
                        {
                            var port = _chip.Unit.Network?.Port;

                            if (port != null)
                            {
                                Discovery.EnqueueFirst(port);
                            }
                        }
                    }
                    else
                    {
                        Logs.Get(api.PortName).Error(format => format("Error switching from {0} to {1}.", currentMode, targetMode), error);
                    }
                })
                .ContinueWith(task =>
                {
                    _switchingProtocolGuard.Unlock();
                    UpdateOperationsControls();
                });
            }
        }

        public ICommand ExecuteDumpCommand => new RelayCommand(ExecuteDump);

        public bool CanExecuteDumpCommand
        {
            get
            {
                if (!_context.CanVerify)
                    return false;

                if (_chip.Programmer.IsRunning)
                    return false;

                // A dump needs exactly one non-empty bank and is offered only when the chip can be
                // verified; no image is needed.
                return SelectedDeviceImages.Count == 1 && SelectedDeviceImages.FirstOrDefault().IsEmpty == false;
            }
        }

        /// <summary>
        /// The selection and the enable check are read again after the save dialog closes. If the
        /// check no longer holds, a bank-not-selected alert is shown and nothing starts.
        /// </summary>
        private void ExecuteDump()
        {
            if(CanExecuteDumpCommand)
            {
                var selectedImage = SelectedDeviceImages.FirstOrDefault();

                if (selectedImage == null)
                {
                    return;
                }

                // The suggested name's extension also decides the save dialog's filter, through
                // ShowSaveFileDialog and GetDialogFileFilterFrom.
                var filename = SuggestFilenameForDump(selectedImage.Bank);

                if (!ShowSaveFileDialog(ref filename))
                    return;

                InitProgressBars();
                if (CanExecuteDumpCommand)
                {
                    var mode = AbsoluteOffset ? DumpMode.AbsoluteOffset : DumpMode.GlobalOffset;
                    var operation = new DumpBankOperation(_chip, filename, selectedImage.Bank.Number, mode, _context.Config);

                    _chip.Programmer.ExecuteAsync(new ProgrammingOperation[] { operation });
                    // Marked as Dumping so that CancelDump, not CancelProgramming, can stop it.
                    _currentOperation = CancellableOperation.Dumping;
                    UpdateOperationsControls();
                }
                else
                {
                    DialogBox.AlertError(CommonStrings.BankIsNotSelected);
                }
            }
        }

        public ICommand ExecuteFullDumpCommand => new RelayCommand(ExecuteFullDump);

        /// <summary>
        /// A full dump needs a context that can verify and an idle programmer. It is refused on
        /// Va41xx chips, and in a wait state on every family except Va60xx.
        /// </summary>
        public bool CanExecuteFullDumpCommand
        {
            get
            {
                if (!_context.CanVerify)
                    return false;

                if (_chip.Programmer.IsRunning)
                    return false;

                if (_chip.Family == ChipFamily.Va41xx)
                    return false;

                if (_chip.IsWaitState && !_chip.Family.IsVa60xx())
                    return false;

                return true;
            }
        }

        private void ExecuteFullDump()
        {
            if (CanExecuteFullDumpCommand)
            {
                // With no bank given, the name uses "FullEprom" and the ".hex" extension, except
                // on Va9121, which has its own fixed name.
                var filename = SuggestFilenameForDump();

                if (!ShowSaveFileDialog(ref filename))
                    return;

                InitProgressBars();
                _chip.Programmer.ExecuteAsync(new ProgrammingOperation[] { new DumpFullOperation(_chip, filename, _context.Config) });
                _currentOperation = CancellableOperation.Dumping;

                UpdateOperationsControls();
            }
        }

        public ICommand CancelDumpCommand => new RelayCommand(CancelDump);

        public bool CanCancelDump => _chip.Programmer.IsRunning && _currentOperation == CancellableOperation.Dumping;

        private void CancelDump()
        {
            if (CanCancelDump)
            {
                _chip.Programmer.Cancel();
            }
        }

        public ICommand ResetCommand => new RelayCommand(Reset);

        /// <summary>
        /// Needs a known network port. If any chip on any unit of that port is programming, the
        /// user must confirm first; this chip itself is idle here because CanExecuteResetCommand
        /// requires it.
        /// </summary>
        private void Reset()
        {
            if(CanExecuteResetCommand)
            {
                var port = _chip.Unit.Network?.Port;

                if (port == null)
                    return;

                if (port.Units.SelectMany(x => x.Chips).Any(x => x.Programmer.IsRunning))
                {
                    var dr = DialogBox.Confirm(CommonStrings.ResetWithProgramming);
                    if (dr == DialogResult.No)
                        return;
                }

                // _currentOperation is not set for resets, reverts, erases or GPIO reads, so
                // neither cancel command becomes enabled for them.
                var operation = new ResetOperation(_chip, false, false);

                _chip.Programmer.ExecuteAsync(new ProgrammingOperation[] { operation });
                UpdateOperationsControls();
            }
        }

        public ICommand ResetWaitForHostCommand => new RelayCommand(ResetWaitForHost);

        /// <summary>
        /// Starts without any enable check. Its only guard is the visibility set by
        /// IsBlockedResetWaitForHostVisible.
        /// </summary>
        private void ResetWaitForHost()
        {
            var operation = new ResetWaitForHostOperation(_chip);
            _chip.Programmer.ExecuteAsync(new ProgrammingOperation[] { operation });
            UpdateOperationsControls();
        }

        public ICommand RevertCommand => new RelayCommand(Revert);

        private void Revert()
        {
            if(CanExecuteRevertCommand)
            {
                var operation = new RevertOperation(_chip);
                _chip.Programmer.ExecuteAsync(new ProgrammingOperation[] { operation });
                UpdateOperationsControls();
            }
        }

        public ICommand EraseBankCommand => new RelayCommand(EraseBank);

        /// <summary>
        /// Asks for confirmation, using singular or plural text by selection count. Anything but
        /// Yes cancels. If the chip has no network it returns silently after the confirmation.
        /// Otherwise it queues one EraseBankOperation per selected bank, in selection order, as a
        /// single batch.
        /// </summary>
        public void EraseBank()
        {
            if(CanEraseBank)
            {
                DialogResult dr;

                if(SelectedDeviceImages.Count == 1)
                {
                    dr = DialogBox.Confirm(CommonStrings.ConfirmEraseImage);
                }
                else
                {
                    dr = DialogBox.Confirm(CommonStrings.ConfirmEraseImages);
                }

                if (dr != DialogResult.Yes)
                    return;

                if (_chip.Unit.Network == null)
                    return;

                InitProgressBars();

                var operations = SelectedDeviceImages.Select(img => new EraseBankOperation(_chip, img.Bank.Number, _context.Config)).ToList();

                _chip.Programmer.ExecuteAsync(operations);

                UpdateOperationsControls();
            }
        }

        public ICommand ToggleEraseFlagCommand => new RelayCommand(ToggleEraseFlag);

        /// <summary>
        /// Only admins may toggle erase, and only while idle. Burn and verify can be toggled in
        /// either mode; reset cannot be toggled on Va9121.
        /// </summary>
        private void ToggleEraseFlag()
        {
            if (!_chip.Programmer.IsRunning && IsAdminMode)
                EraseSelected = !EraseSelected;
        }

        public ICommand ToggleProgramFlagCommand => new RelayCommand(ToggleProgramFlag);

        private void ToggleProgramFlag()
        {
            if (!_chip.Programmer.IsRunning)
                BurnSelected = !BurnSelected;
        }

        public ICommand ToggleVerifyFlagCommand => new RelayCommand(ToggleVerifyFlag);

        private void ToggleVerifyFlag()
        {
            if (!_chip.Programmer.IsRunning)
                VerifySelected = !VerifySelected;
        }

        public ICommand ToggleResetFlagCommand => new RelayCommand(ToggleResetFlag);

        private void ToggleResetFlag()
        {
            if (!_chip.Programmer.IsRunning && _chip.Family != ChipFamily.Va9121)
                ResetSelected = !ResetSelected;
        }
        public ICommand ReadGpioCommand => new RelayCommand(ReadGpio);

        /// <summary>
        /// Results reach the GPIO checkboxes through HandleProgrammingCompleted, which calls
        /// UpdateGpios when the operation finishes.
        /// </summary>
        private void ReadGpio()
        {
            _chip.Programmer.ExecuteAsync(new ProgrammingOperation[] { new ReadGpioOperation(_chip) });
            UpdateOperationsControls();
        }

        public ICommand ViewUptCommand => new RelayCommand(ViewUpt);

        /// <summary>
        /// Requires an idle programmer and exactly one selected bank, which must be a non-empty
        /// Emul bank.
        /// </summary>
        public bool CanExecuteViewUptCommand
        {
            get
            {
                if (!_chip.Programmer.IsRunning && SelectedDeviceImages.Count == 1)
                {
                    if (SelectedDeviceImages.All(x => x.BankType == BankType.Emul))
                    {
                        return (SelectedDeviceImages.All(x => !x.IsEmpty));
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as ExecuteDump but takes its operations from
        /// GetViewUptProgrammerOperations. It is marked as Dumping so CancelDump can stop it.
        /// </summary>
        private void ViewUpt()
        {
            if (CanExecuteViewUptCommand)
            {
                var selectedImage = SelectedDeviceImages.FirstOrDefault();

                if (selectedImage == null)
                {
                    return;
                }

                InitProgressBars();

                if (CanExecuteViewUptCommand)
                {
                    var operations = GetViewUptProgrammerOperations(_chip, selectedImage);

                    _chip.Programmer.ExecuteAsync(operations);

                    _currentOperation = CancellableOperation.Dumping;

                    UpdateOperationsControls();
                }
                else
                {
                    DialogBox.AlertError(CommonStrings.BankIsNotSelected);
                }
            }
        }

        /// <summary>
        /// By default this builds a single global-offset dump of the selected bank with a null file
        /// name. Subclasses can supply different operations.
        /// </summary>
        protected virtual ProgrammingOperation[] GetViewUptProgrammerOperations(Business.Chip chip, DeviceImageViewModel selectedImage)
        {
            var operation = new DumpBankOperation(chip, null, selectedImage.Bank.Number, DumpMode.GlobalOffset,
                _context.Config);

            return new ProgrammingOperation[1] { operation };
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Mirrors the reported total into the bar and its label. For example, 42 gives the label
        /// "42%".
        /// </summary>
        public void HandleProgrammingProgressChanged(int progress)
        {
            TotalProgress = progress;
            TotalProgressString = $"{progress}%";
        }

        /// <summary>
        /// Completion always fills the bar to 100 with success or failure text and refreshes the
        /// GPIOs. On failure, the row of the image named in the event, if any, is marked failed;
        /// SingleOrDefault throws if two rows hold the same image. Then the selection is reset, the
        /// operation cleared and the controls refreshed.
        /// </summary>
        private void HandleProgrammingCompleted(ChipProgrammingCompletedEvent e)
        {
            TotalProgress = 100;
            TotalProgressString = (e.Success ? CommonStrings.OperationSucceeded : CommonStrings.OperationFailed);
            TotalProgressState = e.Success ? OperationProgressStates.Success : OperationProgressStates.Failure;
            UpdateGpios();

            if (e.Success == false)
            {
                if (e.Image != null)
                {
                    var viewModel = Images.SingleOrDefault(x => x.Image == e.Image);
                    if (viewModel != null)
                    {
                        viewModel.Progress = new ProgressItem()
                        {
                            Progress = 100,
                            Name = e.Operation.Name,
                            OperationState = OperationProgressStates.Failure
                        };
                    }
                }
            }

            // Each completion restores the erase, burn and verify selection from settings,
            // discarding toggles made before the run.
            DefaultOperations();
            _currentOperation = CancellableOperation.None;
            UpdateOperationsControls();

            if (e.IsChipConfirmationError)
            {
                // The warning is posted through InvokeUI, so the dialog opens on the UI thread
                // whatever thread raised the completion.
                InvokeUI(() => DialogBox.AlertWarning(CommonStrings.Msg_ChipConfirmationError));
            }

            RaisePropertyChanged(nameof(Images));

            if (ValUESettings.SoundsEnabled && e.PlaySound)
            {
                if (e.Success)
                    GuiFramework.PlaySuccessSound();
                else
                    GuiFramework.PlayFailureSound();
            }
        }

        private void HandleAppExit()
        {
            if (_chip.Programmer.IsRunning)
            {
                _chip.Programmer.Cancel();
            }
        }

        /// <summary>
        /// Re-raises everything that depends on chip state, then gives the context the chip's
        /// current protocol before calling Update. That order lets Update work from the new
        /// protocol. On Va41xx chips, bank selection on each image row is reset to follow
        /// SafeBurnSupported.
        /// </summary>
        private void HandleChipChanged()
        {
            RaisePropertyChanged(nameof(IsAvailable));
            RaisePropertyChanged(nameof(IsProgrammingAreaAvailable));
            RaisePropertyChanged(nameof(IsProgrammingImagesGridAvailable));

            RaisePropertyChanged(nameof(CanEraseBank));
            RaisePropertyChanged(nameof(CanExecuteProgramming));
            RaisePropertyChanged(nameof(CanExecuteDumpCommand));
            RaisePropertyChanged(nameof(CanExecuteFullDumpCommand));
            RaisePropertyChanged(nameof(CanExecuteViewUptCommand));
            RaisePropertyChanged(nameof(CanExecuteResetCommand));
            RaisePropertyChanged(nameof(CanExecuteRevertCommand));
            RaisePropertyChanged(nameof(ProgrammingOptionsEnabled));
            RaisePropertyChanged(nameof(CanExecuteSwitchProtocolCommand));
            RaisePropertyChanged(nameof(IsRifProtocol));
            RaisePropertyChanged(nameof(IsBaseProtocol));

            RaisePropertyChanged(nameof(IsVa6kOrProAv));
            RaisePropertyChanged(nameof(IsRibbonBarEnabled));
            RaisePropertyChanged(nameof(LegendVisible));

            RaisePropertyChanged(nameof(CanAddImages));
            RaisePropertyChanged(nameof(CanRemoveImages));
            RaisePropertyChanged(nameof(IsBlockedResetWaitForHostVisible));

            _context.Protocol = _chip.Protocol;
            _context.Update();

            if(_chip.Family == ChipFamily.Va41xx)
            {
                foreach(var img in Images)
                {
                    img.SetBankSelectEnabled(SafeBurnSupported);
                }
            }
            OnOperationsChanged();
        }

        /// <summary>
        /// Recomputes the Ayalon safe-burn operations with the current burn selection and the bank
        /// number just chosen.
        /// </summary>
        public void HandleTargetBankNumberChanged(uint bankNumber)
        {
            UpdateControlsForAyalonSafeBurn(BurnSelected, bankNumber);
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Raises every property read through from the context's operation state, plus
        /// CanExecuteProgramming, which depends on the context being valid and able to execute.
        /// </summary>
        private void OnOperationsChanged()
        {
            RaisePropertyChanged(nameof(EraseEnabled));
            RaisePropertyChanged(nameof(EraseSelected));
            RaisePropertyChanged(nameof(BurnEnabled));
            RaisePropertyChanged(nameof(BurnSelected));
            RaisePropertyChanged(nameof(VerifyEnabled));
            RaisePropertyChanged(nameof(VerifySelected));
            RaisePropertyChanged(nameof(LoadVisible));
            RaisePropertyChanged(nameof(LoadEnabled));
            RaisePropertyChanged(nameof(LoadSelected));
            RaisePropertyChanged(nameof(ResetEnabled));
            RaisePropertyChanged(nameof(ResetSelected));
            RaisePropertyChanged(nameof(CanExecuteProgramming));
        }

        /// <summary>
        /// An explicit bank number takes precedence: for example, 2 gives false even if some image
        /// row shows bank 1. Without one, the value is true when any image's first bank row has
        /// bank 1 selected. Only an AyalonProgrammingContext is updated; any other context is left
        /// unchanged.
        /// </summary>
        private void UpdateControlsForAyalonSafeBurn(bool programSelected, uint? bankNumber = null)
        {
            var bank1Selected = false;

            if (bankNumber != null)
            {
                bank1Selected = bankNumber == 1;
            }
            else
            {
                bank1Selected = Images.FirstOrDefault(x => x.Banks.FirstOrDefault().SelectedBank == 1) != null;
            }

            if(_context is AyalonProgrammingContext ctx)
            {
                ctx.UpdateOperationsForAyalonSafeBurn(bank1Selected, SafeBurnSupported, programSelected);
            }
        }

        /// <summary>
        /// Reconciles DeviceImages with the chip's banks, matching with == and creating view models
        /// for new banks. The finally block releases the guard even if the sync throws.
        /// </summary>
        private void UpdateBanks(IEnumerable<Bank> banks)
        {
            if (_deviceImagesGuard.TryLock())
            {
                try
                {
                    Sync(banks, DeviceImages, (bank, vm) => bank == vm.Bank, bank => new DeviceImageViewModel(bank));
                    RaisePropertyChanged(nameof(CanExecuteSwitchProtocolCommand));
                }
                finally
                {
                    _deviceImagesGuard.Unlock();
                }
            }
        }

        /// <summary>
        /// Builds the filter from the suggested name's extension. If the dialog returns null, the
        /// method returns false and the caller's file name is left unchanged.
        /// </summary>
        private bool ShowSaveFileDialog(ref string filename)
        {
            var extension = Path.GetExtension(filename).ToLower();
            var newFilename = DialogBox.ShowSaveFileDialog(GetDialogFileFilterFrom(extension), filename);

            if (newFilename == null)
            {
                return false;
            }

            filename = newFilename;
            return true;
        }

        /// <summary>
        /// The extension arrives lower-cased, so ".UPT" also selects the update filter. Anything
        /// other than ".upt" or ".hex", including ".bin" and an empty extension, gets the binary
        /// filter.
        /// </summary>
        private string GetDialogFileFilterFrom(string extension)
        {
            switch (extension)
            {
                case ".upt":
                    return CommonStrings.UpdateFiles + "|*.upt";

                case ".hex":
                    return CommonStrings.FirmwareFiles + "|*.hex";

                default:
                    return CommonStrings.FirmwareFilesBin + "|*.bin";
            }
        }

        /// <summary>
        /// Va9121 always gets the full-EPROM binary name, even when a bank is passed. On other
        /// families, the extension is "upt" for bank 1 (except on Va41xx) on non-gen3 chips, or for
        /// a User bank on gen3 chips, and "hex" otherwise. For example, a non-gen3 chip of type X
        /// on side A dumping bank 2 gives "XA.Bank2Image.hex".
        /// </summary>
        private string SuggestFilenameForDump(ValUE.Business.Bank selectedBank = null)
        {
            if (_chip.Family == ChipFamily.Va9121)
            {
                return $"{_chip.Parent.Type}{_chip.Parent.Side}.{_chip.Type}.FullEpromImage.bin";
            }

            string extension;
            if (!_chip.Family.IsHdbtGen3())
            {
                extension = selectedBank != null && selectedBank.Number == 1 && _chip.Family != ChipFamily.Va41xx ? "upt" : "hex";
            }
            else
            {
                extension = selectedBank != null && selectedBank.Type == BankType.User ? "upt" : "hex";
            }

            var bankString = selectedBank == null ? "FullEprom" : $"Bank{selectedBank.Number}";
            // Families without sides add nothing here, so the name starts directly with the chip
            // type.
            var chipSide = _chip.Family.HasSides() ? _chip.Side.ToString() : string.Empty;
            return $"{_chip.Type}{chipSide}.{bankString}Image.{extension}";
        }

        private enum CancellableOperation { None, Programming, Dumping }

        /// <summary>
        /// Resets the total bar to 0 with an empty label and default state, and gives each image
        /// row a new, empty default ProgressItem.
        /// </summary>
        private void InitProgressBars()
        {
            TotalProgress = 0;
            TotalProgressString = string.Empty;
            TotalProgressState = OperationProgressStates.Default;

            foreach (var image in Images)
            {
                image.Progress = new ProgressItem() { OperationState = OperationProgressStates.Default, Progress = 0, Name = string.Empty };
            }
        }

        private void UpdateUserMode(bool isAdmin)
        {
            IsAdminMode = isAdmin;
        }

        /// <summary>
        /// Used at construction and after every completed operation, so the stored settings decide
        /// which operations start selected.
        /// </summary>
        private void DefaultOperations()
        {
            _context.SetDefaultSelection(ValUESettings.EraseSelected, ValUESettings.BurnSelected, ValUESettings.VerifySelected);
            OnOperationsChanged();
        }

        #endregion

        void IDropable.Add(object obj)
        {
            // Dropped data must be a string array of file paths; any other object makes the cast
            // throw InvalidCastException.
            var paths = (string[])obj;

            AddImagesAsync(paths);
        }
    }
}
