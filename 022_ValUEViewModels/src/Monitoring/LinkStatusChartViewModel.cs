/*
 * Presents live link state for up to four APHY channels. UpdateValues unpacks one
 * Va70xxLinkStatusSample into per-channel status, gear, packet-counter and profile values. It then
 * raises change notices for the computed labels and alarm-button flags and publishes the four
 * statuses on the shared event aggregator. Channel titles, visibility and initial series check
 * state follow the chip's per-port enable flags, and the chart shows only for APHY families. Two
 * commands act on the chip itself: one resets a channel's RX packet counter, either through the
 * running data monitor or directly, and one clears a port's error link indicator.
 */
using System;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Monitoring;
using PubSubEvents = Privito.Common.PubSubEvents;
using ValUE.Common;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhyApp;

namespace ValUE.ViewModels.Monitoring
{
    /// <summary>
    /// Holds four parallel sets of per-channel values, with letters A to D standing for channels 0
    /// to 3; UpdateValues replaces each value object as a whole rather than editing it in place.
    /// </summary>
    public class LinkStatusChartViewModel : ChartWithChannelsViewModel
    {
        // link status values
        private PerfMonVa70xxLinkStatusValue _chAValue;
        private PerfMonVa70xxLinkStatusValue _chBValue;
        private PerfMonVa70xxLinkStatusValue _chCValue;
        private PerfMonVa70xxLinkStatusValue _chDValue;

        // link gear values
        private PerfMonVa70xxLinkGearValue _chAGearValue;
        private PerfMonVa70xxLinkGearValue _chBGearValue;
        private PerfMonVa70xxLinkGearValue _chCGearValue;
        private PerfMonVa70xxLinkGearValue _chDGearValue;

        // packets counter values
        private PerfMonSampleCounterValue _chATotalPacketsValue;
        private PerfMonSampleCounterValue _chBTotalPacketsValue;
        private PerfMonSampleCounterValue _chCTotalPacketsValue;
        private PerfMonSampleCounterValue _chDTotalPacketsValue;

        // profiles
        private PerfMonVa70xxProfileValue _chAProfileValue;
        private PerfMonVa70xxProfileValue _chBProfileValue;
        private PerfMonVa70xxProfileValue _chCProfileValue;
        private PerfMonVa70xxProfileValue _chDProfileValue;

        public LinkStatusChartViewModel(MonitoringViewModel monitoringModel) : base(monitoringModel)
        {
        }

        /// <summary>
        /// Hidden for every non-APHY family; InitSeriesState repeats the same family test before it
        /// touches the check flags.
        /// </summary>
        public override bool IsVisible => Chip.Family.IsAPhy();

        #region Title

        /// <summary>
        /// Letters A to D map to APHY indices 0 to 3, the same indices that pick array slots in
        /// UpdateValues and port numbers in the visibility and check flags.
        /// </summary>
        public override string ChATitle => GetAPhyChannelTitle(0);
        public override string ChBTitle => GetAPhyChannelTitle(1);
        public override string ChCTitle => GetAPhyChannelTitle(2);
        public override string ChDTitle => GetAPhyChannelTitle(3);

        /// <summary>
        /// Va7031 chips label counters as transmitted packets and every other chip as received;
        /// ResetCountersTitle builds on this, giving e.g. "Reset Total Packets RX".
        /// </summary>
        public string CountersTitle => Chip.IsVa7031() ? "Total Packets TX" : "Total Packets RX";

        #endregion

        #region Channels visibility

        public bool IsChAVisible => Chip.IsAPhyPortEnabled(0);
        public bool IsChBVisible => Chip.IsAPhyPortEnabled(1);
        public bool IsChCVisible => Chip.IsAPhyPortEnabled(2);
        public bool IsChDVisible => Chip.IsAPhyPortEnabled(3);

        #endregion

        #region Buttons visibility

        /// <summary>
        /// The button is offered only for Va7044 chips, while ResetCounters applies its own family
        /// test before doing anything.
        /// </summary>
        public bool IsResetCountersButtonVisible => Chip.IsVa7044();

        public string ResetCountersTitle => "Reset " + CountersTitle;

        public bool IsClearAlarmIndicationButtonVisible => Chip.IsVa70xxB0();
        
        /// <summary>
        /// True only when the channel's latest status is Alarm; before the first sample ChAValue is
        /// null, the lifted comparison yields false and the button stays disabled.
        /// </summary>
        public bool IsChAClearAlarmIndicationButtonEnabled => ChAValue?.Value == Va70xxLinkStatus.Alarm;
        
        public bool IsChBClearAlarmIndicationButtonEnabled => ChBValue?.Value == Va70xxLinkStatus.Alarm;
        
        public bool IsChCClearAlarmIndicationButtonEnabled => ChCValue?.Value == Va70xxLinkStatus.Alarm;
        
        public bool IsChDClearAlarmIndicationButtonEnabled => ChDValue?.Value == Va70xxLinkStatus.Alarm;

        #endregion

        #region Values

        /// <summary>
        /// Setters notify through SetProperty; the getters derived from these values, such as the
        /// alarm-button flags, are refreshed separately by UpdateValues.
        /// </summary>
        public PerfMonVa70xxLinkStatusValue ChAValue
        {
            get => _chAValue;
            set => SetProperty(ref _chAValue, value);
        }

        public PerfMonVa70xxLinkStatusValue ChBValue
        {
            get => _chBValue;
            set => SetProperty(ref _chBValue, value);
        }

        public PerfMonVa70xxLinkStatusValue ChCValue
        {
            get => _chCValue;
            set => SetProperty(ref _chCValue, value);
        }

        public PerfMonVa70xxLinkStatusValue ChDValue
        {
            get => _chDValue;
            set => SetProperty(ref _chDValue, value);
        }

        public PerfMonVa70xxLinkGearValue ChAGearValue
        {
            get => _chAGearValue;
            set => SetProperty(ref _chAGearValue, value);
        }

        public PerfMonVa70xxLinkGearValue ChBGearValue
        {
            get => _chBGearValue;
            set => SetProperty(ref _chBGearValue, value);
        }

        public PerfMonVa70xxLinkGearValue ChCGearValue
        {
            get => _chCGearValue;
            set => SetProperty(ref _chCGearValue, value);
        }

        public PerfMonVa70xxLinkGearValue ChDGearValue
        {
            get => _chDGearValue;
            set => SetProperty(ref _chDGearValue, value);
        }

        /// <summary>
        /// Packet counters reuse the same channel's link-status quality; ForceResetRxCounters can
        /// replace a single one outside the sampling path.
        /// </summary>
        public PerfMonSampleCounterValue ChATotalPacketsValue
        {
            get => _chATotalPacketsValue;
            set => SetProperty(ref _chATotalPacketsValue, value);
        }

        public PerfMonSampleCounterValue ChBTotalPacketsValue
        {
            get => _chBTotalPacketsValue;
            set => SetProperty(ref _chBTotalPacketsValue, value);
        }

        public PerfMonSampleCounterValue ChCTotalPacketsValue
        {
            get => _chCTotalPacketsValue;
            set => SetProperty(ref _chCTotalPacketsValue, value);
        }

        public PerfMonSampleCounterValue ChDTotalPacketsValue
        {
            get => _chDTotalPacketsValue;
            set => SetProperty(ref _chDTotalPacketsValue, value);
        }

        public PerfMonVa70xxProfileValue ChAProfileValue
        {
            get => _chAProfileValue;
            set => SetProperty(ref _chAProfileValue, value);
        }

        public PerfMonVa70xxProfileValue ChBProfileValue
        {
            get => _chBProfileValue;
            set => SetProperty(ref _chBProfileValue, value);
        }

        public PerfMonVa70xxProfileValue ChCProfileValue
        {
            get => _chCProfileValue;
            set => SetProperty(ref _chCProfileValue, value);
        }

        public PerfMonVa70xxProfileValue ChDProfileValue
        {
            get => _chDProfileValue;
            set => SetProperty(ref _chDProfileValue, value);
        }

        /// <summary>
        /// Computed on each read from the title and current profile, so bindings see a change only
        /// when UpdateValues raises its notice after new profiles are stored.
        /// </summary>
        public string ChAPhyNameTypeProfile => FormatPhyNameTypeProfile(ChATitle, ChAProfileValue);

        public string ChBPhyNameTypeProfile => FormatPhyNameTypeProfile(ChBTitle, ChBProfileValue);

        public string ChCPhyNameTypeProfile => FormatPhyNameTypeProfile(ChCTitle, ChCProfileValue);

        public string ChDPhyNameTypeProfile => FormatPhyNameTypeProfile(ChDTitle, ChDProfileValue);

        #endregion //Values

        #region ChartViewModelBase members

        public override string Title => "Link State";

        #endregion

        #region Public methods
        /// <summary>
        /// Any sample other than a Va70xxLinkStatusSample throws before a property changes, so the
        /// previous values stay in place; every per-channel array is read at indices 0 to 3 and
        /// needs at least four entries, whatever ports are enabled.
        /// </summary>
        public override void UpdateValues(IDataMonitorSample sample)
        {
            if (!(sample is Va70xxLinkStatusSample maeSample))
                throw new InvalidOperationException("Sample must be Va70xxLinkStatusSample sample");

            ChAValue = new PerfMonVa70xxLinkStatusValue
            {
                Value = maeSample.Value[0],
                Quality = maeSample.ValueQualities[0],
            };

            ChBValue = new PerfMonVa70xxLinkStatusValue
            {
                Value = maeSample.Value[1],
                Quality = maeSample.ValueQualities[1],
            };

            ChCValue = new PerfMonVa70xxLinkStatusValue
            {
                Value = maeSample.Value[2],
                Quality = maeSample.ValueQualities[2],
            };

            ChDValue = new PerfMonVa70xxLinkStatusValue
            {
                Value = maeSample.Value[3],
                Quality = maeSample.ValueQualities[3],
            };

            ChAGearValue = new PerfMonVa70xxLinkGearValue(MonitoringModel.Chip.Family)
            {
                Value = maeSample.Gears[0],
            };

            ChBGearValue = new PerfMonVa70xxLinkGearValue(MonitoringModel.Chip.Family)
            {
                Value = maeSample.Gears[1],
            };

            ChCGearValue = new PerfMonVa70xxLinkGearValue(MonitoringModel.Chip.Family)
            {
                Value = maeSample.Gears[2],
            };

            ChDGearValue = new PerfMonVa70xxLinkGearValue(MonitoringModel.Chip.Family)
            {
                Value = maeSample.Gears[3],
            };
            
            // A null TotalPacketsPerPhy entry becomes a null Value instead of throwing; an entry
            // holding 1200 gives Value 1200 with channel A's quality. Sampled counters are built
            // with false, whereas a forced reset builds them with true.
            ChATotalPacketsValue = new PerfMonSampleCounterValue(false)
            {
                Value = maeSample.TotalPacketsPerPhy[0] == null ? (double?)null : maeSample.TotalPacketsPerPhy[0].Value,
                Quality = maeSample.ValueQualities[0],
            };

            ChBTotalPacketsValue = new PerfMonSampleCounterValue(false)
            {
                Value = maeSample.TotalPacketsPerPhy[1] == null ? (double?)null : maeSample.TotalPacketsPerPhy[1].Value,
                Quality = maeSample.ValueQualities[1],
            };

            ChCTotalPacketsValue = new PerfMonSampleCounterValue(false)
            {
                Value = maeSample.TotalPacketsPerPhy[2] == null ? (double?)null : maeSample.TotalPacketsPerPhy[2].Value,
                Quality = maeSample.ValueQualities[2],
            };

            ChDTotalPacketsValue = new PerfMonSampleCounterValue(false)
            {
                Value = maeSample.TotalPacketsPerPhy[3] == null ? (double?)null : maeSample.TotalPacketsPerPhy[3].Value,
                Quality = maeSample.ValueQualities[3],
            };

            // Profiles are stored before the label notices below, so those notices read the new
            // profiles.
            ChAProfileValue = new PerfMonVa70xxProfileValue
            {
                Value = maeSample.ProfilePerPhy[0],
            };

            ChBProfileValue = new PerfMonVa70xxProfileValue
            {
                Value = maeSample.ProfilePerPhy[1],
            };

            ChCProfileValue = new PerfMonVa70xxProfileValue
            {
                Value = maeSample.ProfilePerPhy[2],
            };

            ChDProfileValue = new PerfMonVa70xxProfileValue
            {
                Value = maeSample.ProfilePerPhy[3],
            };

            RaisePropertyChanged(nameof(ChAPhyNameTypeProfile));
            RaisePropertyChanged(nameof(ChBPhyNameTypeProfile));
            RaisePropertyChanged(nameof(ChCPhyNameTypeProfile));
            RaisePropertyChanged(nameof(ChDPhyNameTypeProfile));

            RaisePropertyChanged(nameof(IsChAClearAlarmIndicationButtonEnabled));
            RaisePropertyChanged(nameof(IsChBClearAlarmIndicationButtonEnabled));
            RaisePropertyChanged(nameof(IsChCClearAlarmIndicationButtonEnabled));
            RaisePropertyChanged(nameof(IsChDClearAlarmIndicationButtonEnabled));
            
            // Broadcasts the chip and its four fresh statuses through the shared aggregator, so
            // other parts of the program can follow link state without a reference to this chart.
            PubSubEvents.EventAggregator.Publish(new LinkStatusPropertyChanged(Chip, ChAValue?.Value, ChBValue?.Value, ChCValue?.Value, ChDValue?.Value));
        }

        /// <summary>
        /// Checks a series only for enabled APHY ports and leaves the flags alone for other
        /// families; the threshold series is checked when the resolver reports a threshold for the
        /// zoomed chart. The base version is not called.
        /// </summary>
        protected override void InitSeriesState()
        {
            if (Chip.Family.IsAPhy())
            {
                IsChAChecked = Chip.IsAPhyPortEnabled(0);
                IsChBChecked = Chip.IsAPhyPortEnabled(1);
                IsChCChecked = Chip.IsAPhyPortEnabled(2);
                IsChDChecked = Chip.IsAPhyPortEnabled(3);
            }
            IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.Zoomed);
        }
        #endregion

        #region Commands
        /// <summary>
        /// A new command is returned on each read; Convert.ToByte turns a bound parameter such as
        /// "2" into channel C, and a value that cannot convert throws outside any try block.
        /// </summary>
        public ICommand ResetCountersCommand => new RelayCommand<object>(p => ResetCounters(Convert.ToByte(p)));
        /// <summary>
        /// Acts only for the Va70xxB0 family: a running data monitor is handed the reset, otherwise
        /// ForceResetRxCounters resets the hardware at once, since the displayed counter is
        /// otherwise refreshed only through UpdateValues.
        /// </summary>
        private void ResetCounters(byte phyId)
        {
            if (Chip.Family.In(ChipFamily.Va70xxB0))
            {
                if (Chip.DataMonitor.IsRunning)
                    Chip.DataMonitor.PushAPhyRxCountersReset(phyId);
                else
                    ForceResetRxCounters(phyId);
            }
        }

        /// <summary>
        /// Resets through a fresh APhyDataMonitorProvider, then blanks the matching counter with
        /// NaN and NA quality; the reset runs before the switch, so a phyId above 3 still reaches
        /// the provider before the throw, which is caught and logged as a warning.
        /// </summary>
        private void ForceResetRxCounters(byte phyId)
        {
            try
            {
                new APhyDataMonitorProvider(Chip).ResetAPhyRxCounters(phyId);
                switch (phyId)
                {
                    case 0:
                        ChATotalPacketsValue = new PerfMonSampleCounterValue(true) { Value = double.NaN, Quality = SampleQuality.NA };
                        break;
                    case 1:
                        ChBTotalPacketsValue = new PerfMonSampleCounterValue(true) { Value = double.NaN, Quality = SampleQuality.NA };
                        break;
                    case 2:
                        ChCTotalPacketsValue = new PerfMonSampleCounterValue(true) { Value = double.NaN, Quality = SampleQuality.NA };
                        break;
                    case 3:
                        ChDTotalPacketsValue = new PerfMonSampleCounterValue(true) { Value = double.NaN, Quality = SampleQuality.NA };
                        break;
                    default:
                        throw new Exception("Invalid port number");
                }
            }
            catch (Exception e)
            {
                Logs.Get(Chip.PortName).Warn("Failed to reset RX counters.", e);
            }
        }

        /// <summary>
        /// Conversion and the clear call both sit inside the try, so a bad parameter or device
        /// failure is logged at error level and never escapes the command.
        /// </summary>
        public ICommand ClearAlarmIndicationCommand => new RelayCommand<object>(p =>
        {
            try
            {
                var portId = (APhyPortEnum)Convert.ToByte(p);
                MonitoringModel.Chip.Port.CreateAPhyApi().APhyClearLinkIndicator(MonitoringModel.Chip, portId, APhyLinkIndicationEnum.Error);
            }
            catch (Exception e)
            {
                Logs.Get(MonitoringModel.Chip.PortName).Error("Failed to clear indication.", e);
            }
        });

        #endregion //Commands

        /// <summary>
        /// Appends the profile text in brackets: title T and profile P give "T[P]"; an empty or
        /// null display text yields "T[]", which Replace strips to "T", and a null profile returns
        /// the title unchanged.
        /// </summary>
        private string FormatPhyNameTypeProfile(string phyName, PerfMonVa70xxProfileValue profile)
        {
            if (profile != null)
            {
                var profName = profile.DisplayValue;
                return (phyName + "[" + profName + "]").Replace("[]", "");
            }

            return phyName;
        }
    }
}
