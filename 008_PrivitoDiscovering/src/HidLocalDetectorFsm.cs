/*
 * Builds the detection state machine for HID ports, which probes only for a VCP device over HID.
 * Start leads from NO DEVICE to a detecting step and from VCP DETECTED to a confirming step. Yes
 * settles on VCP DETECTED and No drops back to NO DEVICE.
 */
using System.Collections.Generic;
using Privito.Communication;

namespace Privito.Discovering
{
    public class HidLocalDetectorFsm : LocalDetectorFsm
    {
        public HidLocalDetectorFsm(LocalDetector detector) : base(detector)
        {
            var stateNoDevice = new LocalDetectedState(detector) { Name = "NO DEVICE" };
            var stateVcpDetected = new LocalDetectedState(detector) { Name = "VCP DETECTED" };
            var stateVcpDetecting = new VcpHidDetectingState(detector) { Name = "VCP DETECTING" };
            // Unlike the detecting state, the confirming state overrides UseRetry to true.
            var stateVcpConfirming = new VcpHidConfirmingState(detector) { Name = "VCP CONFIRMING" };

            var states = new List<IFsmState>
            {
                stateNoDevice,
                stateVcpDetected,
                stateVcpDetecting,
                stateVcpConfirming
            };

            var transitions = new List<FsmTransition>()
            {
                new FsmTransition(stateNoDevice, LocalDetectorFsmTrigger.Start, stateVcpDetecting),
                new FsmTransition(stateVcpDetecting, LocalDetectorFsmTrigger.Yes, stateVcpDetected),
                new FsmTransition(stateVcpDetecting, LocalDetectorFsmTrigger.No, stateNoDevice),
                new FsmTransition(stateVcpDetected, LocalDetectorFsmTrigger.Start, stateVcpConfirming),
                new FsmTransition(stateVcpConfirming, LocalDetectorFsmTrigger.Yes, stateVcpDetected),
                new FsmTransition(stateVcpConfirming, LocalDetectorFsmTrigger.No, stateNoDevice)
            };

            Init(states, transitions);
        }

        /// <summary>
        /// Runs from the base constructor before this constructor body builds the states, so at
        /// that point it can only record names.
        /// </summary>
        protected override void InitInitialStates(IDictionary<ProtocolType, string> states)
        {
            // These names must equal the Name values set in the constructor, because states are
            // looked up by exact name and a missing one throws.
            states.Add(ProtocolType.NONE, "NO DEVICE");
            states.Add(ProtocolType.VCPHID, "VCP DETECTED");
        }
    }
}
