/*
 * Abstract monitoring target for one chip that turns each raw sample into HPD, MAE, max-error and
 * BER sub-samples and then flattens them into named output fields. Init runs the base setup and
 * then queues the session's PushResetMaxErr and PushResetRetRate. Calculate attaches the
 * sub-samples to the sample, and GetFields reads them back with GetSample, so Calculate must run
 * on a sample before its fields are enumerated. Whether the chip IsTx decides which BER value is
 * kept and which field name is used for each value.
 */
using Privito.Abstractions;
using System.Collections.Generic;

namespace ValUE.Business.Monitoring
{
    public abstract class AyalonDataMonitorTarget : DataMonitorTarget
    {
        public AyalonDataMonitorTarget(Chip chip) : base(chip)
        {
        }

        public override void Init(DataMonitorSession session)
        {
            base.Init(session);

            this.Session.PushResetMaxErr();
            this.Session.PushResetRetRate();
        }

        public override void Calculate(DataMonitorSample sample)
        {
            // The calculator is built from this chip and its HdbtPartner and given the current
            // sample; every sub-sample below receives it in its constructor.
            SampleCalculator cgv = new SampleCalculator(this.Chip, this.Chip.HdbtPartner);

            cgv.Sample = sample;

            // The raw 5V and HPD readings are cast to int? and tagged with the chip side, so the
            // sub-sample has the same timestamp as its parent.
            HpdAyalonSample hpdSample = new HpdAyalonSample(sample.Timestamp, (int?)sample.HdmiVoltage, (int?)sample.HdmiHpd, (int?)sample.HdbtVoltage, (int?)sample.HdbtHpd, this.Chip.Side);
            sample.AddSample(hpdSample);

            MaeSample maeSample = new MaeSample(cgv, sample.Timestamp, sample.Mae, this.Chip.Side);
            sample.AddSample(maeSample);

            MaxErrAyalonSample maxErrSample = new MaxErrAyalonSample(cgv, sample.Timestamp, sample.MaxErr, this.Chip.Side, 1);

            // The average is computed against the session rather than this sample alone, and it
            // runs before the max-error sub-sample is attached.
            cgv.CalculateMaxErrAvg(this.Session, maxErrSample);
            sample.AddSample(maxErrSample);

            // A transmitter keeps TotalBER and any other chip keeps VideoBER; GetFields makes the
            // same choice of field name.
            BerSample berSample = new BerSample(cgv, sample.Timestamp, Chip.IsTx ? sample.TotalBER : sample.VideoBER);
            sample.AddSample(berSample);
        }

        public override IEnumerable<DataMonitorField> GetFields(DataMonitorSample sample)
        {
            SampleCalculator cgv = new SampleCalculator(this.Chip, this.Chip.HdbtPartner);

            cgv.Sample = sample;

            // This is an iterator, so nothing below runs until the caller enumerates it, and the
            // fields always come out in this fixed order.
            yield return new DataMonitorField(DataMonitorFieldNames.TimeStamp, sample.Timestamp);

            yield return new DataMonitorField(DataMonitorFieldNames.Tmds, sample.Tmds);

            yield return new DataMonitorField(DataMonitorFieldNames.OperationMode, sample.OperationMode);

            yield return new DataMonitorField(DataMonitorFieldNames.CableLen, sample.CableLengthFormatted);

            yield return new DataMonitorField(DataMonitorFieldNames.ResetCount, sample.ResetCount);

            HpdAyalonSample hpdSample = sample.GetSample<HpdAyalonSample>();

            // The three HPD fields come in a different order per side: a transmitter gives HDBT
            // HPD, HDMI 5V, HDBT 5V, and any other chip gives HDBT 5V, HDBT HPD, HDMI HPD.
            if (Chip.IsTx)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.SystemStatusHDBTHPD, hpdSample.HdbtHpd);
                yield return new DataMonitorField(DataMonitorFieldNames.SystemStatusHDMI5V, hpdSample.HdmiVoltage);
                yield return new DataMonitorField(DataMonitorFieldNames.SystemStatusHDBT5V, hpdSample.HdbtVoltage);
            }
            else
            {
                yield return new DataMonitorField(DataMonitorFieldNames.SystemStatusHDBT5V, hpdSample.HdbtVoltage);
                yield return new DataMonitorField(DataMonitorFieldNames.SystemStatusHDBTHPD, hpdSample.HdbtHpd);
                yield return new DataMonitorField(DataMonitorFieldNames.SystemStatusHDMIHPD, hpdSample.HdmiHpd);
            }

            MaeSample maeSample = sample.GetSample<MaeSample>();

            // Indexes 0 to 3 map to channels A to D; with the null-conditional access the field
            // value is null when no MaeSample is attached.
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaeOut_ChannelA : DataMonitorFieldNames.FmseErr_ChannelA, maeSample?.ValueDb[0]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaeOut_ChannelB : DataMonitorFieldNames.FmseErr_ChannelB, maeSample?.ValueDb[1]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaeOut_ChannelC : DataMonitorFieldNames.FmseErr_ChannelC, maeSample?.ValueDb[2]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaeOut_ChannelD : DataMonitorFieldNames.FmseErr_ChannelD, maeSample?.ValueDb[3]);

            MaxErrAyalonSample maxErrSample = sample.GetSample<MaxErrAyalonSample>();

            // Each channel gets three max-error fields: the raw value, the dB value, and the dB
            // session average.
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErr_chA : DataMonitorFieldNames.FMaxErr_chA, maxErrSample?.Value[0]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErr_chB : DataMonitorFieldNames.FMaxErr_chB, maxErrSample?.Value[1]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErr_chC : DataMonitorFieldNames.FMaxErr_chC, maxErrSample?.Value[2]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErr_chD : DataMonitorFieldNames.FMaxErr_chD, maxErrSample?.Value[3]);

            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErr_chA_dB : DataMonitorFieldNames.FMaxErr_chA_dB, maxErrSample?.ValueDb[0]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErr_chB_dB : DataMonitorFieldNames.FMaxErr_chB_dB, maxErrSample?.ValueDb[1]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErr_chC_dB : DataMonitorFieldNames.FMaxErr_chC_dB, maxErrSample?.ValueDb[2]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErr_chD_dB : DataMonitorFieldNames.FMaxErr_chD_dB, maxErrSample?.ValueDb[3]);

            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErrAvg_chA_dB : DataMonitorFieldNames.FMaxErrAvg_chA_dB, maxErrSample?.ValueDbAvg[0]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErrAvg_chB_dB : DataMonitorFieldNames.FMaxErrAvg_chB_dB, maxErrSample.ValueDbAvg[1]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErrAvg_chC_dB : DataMonitorFieldNames.FMaxErrAvg_chC_dB, maxErrSample.ValueDbAvg[2]);
            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.MaxErrAvg_chD_dB : DataMonitorFieldNames.FMaxErrAvg_chD_dB, maxErrSample.ValueDbAvg[3]);

            BerSample berSample = sample.GetSample<BerSample>();

            yield return new DataMonitorField(Chip.IsTx ? DataMonitorFieldNames.TotalBER : DataMonitorFieldNames.VideoBER, berSample.Value);
        }
    }
}
