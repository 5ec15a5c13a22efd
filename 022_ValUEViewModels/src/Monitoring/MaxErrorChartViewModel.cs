/*
 * Charts the maximum error per channel together with a per-channel average, both taken from each
 * MaxErrSample in UpdateValues. Title, channel titles, visible channels, initial check state and
 * Y-axis range all branch on the chip family, and any family not named in a test takes that test's
 * final branch. It also holds an auto-reset switch and a threshold picked from 1 to 20. Its Reset
 * override adds a data-monitor max-error reset on Va50xx chips.
 */
using ValUE.Business.Monitoring;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Privito.Abstractions;

namespace ValUE.ViewModels.Monitoring
{
    public class MaxErrorChartViewModel : ChartWithChannelsViewModel
    {
        private PerfMonSampleDoubleValue _chAAvgValue;
        private PerfMonSampleDoubleValue _chBAvgValue;
        private PerfMonSampleDoubleValue _chCAvgValue;
        private PerfMonSampleDoubleValue _chDAvgValue;
        private bool _maxErrAutoResetEnabled;
        /// <summary>
        /// Default of 10 lies within the 1 to 20 choices built in the constructor.
        /// </summary>
        private uint _maxErrAutoResetThreshold = 10;
        public MaxErrorChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {
            // Enumerable.Range(1, 20) yields twenty values starting at 1, so the list runs 1
            // through 20 inclusive.
            MaxErrorAutoResetThresholds = 
                new ObservableCollection<uint>(Enumerable.Range(1, 20).Select(i => (uint)i).ToList());
        }

        #region ChartViewModelBase members

        /// <summary>
        /// Only Va40xx distinguishes direction: receivers get FMaxErr and every other case MaxErr.
        /// </summary>
        public override string Title
        {
            get
            {
                if (Chip.Family == ChipFamily.Va40xx)
                    return Chip.IsTx ? "MaxErr" : "FMaxErr";
                return "MaxErr";
            }
        }

        /// <summary>
        /// Non-APHY chips use fixed letter titles; APHY chips take per-port titles.
        /// </summary>
        public override string ChATitle => !Chip.IsAPhy ? "Ch A" : GetAPhyChannelTitle(0);
        public override string ChBTitle => !Chip.IsAPhy ? "Ch B" : GetAPhyChannelTitle(1);
        public override string ChCTitle => !Chip.IsAPhy ? "Ch C" : GetAPhyChannelTitle(2);
        public override string ChDTitle => !Chip.IsAPhy ? "Ch D" : GetAPhyChannelTitle(3);
        public override bool IsVisible => SampleCalculator.IsMaxErrorAvailable(MonitoringModel.Chip);
        public override bool HdbtPortRequired => true;
        public bool IsThresholdVisible => ThresholdsVisibilityResolver.HasThreshold(ChartType.Overview);
        /// <summary>
        /// Off APHY, channel A is always shown; Va60xx shows only A, DP83x shows A and B, and other
        /// families show all four.
        /// </summary>
        public bool IsChAVisible => Chip.Family.IsAPhy() ? Chip.IsAPhyPortEnabled(0) : true;
        public bool IsChBVisible => Chip.Family.IsAPhy() ? Chip.IsAPhyPortEnabled(1) : !Chip.Family.IsVa60xx();
        public bool IsChCVisible => Chip.Family.IsAPhy() ? Chip.IsAPhyPortEnabled(2) : !Chip.Family.IsVa60xx() && Chip.Family != ChipFamily.DP83x;
        public bool IsChDVisible => Chip.Family.IsAPhy() ? Chip.IsAPhyPortEnabled(3) : !Chip.Family.IsVa60xx() && Chip.Family != ChipFamily.DP83x;

        #endregion

        #region AutoReset properties

        public uint MaxErrorAutoResetThreshold
        {
            get => _maxErrAutoResetThreshold;
            set => SetProperty(ref _maxErrAutoResetThreshold, value);
        }

        public ObservableCollection<uint> MaxErrorAutoResetThresholds
        {
            get;
            set;
        }
        #endregion

        #region AvgValues

        public PerfMonSampleDoubleValue ChAAvgValue
        {
            get => _chAAvgValue;
            set => SetProperty(ref _chAAvgValue, value);
        }

        public PerfMonSampleDoubleValue ChBAvgValue
        {
            get => _chBAvgValue;
            set => SetProperty(ref _chBAvgValue, value);
        }

        public PerfMonSampleDoubleValue ChCAvgValue
        {
            get => _chCAvgValue;
            set => SetProperty(ref _chCAvgValue, value);
        }

        public PerfMonSampleDoubleValue ChDAvgValue
        {
            get => _chDAvgValue;
            set => SetProperty(ref _chDAvgValue, value);
        }

        public bool MaxErrAutoResetEnabled
        {
            get => _maxErrAutoResetEnabled;
            set => SetProperty(ref _maxErrAutoResetEnabled, value);
        }

        public bool IsAutoResetVisible => !Chip.Family.IsVa60xx();
        #endregion //AvgValues

        #region YAxis
        /// <summary>
        /// Va40xx spans 0.18 to 1.01 for TX or 2.2 for RX, Va41xx 0.38 to 1, Va50xx and DP83x -0.02
        /// to 9.02, and any other family -26 to 25.
        /// </summary>
        public double YMin => Chip.Family == ChipFamily.Va40xx ? 0.18D : Chip.Family == ChipFamily.Va41xx ? 0.38 : Chip.Family.In(ChipFamily.Va50xx, ChipFamily.DP83x) ? -0.02 : -26;
        public double YMax => Chip.Family == ChipFamily.Va40xx ? Chip.IsTx ? 1.01 : 2.2 : Chip.Family == ChipFamily.Va41xx ? 1 : Chip.Family.In(ChipFamily.Va50xx, ChipFamily.DP83x) ? 9.02 : 25;
        /// <summary>
        /// Grid step is 0.2 for Va40xx TX and 0.4 for RX, 1 for Va50xx and DP83x, and 0.2 for all
        /// others including Va41xx; only Va60xx uses a logarithmic axis.
        /// </summary>
        public double YInterval => Chip.Family == ChipFamily.Va40xx ? Chip.IsTx ? 0.2 : 0.4 : Chip.Family.In(ChipFamily.Va50xx, ChipFamily.DP83x) ? 1 : 0.2;
        public bool IsLogarithmic => Chip.Family.IsVa60xx();

        #endregion //YAxis
        #region Public methods
        /// <summary>
        /// Throws for any sample that is not a MaxErrSample; ValueDb, ValueDbAvg and ValueQualities
        /// are each read at indices 0 to 3.
        /// </summary>
        public override void UpdateValues(IDataMonitorSample sample)
        {
            if (!(sample is MaxErrSample maeSample))
                throw new InvalidOperationException("Sample must be MaxErrSample sample");

            ChAValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDb[0],
                Quality = maeSample.ValueQualities[0],
            };

            ChBValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDb[1],
                Quality = maeSample.ValueQualities[1],
            };

            ChCValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDb[2],
                Quality = maeSample.ValueQualities[2],
            };

            ChDValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDb[3],
                Quality = maeSample.ValueQualities[3],
            };

            // Averages share the quality of the same channel's instantaneous value, so both
            // readings of a channel are flagged alike.
            ChAAvgValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDbAvg[0],
                Quality = maeSample.ValueQualities[0],
            };

            ChBAvgValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDbAvg[1],
                Quality = maeSample.ValueQualities[1],
            };

            ChCAvgValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDbAvg[2],
                Quality = maeSample.ValueQualities[2],
            };

            ChDAvgValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDbAvg[3],
                Quality = maeSample.ValueQualities[3],
            };
        }

        /// <summary>
        /// Runs the base reset first, then, for Va50xx only, pushes a max-error reset to the chip's
        /// data monitor.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            if (Chip.Family == ChipFamily.Va50xx)
                Chip.DataMonitor.PushResetMaxErr();
        }

        /// <summary>
        /// Starts from the base check state and narrows it: DP83x unchecks C and D, Va60xx unchecks
        /// B to D, and APHY checks exactly the enabled ports, so channels hidden by the visibility
        /// rules start unchecked.
        /// </summary>
        protected override void InitSeriesState()
        {
            base.InitSeriesState();
            if (Chip.Family == ChipFamily.DP83x)
            {
                IsChCChecked = false;
                IsChDChecked = false;
            }
            else if (Chip.Family.IsVa60xx())
            {
                IsChBChecked = false;
                IsChCChecked = false;
                IsChDChecked = false;
            }
            else if (Chip.Family.IsAPhy())
            {
                IsChAChecked = Chip.IsAPhyPortEnabled(0);
                IsChBChecked = Chip.IsAPhyPortEnabled(1);
                IsChCChecked = Chip.IsAPhyPortEnabled(2);
                IsChDChecked = Chip.IsAPhyPortEnabled(3);
            }
            // Uses the same Overview threshold test as IsThresholdVisible, so the threshold series
            // starts checked exactly when it is shown.
            IsThresholdChecked = ThresholdsVisibilityResolver.HasThreshold(ChartType.Overview);
        }
        #endregion
    }
}
