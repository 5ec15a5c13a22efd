/*
 * View models for the generator (Tx) and analyzer (Rx) sides of an APhy BIST. A shared base holds
 * the port, monitor and bist, and builds a counters view model that it refreshes on the UI thread
 * whenever a data-received event for its own bist arrives. Each derived class turns its bist's
 * stored configuration into editable strings with LoadConfig, and turns those strings back into a
 * configuration with GetConfig. Any property write that changes a value publishes
 * BistAPhyPropertyChanged with the view model as source. In Tx, payload length, rate and
 * utilization are linked: payload or rate edits recompute utilization, and utilization edits
 * recompute rate.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Privito.Communication.APhy;
using Privito.Common.PubSubEvents;
using ValUE.Business;
using Privito.Common.Threading;
using ValUE.ViewModels.Validators;
using Privito.Abstractions;
using System.Runtime.CompilerServices;

namespace ValUE.ViewModels
{
    #region #### APhyBistBlockViewModelBase ########################
    public abstract class APhyBistBlockViewModelBase : ViewModelBaseExtended
    {
        protected ChipPort _port;
        protected APhyBistMonitor _monitor;
        protected APhyBist _bist;

        public abstract string Name { get; }
        public abstract void LoadConfig();
        public abstract APhyBistConfiguration GetConfig();

        /// <summary>
        /// Shared by LoadConfig in the derived classes: a load takes it with TryLock and releases
        /// it in its continuation only if it took it.
        /// </summary>
        protected ThreadSafeGuard _refreshingGuard = new ThreadSafeGuard();

        public APhyBistBlockViewModelBase(APhyBist bist, APhyBistMonitor monitor)
        {
            _port = bist.Port;
            _monitor = monitor;
            _bist = bist;
            Counters = new BistCountersViewModel(_bist);

            // The filter limits the refresh to data events for this instance's bist; the message
            // content itself is not used.
            EventAggregator.Subscribe<APhyBistDataRecieved>(x => x.APhyBist == _bist, m => OnDataRecieved());
        }

        public ChipPort Port => _port;
        public APhyBist Bist => _bist;
        public BistCountersViewModel Counters { get; }

        public void Reset()
        {
            // Runs the counters' reset command, which resets the bist counters on a background
            // task and then refreshes each counter on the UI thread.
            Counters?.ResetCountersCommand.Execute(null);
        }

        #region //// Notifying Properties ////////////////////

        /// <summary>
        /// Publishes only when the base reports a real change, so assigning the value already
        /// stored sends no event.
        /// </summary>
        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (base.SetProperty(ref storage, value, propertyName))
            {
                EventAggregator.Publish(new BistAPhyPropertyChanged() { Source = this });
                return true;
            }

            return false;
        }

        #endregion

        #region //// Utility methods ////////////////////

        /// <summary>
        /// Returns null for any text uint.TryParse rejects, such as "", "abc" or "4294967296"; "12"
        /// gives 12.
        /// </summary>
        protected uint? TryParseUInt(string value)
        {
            if (!uint.TryParse(value, out var _intValue))
            {
                return null;
            }

            return _intValue;
        }

        protected ulong? TryParseUlong(string value)
        {
            if (!ulong.TryParse(value, out var _longValue))
            {
                return null;
            }

            return _longValue;
        }

        /// <summary>
        /// A null value yields def, so a missing config field becomes "", which the threshold and
        /// gap validators accept as a special case.
        /// </summary>
        protected string GetStringOrDefault(object value, string def = "")
        {
            return value?.ToString() ?? def;
        }

        #endregion

        #region //// Events ////////////////////

        /// <summary>
        /// The event may be published from any thread, so the counter refresh is passed through
        /// InvokeUI.
        /// </summary>
        private void OnDataRecieved()
        {
            InvokeUI(() =>
            {
                Counters.Refresh();
            });
        }

        #endregion
    }

    #endregion

    #region #### APhy Bist Rx ###################################

    public class APhyBistRxViewModel : APhyBistBlockViewModelBase
    {
        public APhyBistRxViewModel(APhyBistMonitor monitor) : base(monitor.BistRx, monitor)
        {
        }

        public override string Name => $"Analyzer: {_port.Chip.FullName}.{_port}";

        #region // Data Bindings /////////////////////////////

        private string _perThreshold;
        private string _berThreshold;

        /// <summary>
        /// Accepts whole numbers from 4 to 14, or an empty string.
        /// </summary>
        [UIntStringValidator(4, 14, ValidationSpecialCases = new object[] { "", })]
        public string PerThreshold
        {
            get => _perThreshold;
            set
            {
                // Null is stored as "", and the display text is re-raised only when the stored
                // text actually changed.
                if (SetProperty(ref _perThreshold, value ?? ""))
                    RaisePropertyChanged(nameof(PerThresholdDisplayValue));
            }
        }

        public string PerThresholdDisplayValue
        {
            get
            {
                // The text is an exponent: "6" shows "= 1000000"; empty or non-numeric text shows
                // nothing.
                var threshold = TryParseUlong(this.PerThreshold);
                if (threshold != null)
                {
                    return $"= {CalculateThreshold(threshold.Value)}";
                }

                return string.Empty;
            }
        }

        [UIntStringValidator(7, 17, ValidationSpecialCases = new object[] { "", })]
        public string BerThreshold
        {
            get => _berThreshold;
            set
            {
                if (SetProperty(ref _berThreshold, value ?? ""))
                    RaisePropertyChanged(nameof(BerThresholdDisplayValue));
            }
        }

        public string BerThresholdDisplayValue
        {
            get
            {
                var threshold = TryParseUlong(this.BerThreshold);
                if (threshold != null)
                {
                    return $"= {CalculateThreshold(threshold.Value)}";
                }

                return string.Empty;
            }
        }

        #endregion

        #region ///// Methods /////////////////////////////

        public override void LoadConfig()
        {
            // Set inside the task and read in the continuation, so the continuation releases the
            // guard only when this load took it.
            bool locked = false;
            Task.Run(() =>
            {
                // If another load holds the guard, this run does nothing, but the continuation
                // below still publishes; only the load that took the guard releases it.
                locked = _refreshingGuard.TryLock();
                if (locked)
                {
                    // The as cast yields null for any other config type; both thresholds then fall
                    // back to "".
                    var cfg = _bist.LoadOrDefaultConfig() as APhyBistRxConfiguration;

                    InvokeUI(() => //Synchronization issue cannot be set from other(no UI) thread
                    {
                        PerThreshold = GetStringOrDefault(cfg?.PerThresholdExponent);
                        BerThreshold = GetStringOrDefault(cfg?.BerThresholdExponent);
                    });
                }
            }).ContinueWith((t) =>
            {
                EventAggregator.Publish(new APhyBistConfigLoaded(Bist));
                if (locked)
                    _refreshingGuard.Unlock();
            });
        }

        /// <summary>
        /// Empty or non-numeric threshold text is passed on as null.
        /// </summary>
        public override APhyBistConfiguration GetConfig()
        {
            return new APhyBistRxConfiguration(
                        TryParseUlong(this.PerThreshold),
                        TryParseUlong(this.BerThreshold)
                   );
        }

        #endregion

        #region /// private Methods ////////////////////

        /// <summary>
        /// Computed in double and then cast: 7 gives 10000000.
        /// </summary>
        private ulong CalculateThreshold(ulong value)
        {
            return (ulong)(1.0 * Math.Pow(10, value));
        }

        #endregion
    }
    #endregion

    #region #### APhy Bist Tx ###################################

    public class APhyBistTxViewModel : APhyBistBlockViewModelBase
    {
        public APhyBistTxViewModel(APhyBistMonitor monitor) : base(monitor.BistTx, monitor)
        {
        }

        #region // Fields ///////////////////////////////////

        APhyBistCalculations _calculations;

        private APhyLinkGearModeEnum? _gear;

        private string _interPacketGap;
        public string _payloadLength;
        private string _utilization;
        private KeyValuePair<BistModeEnum, string>? _mode;
        private KeyValuePair<BistPattern, string>? _pattern;
        private NameValueViewModel<uint> _burstLength;
        private string _rate;

        #endregion

        #region ///// Data Bindings  /////////////////////////

        /// <summary>
        /// The setter skips SetProperty: it raises only GearDisplayValue and publishes no
        /// BistAPhyPropertyChanged.
        /// </summary>
        public APhyLinkGearModeEnum? Gear
        {
            get => _gear;
            private set
            {
                _gear = value;
                RaisePropertyChanged(nameof(GearDisplayValue));
            }
        }

        /// <summary>
        /// Shows "N/A" until a gear has been loaded; the text form depends on IsDownlink.
        /// </summary>
        public string GearDisplayValue => Gear?.ToText(IsDownlink) ?? "N/A";
        /// <summary>
        /// True exactly when the port's chip family is RA3.
        /// </summary>
        public bool IsDownlink => _port.Chip.Family == ChipFamily.RA3;

        public bool IsBasicMode => Mode?.Key == BistModeEnum.BASIC;
        public bool IsExtendedMode => Mode?.Key == BistModeEnum.EXTENDED;
        /// <summary>
        /// Both flags are computed, so they only refresh when Mode raises their change
        /// notifications.
        /// </summary>
        public bool IsPatternEnabled => IsExtendedMode && !_monitor.IsRunning;
        public bool BistUtilizationEnabled => IsExtendedMode && !_monitor.IsRunning;

        public override string Name => $"Generator: {_port.Chip.FullName}.{_port} ";

        [UIntStringValidator(0, 255, ValidationSpecialCases = new object[] { "", })]
        public string InterPacketGap
        {
            get => _interPacketGap;
            set => SetProperty(ref _interPacketGap, value ?? "");
        }

        /// <summary>
        /// Unlike the neighbouring properties, this validator lists no empty-string special case.
        /// </summary>
        [UIntStringValidator(0, 380)]
        public string PayloadLength
        {
            get => _payloadLength;
            set
            {
                // A changed payload refreshes its byte display and recomputes utilization from
                // payload, rate and gear.
                if (SetProperty(ref _payloadLength, value ?? ""))
                {
                    RaisePropertyChanged(nameof(PayloadLengthDisplayValue));
                    CalculateAndApplyUtilization();
                }
            }
        }

        public string PayloadLengthDisplayValue
        {
            get
            {
                // The parsed payload is cast to int before it is passed to the calculator.
                var payload = TryParseUInt(PayloadLength);
                if (payload != null)
                {
                    return $"= {APhyBistCalculator.PacketLengthInbytes((int)payload.Value)} Bytes";
                }

                return string.Empty;
            }
        }

        [UIntStringValidator(0, 100, ValidationSpecialCases = new object[] { "", })]
        public string Utilization
        {
            get => _utilization;
            set
            {
                // A changed utilization recomputes Rate from the packet delay; that path writes
                // _rate directly, so it does not loop back into utilization.
                if (SetProperty(ref _utilization, value ?? ""))
                    CalculateAndApplyRate();
            }
        }

        public Dictionary<BistModeEnum, string> Modes { get; private set; }
        /// <summary>
        /// Every step below runs on each assignment, even when SetProperty reports no change; when
        /// it does change, the event is published twice.
        /// </summary>
        public KeyValuePair<BistModeEnum, string>? Mode
        {
            get => _mode;
            set
            {
                SetProperty(ref _mode, value);

                // Written to the field, bypassing the setter, so clearing it does not recompute
                // Rate; in extended mode it is then refilled from payload and rate.
                _utilization = string.Empty;
                ValidateProperty(nameof(Utilization));
                if (IsExtendedMode)
                {
                    CalculateAndApplyUtilization();
                }

                InitRateValidator(); //reinit depending of mode state
                // An empty Rate is not revalidated here.
                if (!string.IsNullOrEmpty(Rate))
                    ValidateProperty(nameof(Rate));

                RaisePropertyChanged(nameof(IsBasicMode));
                RaisePropertyChanged(nameof(IsExtendedMode));
                RaisePropertyChanged(nameof(IsPatternEnabled));
                RaisePropertyChanged(nameof(Utilization));
                RaisePropertyChanged(nameof(BistUtilizationEnabled));

                EventAggregator.Publish(new BistAPhyPropertyChanged() { Source = this });
            }
        }

        public Dictionary<BistPattern, string> Patterns { get; private set; }
        public KeyValuePair<BistPattern, string>? Pattern
        {
            get => _pattern;
            set => SetProperty(ref _pattern, value);
        }

        public NameValueViewModel<uint>[] BurstLengths { get; private set; }
        public NameValueViewModel<uint> BurstLength
        {
            get => _burstLength;
            set
            {
                if (SetProperty(ref _burstLength, value))
                    RaisePropertyChanged(nameof(BurstLengthDisplayValue));
            }
        }

        public string BurstLengthDisplayValue
        {
            get
            {
                var value = BurstLength?.Value;
                // Null and 0 both show nothing; any other value shows the calculator's result.
                if (value is not null and not 0)
                {
                    return $"= {APhyBistCalculator.CalculateBurstLengthValue(value.Value)}";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// This range is the starting point: InitRateValidator narrows it to 0 to 15 in basic mode.
        /// </summary>
        [UIntStringValidator(0, 65535)]
        public string Rate
        {
            get => _rate;
            set
            {
                // Only extended mode yields a utilization; in other modes the recomputation
                // returns NaN and Utilization is left untouched.
                if (SetProperty(ref _rate, value ?? ""))
                    CalculateAndApplyUtilization();
            }
        }

        #endregion /////////////////////////////////////////

        #region ///// Methods /////////////////////////////

        /// <summary>
        /// The order of assignments matters: Mode first, because it sets the Rate range and decides
        /// whether a pattern is loaded; Gear before payload and rate, since their setters recompute
        /// utilization and get NaN without a gear.
        /// </summary>
        public override void LoadConfig()
        {
            bool locked = false;
            Task.Run(() =>
            {
                locked = _refreshingGuard.TryLock();
                if (locked)
                {
                    var cfg = _bist.LoadOrDefaultConfig() as APhyBistTxConfiguration;

                    InvokeUI(() => //Synchronization issue cannot be set from other(no UI) thread
                    {
                        // FirstOrDefault over the dictionary returns the default pair rather than
                        // null when no key matches, so Mode still gets a value.
                        Mode = Modes.FirstOrDefault(x => x.Key == cfg?.Mode);
                        Pattern = null; //For reset purpose
                        if (IsExtendedMode)
                        {
                            Pattern = Patterns.FirstOrDefault(x => x.Key == cfg?.Pattern);
                        }

                        Gear = cfg?.Gear;
                        // Burst lengths are reference objects, so no match leaves BurstLength null
                        // and its display empty.
                        BurstLength = BurstLengths.FirstOrDefault(x => x.Value == cfg?.BurstLength);
                        PayloadLength = GetStringOrDefault(cfg?.PacketLength);
                        Rate = GetStringOrDefault(cfg?.Rate);
                    });
                }
            }).ContinueWith((t) =>
            {
                EventAggregator.Publish(new APhyBistConfigLoaded(this.Bist));
                if (locked)
                    _refreshingGuard.Unlock();
            });
        }

        /// <summary>
        /// Unparseable numbers become null; a missing pattern falls back to PRBS and a missing mode
        /// to MAX.
        /// </summary>
        public override APhyBistConfiguration GetConfig()
        {
            return new APhyBistTxConfiguration(
                        TryParseUInt(this.InterPacketGap),
                        TryParseUInt(this.PayloadLength),
                        this.BurstLength?.Value,
                        this.Rate != null ? TryParseUInt(this.Rate) : (uint?)null,
                        this.Pattern?.Key ?? BistPattern.PRBS,
                        this.Mode?.Key ?? BistModeEnum.MAX
                   );
        }

        #endregion /////////////////////////////////////////

        #region /// private Methods ////////////////////

        /// <summary>
        /// NaN is the no-result marker: it is returned when payload or utilization text does not
        /// parse or no gear is loaded.
        /// </summary>
        private double CalculatePacketDelay()
        {
            var payload = TryParseUInt(PayloadLength);
            var utilization = TryParseUInt(Utilization);
            if (payload != null && utilization != null)
            {
                if (Gear != null)
                {
                    return _calculations.CalculatePacketDelay((int)payload.Value, utilization.Value, Gear.Value);
                }
            }

            return double.NaN;
        }

        private double CalculateUtilization()
        {
            // Outside extended mode utilization is not derived, so callers leave it as it is.
            if (!IsExtendedMode)
                return double.NaN;

            var payload = TryParseUInt(PayloadLength);
            var rate = TryParseUInt(Rate);

            if (payload != null && rate != null)
            {
                if (Gear != null)
                {
                    return _calculations.CalculateUtilization((int)payload.Value, (int)rate.Value, Gear.Value);
                }
            }

            return double.NaN;
        }

        /// <summary>
        /// Basic mode caps Rate at 15, and every other mode at 65535; a null Mode leaves the
        /// previous range in place.
        /// </summary>
        private void InitRateValidator()
        {
            if (Mode != null)
            {
                if (Mode.Value.Key == BistModeEnum.BASIC)
                {
                    this.InitValidator<UIntStringValidatorAttribute>("Rate", x =>
                    {
                        x.MinValue = 0;
                        x.MaxValue = 15;
                    });
                }
                else
                {
                    this.InitValidator<UIntStringValidatorAttribute>("Rate", x =>
                       {
                           x.MinValue = 0;
                           x.MaxValue = 65535;
                       });
                }
            }
        }

        /// <summary>
        /// The result is written to the field rather than the property, so the Utilization setter
        /// does not recompute Rate from the rounded value.
        /// </summary>
        private void CalculateAndApplyUtilization()
        {
            var value = CalculateUtilization();

            // double.Equals treats NaN as equal to NaN, unlike ==, so this test detects the
            // no-result case.
            if (!value.Equals(double.NaN))
            {
                // Math.Round uses banker's rounding: 42.6 gives "43" and 42.5 gives "42".
                _utilization = Math.Round(value).ToString();
                RaisePropertyChanged(nameof(Utilization));
                ValidateProperty(nameof(Utilization));

                EventAggregator.Publish(new BistAPhyPropertyChanged() { Source = this });
            }
        }

        /// <summary>
        /// Unlike utilization, a NaN result clears Rate; notification, validation and publishing
        /// happen in both cases.
        /// </summary>
        private void CalculateAndApplyRate()
        {
            var value = CalculatePacketDelay();

            if (!value.Equals(double.NaN))
            {
                // The delay is rounded to a whole number before it is written to Rate, as the uint
                // Rate validator expects.
                _rate = Math.Round(value).ToString();
            }
            else
            {
                _rate = string.Empty;
            }

            RaisePropertyChanged(nameof(Rate));
            ValidateProperty(nameof(Rate));

            EventAggregator.Publish(new BistAPhyPropertyChanged() { Source = this });
        }

        #endregion
    }

    #endregion
}
