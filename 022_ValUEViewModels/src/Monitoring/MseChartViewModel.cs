namespace ValUE.ViewModels.Monitoring
{
    using Privito.Abstractions;
    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common.Resources;

    /// <summary>
    /// Implements View Model for MSE Monitoring
    /// </summary>
    public class MseChartViewModel : ChartWithChannelsViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MseChartViewModel"/> class.
        /// </summary>
        /// <param name="monitoringModel">Monitoring view model that owns this chart</param>
        public MseChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {
        }

        /// <summary>
        /// Gets title of the chart
        /// </summary>
        public override string Title
        {
            get { return "MSE"; }
        }

        /// <summary>
        /// Gets Ch A title
        /// </summary>
        public override string ChATitle
        {
            get
            {
                // APhy chips name each channel by port index 0 to 3 through GetAPhyChannelTitle;
                // other chips use the fixed letters A to D.
                return Chip.IsAPhy ? GetAPhyChannelTitle(0) : "Ch A";
            }
        }

        /// <summary>
        /// Gets Ch B title
        /// </summary>
        public override string ChBTitle
        {
            get
            {
                return Chip.IsAPhy ? GetAPhyChannelTitle(1) : "Ch B";
            }
        }

        /// <summary>
        /// Gets Ch C title
        /// </summary>
        public override string ChCTitle
        {
            get
            {
                return Chip.IsAPhy ? GetAPhyChannelTitle(2) : "Ch C";
            }
        }

        /// <summary>
        /// Gets Ch D title
        /// </summary>
        public override string ChDTitle
        {
            get
            {
                return Chip.IsAPhy ? GetAPhyChannelTitle(3) : "Ch D";
            }
        }

        /// <summary>
        /// Gets a value indicating whether the model is visible for the chip
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                // The chart is hidden only for the Atlas family; every other family shows it.
                return Chip.Family != ChipFamily.Atlas;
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
            // Gives "MSE[dB]", so a title change also changes the axis label.
            get { return this.Title + "[dB]"; }
        }

        /// <summary>
        /// Gets a value indicating whether threshold is visible
        /// </summary>
        public bool IsThresholdVisible
        {
            get
            {
                return ThresholdsVisibilityResolver.HasThreshold(ChartType.Mse);
            }
        }

        /// <summary>
        /// Gets a value indicating whether channel A is visible
        /// </summary>
        public bool IsChAVisible
        {
            get
            {
                // Non-APhy chips always show channel A; on APhy chips it follows whether port 0 is
                // enabled.
                return Chip.IsAPhy ? Chip.IsAPhyPortEnabled(0) : true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether channel B is visible
        /// </summary>
        public bool IsChBVisible
        {
            get
            {
                // Va60xx families use channel A alone, so B is hidden for them unless the chip is
                // APhy.
                return Chip.IsAPhy ? Chip.IsAPhyPortEnabled(1) : !Chip.Family.IsVa60xx();
            }
        }

        /// <summary>
        /// Gets a value indicating whether channel C is visible
        /// </summary>
        public bool IsChCVisible
        {
            get
            {
                // Va41xxVc and Va60xx both hide C and D; on APhy the port enable flag decides.
                return Chip.IsAPhy ? Chip.IsAPhyPortEnabled(2) : (!Chip.Family.IsVa60xx() && Chip.Family != ChipFamily.Va41xxVc);
            }
        }

        /// <summary>
        /// Gets a value indicating whether channel D is visible
        /// </summary>
        public bool IsChDVisible
        {
            get
            {
                return Chip.IsAPhy ? Chip.IsAPhyPortEnabled(3) : (!Chip.Family.IsVa60xx() && Chip.Family != ChipFamily.Va41xxVc);
            }
        }

        /// <summary>
        /// Updates values on model using given sample
        /// </summary>
        /// <param name="sample">Sample with new values</param>
        public override void UpdateValues(IDataMonitorSample sample)
        {
            var actualSample = sample as MseSample;

            if (actualSample == null)
            {
                // The message names MaeOutSample, but the cast checks for MseSample.
                throw new System.InvalidOperationException("Sample must be MaeOutSample sample");
            }

            // Indexes 0 to 3 map to channels A to D, so ValueDb and ValueQualities must each hold
            // at least four entries or this throws.
            this.ChAValue = new PerfMonSampleDoubleValue() { Value = actualSample.ValueDb[0], Quality = actualSample.ValueQualities[0] };
            this.ChBValue = new PerfMonSampleDoubleValue() { Value = actualSample.ValueDb[1], Quality = actualSample.ValueQualities[1] };
            this.ChCValue = new PerfMonSampleDoubleValue() { Value = actualSample.ValueDb[2], Quality = actualSample.ValueQualities[2] };
            this.ChDValue = new PerfMonSampleDoubleValue() { Value = actualSample.ValueDb[3], Quality = actualSample.ValueQualities[3] };
        }

        /// <summary>
        /// Gets Y min value
        /// </summary>
        public double YMin
        {
            // YMin and YMax fix the axis to -37..-7 dB whatever the readings are; values outside
            // this range are drawn off the chart.
            get { return -37; }
        }

        /// <summary>
        /// Gets Y max value
        /// </summary>
        public double YMax
        {
            get { return -7; }
        }

        /// <summary>
        /// Updates dynamic controls
        /// </summary>
        public override void UpdateControls()
        {
            base.UpdateControls();

            // Titles and visibility depend on the chip, which may change after construction, so
            // bindings are refreshed here.
            this.RaisePropertyChanged("ChATitle");
            this.RaisePropertyChanged("ChBTitle");
            this.RaisePropertyChanged("ChCTitle");
            this.RaisePropertyChanged("ChDTitle");
            this.RaisePropertyChanged("IsChAVisible");
            this.RaisePropertyChanged("IsChBVisible");
            this.RaisePropertyChanged("IsChCVisible");
            this.RaisePropertyChanged("IsChDVisible");
            this.RaisePropertyChanged("IsThresholdVisible");
        }

        /// <summary>
        /// Initializes state of series
        /// </summary>
        protected override void InitSeriesState()
        {
            base.InitSeriesState();

            // Default check states follow the same chip rules as the visibility getters. Va41xxVc
            // is tested before the Va60xx and APhy branches, and only one branch runs.
            if (this.Chip.Family == ChipFamily.Va41xxVc)
            {
                this.IsChCChecked = false;
                this.IsChDChecked = false;
            }
            else if (this.Chip.Family.IsVa60xx())
            {
                this.IsChBChecked = false;
                this.IsChCChecked = false;
                this.IsChDChecked = false;
            }
            else if (this.Chip.Family.IsAPhy())
            {
                this.IsChAChecked = this.Chip.IsAPhyPortEnabled(0);
                this.IsChBChecked = this.Chip.IsAPhyPortEnabled(1);
                this.IsChCChecked = this.Chip.IsAPhyPortEnabled(2);
                this.IsChDChecked = this.Chip.IsAPhyPortEnabled(3);
            }

            // The threshold is checked by default only when a threshold exists for MSE.
            this.IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.Mse);
        }
    }
}
