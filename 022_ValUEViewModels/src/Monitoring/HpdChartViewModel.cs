/*
 * Drives the HPD/5V chart, which is shown for Ayalon and Mae chips. Series titles, visibility
 * flags and colours are worked out from the chip family and its Tx side each time they are read,
 * and the constructor checks exactly the series that are visible. UpdateValues copies HDMI voltage
 * and HPD from each HPD sample, and HDBaseT voltage and HPD only from Ayalon samples. Every value
 * setter also raises its text form, which reads "N/A" while the value is null, and UpdateControls
 * re-raises the flags that depend on HDBaseT and operation mode state.
 */
namespace ValUE.ViewModels.Monitoring
{
    using System;
    using Tools.ViewModels;
    using Privito.Abstractions;
    using Privito.Common;
    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common;

    public class HpdChartViewModel : ChartViewModel
    {
        bool _isHdbtHpdChecked;
        bool _isHdmiHpdChecked;
        bool _isHdbtVoltageChecked;
        bool _isHdmiVoltageChecked;
        int? hdmiVoltage;
        int? _hdbtVoltage;
        int? _hdbtHpdValue;
        int? _hdmiHpdValue;

        public HpdChartViewModel(MonitoringViewModel monitoringModel) : base(monitoringModel)
        {
            // Each series starts checked exactly when it is visible for the current chip.
            IsHdmiVoltageChecked = IsHdmiVoltageVisible;
            IsHdbtVoltageChecked = IsHdbtVoltageVisible;
            IsHdmiHpdChecked = IsHdmiHpdVisible;
            IsHdbtHpdChecked = IsHdbtHpdVisible;
        }

        public override bool IsVisible => Chip.Family.In(ChipFamily.Ayalon, ChipFamily.Mae);

        public override string Title => "HPD/5V";

        public string HdmiVoltageTitle
        {
            get
            {
                // Ayalon reads "5V from Source"; for other families a non-Tx chip reads "5V to
                // Sink" and a Tx chip "5V From Source".
                if (Chip.Family == ChipFamily.Ayalon)
                    return "5V from Source";
                else if (!Chip.IsTx)
                    return "5V to Sink";
                else
                    return "5V From Source";
            }
        }
        public string HdbtVoltageTitle
        {
            get
            {
                // On Ayalon the label depends on side, "5V to Link" for Tx and "5V from Link"
                // otherwise; other families show "+5V".
                if (Chip.Family == ChipFamily.Ayalon)
                    return Chip.IsTx ? "5V to Link" : "5V from Link";
                else
                    return "+5V";
            }
        }

        public string HdmiHpdTitle
        {
            get
            {
                // For a non-Ayalon chip, Tx reads "HPD to Source" and non-Tx "HPD from Sink", the
                // same text Ayalon uses.
                if (Chip.Family == ChipFamily.Ayalon)
                    return "HPD from Sink";
                else if (!Chip.IsTx)
                    return "HPD from Sink";
                else
                    return "HPD to Source";
            }
        }

        public string HdbtHpdTitle
        {
            get
            {
                if (Chip.Family == ChipFamily.Ayalon)
                    return Chip.IsTx ? "HPD from Link" : "HPD to Link";
                else
                    return "HPD";
            }
        }

        public bool IsHdbtHpdChecked
        {
            get => _isHdbtHpdChecked;
            set => SetProperty(ref _isHdbtHpdChecked, value);
        }
        public bool IsHdmiHpdChecked
        {
            get => _isHdmiHpdChecked;
            set => SetProperty(ref _isHdmiHpdChecked, value);
        }
        public bool IsHdbtVoltageChecked
        {
            get => _isHdbtVoltageChecked;
            set => SetProperty(ref _isHdbtVoltageChecked, value);
        }
        public bool IsHdmiVoltageChecked
        {
            get => _isHdmiVoltageChecked;
            set => SetProperty(ref _isHdmiVoltageChecked, value);
        }

        /// <summary>
        /// Ayalon Tx shows HDMI voltage, Ayalon Rx shows HDMI HPD, Ayalon shows both HDBaseT
        /// series, and Mae shows HDMI voltage and HPD but neither HDBaseT series.
        /// </summary>
        public bool IsHdmiVoltageVisible => (Chip.Family == ChipFamily.Ayalon && Chip.IsTx) || Chip.Family == ChipFamily.Mae;

        public bool IsHdbtVoltageVisible => Chip.Family == ChipFamily.Ayalon;

        public bool IsHdmiHpdVisible => (Chip.Family == ChipFamily.Ayalon && Chip.IsRx) || Chip.Family == ChipFamily.Mae;

        public bool IsHdbtHpdVisible => Chip.Family == ChipFamily.Ayalon;

        public bool IsPamModeVisible => Chip.Family == ChipFamily.Mae;

        public bool IsAutoLppModeVisible => Chip.Family != ChipFamily.Ayalon;

        public bool IsLinkStatusVisible => Chip.Family != ChipFamily.Ayalon;

        public bool IsResetCountVisible => Chip.Family == ChipFamily.Ayalon;

        /// <summary>
        /// Red when the HDMI voltage series is visible (Ayalon Tx or Mae), blue otherwise.
        /// </summary>
        public string HdbtVoltageColor => IsHdmiVoltageVisible ? ColorStrings.Red : ColorStrings.Blue;
        public string HdbtHpdColor => Chip.Family == ChipFamily.Mae ? ColorStrings.Red : ColorStrings.Green;

        /// <summary>
        /// Both follow Chip.HdbtEnabled as read at the time and are re-raised by UpdateControls.
        /// </summary>
        public bool OperationModeEnabled => Chip.HdbtEnabled;

        public bool CableLenEnabled => Chip.HdbtEnabled;

        public int? HdmiVoltage
        {
            get => hdmiVoltage;
            set
            {
                this.SetProperty(ref this.hdmiVoltage, value);
                this.RaisePropertyChanged(nameof(this.HdmiVoltageDisplayValue));
            }
        }

        public string HdmiVoltageDisplayValue
        {
            // A null value means no reading and shows "N/A"; otherwise the integer is shown as
            // text.
            get => this.HdmiVoltage.HasValue ? this.HdmiVoltage.Value.ToString() : "N/A";
        }

        public int? HdbtVoltage
        {
            get => _hdbtVoltage;
            set
            {
                this.SetProperty(ref this._hdbtVoltage, value);
                this.RaisePropertyChanged(nameof(this.HdbtVoltageDisplayValue));
            }
        }

        public string HdbtVoltageDisplayValue
        {
            get => this.HdbtVoltage.HasValue ? this.HdbtVoltage.Value.ToString() : "N/A";
        }

        public int? HdbtHpdValue
        {
            get => _hdbtHpdValue;
            set
            {
                this.SetProperty(ref this._hdbtHpdValue, value);
                this.RaisePropertyChanged(nameof(this.HdbtHpdDisplayValue));
            }
        }

        public string HdbtHpdDisplayValue
        {
            get => this.HdbtHpdValue.HasValue ? this.HdbtHpdValue.Value.ToString() : "N/A";
        }

        public int? HdmiHpdValue
        {
            get => _hdmiHpdValue;
            set
            {
                this.SetProperty(ref this._hdmiHpdValue, value);
                this.RaisePropertyChanged(nameof(this.HdmiHpdDisplayValue));
            }
        }

        public string HdmiHpdDisplayValue
        {
            get => this.HdmiHpdValue.HasValue ? this.HdmiHpdValue.Value.ToString() : "N/A";
        }

        /// <summary>
        /// Low power mode means the monitoring model's operation mode is not active.
        /// </summary>
        public bool IsLowPowerMode => !this.MonitoringModel.OperationMode.IsActive();

        /// <summary>
        /// Parsed as (IsLowPowerMode &amp;&amp; family is Mae) ? false : true, so this is false
        /// only for a Mae chip in low power mode.
        /// </summary>
        public bool EnabledInLowPowerMode => this.IsLowPowerMode && this.Chip.Family == ChipFamily.Mae ? false : true;

        public override void UpdateValues(IDataMonitorSample sample)
        {
            // Only HpdSample instances are accepted; any other sample throws
            // InvalidOperationException.
            if (!(sample is HpdSample hpdSample))
                throw new InvalidOperationException("Sample must be HPD sample");

            HdmiVoltage = hpdSample.HdmiVoltage;
            HdmiHpdValue = hpdSample.HdmiHpd;

            // HDBaseT values change only for HpdAyalonSample; for other HPD samples they keep
            // their last values, which stay null until first set.
            if (sample is HpdAyalonSample ayalonSample)
            {
                HdbtVoltage = ayalonSample.HdbtVoltage;
                HdbtHpdValue = ayalonSample.HdbtHpd;
            }
        }

        public override void UpdateControls()
        {
            // The base call rebuilds the threshold resolver and raises visibility and enabled
            // state; these three also depend on chip and operation mode state.
            base.UpdateControls();
            RaisePropertyChanged(nameof(CableLenEnabled));
            RaisePropertyChanged(nameof(OperationModeEnabled));
            RaisePropertyChanged(nameof(EnabledInLowPowerMode));
        }

    }
}
