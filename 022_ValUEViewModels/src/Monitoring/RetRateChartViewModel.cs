namespace ValUE.ViewModels.Monitoring
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common.Resources;

    /// <summary>
    /// Implements View Model for RetRate Monitoring
    /// </summary>
    public class RetRateChartViewModel : ChartViewModel
    {
        private PerfMonSampleRetRateValue _retRate;
        private bool _isThresholdChecked;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetRateChartViewModel"/> class.
        /// </summary>
        /// <param name="monitoringModel">Monitoring view model that owns this chart</param>
        public RetRateChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {
            // The threshold is checked by default only when a RetRate threshold exists.
            IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.RetRate);
        }

        /// <summary>
        /// Gets a value indicating whether the model is visible for the chip
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                return SampleCalculator.IsRetRateAvailable(this.MonitoringModel.Chip);
            }
        }

        /// <summary>
        /// Gets title of the chart
        /// </summary>
        public override string Title
        {
            get { return "Average Retransmission Rate"; }
        }

        /// <summary>
        /// Gets IsEnabled
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                // Jograr with fiber enabled on AE media demo firmware disables the chart and sets
                // the blocked message as a side effect of reading IsEnabled.
                if (Chip.Family == Privito.Abstractions.ChipFamily.Jograr && Chip.FiberEnabled && Chip.Firmware.Version.IsAeMediaDemo())
                {
                    BlockedMessage = CommonStrings.DisableGuiMessage_FeatureIsNotSupported;
                    return false;
                }
                return base.IsEnabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether hdBaseT port is required for monitoring 
        /// </summary>
        public override bool HdbtPortRequired
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets Ret Rate
        /// </summary>
        public PerfMonSampleRetRateValue RetRate
        {
            get
            {
                return _retRate;
            }

            set
            {
                // Zero is replaced by 1e7 (one retransmission in ten million). This changes the
                // incoming value object itself, and throws if value is null.
                if (value.Value == 0)
                {
                    // Approximate value of FER 1e-07
                    value.Value = 10000000;
                }

                SetProperty(ref _retRate, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether threshold is displayed
        /// </summary>
        public bool IsThresholdChecked
        {
            get { return _isThresholdChecked; }
            set
            {
                SetProperty(ref _isThresholdChecked, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether threshold is visible
        /// </summary>
        public bool IsThresholdVisible
        {
            get
            {
                return ThresholdsVisibilityResolver.HasThreshold(ChartType.RetRate);
            }
        }

        private void ApproximateRetRateSample(RetRateSample sample)
        {
            double approximatedValue = 0;

            // Calculate average of 10 last samples
            List<RetRateSample> lastSamples = null;
            // Takes up to the last 10 samples of the history, dropping NaN rates.
            // Non-RetRateSample entries are filtered after Skip, so fewer than 10 may remain.
            if (Samples.Count <= 10)
            {
                lastSamples = Samples.OfType<RetRateSample>().Where(s => !double.IsNaN(s.RetRate)).ToList();
            }
            else
            {
                lastSamples = Samples.Skip(Samples.Count - 10).OfType<RetRateSample>().Where(s => !double.IsNaN(s.RetRate)).ToList();
            }

            // Calculate approximated value using average of up to 10 last samples
            approximatedValue = lastSamples.Count == 0 ? double.NaN : lastSamples.Average(s => s.RetRate);

            // The average is stored only when the current sample has a rate; a NaN sample stays
            // NaN. Example: rates 100, 200 and 300 give 200.
            sample.RetRateApproximated = !double.IsNaN(sample.RetRate) ? approximatedValue : double.NaN;
        }

        /// <summary>
        /// Updates values on model using given sample
        /// </summary>
        /// <param name="sample">Sample with new values</param>
        public override void UpdateValues(ValUE.Business.Monitoring.IDataMonitorSample sample)
        {
            var actualSample = sample as RetRateSample;
            if (actualSample == null)
            {
                throw new System.InvalidOperationException("Sample must be RetRateSample sample");
            }

            // Must run before RetRate is set, so the sample carries its average when observers
            // react.
            ApproximateRetRateSample(actualSample);

            this.RetRate = new PerfMonSampleRetRateValue() { Value = actualSample.RetRate, Quality = actualSample.Quality };
        }
    }
}
