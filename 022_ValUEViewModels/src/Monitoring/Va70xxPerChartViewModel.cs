namespace ValUE.ViewModels.Monitoring
{
    using System.Collections.Generic;

    using Privito.Abstractions;
    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common.Resources;

    /// <summary>
    /// Implements View Model for PER Monitoring
    /// </summary>
    public class Va70xxPerChartViewModel : ChartWithChannelsViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Va70xxPerChartViewModel"/> class.
        /// </summary>
        /// <param name="monitoringModel">Monitoring view model that owns this chart</param>
        public Va70xxPerChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {
            // Set here, but InitSeriesState later sets it to true unconditionally.
            this.IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.Per);
        }

        /// <summary>
        /// Gets title of the chart
        /// </summary>
        public override string Title
        {
            get { return "BIST PER"; }
        }

        /// <summary>
        /// Gets a value indicating whether the model is visible for the chip
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                return SampleCalculator.IsVa70xxPerAvailable(this.MonitoringModel.Chip);
            }
        }

        /// <summary>
        /// Gets title of the axis for Y values
        /// </summary>
        public override string YAxisTitle
        {
            get { return "PER"; }
        }

        /// <summary>
        /// Gets Ch A title
        /// </summary>
        public override string ChATitle
        {
            get
            {
                // Channel titles always come from the APhy naming, with no fallback to letter
                // names.
                return GetAPhyChannelTitle(0);
            }
        }

        /// <summary>
        /// Gets Ch B title
        /// </summary>
        public override string ChBTitle
        {
            get
            {
                return GetAPhyChannelTitle(1);
            }
        }

        /// <summary>
        /// Gets Ch C title
        /// </summary>
        public override string ChCTitle
        {
            get
            {
                return GetAPhyChannelTitle(2);
            }
        }

        /// <summary>
        /// Gets Ch D title
        /// </summary>
        public override string ChDTitle
        {
            get
            {
                return GetAPhyChannelTitle(3);
            }
        }

        /// <summary>
        /// Gets a value indicating whether channel A is enabled
        /// </summary>
        public bool IsChAVisible
        {
            get
            {
                // Visibility follows only the port enable flag, with no check on chip family.
                return Chip.IsAPhyPortEnabled(0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether channel B is enabled
        /// </summary>
        public bool IsChBVisible
        {
            get
            {
                return Chip.IsAPhyPortEnabled(1);
            }
        }

        /// <summary>
        /// Gets a value indicating whether channel C is enabled
        /// </summary>
        public bool IsChCVisible
        {
            get
            {
                return Chip.IsAPhyPortEnabled(2);
            }
        }

        /// <summary>
        /// Gets a value indicating whether channel D is enabled
        /// </summary>
        public bool IsChDVisible
        {
            get
            {
                return Chip.IsAPhyPortEnabled(3);
            }
        }

        /// <summary>
        /// Gets function to read ticks for Y axis
        /// </summary>
        public override System.Func<double, string> YAxisLabelFormatter
        {
            get
            {
                // The NoError sentinel gets its own label; any other value x is shown as 1e{x}.
                return (x) => x == APhyBistPerCounter.NoError ? "No Error" : string.Format("1e{0}", x);
            }
        }

        /// <summary>
        /// Gets ticks to display
        /// </summary>
        public IEnumerable<double> CustomTicks
        {
            get
            {
                // Ticks run over exponents -12 to 0, which is 1e-12 up to 1e0.
                yield return -12;
                yield return -11;
                yield return -10;
                yield return -9;
                yield return -8;
                yield return -7;
                yield return -6;
                yield return -5;
                yield return -4;
                yield return -3;
                yield return -2;
                yield return -1;
                yield return 0;
            }
        }

        /// <summary>
        /// Updates values on model using given sample
        /// </summary>
        /// <param name="sample">Sample with new values</param>
        public override void UpdateValues(IDataMonitorSample sample)
        {
            var actualSample = sample as PerVa70xxSample;
            if (actualSample == null)
            {
                throw new System.InvalidOperationException("Sample must be PerVa70xxSample sample");
            }

            // NormalizedValue and ValueQualities need at least four entries, one for each channel
            // A to D.
            this.ChAValue = new PerfMonSampleVa70xxPerStatusValue() { Value = actualSample.NormalizedValue[0], Quality = actualSample.ValueQualities[0] };
            this.ChBValue = new PerfMonSampleVa70xxPerStatusValue() { Value = actualSample.NormalizedValue[1], Quality = actualSample.ValueQualities[1] };
            this.ChCValue = new PerfMonSampleVa70xxPerStatusValue() { Value = actualSample.NormalizedValue[2], Quality = actualSample.ValueQualities[2] };
            this.ChDValue = new PerfMonSampleVa70xxPerStatusValue() { Value = actualSample.NormalizedValue[3], Quality = actualSample.ValueQualities[3] };
        }

        /// <summary>
        /// Initializes state of series
        /// </summary>
        protected override void InitSeriesState()
        {
            // On non-APhy chips the channel check states are left as they were before this call.
            if (Chip.Family.IsAPhy())
            {
                this.IsChAChecked = this.Chip.IsAPhyPortEnabled(0);
                this.IsChBChecked = this.Chip.IsAPhyPortEnabled(1);
                this.IsChCChecked = this.Chip.IsAPhyPortEnabled(2);
                this.IsChDChecked = this.Chip.IsAPhyPortEnabled(3);
            }

            // Unlike the constructor, this ignores whether a PER threshold exists.
            this.IsThresholdChecked = true;
        }
    }
}
