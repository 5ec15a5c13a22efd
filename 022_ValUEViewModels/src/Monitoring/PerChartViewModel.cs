namespace ValUE.ViewModels.Monitoring
{
    using System;

    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common.Resources;

    /// <summary>
    /// Implements View Model for PER Monitoring
    /// </summary>
    public class PerChartViewModel : ChartViewModel
    {
        private PerfMonSamplePerStatusValue _totalPer;
        private bool _isTotalPerChecked;
        private bool _isThresholdChecked;

        /// <summary>
        /// Initializes a new instance of the <see cref="PerChartViewModel"/> class.
        /// </summary>
        /// <param name="monitoringModel">Monitoring view model that owns this chart</param>
        public PerChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {
            // Defaults are set through the properties, so change notification fires during
            // construction.
            this.IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.Per);
            this.IsTotalPerChecked = true;
        }

        /// <summary>
        /// Gets title of the chart
        /// </summary>
        public override string Title
        {
            get { return "PER"; }
        }

        /// <summary>
        /// Gets a value indicating whether the model is visible for the chip
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                // Visibility depends on the owning monitoring model's chip, read each time the
                // getter runs.
                return SampleCalculator.IsPerAvailable(this.MonitoringModel.Chip);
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
        /// Gets title of the axis for Y values
        /// </summary>
        public override string YAxisTitle
        {
            get { return Title; }
        }

        /// <summary>
        /// Updates values on model using given sample
        /// </summary>
        /// <param name="sample">Sample with new values</param>
        public override void UpdateValues(ValUE.Business.Monitoring.IDataMonitorSample sample)
        {
            var actualSample = sample as PerSample;
            // Samples of any other type are ignored here without an exception, unlike the other
            // charts.
            if (actualSample != null)
            {
                this.TotalPer = new PerfMonSamplePerStatusValue() { Value = actualSample.Value, Quality = actualSample.Quality };
            }
        }

        /// <summary>
        /// Starts sampling for the chart
        /// </summary>
        public override void StartMonitoring()
        {
            base.StartMonitoring();
        }

        /// <summary>
        /// Gets or sets total per
        /// </summary>
        public PerfMonSamplePerStatusValue TotalPer
        {
            get { return _totalPer; }
            set
            {
                SetProperty(ref _totalPer, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether total per is checked
        /// </summary>
        public bool IsTotalPerChecked
        {
            get { return _isTotalPerChecked; }
            set
            {
                SetProperty(ref _isTotalPerChecked, value);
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
        /// Gets function to read ticks for Y axis
        /// </summary>
        public override Func<double, string> YAxisLabelFormatter
        {
            get
            {
                // Y values are base-10 exponents; -6 shows as "1e-6".
                return (x) => string.Format("1e{0}", x);
            }
        }
    }
}
