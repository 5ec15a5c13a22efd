/*
 * Shows a four-channel dB chart of MaeSample values and is visible only for Va40xx chips;
 * UpdateValues copies each channel's dB value and quality into the inherited channel values, while
 * titles follow chip direction and APHY family.
 */
using ValUE.Business.Monitoring;
using Privito.Abstractions;

namespace ValUE.ViewModels.Monitoring
{
    public class MaeOutChartViewModel : ChartWithChannelsViewModel
    {
        public MaeOutChartViewModel(MonitoringViewModel monitoringModel)
            : base(monitoringModel)
        {}

        #region ChartViewModelBase members

        /// <summary>
        /// Transmit chips show MAEOut and receivers FMSEErr; YAxisTitle appends the unit, giving
        /// "FMSEErr[dB]" for a receiver.
        /// </summary>
        public override string Title => MonitoringModel.Chip.IsTx ? "MAEOut" : "FMSEErr";
        public override string ChATitle => Chip.Family.IsAPhy() ? "APHY 0" : "Ch A";
        public override string ChBTitle => Chip.Family.IsAPhy() ? "APHY 1" : "Ch B";
        public override string ChCTitle => Chip.Family.IsAPhy() ? "APHY 2" : "Ch C";
        public override string ChDTitle => Chip.Family.IsAPhy() ? "APHY 3" : "Ch D";
        public override string YAxisTitle => Title + "[dB]";
        public override bool IsVisible => MonitoringModel.Chip.Family == ChipFamily.Va40xx;
        #endregion

        #region Public methods
        /// <summary>
        /// Any other sample type throws before a channel changes; ValueDb and ValueQualities must
        /// each hold at least four entries.
        /// </summary>
        public override void UpdateValues(IDataMonitorSample sample)
        {
            if (!(sample is MaeSample maeSample))
                throw new System.InvalidOperationException("Sample must be MaeOutSample sample");

            ChAValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDb[0],
                Quality = maeSample.ValueQualities[0]
            };

            ChBValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDb[1],
                Quality = maeSample.ValueQualities[1]
            };

            ChCValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDb[2],
                Quality = maeSample.ValueQualities[2]
            };

            ChDValue = new PerfMonSampleDoubleValue
            {
                Value = maeSample.ValueDb[3],
                Quality = maeSample.ValueQualities[3]
            };
        }
        #endregion

    }
}
