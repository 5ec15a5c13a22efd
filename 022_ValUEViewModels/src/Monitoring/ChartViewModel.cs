/*
 * Base view model for a monitoring chart: it keeps a rolling collection of samples and a time
 * window of FrameLength milliseconds that follows them. AddSample is the path for live data: it
 * appends, lets the subclass copy display values in UpdateValues, re-fits the window through
 * UpdateTimeline, trims old data and notifies the view. StartFrameTime and EndFrameTime are
 * linked, so setting the start always moves the end by FrameLength. HasThreshold decides per chart
 * type and chip family whether a threshold line applies, borrowing the HDBaseT partner's rules for
 * some family pairs.
 */
namespace ValUE.ViewModels.Monitoring
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Tools.Mvvm;
    using Privito.Abstractions;
    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common;

    public abstract class ChartViewModel : ViewModelBaseExtended
    {
        byte _column;
        byte _row;
        DateTime _startFrameTime;
        DateTime _endFrameTime;
        int _frameLength;
        bool _isExpanded;
        string _blockedMessage;

        protected ChartViewModel(MonitoringViewModel monitoringModel)
        {
            // The collection type depends on ValUEEnv.IsDotNet; it is created first because the
            // FrameLength setter below calls UpdateTimeline, which reads Samples.
            Samples = !ValUEEnv.IsDotNet ? (IDataMonitorSampleCollection)new DataMonitorSampleLinkedList() : new DataMonitorSampleList();

            _blockedMessage = string.Empty;

            MonitoringModel = monitoringModel;
            // GraphTimeFrameLen is scaled by 1000 into milliseconds, e.g. 60 becomes 60000.
            FrameLength = monitoringModel.GraphTimeFrameLen * 1000; // msec
            StartFrameTime = monitoringModel.StartTime;
            EndFrameTime = StartFrameTime.AddMilliseconds(FrameLength);
            IsExpanded = true;
            UpdateTimeline();
            // The resolver reflects the chip at construction and is rebuilt in UpdateControls.
            ThresholdsVisibilityResolver = new ThresholdVisibilityResolver(MonitoringModel.Chip);
        }
        protected ThresholdVisibilityResolver ThresholdsVisibilityResolver { get; private set; }
        public abstract string Title { get; }
        public abstract bool IsVisible { get; }
        public MonitoringViewModel MonitoringModel { get; }
        public Chip Chip => MonitoringModel.Chip;
        public IDataMonitorSampleCollection Samples { get; }
        public byte Column
        {
            get => _column;
            set => SetProperty(ref _column, value);
        }
        public byte Row
        {
            get => _row;
            set => SetProperty(ref _row, value);
        }
        public DateTime StartFrameTime
        {
            get => _startFrameTime;
            set
            {
                // The field is written directly rather than through SetProperty, so every
                // assignment recomputes EndFrameTime and raises a change; e.g. start 10:00:00 with
                // FrameLength 60000 gives end 10:01:00.
                _startFrameTime = value;
                EndFrameTime = StartFrameTime.AddMilliseconds(FrameLength);
                RaisePropertyChanged(nameof(StartFrameTime));
            }
        }
        public DateTime EndFrameTime
        {
            get => _endFrameTime;
            set => SetProperty(ref _endFrameTime, value);
        }
        
        public int FrameLength
        {
            get => _frameLength;
            set
            {
                // A new length also refreshes FrameInterval and re-fits the window to the current
                // samples.
                SetProperty(ref _frameLength, value);
                RaisePropertyChanged(nameof(FrameInterval));
                UpdateTimeline();
            }
        }
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }
        public double FrameInterval => FrameLength / 10000;

        public virtual Func<double, string> YAxisLabelFormatter => x => x.ToString();
        public virtual string YAxisTitle => Title;
        public virtual bool IsEnabled
        {
            get
            {
                // When the chart is blocked the getter also sets BlockedMessage as a side effect;
                // when it returns true the message is left as it was.
                if (Chip.Family.IsHdbt() && HdbtPortRequired && Chip.HdbtEnabled == false)
                {
                    BlockedMessage = "Feature is available only when HDBaseT port is active.";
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
        public virtual bool HdbtPortRequired => false;
        /// <summary>
        /// A new RelayCommand wrapping Reset is created on every read.
        /// </summary>
        public ICommand ResetCommand => new RelayCommand(Reset);
        public abstract void UpdateValues(IDataMonitorSample sample);

        public virtual void AddSample(IDataMonitorSample sample)
        {
            Samples.AddLast(sample);
            UpdateValues(sample);
            UpdateTimeline();
            // At most one sample, the oldest, is dropped per call, and only if it is older than
            // EndFrameTime minus MaxGraphTimeResolution seconds; e.g. with end 10:05:00 and 300
            // seconds, a first sample at 09:59:59 is removed.
            if (Samples.Count > 0 && Samples.First().Timestamp < EndFrameTime - TimeSpan.FromSeconds(MonitoringModel.MaxGraphTimeResolution))
                Samples.RemoveFirst();

            // Listeners are notified once, after the add and any removal.
            Samples.RaiseCollectionChanged();
        }

        public virtual void StartMonitoring()
        {
         
            // After clearing, UpdateTimeline finds no samples and keeps the current start, so the
            // window does not move.
            Samples.Clear();
            UpdateTimeline();
        }

        public void UpdateTimeline()
        {
            // With no samples the window stays put. Otherwise it starts at the first sample and
            // spans FrameLength, and if the last sample lies beyond that end it slides to end at
            // the last sample; e.g. FrameLength 60000 with samples from 10:00:00 to 10:01:30 gives
            // 10:00:30 to 10:01:30.
            var startTime = StartFrameTime;
            var endTime = EndFrameTime;
            var first = Samples.FirstOrDefault();
            if (first != null)
            {
                startTime = first.Timestamp;
                endTime = startTime.AddMilliseconds(FrameLength);
            }

            var last = Samples.LastOrDefault();
            if (last != null && last.Timestamp > endTime)
            {
                endTime = last.Timestamp;
                startTime = endTime.AddMilliseconds(-1 * FrameLength);
            }

            // Only the start is assigned; its setter derives EndFrameTime from FrameLength, so the
            // local endTime is not stored directly.
            StartFrameTime = startTime;
        }

        public virtual void UpdateControls()
        {
            // The resolver is rebuilt from the current chip before visibility, enabled state and
            // message are re-raised.
            this.ThresholdsVisibilityResolver = new ThresholdVisibilityResolver(MonitoringModel.Chip);
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(BlockedMessage));
        }

        protected virtual void Reset()
        {
            Samples.Clear();
            Samples.RaiseCollectionChanged();
        }

        protected bool HasThreshold(ChartType type, Chip _chip)
        {
            // If the monitored chip has an HDBaseT partner of another family and the pair (this
            // family, partner family) is Saul-Mae, Saul-Ayalon or Mae-Ayalon, the partner's rules
            // are used. The recursive call cannot recurse again, since the partner's family then
            // equals itself. E.g. a Saul chip paired with Mae answers CHANNEL as Mae does, true
            // rather than false.
            var _hdbtPartner = MonitoringModel.Chip.HdbtPartner;
            
            if (_hdbtPartner != null && _chip.Family != _hdbtPartner.Family)
            {
                if (new List<KeyValuePair<ChipFamily, ChipFamily>>
                {
                    new KeyValuePair<ChipFamily, ChipFamily>(ChipFamily.Saul, ChipFamily.Mae),
                    new KeyValuePair<ChipFamily, ChipFamily>(ChipFamily.Saul, ChipFamily.Ayalon),
                    new KeyValuePair<ChipFamily, ChipFamily>(ChipFamily.Mae, ChipFamily.Ayalon)
                }.Any(x => x.Key == _chip.Family && x.Value == _hdbtPartner.Family))
                {
                    return HasThreshold(type, _hdbtPartner);
                }
            }

            switch (type)
            {
                case ChartType.HDMI:
                case ChartType.CONFIG:
                    return false;

                case ChartType.AUTO_TUNE:
                    return _chip.Family != ChipFamily.ALEXANDER1 &&
                           _chip.Family != ChipFamily.ALEXANDER2;

                case ChartType.AUTO_CABLE_LEN:
                    return true;

                case ChartType.CHANNEL:
                    return _chip.Family != ChipFamily.Saul &&
                           _chip.Family != ChipFamily.ALEXANDER1 &&
                           _chip.Family != ChipFamily.ALEXANDER2;

                case ChartType.HPD_5V:
                    switch (_chip.Family)
                    {
                        case ChipFamily.Mae:
                            // Mae has the threshold unless fiber is enabled and the firmware
                            // version's IsAeMediaDemo is true.
                            return _chip.FiberEnabled == false || _chip.Firmware.Version.IsAeMediaDemo() == false;

                        case ChipFamily.Saul:
                            return true;

                        case ChipFamily.ALEXANDER1:
                        case ChipFamily.ALEXANDER2:
                            return false;

                        default:
                            return true;
                    }

                case ChartType.TEMPERATURE:
                    return true;

                case ChartType.BIST_BER_1:
                    return _chip.Family != ChipFamily.Saul;

                // Any chart type not listed has no threshold.
                default: return false;
            }
        }
    }
}
