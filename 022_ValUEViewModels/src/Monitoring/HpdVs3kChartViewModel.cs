/*
 * Holds the latest 5V, HPD and RxSense readings for the HDMI input (source) and output (sink) side
 * of a Vs3k chip and exposes them to a chart view. UpdateValues is the only entry point for data.
 * It casts the incoming monitor sample to HpdVs3kSample and assigns each of the six nullable
 * readings through its property setter. Each setter stores the value via SetProperty and then
 * raises a change notification for the matching DisplayValue string, so bound text refreshes
 * together with the raw value. The six Checked flags are separate from the readings and change
 * only through their own setters.
 */
using System;
using ValUE.Business.Monitoring;
using Privito.Abstractions;

namespace ValUE.ViewModels.Monitoring
{
    public class HpdVs3kChartViewModel : ChartViewModel
    {
        // Source
        private double? _hdmiInVoltage;
        private double? _hdmiInHpd;
        private double? _hdmiInRxSense;

        // Sink
        private double? _hdmiOutVoltage;
        private double? _hdmiOutHpd;
        private double? _hdmiOutRxSense;

        /// <summary>
        /// All six series start checked, so every trace is shown until it is unticked; UpdateValues
        /// never touches these flags.
        /// </summary>
        bool _hdmiInVoltageChecked = true;
        bool _hdmiInHpdChecked = true;
        bool _hdmiInRxSenseChecked = true;
        bool _hdmiOutVoltageChecked = true;
        bool _hdmiOutHpdChecked = true;
        bool _hdmiOutRxSenseChecked = true;

        public HpdVs3kChartViewModel(MonitoringViewModel monitoringModel) : base(monitoringModel)
        {
        }

        public override bool IsVisible
        {
            // The chart is offered only when the monitored chip belongs to the Vs3k family; for
            // any other family this view model stays hidden.
            get { return MonitoringModel.Chip.Family == ChipFamily.Vs3k; }
        }
        public override string Title { get { return "HPD/5V"; } }

        // Source
        public double? HdmiInVoltage
        {
            get { return _hdmiInVoltage; }
            set
            {
                // HdmiInVoltageDisplayValue has no backing field and is computed from this
                // property, so its change has to be raised by hand; without it a bound label would
                // keep the old text. It is raised even when SetProperty sees an unchanged value.
                SetProperty(ref _hdmiInVoltage, value);
                RaisePropertyChanged(nameof(HdmiInVoltageDisplayValue));
            }
        }
        public string HdmiInVoltageDisplayValue
        {
            // A null reading shows as "N/A"; otherwise the double is formatted with the default
            // ToString under the current culture, e.g. 5.0 becomes "5" and 4.87 becomes "4.87" or
            // "4,87".
            get { return HdmiInVoltage == null ? "N/A" : HdmiInVoltage.Value.ToString(); }
        }
        public string HdmiInVoltageTitle { get { return "5V from Source"; } }
        public bool IsHdmiInVoltageChecked
        {
            get { return _hdmiInVoltageChecked; }
            set { SetProperty(ref _hdmiInVoltageChecked, value); }
        }

        public double? HdmiInHpd
        {
            get { return _hdmiInHpd; }
            set
            {
                SetProperty(ref _hdmiInHpd, value);
                RaisePropertyChanged(nameof(HdmiInHpdDisplayValue));
            }
        }
        public string HdmiInHpdDisplayValue
        {
            get { return HdmiInHpd == null ? "N/A" : HdmiInHpd.Value.ToString(); }
        }
        public string HdmiInHpdTitle { get { return "HPD to Source"; } }
        public bool IsHdmiInHpdChecked
        {
            get { return _hdmiInHpdChecked; }
            set { SetProperty(ref _hdmiInHpdChecked, value); }
        }

        public double? HdmiInRxSense
        {
            get { return _hdmiInRxSense; }
            set
            {
                SetProperty(ref _hdmiInRxSense, value);
                RaisePropertyChanged(nameof(HdmiInRxSenseDisplayValue));
            }
        }
        public string HdmiInRxSenseDisplayValue
        {
            get { return HdmiInRxSense == null ? "N/A" : HdmiInRxSense.Value.ToString(); }
        }
        public string HdmiInRxSenseTitle { get { return "RxSense to Source"; } }
        public bool IsHdmiInRxSenseChecked
        {
            get { return _hdmiInRxSenseChecked; }
            set { SetProperty(ref _hdmiInRxSenseChecked, value); }
        }

        // Sink
        public double? HdmiOutVoltage
        {
            get { return _hdmiOutVoltage; }
            set
            {
                // The sink side follows the same pattern as the source side: store the value, then
                // raise the derived display text by hand.
                SetProperty(ref _hdmiOutVoltage, value);
                RaisePropertyChanged(nameof(HdmiOutVoltageDisplayValue));
            }
        }
        public string HdmiOutVoltageDisplayValue
        {
            get { return HdmiOutVoltage == null ? "N/A" : HdmiOutVoltage.Value.ToString(); }
        }
        public string HdmiOutVoltageTitle { get { return "5V to Sink"; } }
        public bool IsHdmiOutVoltageChecked
        {
            get { return _hdmiOutVoltageChecked; }
            set { SetProperty(ref _hdmiOutVoltageChecked, value); }
        }

        public double? HdmiOutHpd
        {
            get { return _hdmiOutHpd; }
            set
            {
                SetProperty(ref _hdmiOutHpd, value);
                RaisePropertyChanged(nameof(HdmiOutHpdDisplayValue));
            }
        }

        public string HdmiOutHpdDisplayValue
        {
            get { return HdmiOutHpd == null ? "N/A" : HdmiOutHpd.Value.ToString(); }
        }
        public string HdmiOutHpdTitle { get { return "HPD from Sink"; } }
        public bool IsHdmiOutHpdChecked
        {
            get { return _hdmiOutHpdChecked; }
            set { SetProperty(ref _hdmiOutHpdChecked, value); }
        }

        public double? HdmiOutRxSense
        {
            get { return _hdmiOutRxSense; }
            set
            {
                SetProperty(ref _hdmiOutRxSense, value);
                RaisePropertyChanged(nameof(HdmiOutRxSenseDisplayValue));
            }
        }

        public string HdmiOutRxSenseDisplayValue
        {
            get { return HdmiOutRxSense == null ? "N/A" : HdmiOutRxSense.Value.ToString(); }
        }
        public string HdmiOutRxSenseTitle { get { return "RxSense from Sink"; } }
        public bool IsHdmiOutRxSenseChecked
        {
            get { return _hdmiOutRxSenseChecked; }
            set { SetProperty(ref _hdmiOutRxSenseChecked, value); }
        }


        public string PamTitle
        {
            // The formatting is done by Vs3kDataMonitorTarget, which receives the chip and a
            // composite format pattern with a {0} placeholder; the text that fills it is decided
            // there.
            get { return Vs3kDataMonitorTarget.FormatPamTitle(Chip, "PAM ({0} Channel)"); }
        }
        public override void UpdateValues(IDataMonitorSample sample)
        {
            // Both a null sample and any type other than HpdVs3kSample fail the as-cast and throw,
            // so this chart must only be fed HpdVs3kSample instances.
            var hpdSample = sample as HpdVs3kSample;
            if (hpdSample == null)
                throw new InvalidOperationException("Sample of type HpdVs3kSample expected");

            // Each assignment goes through the property setter, so every reading raises both its
            // own notification and its display-text notification.
            HdmiInVoltage = (double?)hpdSample.HdmiInVoltage;
            HdmiInHpd = (double?)hpdSample.HdmiInHpd;
            HdmiInRxSense = (double?)hpdSample.HdmiInRxSense;

            // Sink
            HdmiOutVoltage = (double?)hpdSample.HdmiOutVoltage;
            HdmiOutHpd = (double?)hpdSample.HdmiOutHpd;
            HdmiOutRxSense = (double?)hpdSample.HdmiOutRxSense;
        }
    }
}
