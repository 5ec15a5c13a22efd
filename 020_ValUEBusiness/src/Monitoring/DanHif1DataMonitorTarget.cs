/*
 * Gathers monitor samples from a chip through the Hif1 provider, which the base class creates only
 * when the chip's protocol supports Hif1. BeforeGetSample clears the max-error register when max
 * error is available. QueryModes reads TMDS, plus operation mode and cable length when HDBT is
 * enabled. QueryData reads HPD and 5 V status, then MSE by chip side: side A reads four registers
 * holding both MSE and max error, and side B reads four MSE-only registers. Register failures are
 * logged and give empty values instead of propagating.
 */
using System;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Hif1;
using Privito.Discovering.Regs;

namespace ValUE.Business.Monitoring
{
    public class DanHif1DataMonitorTarget : DanDataMonitorTarget
    {
        public DanHif1DataMonitorTarget(Chip chip)
            : base(chip)
        {
        }

        /// <summary>
        /// Clears the max error only on chips where SampleCalculator reports it available, so each
        /// sample's max error starts from a fresh register.
        /// </summary>
        public override void BeforeGetSample()
        {
            if (SampleCalculator.IsMaxErrorAvailable(Chip))
                ResetMaxError();
        }

  
        public override void QueryModes(DataMonitorSample sample, DataMonitorContext context)
        {

            sample.Tmds = Hif1.ReadTmds();
            if (Chip.HdbtEnabled)
            {
                sample.OperationMode = Hif1.ReadOperationMode();
                // Cable length is nullable, so a chip that reports none leaves the sample empty
                // rather than zero.
                sample.CableLength = Hif1.Read<uint?, GetCableLengthCommand>(command => command.Length);
            }
        }

        public override void QueryData(DataMonitorSample sample, DataMonitorContext context)
        {

            var hpd5V = Hif1.Read<Hpd5VStatus, GetHpd5VCommand>(command => command.Status);
            sample.HdmiHpd = hpd5V.CurrentHpd;
            sample.HdmiVoltage = hpd5V.FiveVoltsFromHdmi;

            // Sides A and B fill the MSE fields differently, and side B never sets MaxErr; a chip
            // on any other side leaves both fields untouched.
            if (Chip.Side == ChipSide.A)
            {

                var aErr = GetMseMaxErrorInfo();
                sample.Mse = aErr.Mse;
                sample.MaxErr = aErr.MaxError;
            }

            if (Chip.Side == ChipSide.B)
            {

                sample.Mse = GetMse();
            }

        }

        /// <summary>
        /// Writes 512 and then 0 to the clear register, so the register ends at zero; a failure in
        /// either write skips the rest and is only logged.
        /// </summary>
        private void ResetMaxError()
        {
            try
            {

                Hif1.Api.WriteReg<ClearMaxErrorReg>(Chip, 512u);
                Hif1.Api.WriteReg<ClearMaxErrorReg>(Chip, 0u);
            }
            catch (Exception ex)
            {
                Hif1.LogFailed("Failed to reset MaxError.", Chip, ex);
            }
        }



        /// <summary>
        /// Reads the four channel registers A to D and pairs their MSE and max-error parts into two
        /// Channels values; on a wrong side or a read failure it logs and returns an empty
        /// DanErrorInfo.
        /// </summary>
        public DanErrorInfo GetMseMaxErrorInfo()
        {
            try
            {
                if (Chip.Side == ChipSide.A)
                {
                    var errorInfo = new DanErrorInfo();
                    var MseMaxErrorA = Hif1.Api.ReadReg<MseMaxErrorAReg>(Chip);
                    var MseMaxErrorB = Hif1.Api.ReadReg<MseMaxErrorBReg>(Chip);
                    var MseMaxErrorC = Hif1.Api.ReadReg<MseMaxErrorCReg>(Chip);
                    var MseMaxErrorD = Hif1.Api.ReadReg<MseMaxErrorDReg>(Chip);
                    errorInfo.Mse = new Channels<int?>(MseMaxErrorA.Mse, MseMaxErrorB.Mse, MseMaxErrorC.Mse, MseMaxErrorD.Mse);
                    errorInfo.MaxError = new Channels<int?>(MseMaxErrorA.MaxError, MseMaxErrorB.MaxError, MseMaxErrorC.MaxError, MseMaxErrorD.MaxError);
                    return errorInfo;
                }

                throw new ArgumentException($"Incorrect chip side. Expected: {ChipSide.A} got:{Chip.Side}");
            }
            catch (Exception e)
            {
                Hif1.LogGetDataFailed(Chip, e);
            }

            return new DanErrorInfo();
        }

        /// <summary>
        /// Side-B counterpart of GetMseMaxErrorInfo that reads only MSE; the wrong side or any read
        /// error is logged and yields empty Channels.
        /// </summary>
        public Channels<int?> GetMse()
        {
            try
            {
                if (Chip.Side == ChipSide.B)
                {
                    var mseA = Hif1.Api.ReadReg<MseAReg>(Chip);
                    var mseB = Hif1.Api.ReadReg<MseBReg>(Chip);
                    var mseC = Hif1.Api.ReadReg<MseCReg>(Chip);
                    var mseD = Hif1.Api.ReadReg<MseDReg>(Chip);
                    return new Channels<int?>(mseA.Mse, mseB.Mse, mseC.Mse, mseD.Mse);
                }
                throw new ArgumentException($"Incorrect chip side. Expected: {ChipSide.B} got:{Chip.Side}");

            }
            catch (Exception e)
            {
                Hif1.LogGetDataFailed(Chip, e);
            }
            return new Channels<int?>();
        }




    }
}
