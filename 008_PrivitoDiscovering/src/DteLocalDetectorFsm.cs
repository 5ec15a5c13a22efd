/*
 * Builds the DTE detection state machine, which has no confirming state. A Start trigger from NO
 * DEVICE or from DTE DETECTED enters DTE DETECTING, which moves to DTE DETECTED on Yes and to NO
 * DEVICE on No.
 */
using System.Collections.Generic;
using Privito.Communication;

namespace Privito.Discovering
{
    public class DteLocalDetectorFsm : LocalDetectorFsm
    {
        public DteLocalDetectorFsm(LocalDetector detector) :
            base(detector)
        {
            var noDevice = new LocalDetectedState(detector) { Name = "NO DEVICE" };
            var s1 = new LocalDetectedState(detector) { Name = "DTE DETECTED" };
            var s2 = new DteDetectingState(detector) { Name = "DTE DETECTING" };

            // With no retrying state, a re-check uses the same probe settings as the first
            // detection.
            var states = new List<IFsmState> { noDevice, s1, s2 };

            var transitions = new List<FsmTransition>
            {
                new FsmTransition(noDevice, LocalDetectorFsmTrigger.Start, s2),

                new FsmTransition(s2, LocalDetectorFsmTrigger.Yes, s1),
                new FsmTransition(s2, LocalDetectorFsmTrigger.No, noDevice),

                new FsmTransition(s1, LocalDetectorFsmTrigger.Start, s2),
            };

            Init(states, transitions);
        }

        protected override void InitInitialStates(IDictionary<ProtocolType, string> states)
        {
            states.Add(ProtocolType.None, "NO DEVICE");
            // The Dbg protocol pairs with DTE DETECTED, matching the transport that
            // DteDetectingState opens.
            states.Add(ProtocolType.Dbg, "DTE DETECTED");
        }
    }
}
