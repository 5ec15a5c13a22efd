/*
 * Drives local A-PHY detection as a four-state machine. Start from NO DEVICE runs a detection, and
 * Start from APHY DETECTED runs a confirming detection with retries. A Yes trigger leads to APHY
 * DETECTED and a No trigger to NO DEVICE. The detecting states build the VA7044 chip from the
 * device tree and then fill it with register and state reads made through the host application.
 */
using System.Collections.Generic;

using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Discovering.APhy;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Regs;

namespace Privito.Discovering
{
    public class APhyLocalDetectorFsm : LocalDetectorFsm
    {
        public APhyLocalDetectorFsm(LocalDetector detector) : base(detector)
        {
            var noDevice = new LocalDetectedState(detector)
            {
                Name = "NO DEVICE"
            };

            var aphy = new LocalDetectedState(detector)
            {
                Name = "APHY DETECTED"
            };

            var aphyDetecting = new APhyDetectingState(detector)
            {
                Name = "APHY DETECTING"
            };

            var aphyConfirming = new APhyConfirmingState(detector)
            {
                Name = "APHY CONFIRMING"
            };

            var states = new List<IFsmState>()
            {
                noDevice,
                aphy,
                aphyDetecting,
                aphyConfirming,
            };

            // Only these six transitions exist. A trigger that is not listed for the current state
            // has no transition here.
            var transitions = new List<FsmTransition>
            {
                new FsmTransition(noDevice, LocalDetectorFsmTrigger.Start, aphyDetecting), // start APhy detection
                new FsmTransition(aphyDetecting, LocalDetectorFsmTrigger.Yes, aphy), // a chip is detected
                new FsmTransition(aphyDetecting, LocalDetectorFsmTrigger.No, noDevice), // no chip is detected
                new FsmTransition(aphy, LocalDetectorFsmTrigger.Start, aphyConfirming), // retry detection
                new FsmTransition(aphyConfirming, LocalDetectorFsmTrigger.Yes, aphy), // same APhy detected
                new FsmTransition(aphyConfirming, LocalDetectorFsmTrigger.No, noDevice), // same APhy NOT detected
            };

            Init(states, transitions);
        }

        /// <summary>
        /// Protocol None resumes in NO DEVICE and protocol A-PHY in APHY DETECTED. The strings must
        /// match the Name values given above.
        /// </summary>
        protected override void InitInitialStates(IDictionary<ProtocolType, string> states)
        {
            states.Add(ProtocolType.None, "NO DEVICE");
            states.Add(ProtocolType.APhy, "APHY DETECTED");
        }
    }

    /// <summary>
    /// Repeats the same detection but turns UseRetry on. Only the first register read uses it.
    /// </summary>
    class APhyConfirmingState : APhyDetectingState
    {
        public APhyConfirmingState(LocalDetector detector) : base(detector)
        {
        }

        public override bool UseRetry => true;
    }

    class APhyDetectingState : LocalDetectingState
    {
        public APhyDetectingState(LocalDetector detector) : base(detector)
        {
        }

        /// <summary>
        /// Never returns No itself. The result is Yes once every read has completed, and any
        /// failure leaves as an exception.
        /// </summary>
        protected override LocalDetectorFsmTrigger DetectInternal()
        {
            var api = new APhyAppApi(Detector.Port.GetTransport(ProtocolType.APhy));
            Detector.Chip = DetectChip(api);
            return LocalDetectorFsmTrigger.Yes;
        }

        private ChipInfo DetectChip(APhyAppApi api)
        {
            var regApi = new RegApi(api);
            // The chip starts from the device-tree node for the VA7044, so its ports come from
            // there. The reads that follow fill in the family, type, firmware and states.
            var chip = Detector.DeviceTree.Va7044_Node.ToChipInfo();
            chip.Address = Detector.APhyTopology.ResolveAddress(CyletraProcIdEnum.CyletraProcId_va7044App);
            chip.Family = api.ReadReg<BndCfgReg>(chip, UseRetry).ChipFamily;
            chip.Type = api.ReadReg<EfuseReg>(chip).ChipType;
            chip.Firmware = regApi.ReadAPhyFirmwareInfo(chip);
            (var hostState, var hostDeviceState, var deviceState) = api.Run<GetStatesCommand>().On(chip).Execute().States;
            chip.APhyHostState = hostState;
            chip.APhyHostDeviceState = hostDeviceState;
            chip.APhyDeviceState = deviceState;
            return chip;
        }
    }
}
