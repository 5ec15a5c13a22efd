/*
 * Builds the detection state machine for I2C ports, which tries an Ayalon device first and a VCP
 * device second. From NO DEVICE the machine probes Ayalon, falls back to VCP on No, and reaches NO
 * DEVICE only when VCP fails too. Each resting state rechecks itself on Start. A failed Ayalon
 * confirm moves on to VCP detection, while a failed VCP confirm retries Ayalon once through a
 * second Ayalon detecting state. InitInitialStates maps NONE, AYALONI2C and VCPI2C to the three
 * resting states.
 */
using System.Collections.Generic;
using Privito.Communication;

namespace Privito.Discovering
{
    public class I2cLocalDetectorFsm : LocalDetectorFsm
    {
        public I2cLocalDetectorFsm(LocalDetector detector) : base(detector)
        {
            var stateNoDevice = new LocalDetectedState(detector){ Name = "NO DEVICE"};
            var stateAyalonDetected = new LocalDetectedState(detector){ Name = "AYALON DETECTED"};
            var stateVcpDetected = new LocalDetectedState(detector){ Name = "VCP DETECTED"};

            var stateAyalonDetecting = new AyalonI2cDetectingState(detector){ Name = "AYALON DETECTING 1"};
            // A second instance of the same class is needed because its No leads to NO DEVICE
            // instead of VCP DETECTING. A failed VCP confirm therefore ends after one Ayalon retry
            // and does not probe VCP again.
            var stateAyalonDetecting2 = new AyalonI2cDetectingState(detector){ Name = "AYALON DETECTING 2"};
            var stateAyalonConfirming = new AyalonI2cConfirmingState(detector){ Name = "AYALON CONFIRMING"};

            var stateVcpDetecting = new VcpI2cDetectingState(detector){ Name = "VCP DETECTING"};
            var stateVcpConfirming = new VcpI2cConfirmingState(detector){ Name = "VCP CONFIRMING"};

            var states = new List<IFsmState>
            {
                stateNoDevice,
                stateAyalonDetected,
                stateVcpDetected,

                stateAyalonDetecting,
                stateAyalonDetecting2,
                stateAyalonConfirming,

                stateVcpDetecting,
                stateVcpConfirming
            };

            // For example, with VCPI2C active the machine starts at VCP DETECTED. Start gives VCP
            // CONFIRMING (#11), and on No it goes to AYALON DETECTING 2 (#13), ending at AYALON
            // DETECTED on Yes (#7) or NO DEVICE on No (#8).
            var transitions = new List<FsmTransition>()
            {
                // NO DEVICE -> AYALON DETECTING
                new FsmTransition(stateNoDevice, LocalDetectorFsmTrigger.Start, stateAyalonDetecting), //#1

                // AYALON DETECTING -> AYALON DETECTED
                new FsmTransition(stateAyalonDetecting, LocalDetectorFsmTrigger.Yes, stateAyalonDetected), //#2

                // AYALON DETECTING -> VCP DETECTING
                new FsmTransition(stateAyalonDetecting, LocalDetectorFsmTrigger.No, stateVcpDetecting), //#3

                // AYALON DETECTED -> AYALON CONFIRMING
                new FsmTransition(stateAyalonDetected, LocalDetectorFsmTrigger.Start, stateAyalonConfirming), //#4

                // AYALON CONFIRMING -> AYALON DETECTED
                new FsmTransition(stateAyalonConfirming, LocalDetectorFsmTrigger.Yes, stateAyalonDetected), //#5

                // AYALON CONFIRMING -> VCP DETECTING
                new FsmTransition(stateAyalonConfirming, LocalDetectorFsmTrigger.No, stateVcpDetecting), //#6

                // AYALON DETECTING 2 -> AYALON DETECTED
                new FsmTransition(stateAyalonDetecting2, LocalDetectorFsmTrigger.Yes, stateAyalonDetected), //#7

                // AYALON DETECTING 2 -> NO DEVICE
                new FsmTransition(stateAyalonDetecting2, LocalDetectorFsmTrigger.No, stateNoDevice), //#8

                // VCP DETECTING -> VCP DETECTED
                new FsmTransition(stateVcpDetecting, LocalDetectorFsmTrigger.Yes, stateVcpDetected), //#9

                // VCP DETECTING -> NO DEVICE
                new FsmTransition(stateVcpDetecting, LocalDetectorFsmTrigger.No, stateNoDevice), //#10

                // VCP DETECTED -> VCP CONFIRMING
                new FsmTransition(stateVcpDetected, LocalDetectorFsmTrigger.Start, stateVcpConfirming), //#11

                // VCP CONFIRMING -> VCP DETECTED
                new FsmTransition(stateVcpConfirming, LocalDetectorFsmTrigger.Yes, stateVcpDetected), //#12

                // VCP CONFIRMING -> AYALON DETECTING 2
                new FsmTransition(stateVcpConfirming, LocalDetectorFsmTrigger.No, stateAyalonDetecting2), //#13
            };

            Init(states, transitions);
        }

        /// <summary>
        /// Each name must match a state Name above exactly, or setting that protocol as the initial
        /// state throws.
        /// </summary>
        protected override void InitInitialStates(IDictionary<ProtocolType, string> states)
        {
            states.Add(ProtocolType.NONE, "NO DEVICE");
            states.Add(ProtocolType.AYALONI2C, "AYALON DETECTED");
            states.Add(ProtocolType.VCPI2C, "VCP DETECTED");
        }
    }
}
