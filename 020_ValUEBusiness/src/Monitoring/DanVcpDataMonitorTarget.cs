/*
 * Gathers monitor samples from a chip through VCP leaves. BeforeGetSample applies reset requests
 * that the session pops for max error and retransmission rate. QueryModes reads TMDS, PAM, link
 * status and operation mode, and it re-reads AutoLPPF only when the operation mode changes,
 * caching both values in the context. QueryData decides whether to read MSE, max error and
 * retransmission rate from the operation mode set by QueryModes, so QueryModes must run first.
 * Init must have set Session before BeforeGetSample runs.
 */
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace ValUE.Business.Monitoring
{
    public class DanVcpDataMonitorTarget : DanDataMonitorTarget
    {

        public DanVcpDataMonitorTarget(Chip chip) : base(chip)
        {
        }

        public override void BeforeGetSample()
        {

           // Because of the short-circuit, PopMaxErrReset is called only when max error is
           // available on this chip.
           if (SampleCalculator.IsMaxErrorAvailable(Chip) && Session.PopMaxErrReset())
                
                ResetMaxError();
            
            

            // Retransmission-rate resets apply only to receive chips.
            if (Chip.IsRx && Session.PopRetRateReset())
             
                ResetRetRate();
        }


        public override void QueryModes(DataMonitorSample sample, DataMonitorContext context)
        {

            sample.Tmds = Vcp.Read<double?, TmdsLeaf>(x => x.Tmds);
            // PAM is read from whichever side of the link is the transmitter: the chip itself if
            // it is TX, otherwise its partner. With no partner or with fiber enabled, PAM is Off.
            sample.PAM = Chip.HdbtPartner != null && !Chip.FiberEnabled ? Vcp.ReadPam(Chip.IsTx ? Chip : Chip.HdbtPartner) : PamMode.Off;
            sample.LinkStatus = Vcp.ReadLinkStatus();

            if (Chip.HdbtEnabled)
            {
                sample.OperationMode = Vcp.ReadOperationModeDanSpecialCase(context.PrevOperationMode);

                // If the context's previous mode is Idle and the new read gives Active, the
                // AutoLPPF leaf is read and both values are cached; later samples that stay Active
                // reuse the cached AutoLPPF without a read.
                if (sample.OperationMode != context.PrevOperationMode)
                {
                    sample.AutoLppfMode = Vcp.Read<AutoLPPFMode, AutoLppfLeaf>(leaf => leaf.AutoLPPFMode);
                    context.PrevOperationMode = sample.OperationMode;
                    context.PrevAutoLppfMode = sample.AutoLppfMode;
                }
                else
                {
                    sample.AutoLppfMode = context.PrevAutoLppfMode;
                }

                sample.CableLength = Chip.HdbtPartner == null ? null : Vcp.ReadCableLength();
            }

        }


        public override void QueryData(DataMonitorSample sample, DataMonitorContext context)
        {

            sample.HdmiHpd = Vcp.Read<byte?, HpdLeaf>(leaf => leaf.Hpd);
            sample.HdmiVoltage = Vcp.Read<byte?, VoltageLeaf>(leaf => leaf.Voltage);
            // A receive chip fails the IsTx test here and gets empty MSE, which the RX branch
            // below then replaces.
            sample.Mse = Vcp.ReadIf<Channels<int?>, MseLeaf>(Chip.IsTx && sample.OperationMode.IsActive(), leaf => leaf.Mse.Convert(x => (int?)x), new Channels<int?>());
            sample.MaxErr = Vcp.ReadIf<Channels<int?>, MaxErrLeaf>(SampleCalculator.IsMaxErrorAvailable(Chip) && sample.OperationMode.IsActive(), leaf => leaf.MaxErr, new Channels<int?>());

            if (Chip.IsRx)
            {
                sample.Mse = sample.OperationMode.IsActive() && !Chip.FiberEnabled ? Vcp.Read<Channels<int?>, MseLeaf>(leaf => leaf.Mse.Convert(x => (int?)x), new Channels<int?>()) : new Channels<int?>();
                // With fiber, the fiber leaf is read whatever the operation mode; without fiber,
                // the copper leaf is read only while the mode is active.
                sample.RetRate = Chip.FiberEnabled ? Vcp.Read<int?, RetRateFiberLeaf>(leaf => leaf.RetRate) : Vcp.ReadIf<int?, RetRateLeaf>(sample.OperationMode.IsActive(), leaf => leaf.RetRate);
            }

            sample.ExponentOfBER = ReadBerStatus();
        }

        /// <summary>
        /// Writes a one-byte payload of 1 to the ClearPerformanceData leaf; ResetRetRate writes 2
        /// to the same leaf.
        /// </summary>
        private void ResetMaxError()
        {
            try
            {
                var data = new byte[] { 1 };
                var leaf = new Leaf(LeafAddresses.ClearPerformanceData) { Data = data };
                Vcp.Api.Set(Chip, leaf);
            }
            catch (System.Exception ex)
            {
                Vcp.LogSetLeafFailed(Chip, ex);
            }
        }

        private void ResetRetRate()
        {
            try
            {
                var data = new byte[] { 2 };
                var leaf = new Leaf(LeafAddresses.ClearPerformanceData) { Data = data };
                Vcp.Api.Set(Chip, leaf);
            }
            catch (System.Exception ex)
            {
                Vcp.LogSetLeafFailed(Chip, ex);
            }
        }

        /// <summary>
        /// Firmware below FW_7_1_15 gives null without touching the leaf.
        /// </summary>
        private uint? ReadBerStatus()
        {
            return Chip.Firmware.Version >= FirmwareVersion.FW_7_1_15 ?
                Vcp.Read<uint?, BerVsLeaf>(x => (uint?)x.Status.Total) : null;
        }
       
    }
}
