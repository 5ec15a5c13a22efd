/*
 * Builds the detection state machine for UART ports, which has four probes: VCP.RIF, DBG, Ayalon
 * and VCP.DBG. A fresh search starts with VCP.RIF and falls back to DBG. The DBG probe can answer
 * plain Yes, or YesAyalon or YesDan to move on to the Ayalon or VCP.DBG probe. A failed VCP.RIF
 * confirm goes to DBG detection, while failed DBG, Ayalon and VCP.DBG confirms restart the search
 * at VCP.RIF. InitInitialStates maps five protocols onto the five resting states.
 */
using System.Collections.Generic;
using Privito.Communication;

namespace Privito.Discovering
{
    public class UartLocalDetectorFsm : LocalDetectorFsm
    {
        public UartLocalDetectorFsm(LocalDetector detector) : base(detector)
        {
            var states = new List<IFsmState>();
            // This local helper names each state and registers it in one step, so every state
            // created here reaches the list passed to Init.
            LocalDetectorState AddState(string name, LocalDetectorState state)
            {
                state.Name = name;
                states.Add(state);
                return state;
            }

            // These resting states, built as LocalDetectedState, are the ones InitInitialStates
            // names.
            var stateNoDevice = AddState("NO DEVICE", new LocalDetectedState(detector));
            var stateDbgDetected = AddState("DBG DETECTED", new LocalDetectedState(detector));
            var stateAyalonDetected = AddState("AYALON DETECTED", new LocalDetectedState(detector));
            var stateVcpDbgDetected = AddState("VCP.DBG DETECTED", new LocalDetectedState(detector));
            var stateVcpRifDetected = AddState("VCP.RIF DETECTED", new LocalDetectedState(detector));

            // Each probe has a separate detecting state and confirming state, because their
            // transitions differ.
            var stateDbgDetecting = AddState("DBG DETECTING", new DbgDetectingState(detector));
            var stateDbgConfirming = AddState("DBG CONFIRMING", new DbgConfirmingState(detector));

            var stateAyalonDetecting = AddState("AYALON DETECTING", new AyalonDbgDetectingState(detector));
            var stateAyalonConfirming = AddState("AYALON CONFIRMING", new AyalonDbgConfirmingState(detector));

            var stateVcpDbgDetecting = AddState("VCP.DBG DETECTING", new VcpDbgDetectingState(detector));
            var stateVcpDbgConfirming = AddState("VCP.DBG CONFIRMING", new VcpDbgConfirmingState(detector));

            var stateVcpRifDetecting = AddState("VCP.RIF DETECTING", new VcpRifDetectingState(detector));
            var stateVcpRifConfirming = AddState("VCP.RIF CONFIRMING", new VcpRifConfirmingState(detector));

            // Example from NO DEVICE: Start gives VCP.RIF DETECTING, then No gives DBG DETECTING,
            // YesAyalon gives AYALON DETECTING, and Yes ends at AYALON DETECTED, which maps to
            // AYALON. If the Ayalon or VCP.DBG probe answers No, the machine still lands on DBG
            // DETECTED, because the DBG probe had already answered.
            var transitions = new List<FsmTransition>()
            {
                // NO DEVICE -> VCP.RIF DETECTING
                new FsmTransition(stateNoDevice, LocalDetectorFsmTrigger.Start, stateVcpRifDetecting),

                // VCP.RIF DETECTING -> VCP.RIF DETECTED
                new FsmTransition(stateVcpRifDetecting, LocalDetectorFsmTrigger.Yes, stateVcpRifDetected),

                // VCP.RIF DETECTING -> DBG DETECTING
                new FsmTransition(stateVcpRifDetecting, LocalDetectorFsmTrigger.No, stateDbgDetecting),

                // VCP.RIF DETECTED -> VCP.RIF CONFIRMING
                new FsmTransition(stateVcpRifDetected, LocalDetectorFsmTrigger.Start, stateVcpRifConfirming),

                // VCP.RIF CONFIRMING -> VCP.RIF DETECTED
                new FsmTransition(stateVcpRifConfirming, LocalDetectorFsmTrigger.Yes, stateVcpRifDetected),

                // VCP.RIF CONFIRMING -> DBG DETECTING
                new FsmTransition(stateVcpRifConfirming, LocalDetectorFsmTrigger.No, stateDbgDetecting),


                // DBG DETECTING -> DBG DETECTED
                new FsmTransition(stateDbgDetecting, LocalDetectorFsmTrigger.Yes, stateDbgDetected),

                // DBG DETECTING -> AYALON DETECTING
                new FsmTransition(stateDbgDetecting, LocalDetectorFsmTrigger.YesAyalon, stateAyalonDetecting),

                // DBG DETECTING -> VCP.DBG DETECTING
                new FsmTransition(stateDbgDetecting, LocalDetectorFsmTrigger.YesDan, stateVcpDbgDetecting),

                // DBG DETECTING -> NO DEVICE
                new FsmTransition(stateDbgDetecting, LocalDetectorFsmTrigger.No, stateNoDevice),


                // VCP.DBG DETECTING -> VCP.DBG DETECTED
                new FsmTransition(stateVcpDbgDetecting, LocalDetectorFsmTrigger.Yes, stateVcpDbgDetected),

                // VCP.DBG DETECTING -> DBG DETECTED
                new FsmTransition(stateVcpDbgDetecting, LocalDetectorFsmTrigger.No, stateDbgDetected),


                // DBG DETECTED -> DBG CONFIRMING
                new FsmTransition(stateDbgDetected, LocalDetectorFsmTrigger.Start, stateDbgConfirming),

                // DBG CONFIRMING -> DBG DETECTED
                new FsmTransition(stateDbgConfirming, LocalDetectorFsmTrigger.Yes, stateDbgDetected),

                // DBG CONFIRMING -> AYALON DETECTING
                new FsmTransition(stateDbgConfirming, LocalDetectorFsmTrigger.YesAyalon, stateAyalonDetecting),

                // DBG CONFIRMING -> VCP.DBG DETECTING
                new FsmTransition(stateDbgConfirming, LocalDetectorFsmTrigger.YesDan, stateVcpDbgDetecting),

                // DBG CONFIRMING -> VCP.RIF DETECTING
                new FsmTransition(stateDbgConfirming, LocalDetectorFsmTrigger.No, stateVcpRifDetecting),


                // AYALON DETECTING -> AYALON DETECTED
                new FsmTransition(stateAyalonDetecting, LocalDetectorFsmTrigger.Yes, stateAyalonDetected),

                // AYALON DETECTING -> DBG DETECTED
                new FsmTransition(stateAyalonDetecting, LocalDetectorFsmTrigger.No, stateDbgDetected),


                // AYALON DETECTED -> AYALON CONFIRMING
                new FsmTransition(stateAyalonDetected, LocalDetectorFsmTrigger.Start, stateAyalonConfirming),

                // AYALON CONFIRMING -> AYALON DETECTED
                new FsmTransition(stateAyalonConfirming, LocalDetectorFsmTrigger.Yes, stateAyalonDetected),

                // AYALON CONFIRMING -> VCP.RIF DETECTING
                new FsmTransition(stateAyalonConfirming, LocalDetectorFsmTrigger.No, stateVcpRifDetecting),


                // VCP.DBG DETECTED -> VCP.DBG CONFIRMING
                new FsmTransition(stateVcpDbgDetected, LocalDetectorFsmTrigger.Start, stateVcpDbgConfirming),

                // VCP.DBG CONFIRMING -> VCP.DBG DETECTED
                new FsmTransition(stateVcpDbgConfirming, LocalDetectorFsmTrigger.Yes, stateVcpDbgDetected),

                // VCP.DBG CONFIRMING -> VCP.RIF DETECTING
                new FsmTransition(stateVcpDbgConfirming, LocalDetectorFsmTrigger.No, stateVcpRifDetecting),
            };

            // A failed DBG confirm goes to VCP.RIF DETECTING, whose No leads back to DBG
            // DETECTING. NO DEVICE is therefore reached only after the DBG probe fails as well.
            Init(states, transitions);
        }

        /// <summary>
        /// VCPUART maps to VCP.RIF DETECTED, matching the protocol the VCP.RIF states use.
        /// </summary>
        protected override void InitInitialStates(IDictionary<ProtocolType, string> states)
        {
            states.Add(ProtocolType.NONE, "NO DEVICE");
            states.Add(ProtocolType.DBG, "DBG DETECTED");
            states.Add(ProtocolType.AYALON, "AYALON DETECTED");
            states.Add(ProtocolType.VCPDBG, "VCP.DBG DETECTED");
            states.Add(ProtocolType.VCPUART, "VCP.RIF DETECTED");
        }
    }
}
