/*
 * Extends the chart base with four channel series, A to D, each with a check flag and a latest
 * value, plus a check flag for the threshold line. Subclasses supply the channel titles and fill
 * the values from their samples, and GetAPhyChannelTitle gives them A-PHY port names.
 */
namespace ValUE.ViewModels.Monitoring
{
    using System;
    using Privito.Abstractions;
    using Privito.Discovering;
    using ValUE.Business;
    using ValUE.Business.Monitoring;

    public abstract class ChartWithChannelsViewModel : ChartViewModel
    {
        bool isChAChecked;
        bool isChBChecked;
        bool isChCChecked;
        bool isChDChecked;
        bool isThresholdChecked;
        PerfMonSampleDoubleValue _chAValue;
        PerfMonSampleDoubleValue _chBValue;
        PerfMonSampleDoubleValue _chCValue;
        PerfMonSampleDoubleValue _chDValue;

        public ChartWithChannelsViewModel(MonitoringViewModel monitoringModel) : base(monitoringModel)
        {
            // InitSeriesState is virtual and runs from this constructor, so an override executes
            // before the subclass constructor body; it can use Chip because the base constructor
            // has already set MonitoringModel.
            InitSeriesState();
            // Until the first sample arrives, each channel holds 0 with Ok quality.
            _chAValue = new PerfMonSampleDoubleValue() { Value = 0, Quality = SampleQuality.Ok };
            _chBValue = new PerfMonSampleDoubleValue() { Value = 0, Quality = SampleQuality.Ok };
            _chCValue = new PerfMonSampleDoubleValue() { Value = 0, Quality = SampleQuality.Ok };
            _chDValue = new PerfMonSampleDoubleValue() { Value = 0, Quality = SampleQuality.Ok };
        }

        public bool IsChAChecked
        {
            get => isChAChecked;
            set => SetProperty(ref isChAChecked, value);
        }
        public bool IsChBChecked
        {
            get => isChBChecked;
            set => SetProperty(ref isChBChecked, value);
        }
        public bool IsChCChecked
        {
            get => isChCChecked;
            set => SetProperty(ref isChCChecked, value);
        }
        public bool IsChDChecked
        {
            get => isChDChecked;
            set => SetProperty(ref isChDChecked, value);
        }
        public bool IsThresholdChecked
        {
            get => isThresholdChecked;
            set => SetProperty(ref isThresholdChecked, value);
        }
        public PerfMonSampleDoubleValue ChAValue
        {
            get => _chAValue;
            set => SetProperty(ref _chAValue, value);
        }
        public PerfMonSampleDoubleValue ChBValue
        {
            get => _chBValue;
            set => SetProperty(ref _chBValue, value);
        }
        public PerfMonSampleDoubleValue ChCValue
        {
            get => _chCValue;
            set => SetProperty(ref _chCValue, value);
        }
        public PerfMonSampleDoubleValue ChDValue
        {
            get => _chDValue;
            set => SetProperty(ref _chDValue, value);
        }
        public abstract string ChATitle { get; }
        public abstract string ChBTitle { get; }
        public abstract string ChCTitle { get; }
        public abstract string ChDTitle { get; }

        protected virtual void InitSeriesState()
        {
            // By default every series and the threshold start checked; overrides may narrow this.
            IsChAChecked = true;
            IsChBChecked = true;
            IsChCChecked = true;
            IsChDChecked = true;
            IsThresholdChecked = true;
        }

        protected string GetAPhyChannelTitle(byte portId)
        {
            // Throws InvalidOperationException whenever Chip.IsAPhy is false, so any title built
            // on this fails for such chips.
            if (MonitoringModel.Chip.IsAPhy)
            {
                var str = "A-PHY";

                // Port 0 is named plain "A-PHY" unless IsVa7044 holds, in which case it becomes
                // "A-PHY 0"; any other port gets its number, e.g. 2 gives "A-PHY 2".
                return portId == 0 ? MonitoringModel.Chip.IsVa7044() ? $"{str} {portId}" : str : $"{str} {portId}";
            }
            else throw new InvalidOperationException("Failed to Get A-PHY Channel Title");
        }
    }
}
