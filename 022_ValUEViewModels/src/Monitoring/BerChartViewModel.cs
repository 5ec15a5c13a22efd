/*
 * Shows the bit error rate of the monitored chip as a chart series. The monitoring pipeline pushes
 * samples into UpdateValues, and only BER samples are taken; each one is wrapped as a new value
 * object and stored in TotalBER, which raises change notification for the chart binding. The
 * title, series name and chart visibility are worked out from the chip in the shared monitoring
 * model. The Y axis carries exponents that the label formatter prints as powers of ten.
 */
using System;
using ValUE.Business;
using ValUE.Business.Monitoring;
using Privito.Abstractions;

namespace ValUE.ViewModels.Monitoring
{
    public class BerChartViewModel : ChartViewModel
    {
        private bool _isTotalBerChecked;
        private bool _isThresholdChecked;

        public BerChartViewModel(MonitoringViewModel monitoringModel) : base(monitoringModel)
        {
            // The threshold line starts switched on only when a threshold exists for total BER,
            // the same test that drives IsThresholdVisible.
            IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.TotalBER);
            IsTotalBerChecked = true;
        }

        public bool IsTotalBerChecked
        {
            get { return _isTotalBerChecked; }
            set
            {
                SetProperty(ref _isTotalBerChecked, value);
            }
        }

        public bool IsThresholdChecked
        {
            get { return _isThresholdChecked; }
            set
            {
                SetProperty(ref _isThresholdChecked, value);
            }
        }

        public override string Title
        {
            get
            {
                switch (MonitoringModel.Chip.Family)
                {
                    case ChipFamily.Ayalon: return "HDMI BER Status";
                    case ChipFamily.VA6K: return "BER Status";

                    // Any family other than the two named ones gets the plain title.
                    default: return "BER";
                }
            }
        }

        private PerfMonSampleDoubleValue _totalBER;
        public PerfMonSampleDoubleValue TotalBER
        {
            get => _totalBER;
            set => SetProperty(ref _totalBER, value);
        }

        public override bool IsVisible => SampleCalculator.IsBerAvailable(MonitoringModel.Chip);

        /// <summary>
        /// Checked on every read, so a threshold added after construction shows here, while
        /// IsThresholdChecked keeps its constructor value.
        /// </summary>
        public bool IsThresholdVisible => ThresholdsVisibilityResolver.HasThreshold(ChartType.TotalBER);
        /// <summary>
        /// The axis holds exponents, not raw rates: with these bounds it spans from 10^-13.5 up to
        /// 10^-0.5.
        /// </summary>
        public double MaxY => -0.5;
        public double MinY => -13.5;
        public int IntervalY => 1;

        public string SeriesTitle
        {
            get
            {
                // Receive chips of the Ayalon family label the series as video BER; transmit chips
                // and all other families show total BER.
                if (IsAyalonRx) return "Video BER";
                return "Total BER";
            }
        }

        private bool IsAyalon => (MonitoringModel.Chip.Family == ChipFamily.Ayalon);

        public bool IsAyalonRx => (IsAyalon && MonitoringModel.Chip.IsRx);

        public override Func<double, string> YAxisLabelFormatter
        {
            // Turns an axis value into a power-of-ten label, for example -6 becomes "1e-6".
            get { return x => String.Format("1e{0}", x); }
        }

        public override void StartMonitoring()
        {
            base.StartMonitoring();
        }

        public override void UpdateValues(IDataMonitorSample sample)
        {
            // Samples of any other type are ignored and the last shown value stays on the chart.
            var value = sample as BerSample;
            if (value != null)
            {
                // A fresh object each time makes SetProperty see a new reference and notify, even
                // when the value and quality repeat.
                TotalBER = new PerfMonSampleBerStatusValue { Value = value.Value, Quality = value.Quality };
            }
        }
    }
}
