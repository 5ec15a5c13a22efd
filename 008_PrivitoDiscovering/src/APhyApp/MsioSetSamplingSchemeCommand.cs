/*
 * Builds an MSIO sampling-scheme request from a PHY id and a scheme. The payload is a three-byte
 * header followed by a variable number of state masks.
 */
using Privito.Communication.APhy;

using System.Collections.Generic;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class MsioSetSamplingSchemeCommand : APhyAppCommand
    {
        public MsioSetSamplingSchemeCommand() : base(HostCmdEnum.HOST_CMD_MSIO_START_NOTIF)
        {
        }

        public MsioSetSamplingSchemeCommand(byte phyId, MsioSamplingScheme scheme)
            : base(HostCmdEnum.HOST_CMD_MSIO_START_NOTIF)
        {
            Init(phyId, scheme);
        }

        public void Init(byte phyId, MsioSamplingScheme scheme)
        {
            List<byte> paramList = new List<byte>
            {
                phyId,
                (byte)scheme.workingMode,
                scheme.samplingRounds
            };

            // Masks are appended in the scheme's order after the three-byte header. A scheme with
            // no masks yields only the header, and a null mask collection makes foreach throw.
            foreach (uint mask in scheme.stateMask)
            {
                paramList.AddRange(ByteConverter.GetBytes(mask));
            }
            Parameter = paramList.ToArray();
        }
    }
}
