namespace ValUE.ViewModels.Monitoring
{
    using System;

    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common.Resources;

    /// <summary>
    /// Implements View Model for Temperature Monitoring
    /// </summary>
    public class TemperatureChartViewModel : ChartViewModel
    {
        private PerfMonSampleDoubleValue _temperature;
        private bool _isTemperatureChecked;
        private bool _isThresholdChecked;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureChartViewModel"/> class.
        /// </summary>
        /// <param name="monitoringModel">Monitoring view model that owns this chart</param>
        public TemperatureChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {
            this.IsTemperatureChecked = true;
            this.IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.Temperature);
        }

        /// <summary>
        /// Gets title of the axis for Y values
        /// </summary>
        public override string YAxisTitle
        {
            get { return "Temperature[C]"; }
        }

        /// <summary>
        /// Gets title of the chart
        /// </summary>
        public override string Title
        {
            get { return "Temperature"; }
        }

        /// <summary>
        /// Gets a value indicating whether the model is visible for the chip
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                return SampleCalculator.IsTemperatureAvailable(this.MonitoringModel.Chip);
            }
        }

        /// <summary>
        /// Gets or sets temperature
        /// </summary>
        public PerfMonSampleDoubleValue Temperature
        {
            get { return _temperature; }
            set
            {
                SetProperty(ref _temperature, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether temperature is checked
        /// </summary>
        public bool IsTemperatureChecked
        {
            get { return _isTemperatureChecked; }
            set
            {
                SetProperty(ref _isTemperatureChecked, value);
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
        /// Updates values on model using given sample
        /// </summary>
        /// <param name="sample">Sample with new values</param>
        public override void UpdateValues(ValUE.Business.Monitoring.IDataMonitorSample sample)
        {
            var actualSample = sample as TemperatureSample;
            if (actualSample == null)
            {
                // The message names MaxErrSample, but the cast checks for TemperatureSample.
                throw new System.InvalidOperationException("Sample must be MaxErrSample sample");
            }

            // The field is typed as PerfMonSampleDoubleValue, but the temperature subtype is
            // stored so the display is rounded to whole degrees.
            this.Temperature = new PerfMonSampleTemperatureValue() { Value = actualSample.TemperatureDegrees, Quality = actualSample.Quality };
        }
    }

}
