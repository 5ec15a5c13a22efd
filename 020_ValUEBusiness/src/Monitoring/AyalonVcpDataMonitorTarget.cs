/*
 * Samples an Ayalon chip for the data monitor through the VCP API, addressing every register read
 * and write by the chip together with its HDBT partner. BeforeGetSample runs the max-error and
 * retransmission-rate resets the session requests. QueryModes reads operation mode, TMDS speed,
 * cable length and reset count, and QueryData reads HPD and voltage, per-channel MAE and max
 * error, and BER. Each register helper catches and logs its own failure, then returns null or an
 * empty ErrorInfo so the other fields are still filled. Register choice and reset sequences depend
 * on Chip.Side.
 */
using System;
using Privito.Abstractions;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Discovering.Regs;

namespace ValUE.Business.Monitoring
{
    public class AyalonVcpDataMonitorTarget : AyalonDataMonitorTarget
    {
        public AyalonVcpDataMonitorTarget(Chip chip) : base(chip) { }

        public override void BeforeGetSample()
        {
            // The two reset checks are independent: each fires only when the matching session Pop
            // call returns true.
            if (Session.PopMaxErrReset())
            {
                ClearMaxError();
            }

            if (Session.PopRetRateReset())
            {
                RetRateReset();
            }
        }

        public override void QueryModes(DataMonitorSample sample, DataMonitorContext context)
        {
            // Operation mode is read first because ReadTmds needs it to decode the TMDS speed
            // register. Cable length here is read whatever the mode.
            sample.OperationMode = Vcp.ReadOperationMode();
            sample.Tmds = ReadTmds(sample.OperationMode);
            sample.CableLength = Vcp.ReadCableLength();
            sample.ResetCount = ReadResetCount();
        }

        public override void QueryData(DataMonitorSample sample, DataMonitorContext context)
        {
            // A failed HPD read yields null, which sets all four HPD and voltage fields to null.
            var hpdVoltage = ReadHpdVoltage();

            sample.HdmiHpd = hpdVoltage?.HdmiHpd;
            sample.HdbtHpd = hpdVoltage?.HdbtHpd;
            sample.HdbtVoltage = hpdVoltage?.HdbtVoltage;
            sample.HdmiVoltage = hpdVoltage?.HdmiVoltage;

            var errInfo = ReadErrorInfo();
            // A null channel set, such as the one from an empty ErrorInfo after a failure, becomes
            // an empty Channels instance.
            sample.Mae = errInfo.Mae ?? new Channels<int?>();
            sample.MaxErr = errInfo.MaxError ?? new Channels<int?>();

            // BER comes from the BerVsLeaf leaf. Its Total and Video parts are cast to int?, and
            // both are null when the status is null.
            var ber = Vcp.Read<BerStatus?, BerVsLeaf>(x => x.Status);
            sample.TotalBER = (int?)(ber?.Total);
            sample.VideoBER = (int?)(ber?.Video);
        }

        private void ClearMaxError()
        {
            try
            {
                // Side A zeroes ResetMaxError0 and ResetMaxError1. Side B writes 3 and then 0 to
                // ResetMaxError0 before zeroing ResetMaxError1. Any other side writes nothing and
                // logs nothing.
                if (Chip.Side == ChipSide.A)
                {
                    Vcp.Api.WriteAyalonRegister2<ResetMaxError0>(Chip, Chip.HdbtPartner, 0U);
                    Vcp.Api.WriteAyalonRegister2<ResetMaxError1>(Chip, Chip.HdbtPartner, 0U);
                }
                else if (Chip.Side == ChipSide.B)
                {
                    Vcp.Api.WriteAyalonRegister2<ResetMaxError0>(Chip, Chip.HdbtPartner, 3U);
                    Vcp.Api.WriteAyalonRegister2<ResetMaxError0>(Chip, Chip.HdbtPartner, 0U);
                    Vcp.Api.WriteAyalonRegister2<ResetMaxError1>(Chip, Chip.HdbtPartner, 0U);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so that sampling goes on.
                Vcp.LogFailed("Failed to reset MaxError.", Chip, ex);
            }
        }

        private void RetRateReset()
        {
            try
            {
                // A single zero write to the partner-addressed ResetRetRateReg performs the
                // retransmission-rate reset.
                Vcp.Api.WriteAyalonRegister2<ResetRetRateReg>(Chip, Chip.HdbtPartner, 0U);
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to reset RetRate.", Chip, ex);
            }
        }

        private double? ReadTmds(OperationMode mode)
        {
            try
            {
                var tmds = Vcp.Api.ReadAyalonRegister<TmdsSpeedReg>(Chip, Chip.HdbtPartner);
                // The speed is decoded from the register using both chip side and operation mode,
                // then converted to double. A failure in the read or the decode is logged and
                // yields null.
                return (double)tmds.GetAyalonTmdsSpeed(Chip.Side, mode);
            }
            catch (Exception ex)
            {
                Vcp.LogGetLeafFailed(Chip, ex);
                return null;
            }
        }

        private uint? ReadResetCount()
        {
            try
            {
                return Vcp.Api.ReadAyalonRegister<ResetCountReg>(Chip, Chip.HdbtPartner).ResetCount;
            }
            catch (Exception ex)
            {
                Vcp.LogGetLeafFailed(Chip, ex);
                return null;
            }
        }

        private HpdStatus? ReadHpdVoltage()
        {
            try
            {
                return Vcp.Api.ReadAyalonRegister<HpdReg>(Chip, Chip.HdbtPartner).Hpd;
            }
            catch (Exception ex)
            {
                Vcp.LogGetLeafFailed(Chip, ex);
                return null;
            }
        }

        private ErrorInfo ReadErrorInfo()
        {
            try
            {
                ErrorInfo errInfo = new ErrorInfo();

                // Side A reads MAE and max error from paired AB and CD registers. Side B reads one
                // register per channel carrying both values. Channels are assembled in A, B, C, D
                // order.
                if (Chip.Side == ChipSide.A)
                {
                    var mae_ab = Vcp.Api.ReadAyalonRegister<MaeABReg>(Chip, Chip.HdbtPartner);
                    var mae_cd = Vcp.Api.ReadAyalonRegister<MaeCDReg>(Chip, Chip.HdbtPartner);
                    var maxErr_ab = Vcp.Api.ReadAyalonRegister<MaxErrorABReg>(Chip, Chip.HdbtPartner);
                    var maxErr_cb = Vcp.Api.ReadAyalonRegister<MaxErrorCDReg>(Chip, Chip.HdbtPartner);

                    errInfo.Mae = new Channels<int?>(mae_ab.ChannelA, mae_ab.ChannelB, mae_cd.ChannelC, mae_cd.ChannelD);
                    errInfo.MaxError = new Channels<int?>(maxErr_ab.ChannelA, maxErr_ab.ChannelB, maxErr_cb.ChannelC, maxErr_cb.ChannelD);
                }
                else if (Chip.Side == ChipSide.B)
                {
                    var mae_a = Vcp.Api.ReadAyalonRegister<MaeMaxErrorAReg>(Chip, Chip.HdbtPartner);
                    var mae_b = Vcp.Api.ReadAyalonRegister<MaeMaxErrorBReg>(Chip, Chip.HdbtPartner);
                    var mae_c = Vcp.Api.ReadAyalonRegister<MaeMaxErrorCReg>(Chip, Chip.HdbtPartner);
                    var mae_d = Vcp.Api.ReadAyalonRegister<MaeMaxErrorDReg>(Chip, Chip.HdbtPartner);

                    errInfo.Mae = new Channels<int?>(mae_a.Mae, mae_b.Mae, mae_c.Mae, mae_d.Mae);
                    errInfo.MaxError = new Channels<int?>(mae_a.MaxError, mae_b.MaxError, mae_c.MaxError, mae_d.MaxError);
                }
                else
                {
                    // An unknown side throws into the catch below and so yields an empty
                    // ErrorInfo.
                    throw new ArgumentException("Incorrect Chip Side");
                }

                return errInfo;
            }
            catch (Exception ex)
            {
                Vcp.LogGetDataFailed(Chip, ex);
            }

            // This line is reached only after a logged failure. A fresh ErrorInfo is returned
            // instead of the one begun inside the try.
            return new ErrorInfo();
        }

    }
}
