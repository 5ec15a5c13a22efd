/*
 * Starts link-status monitoring on one APhy port and decodes the returned status record.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class MonitorLinkStatusCommand : APhyAppCommand
    {
        public MonitorLinkStatusCommand() : 
            base(HostCmdEnum.HOST_CMD_START_MONITOR_LINK_STATUS, 17) { }

        public MonitorLinkStatusCommand(APhyPortEnum portId) : 
            base(HostCmdEnum.HOST_CMD_START_MONITOR_LINK_STATUS, 17)
        {
            Init(portId);
        }

        public void Init(APhyPortEnum portId)
        {
            Parameter = new byte[] { (byte)portId };
        }

        public APhyMonitorLink Status
        {
            get 
            {
                CheckIsValid();
                var s = new APhyMonitorLink();
                // Each access parses Data into a new APhyMonitorLink, after the validity check
                // passes.
                s.Deserialize(Data);
                return s;
            }
        }
    }
}
