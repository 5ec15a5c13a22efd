/*
 * Builds the ACMP detection state machine. From NO DEVICE a Start trigger runs the non-retrying
 * ACMP DETECTING probe, and from ACMP DETECTED a Start trigger runs the retrying ACMP CONFIRMING
 * probe. Either probe moves to ACMP DETECTED on Yes and back to NO DEVICE on No.
 */
using System.Collections.Generic;
using Privito.Communication;

namespace Privito.Discovering
{
    public class AcmpLocalDetectorFsm : LocalDetectorFsm
    {
        public AcmpLocalDetectorFsm(LocalDetector detector) :
            base(detector)
        {
            var noDevice = new LocalDetectedState(detector) { Name = "NO DEVICE" };
            var s1 = new LocalDetectedState(detector) { Name = "ACMP DETECTED" };
            var s2 = new AcmpDetectingState(detector) { Name = "ACMP DETECTING" };
            var s3 = new AcmpConfirmingState(detector) { Name = "ACMP CONFIRMING" };

            // noDevice comes first because Fsm.Init makes the first state the initial one.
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
            // These strings repeat the Name values set in the constructor: None pairs with NO
            // DEVICE and Acmp with ACMP DETECTED.
            states.Add(ProtocolType.None, "NO DEVICE");
            states.Add(ProtocolType.Acmp, "ACMP DETECTED");
        }
    }
}
