/*
 * Detects which device answers on a local port by running a protocol-specific state machine until
 * it leaves its probing states. The constructor picks the machine from the port's interface type
 * unless a factory is given. Probing states write their findings into the shared Chip property,
 * which Detect reads back. Detect turns the final state's name into a protocol and returns null
 * when no chip was set or the protocol is NONE.
 */
using System;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Rif;
using Privito.Discovering.APhy;

namespace Privito.Discovering
{
    public class LocalDetector
    {
        public IPortConnection Port { get; }
        public LocalDetectorFsm Fsm { get; }
        public IDiscoveryLog DiscoveryLog { get; }
        public APhyDeviceTree DeviceTree { get; }
        public IAPhyAppTopology APhyTopology { get; set; }

        public ChipInfo Chip { get; set; }

        public LocalDetector(IPortConnection port) : this(port, CreateFsm, null, null)
        {
        }

        public LocalDetector(IPortConnection port, APhyDeviceTree dt) : this(port, CreateFsm, null, dt)
        {
        }

        public LocalDetector(IPortConnection port, IDiscoveryLog log, APhyDeviceTree dt) : this(port, CreateFsm, log, dt)
        {
        }

        /// <summary>
        /// The factory runs after Port is assigned but before DiscoveryLog and DeviceTree are set,
        /// so a machine built here can use Port but not those two.
        /// </summary>
        public LocalDetector(IPortConnection port, Func<LocalDetector, LocalDetectorFsm> fsmcreator, IDiscoveryLog log, APhyDeviceTree dt)
        {
            Port = port;
            Fsm = fsmcreator.Invoke(this);
            // Without a log, a default one named after the port is created.
            DiscoveryLog = log is not null ? log : new DefaultDiscoveryLog(PortName);
            DeviceTree = dt;
        }

        public string PortName => Port.Interface.Name;

        public LocalInfo Detect(ProtocolType currentProtocol, IFirmware currentLocalFirmware = null)
        {
            // Known firmware seeds Chip before detection. Chip is not cleared otherwise, so
            // without firmware a value from an earlier call stays until a probing state overwrites
            // it.
            if (currentLocalFirmware is not null)
            {
                Chip = new ChipInfo() { Family = currentLocalFirmware.Family, Firmware = currentLocalFirmware };
            }
            var chip = DetectInternal(currentProtocol);
            if (chip is null)
            {
                return null;
            }
            // The state the loop stopped in names the result. GetInitialStateProtocol throws if
            // that name is not a registered resting state.
            var protocol = Fsm.GetInitialStateProtocol(Fsm.CurrentState.Name);
            if (protocol == ProtocolType.NONE)
            {
                return null;
            }
            var local = new LocalInfo(protocol, chip);
            return local;
        }

        private ChipInfo DetectInternal(ProtocolType currentProtocol)
        {
            // The machine is placed on the resting state of the currently active protocol, so
            // Start rechecks that protocol first. A protocol the machine does not map throws
            // ArgumentException.
            Fsm.SetInitialState(currentProtocol);
            Fsm.Reset();
            Fsm.Accept(LocalDetectorFsmTrigger.Start);

            // Each probing state returns the trigger for the next step. The loop ends once a
            // transition lands on a state that is not a LocalDetectingState.
            while (Fsm.CurrentState is LocalDetectingState detectingState)
            {
                var trigger = detectingState.Detect();
                Fsm.Accept(trigger);
            }

            return Chip;
        }

        /// <summary>
        /// Any interface type without a case here throws, so a new interface type needs its own
        /// machine added.
        /// </summary>
        private static LocalDetectorFsm CreateFsm(LocalDetector detector)
        {
            return detector.Port.Interface.Type switch
            {
                InterfaceType.Uart => new UartLocalDetectorFsm(detector),
                InterfaceType.I2C => new I2cLocalDetectorFsm(detector),
                InterfaceType.Hid => new HidLocalDetectorFsm(detector),
                InterfaceType.Ethernet => new EthernetLocalDetectorFsm(detector),
                InterfaceType.Dte => new DteLocalDetectorFsm(detector),
                InterfaceType.Mezzanine => new AcmpLocalDetectorFsm(detector),
                InterfaceType.APhyApp => new APhyLocalDetectorFsm(detector),
                _ => throw new InvalidOperationException("Invalid InterfaceType: " + detector.Port.Interface.Type),
            };
        }
    }
}
