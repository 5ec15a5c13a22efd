/*
 * Builds a FuSa channel-enable request that carries one port and an on/off flag; with the
 * parameterless constructor, Init must be called before the parameter is set.
 */
using System;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class FusaEnableChannelCommand : APhyAppCommand
    {
        public FusaEnableChannelCommand() : base(HostCmdEnum.HOST_CMD_FUSA_CHANNEL_ENABLE)
        {
        }
        public FusaEnableChannelCommand(APhyPortEnum aphyPort, bool enable) : base(HostCmdEnum.HOST_CMD_FUSA_CHANNEL_ENABLE)
        {
            Init(aphyPort, enable);
        }

        public void Init(APhyPortEnum aphyPort, bool enable)
        {
            // The payload is two bytes: the port value narrowed to a byte, then 1 for enable or 0
            // for disable.
            Parameter = new byte[]
            {
                (byte)aphyPort, Convert.ToByte(enable)
            };
        }
    }
}
