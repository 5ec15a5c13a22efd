/*
 * Base class for monitor targets that queues resets at start-up, turns each DataMonitorSample's
 * raw readings into derived per-metric samples, and flattens them into named output fields. Init
 * hands the session to the base class, then queues resets according to whether the chip transmits
 * or receives. Calculate attaches HPD, MSE, BER and, where the chip supports them, max-error and
 * retransmission-rate samples to the sample. GetFields reads those attached samples back through
 * GetSample, so it expects Calculate to have run on the same sample. Max-error and
 * retransmission-rate fields appear only when their samples were attached.
 */
using System.Collections.Generic;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    public abstract class DanDataMonitorTarget : DataMonitorTarget
    {
        public DanDataMonitorTarget(Chip chip) : base(chip) { }

        public override void Init(DataMonitorSession session)
        {
            base.Init(session);

            // A transmitter queues a max-error reset and a receiver a retransmission-rate reset. A
            // chip that is both queues both.
            if (Chip.IsTx)
            {
                Session.PushResetMaxErr();
            }

            if (Chip.IsRx)
            {
                Session.PushResetRetRate();
            }
        }

        public override void Calculate(DataMonitorSample sample)
        {
            // The calculator is bound to the chip, its HDBT partner and this sample. The MSE,
            // max-error, retransmission-rate and BER samples below are each given it.
            SampleCalculator calc = new SampleCalculator(this.Chip, this.Chip.HdbtPartner);

            calc.Sample = sample;

            // The HPD sample takes the HDMI voltage and HDMI HPD readings, both cast to int?.
            var hpdSample = new HpdSample(sample.Timestamp, (int?)sample.HdmiVoltage, (int?)sample.HdmiHpd);
            sample.AddSample(hpdSample);

            var mseSample = new MseDanSample(calc, sample.Timestamp, sample.Mse, Chip.Side);
            sample.AddSample(mseSample);

            // Max error is added only when the chip supports it. Its average is computed through
            // the session before the sample is attached, so the average is in place when GetFields
            // reads it.
            if (SampleCalculator.IsMaxErrorAvailable(Chip))
            {
                var maxErrSample = new MaxErrDanSample(calc, sample.Timestamp, sample.MaxErr, 1);
                calc.CalculateMaxErrAvg(Session, maxErrSample);
                sample.AddSample(maxErrSample);
            }

            // Retransmission rate is added only when the chip supports it, and is passed on as
            // double?.
            if (SampleCalculator.IsRetRateAvailable(Chip))
            {
                var retRateSample = new RetRateDanSample(calc, sample.Timestamp, (double?)sample.RetRate);
                sample.AddSample(retRateSample);
            }

            // BER is carried as its exponent, cast to int?.
            var berSample = new BerDanSample(calc, sample.Timestamp, (int?)sample.ExponentOfBER);
            sample.AddSample(berSample);
        }


        public override IEnumerable<DataMonitorField> GetFields(DataMonitorSample sample)
        {
            SampleCalculator calc = new SampleCalculator(this.Chip, this.Chip.HdbtPartner);
            calc.Sample = sample;

            // Fields are yielded lazily in a fixed order, which sets the order consumers receive
            // them in.
            yield return new DataMonitorField(DataMonitorFieldNames.TimeStamp, sample.Timestamp);
            yield return new DataMonitorField(DataMonitorFieldNames.Hpd, sample.HdmiHpd);
            yield return new DataMonitorField(DataMonitorFieldNames.InputPinVoltage, sample.HdmiVoltage);
            yield return new DataMonitorField(DataMonitorFieldNames.Tmds, sample.Tmds);
            yield return new DataMonitorField(DataMonitorFieldNames.OperationMode, sample.OperationMode.GetDisplayValue());
            yield return new DataMonitorField(DataMonitorFieldNames.AutoLppfMode, sample.AutoLppfMode);
            yield return new DataMonitorField(DataMonitorFieldNames.CableLen, sample.CableLengthFormatted);
            yield return new DataMonitorField(DataMonitorFieldNames.PamMode, sample.PAM);
            // A missing MSE sample gives null for all eight MSE fields. Indices 0 to 3 are
            // channels A to D, both raw and in dB.
            var mseSample = sample.GetSample<MseDanSample>();
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chA, mseSample?.Value[0]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chB, mseSample?.Value[1]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chC, mseSample?.Value[2]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chD, mseSample?.Value[3]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chA_dB, mseSample?.ValueDb[0]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chB_dB, mseSample?.ValueDb[1]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chC_dB, mseSample?.ValueDb[2]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chD_dB, mseSample?.ValueDb[3]);

            var maxErrSample = sample.GetSample<MaxErrDanSample>();

            // When no max-error sample was attached, all twelve max-error fields are left out
            // entirely rather than emitted as nulls.
            if (maxErrSample != null)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chA, maxErrSample?.Value[0]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chB, maxErrSample?.Value[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chC, maxErrSample?.Value[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chD, maxErrSample?.Value[3]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chA_dB, maxErrSample?.ValueDb[0]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chB_dB, maxErrSample?.ValueDb[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chC_dB, maxErrSample?.ValueDb[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chD_dB, maxErrSample?.ValueDb[3]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chA_dB, maxErrSample.ValueDbAvg[0]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chB_dB, maxErrSample.ValueDbAvg[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chC_dB, maxErrSample.ValueDbAvg[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chD_dB, maxErrSample.ValueDbAvg[3]);
            }

            var retRate = sample.GetSample<RetRateDanSample>();

            // The retransmission-rate field likewise appears only when that sample exists, and it
            // reports the sample's normalised log value.
            if (retRate != null)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.RetRate, retRate.NormalizedDataMonitorLogsValue);
            }

            // Total BER is reported as the exponent held in the sample, not as a derived BER
            // sample value.
            yield return new DataMonitorField(DataMonitorFieldNames.TotalBER, sample.ExponentOfBER);
        }
    }
}
