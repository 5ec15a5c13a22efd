/*
 * Builds the VCP-over-Ethernet detection state machine. A Start trigger from NO DEVICE runs VCP
 * DETECTING, and a Start trigger from VCP DETECTED runs VCP CONFIRMING. Both move to VCP DETECTED
 * on Yes and to NO DEVICE on No.
 */
using System.Collections.Generic;
using Privito.Communication;

namespace Privito.Discovering
{
    public class EthernetLocalDetectorFsm : LocalDetectorFsm
    {
        public EthernetLocalDetectorFsm(LocalDetector detector) :
            base(detector)
        {
            var noDevice = new LocalDetectedState(detector) { Name = "NO DEVICE" };
            var s1 = new LocalDetectedState(detector) { Name = "VCP DETECTED" };
            var s2 = new VcpEthernetDetectingState(detector) { Name = "VCP DETECTING" };
            var s3 = new VcpEthernetConfirmingState(detector) { Name = "VCP CONFIRMING" };
            
            // noDevice leads the list so that Fsm.Init makes it the initial state.
            var states = new List<IFsmState> { noDevice, s1, s2, s3 };

            var transitions = new List<FsmTransition>
            {
                new FsmTransition(noDevice, LocalDetectorFsmTrigger.Start, s2),

                new FsmTransition(s2, LocalDetectorFsmTrigger.Yes, s1),
                new FsmTransition(s2, LocalDetectorFsmTrigger.No, noDevice),

                new FsmTransition(s1, LocalDetectorFsmTrigger.Start, s3),
                new FsmTransition(s3, LocalDetectorFsmTrigger.Yes, s1),
                new FsmTransition(s3, LocalDetectorFsmTrigger.No, noDevice),
            };

            Init(states, transitions);
        }

        protected override void InitInitialStates(IDictionary<ProtocolType, string> states)
        {
            states.Add(ProtocolType.None, "NO DEVICE");
            // These strings repeat the Name values set above; Vcp pairs with VCP DETECTED.
            states.Add(ProtocolType.Vcp, "VCP DETECTED");
        }
    }
}
