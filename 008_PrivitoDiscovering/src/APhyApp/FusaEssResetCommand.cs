/*
 * Builds a FuSa ESS reset request carrying two flags that choose which counters to reset; with the
 * parameterless constructor, Init must set them before the request is sent.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using System;
using System.Collections.Generic;

namespace Privito.Discovering.APhyApp
{
    public class FusaEssResetCommand : APhyAppCommand
    {
        public FusaEssResetCommand() : base(HostCmdEnum.HOST_CMD_FUSA_ESS_RESET)
        {
        }

        public FusaEssResetCommand(bool resetMessageCounters, bool resetCrcCounters) : base(HostCmdEnum.HOST_CMD_FUSA_ESS_RESET)
        {
            Init(resetMessageCounters, resetCrcCounters);
        }

        public void Init(bool resetMessageCounters, bool resetCrcCounters)
        {
            List<byte> paramList = new List<byte>();
            // Byte 0 is the message-counter flag and byte 1 the CRC-counter flag, each 1 for true
            // and 0 for false, so (true, false) gives {1, 0}.
            paramList.Add(Convert.ToByte(resetMessageCounters));
            paramList.Add(Convert.ToByte(resetCrcCounters));

            Parameter = paramList.ToArray();
        }
    }
}
