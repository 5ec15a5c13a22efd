/*
 * Drives the BIST BER chart for up to four A-PHY ports, shown when SampleCalculator reports it
 * available for the chip. Plotted values are labelled as base-10 exponents on fixed ticks from -15
 * to 0, and the special NoError value is labelled "No Error". Each BerVa70xxSample fills channels
 * A to D from its first four normalized values and qualities.
 */
namespace ValUE.ViewModels.Monitoring
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Privito.Abstractions;
    using ValUE.Business;
    using ValUE.Business.Monitoring;

    public class Va70xxBerChartViewModel : ChartWithChannelsViewModel
    {
        public Va70xxBerChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {
            // Runs after InitSeriesState, so it replaces the true set there with whether the
            // resolver has a BIST_BER_1 threshold for this chip.
            IsThresholdChecked = this.ThresholdsVisibilityResolver.HasThreshold(ChartType.BIST_BER_1);
        }

        public override string Title => "BIST BER";

        public override bool IsVisible => SampleCalculator.IsVa70xxBerAvailable(MonitoringModel.Chip);

        public override string YAxisTitle => "BER";

        /// <summary>
        /// These titles call GetAPhyChannelTitle, which throws when the chip is not A-PHY.
        /// </summary>
        public override string ChATitle => this.GetAPhyChannelTitle(0);

        public override string ChBTitle => this.GetAPhyChannelTitle(1);

        public override string ChCTitle => this.GetAPhyChannelTitle(2);

        public override string ChDTitle => this.GetAPhyChannelTitle(3);

        /// <summary>
        /// Each channel is visible only while A-PHY port 0 to 3 respectively is enabled.
        /// </summary>
        public bool IsChAVisible => Chip.IsAPhyPortEnabled(0);

        public bool IsChBVisible => Chip.IsAPhyPortEnabled(1);

        public bool IsChCVisible => Chip.IsAPhyPortEnabled(2);

        public bool IsChDVisible => Chip.IsAPhyPortEnabled(3);
        public override Func<double, string> YAxisLabelFormatter
        {
            get
            {
                return x =>
                {
                    // E.g. -12 is labelled "1e-12"; only a value exactly equal to NoError is
                    // labelled "No Error".
                    if (x != APhyBistBerCounter.NoError)
                    {
                        return string.Format("1e{0}", x);
                    }
                    else
                    {
                        return "No Error";
                    }
                };
            }
        }

        public IEnumerable<double> CustomTicks
        {
            get
            {
                // Sixteen fixed ticks, one per exponent from -15 up to 0.
                yield return -15;
                yield return -14;
                yield return -13;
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

        public override void UpdateValues(IDataMonitorSample sample)
        {
            if (!(sample is BerVa70xxSample sampleInfo))
                throw new InvalidOperationException("Sample must be MaeOutSample sample");

            // Indexes 0 to 3 map to channels A to D, so NormalizedValue and ValueQualities need at
            // least four entries each.
            ChAValue = new PerfMonSampleVa70xxBerStatusValue() { Value = sampleInfo.NormalizedValue[0], Quality = sampleInfo.ValueQualities[0] };
            ChBValue = new PerfMonSampleVa70xxBerStatusValue() { Value = sampleInfo.NormalizedValue[1], Quality = sampleInfo.ValueQualities[1] };
            ChCValue = new PerfMonSampleVa70xxBerStatusValue() { Value = sampleInfo.NormalizedValue[2], Quality = sampleInfo.ValueQualities[2] };
            ChDValue = new PerfMonSampleVa70xxBerStatusValue() { Value = sampleInfo.NormalizedValue[3], Quality = sampleInfo.ValueQualities[3] };
        }

        protected override void InitSeriesState()
        {
            // On A-PHY families each channel starts checked only if an enabled A-PHY port with its
            // id exists; the base defaults are not applied, so on other families the channel flags
            // stay false.
            if (Chip.Family.IsAPhy())
            {
                var phyPorts = Chip.Ports.Where(x => x.Type == LinkType.APHY && x.Enabled);

                IsChAChecked = phyPorts.Any(x => x.Id == 0);
                IsChBChecked = phyPorts.Any(x => x.Id == 1);
                IsChCChecked = phyPorts.Any(x => x.Id == 2);
                IsChDChecked = phyPorts.Any(x => x.Id == 3);
            }

            // The constructor overwrites this once it returns.
            IsThresholdChecked = true;
        }
    }
}
