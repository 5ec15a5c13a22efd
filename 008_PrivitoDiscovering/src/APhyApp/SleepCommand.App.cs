/*
 * Three port commands, sleep, wake-up and manual stop, that share one shape. Each has a one-byte
 * Parameter holding the port id and an expected Data size of 0. The parameterless constructors
 * leave Parameter empty until Init is called, while the port constructors call Init at once.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class SleepCommand : APhyAppCommand
    {
        public SleepCommand() : base(HostCmdEnum.APhyPortSleep, 0)
        {
        }

        public SleepCommand(APhyPortEnum portId) : base(HostCmdEnum.APhyPortSleep, 0)
        {
            Init(portId);
        }

        /// <summary>
        /// Replaces any earlier Parameter, so calling Init again retargets the command to another
        /// port.
        /// </summary>
        public void Init(APhyPortEnum portId)
        {
            Parameter = new byte[] { (byte)portId };
        }
    }

    public class WakeUpCommand : APhyAppCommand
    {
        public WakeUpCommand() : base(HostCmdEnum.APhyPortWakeUp, 0)
        {
        }

        public WakeUpCommand(APhyPortEnum portId) : base(HostCmdEnum.APhyPortWakeUp, 0)
        {
            Init(portId);
        }

        public void Init(APhyPortEnum portId)
        {
            Parameter = new byte[] { (byte)portId };
        }
    }

    public class ManualStopCommand : APhyAppCommand
    {
        public ManualStopCommand() : base(HostCmdEnum.APhyPortManualStop, 0)
        {
        }

        public ManualStopCommand(APhyPortEnum portId) : base(HostCmdEnum.APhyPortManualStop, 0)
        {
            Init(portId);
        }

        public void Init(APhyPortEnum portId)
        {
            Parameter = new byte[] { (byte)portId };
        }
    }
}
