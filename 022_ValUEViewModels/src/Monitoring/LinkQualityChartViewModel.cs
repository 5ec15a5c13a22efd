/*
 * Shows per-channel link quality for four channels (A–D) of an APhy-family chip and lets the user
 * clear a bad-link indication per channel. Link-quality samples arrive through UpdateValues, which
 * wraps elements 0–3 of the sample's Value and ValueQualities arrays into one value object per
 * channel. Separately, the constructor subscribes to LinkStatusPropertyChanged events for this
 * chip. Each event enables the clear button of every channel whose status is DownBadLink and
 * disables the others. ClearBadLinkIndicationCommand passes its parameter on as a channel,
 * converts it to a port enum and asks the chip's port connection to clear the BadLink indicator,
 * logging the error instead of throwing if that fails.
 */
using System;
using System.Windows.Input;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business.Monitoring;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhyApp;

namespace ValUE.ViewModels.Monitoring
{
    public class LinkQualityChartViewModel : ChartWithChannelsViewModel
    {
        /// <summary>
        /// One enable flag per channel for the clear-bad-link button; within this class they are
        /// set only by HandleLinkStatusChanged, never from samples.
        /// </summary>
        bool _isChAClearBadLinkIndicationButtonEnabled;
        public bool _isChBClearBadLinkIndicationButtonEnabled;
        public bool _isChCClearBadLinkIndicationButtonEnabled;
        public bool _isChDClearBadLinkIndicationButtonEnabled;

        /// <summary>
        /// Latest link quality per channel; UpdateValues replaces each with a freshly built object
        /// on every sample.
        /// </summary>
        private PerfMonVa70xxLinkQualityValue _chAValue;
        private PerfMonVa70xxLinkQualityValue _chBValue;
        private PerfMonVa70xxLinkQualityValue _chCValue;
        private PerfMonVa70xxLinkQualityValue _chDValue;

        public LinkQualityChartViewModel(MonitoringViewModel monitoringModel) : base(monitoringModel)
        {
            // The filter lets through only events whose Chip equals this view model's chip, so
            // status changes on other chips do not toggle these buttons.
            EventAggregator.Subscribe<LinkStatusPropertyChanged>(e => e.Chip == Chip, e => { HandleLinkStatusChanged(e); });
        }

        public override bool IsVisible
        {
            get { return Chip.Family.IsAPhy(); }
        }

        /// <summary>
        /// Channels A to D map to APhy channel indices 0 to 3; the same mapping is used for
        /// visibility, initial series state and sample indexing below.
        /// </summary>
        public override string ChATitle { get { return GetAPhyChannelTitle(0); } }
        public override string ChBTitle { get { return GetAPhyChannelTitle(1); } }
        public override string ChCTitle { get { return GetAPhyChannelTitle(2); } }
        public override string ChDTitle { get { return GetAPhyChannelTitle(3); } }


        public bool IsChAVisible { get { return Chip.IsAPhyPortEnabled(0); } }
        public bool IsChBVisible { get { return Chip.IsAPhyPortEnabled(1); } }
        public bool IsChCVisible { get { return Chip.IsAPhyPortEnabled(2); } }
        public bool IsChDVisible { get { return Chip.IsAPhyPortEnabled(3); } }
        /// <summary>
        /// The clear button is shown only when the chip's IsVa70xxB0 is true; whether each
        /// channel's button is enabled is tracked separately.
        /// </summary>
        public bool IsClearBadLinkIndicationButtonVisible { get { return Chip.IsVa70xxB0; } }


        public bool IsChAClearBadLinkIndicationButtonEnabled
        {
            get { return _isChAClearBadLinkIndicationButtonEnabled;}
            set
            {
                SetProperty(ref _isChAClearBadLinkIndicationButtonEnabled, value);
            }
        }

        public bool IsChBClearBadLinkIndicationButtonEnabled
        {
            get { return _isChBClearBadLinkIndicationButtonEnabled; }
            set
            {
                SetProperty(ref _isChBClearBadLinkIndicationButtonEnabled, value);
            }
        }

        public bool IsChCClearBadLinkIndicationButtonEnabled
        {
            get { return _isChCClearBadLinkIndicationButtonEnabled; }
            set
            {
                SetProperty(ref _isChCClearBadLinkIndicationButtonEnabled, value);
            }
        }


        public bool IsChDClearBadLinkIndicationButtonEnabled
        {
            get { return _isChDClearBadLinkIndicationButtonEnabled; }
            set
            {
                SetProperty(ref _isChDClearBadLinkIndicationButtonEnabled, value);
            }
        }

        public PerfMonVa70xxLinkQualityValue ChAValue
        {
            get
            {
                return _chAValue;
            }
            set
            {
                SetProperty(ref _chAValue, value);
            }
        }

        public PerfMonVa70xxLinkQualityValue ChBValue
        {
            get
            {
                return _chBValue;
            }
            set
            {
                SetProperty(ref _chBValue, value);
            }
        }

        public PerfMonVa70xxLinkQualityValue ChCValue
        {
            get
            {
                return _chCValue;
            }
            set
            {
                SetProperty(ref _chCValue, value);
            }
        }

        public PerfMonVa70xxLinkQualityValue ChDValue
        {
            get
            {
                return _chDValue;
            }
            set
            {
                SetProperty(ref _chDValue, value);
            }
        }

        public override string Title { get { return "Link Quality"; } }

        public ICommand ClearBadLinkIndicationCommand
        {
            get
            {                
                // A new RelayCommand is built on each get; the command parameter identifies the
                // channel and is forwarded unchanged as object to ClearBadLinkIndication.
                return new RelayCommand<object>(p => ClearBadLinkIndication(p));               
            }           
        }        

        public override void UpdateValues(IDataMonitorSample sample)
        {
            // A null sample, or any type other than Va70xxLinkQualityLevelSample, throws here.
            var linkQualitySample = sample as Va70xxLinkQualityLevelSample;
            if (linkQualitySample == null)
                throw new InvalidOperationException("Sample of type Va70xxLinkQualityLevelSample expected.");
 
            // Indices 0 to 3 of Value and ValueQualities are read even for disabled ports, so both
            // arrays must hold at least four entries; a shorter array throws
            // IndexOutOfRangeException.
            ChAValue = new PerfMonVa70xxLinkQualityValue() { Value = linkQualitySample.Value[0], Quality = linkQualitySample.ValueQualities[0] };
            ChBValue = new PerfMonVa70xxLinkQualityValue() { Value = linkQualitySample.Value[1], Quality = linkQualitySample.ValueQualities[1] };
            ChCValue = new PerfMonVa70xxLinkQualityValue() { Value = linkQualitySample.Value[2], Quality = linkQualitySample.ValueQualities[2] };
            ChDValue = new PerfMonVa70xxLinkQualityValue() { Value = linkQualitySample.Value[3], Quality = linkQualitySample.ValueQualities[3] };
        }

        protected override void InitSeriesState()
        {
            // Series start checked only for enabled ports; for a non-APhy chip the channel flags
            // are left as they are here.
            if(Chip.Family.IsAPhy())
            {
                IsChAChecked = Chip.IsAPhyPortEnabled(0);
                IsChBChecked = Chip.IsAPhyPortEnabled(1);
                IsChCChecked = Chip.IsAPhyPortEnabled(2);
                IsChDChecked = Chip.IsAPhyPortEnabled(3);
            }

            // The threshold series starts checked only when ThresholdsVisibilityResolver reports a
            // threshold for the LinkQuality chart type.
            IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.LinkQuality);
        }

        private void HandleLinkStatusChanged(LinkStatusPropertyChanged e)
        {
            // Each button is enabled exactly when its channel reports DownBadLink. Any other
            // status, including a later change away from DownBadLink, disables it again.
            IsChAClearBadLinkIndicationButtonEnabled = e.ChALinkStatus == Va70xxLinkStatus.DownBadLink; 
            IsChBClearBadLinkIndicationButtonEnabled = e.ChBLinkStatus == Va70xxLinkStatus.DownBadLink;
            IsChCClearBadLinkIndicationButtonEnabled = e.ChCLinkStatus == Va70xxLinkStatus.DownBadLink;
            IsChDClearBadLinkIndicationButtonEnabled = e.ChDLinkStatus == Va70xxLinkStatus.DownBadLink;
        }

        private void ClearBadLinkIndication(object p)
        {            
            try
            {
                // The chip's Port is cast to IPortConnection; if it is not one, the
                // InvalidCastException is caught and logged below.
                APhyAppApi aPhyAppApi = ((IPortConnection)MonitoringModel.Chip.Port).CreateAPhyApi();
                // Convert.ToByte accepts the parameter as a number or a numeric string, e.g. "2"
                // becomes 2 and is cast to the APhyPortEnum member with that value. A null
                // parameter gives 0, and a non-numeric string throws and is logged.
                var channel = (APhyPortEnum)Convert.ToByte(p);
                aPhyAppApi.APhyClearLinkIndicator(MonitoringModel.Chip, channel, APhyLinkIndicationEnum.BadLink);                
            }
            catch (Exception exc)
            {
                // Every failure here, whether the cast, the conversion or the API call, is logged
                // to the log named after the port and swallowed, so the command never throws to
                // the UI.
                Logs.Get(MonitoringModel.Chip.PortName).Error("Failed to clear indication.", exc);
            }
        }       
    }
}
