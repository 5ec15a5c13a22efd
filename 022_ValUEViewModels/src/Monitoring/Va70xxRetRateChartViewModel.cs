namespace ValUE.ViewModels.Monitoring
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Privito.Abstractions;
    using ValUE.Business;
    using ValUE.Business.Monitoring;
    using ValUE.Common.Resources;

    /// <summary>
    /// Implements View Model for Va70xx RetRate Monitoring
    /// </summary>
    public class Va70xxRetRateChartViewModel : ChartWithChannelsViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Va70xxRetRateChartViewModel"/> class.
        /// </summary>
        /// <param name="monitoringModel">Monitoring view model that owns this chart</param>
        public Va70xxRetRateChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {
            IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.RetRate);
        }

        /// <summary>
        /// Gets values
        /// </summary>
        public IEnumerable<ChannelValueViewModel<PerfMonSampleVa70xxRetRateValue>> Values
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets title of the chart
        /// </summary>
        public override string Title
        {
            get { return "Retransmission Rate"; }
        }

        public override string ChATitle => this.GetAPhyChannelTitle(0);

        public override string ChBTitle => this.GetAPhyChannelTitle(1);

        public override string ChCTitle => this.GetAPhyChannelTitle(2);

        public override string ChDTitle => this.GetAPhyChannelTitle(3);

        /// <summary>
        /// Gets a value indicating whether the model is visible for the chip
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                return SampleCalculator.IsVa70xxRetRateAvailable(this.Chip);
            }
        }

        /// <summary>
        /// Gets title of the axis for Y values
        /// </summary>
        public override string YAxisTitle
        {
            get { return ""; }
        }

        /// <summary>
        /// Updates values on model using given sample
        /// </summary>
        /// <param name="sample">Sample with new values</param>
        public override void UpdateValues(IDataMonitorSample sample)
        {
            var actualSample = sample as Va70xxRetRateSample;
            if (actualSample == null)
            {
                throw new System.InvalidOperationException("Sample must be Va70xxRetRateSample sample");
            }

            // Values exists only after InitSeriesState has run on an APhy chip; otherwise this
            // throws. It needs four entries.
            this.Values.ElementAt(0).Value = new PerfMonSampleVa70xxRetRateValue() { Value = actualSample.RetRateNormalized[0], Quality = actualSample.ValueQualities[0] };
            this.Values.ElementAt(1).Value = new PerfMonSampleVa70xxRetRateValue() { Value = actualSample.RetRateNormalized[1], Quality = actualSample.ValueQualities[1] };
            this.Values.ElementAt(2).Value = new PerfMonSampleVa70xxRetRateValue() { Value = actualSample.RetRateNormalized[2], Quality = actualSample.ValueQualities[2] };
            this.Values.ElementAt(3).Value = new PerfMonSampleVa70xxRetRateValue() { Value = actualSample.RetRateNormalized[3], Quality = actualSample.ValueQualities[3] };
        }

        /// <summary>
        /// Initializes state of series
        /// </summary>
        protected override void InitSeriesState()
        {
            // On non-APhy chips Values stays null.
            if (Chip.Family.IsAPhy())
            {
                this.Values = new List<ChannelValueViewModel<PerfMonSampleVa70xxRetRateValue>>()
                                                                {
                                                                    new ChannelValueViewModel<PerfMonSampleVa70xxRetRateValue>(Chip, 0, GetAPhyChannelTitle(0)),
                                                                    new ChannelValueViewModel<PerfMonSampleVa70xxRetRateValue>(Chip, 1, GetAPhyChannelTitle(1)),
                                                                    new ChannelValueViewModel<PerfMonSampleVa70xxRetRateValue>(Chip, 2, GetAPhyChannelTitle(2)),
                                                                    new ChannelValueViewModel<PerfMonSampleVa70xxRetRateValue>(Chip, 3, GetAPhyChannelTitle(3)),
                                                                };
                // Values has a private setter without notification, so the change is raised by
                // hand.
                this.RaisePropertyChanged("Values");
            }

            // The threshold starts unchecked here, overriding the constructor's default.
            this.IsThresholdChecked = false;
        }

        /// <summary>
        /// Gets ticks to display
        /// </summary>
        public IEnumerable<double> CustomTicks
        {
            get
            {
                // 1e10 is the top tick and is labelled no-RTS by the formatter; the ticks fall by
                // tens down to 1.
                yield return 10000000000;
                yield return 1000000000;
                yield return 100000000;
                yield return 10000000;
                yield return 1000000;
                yield return 100000;
                yield return 10000;
                yield return 1000;
                yield return 100;
                yield return 10;
                yield return 1;
            }
        }

        /// <summary>
        /// Gets function to read ticks for Y axis
        /// </summary>
        public override Func<double, string> YAxisLabelFormatter
        {
            get
            {
                // A tick x is shown as the ratio 1:1e{log10 x}, so 1000 shows as "1:1e3".
                return (x) => x == 10000000000 ? CommonStrings.NoRts : string.Format("1:1e{0}", Math.Log10(x));
            }
        }
    }
}
