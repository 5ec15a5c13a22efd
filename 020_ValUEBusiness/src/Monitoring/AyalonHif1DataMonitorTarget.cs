/*
 * Samples an Ayalon chip for the data monitor through the HIF1 register interface. BeforeGetSample
 * performs the resets the session asks for, and QueryModes and QueryData fill a DataMonitorSample
 * from registers and commands. Each register helper catches, logs and absorbs its own failure, and
 * leaves its fields null or as empty channel sets, so one failed read does not stop the rest.
 * Reset sequences and MAE/max-error register layout depend on Chip.Side.
 */
using System;
using Privito.Abstractions;
using Privito.Discovering;
using Privito.Discovering.Hif1;
using Privito.Discovering.Regs;

namespace ValUE.Business.Monitoring
{
    public class AyalonHif1DataMonitorTarget : AyalonDataMonitorTarget
    {
        public AyalonHif1DataMonitorTarget(Chip chip) : base(chip) { }

        public override void BeforeGetSample()
        {
            // The two checks are independent: each reset runs only when its session Pop call
            // returns true, so both can run in one call.
            if (Session.PopMaxErrReset())
            {
                ResetMaxError();
            }

            if (Session.PopRetRateReset())
            {
                ResetRetRate();
            }
        }

        public override void QueryModes(DataMonitorSample sample, DataMonitorContext context)
        {
            // Operation mode is read first because TMDS speed and the cable-length condition both
            // depend on it. Automatic is passed as the read's default.
            sample.OperationMode = Hif1.Read<OperationMode, GetOperationModeCommand>(x => x.Mode, OperationMode.Automatic);
            sample.Tmds = Hif1.ReadTmds(sample.OperationMode);
            // Cable length is read only in LLPPF mode. In any other mode the condition is false
            // and the read is skipped.
            sample.CableLength = Hif1.ReadIf<uint?, GetCableLengthCommand>(sample.OperationMode == OperationMode.LLPPF, x => x.Length);
            sample.ResetCount = ReadResetCount();
        }

        public override void QueryData(DataMonitorSample sample, DataMonitorContext context)
        {
            var hpdVoltage = ReadHpdVoltage();

            // A failed HPD read gives null, which sets all four HPD and voltage fields to null
            // together.
            sample.HdmiHpd = hpdVoltage?.HdmiHpd;
            sample.HdbtHpd = hpdVoltage?.HdbtHpd;
            sample.HdbtVoltage = hpdVoltage?.HdbtVoltage;
            sample.HdmiVoltage = hpdVoltage?.HdmiVoltage;

            var errInfo = ReadMaeMaxError();
            // A null channel set from a failed read becomes an empty Channels instance rather than
            // null.
            sample.Mae = errInfo.Mae ?? new Channels<int?>();
            sample.MaxErr = errInfo.MaxError ?? new Channels<int?>();

            var ber = Hif1.Read<BerStatus?, GetBerCommand>(x => x.Ber);
            // Both BER parts are cast to int?. A null status gives null for both.
            sample.TotalBER = (int?)(ber?.Total);
            sample.VideoBER = (int?)(ber?.Video);
        }

        private void ResetMaxError()
        {
            try
            {
                // Side A writes 0 once to each reset register. Side B writes 3 and then 0 to
                // ResetMaxError0 before zeroing ResetMaxError1. Any other side writes nothing.
                if (Chip.Side == ChipSide.A)
                {
                    Hif1.Api.WriteReg<ResetMaxError0>(Chip, 0U);
                    Hif1.Api.WriteReg<ResetMaxError1>(Chip, 0U);
                }
                else if (Chip.Side == ChipSide.B)
                {
                    Hif1.Api.WriteReg<ResetMaxError0>(Chip, 3U);
                    Hif1.Api.WriteReg<ResetMaxError0>(Chip, 0U);
                    Hif1.Api.WriteReg<ResetMaxError1>(Chip, 0U);
                }
            }
            catch (Exception ex)
            {
                // Write failures are logged and swallowed so that sampling continues.
                Hif1.LogFailed("Failed to reset MaxError.", Chip, ex);
            }
        }

        private void ResetRetRate()
        {
            try
            {
                Hif1.Api.WriteReg<ResetRetRateReg>(Chip, 0);
            }
            catch (Exception ex)
            {
                Hif1.LogFailed("Failed to reset RetRate.", Chip, ex);
            }
        }

        private uint? ReadResetCount()
        {
            try
            {
                return Hif1.Api.ReadReg<ResetCountReg>(Chip).ResetCount;
            }
            catch (Exception ex)
            {
                Hif1.LogGetDataFailed(Chip, ex);
                return null;
            }
        }

        private HpdStatus? ReadHpdVoltage()
        {
            try
            {
                return Hif1.Api.ReadReg<HpdReg>(Chip).Hpd;
            }
            catch (Exception ex)
            {
                Hif1.LogGetDataFailed(Chip, ex);
                return null;
            }
        }

        private ErrorInfo ReadMaeMaxError()
        {
            ErrorInfo errInfo = new ErrorInfo();
            try
            {
                // Side A keeps MAE and max error in paired registers (channels A/B and C/D). Side
                // B has one register per channel holding both values. Either way, channels are
                // assembled in A, B, C, D order.
                if (Chip.Side == ChipSide.A)
                {
                    var mae_ab = Hif1.Api.ReadReg<MaeABReg>(Chip);
                    var mae_cd = Hif1.Api.ReadReg<MaeCDReg>(Chip);
                    var max_err_ab = Hif1.Api.ReadReg<MaxErrorABReg>(Chip);
                    var max_err_cd = Hif1.Api.ReadReg<MaxErrorCDReg>(Chip);

                    errInfo.Mae = new Channels<int?>(mae_ab.ChannelA, mae_ab.ChannelB, mae_cd.ChannelC, mae_cd.ChannelD);
                    errInfo.MaxError = new Channels<int?>(max_err_ab.ChannelA, max_err_ab.ChannelB, max_err_cd.ChannelC, max_err_cd.ChannelD);
                }
                else if (Chip.Side == ChipSide.B)
                {
                    var mae_a = Hif1.Api.ReadReg<MaeMaxErrorAReg>(Chip);
                    var mae_b = Hif1.Api.ReadReg<MaeMaxErrorBReg>(Chip);
                    var mae_c = Hif1.Api.ReadReg<MaeMaxErrorCReg>(Chip);
                    var mae_d = Hif1.Api.ReadReg<MaeMaxErrorDReg>(Chip);

                    errInfo.Mae = new Channels<int?>(mae_a.Mae, mae_b.Mae, mae_c.Mae, mae_d.Mae);
                    errInfo.MaxError = new Channels<int?>(mae_a.MaxError, mae_b.MaxError, mae_c.MaxError, mae_d.MaxError);
                }
                else
                {
                    // An unknown side is thrown and caught below, so it is only logged.
                    throw new ArgumentException("Incorrect Chip Side");
                }
            }
            catch (Exception ex)
            {
                // All four registers are read before either field is assigned. A failure therefore
                // leaves both fields as ErrorInfo was constructed, and QueryData replaces any null
                // with empty Channels.
                Hif1.LogGetDataFailed(Chip, ex);
            }

            return errInfo;
        }
    }
}
