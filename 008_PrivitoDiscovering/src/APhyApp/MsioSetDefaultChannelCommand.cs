/*
 * Builds an MSIO default-channel request from a PHY id and a 16-bit channel bitmap; with the
 * parameterless constructor, Init must supply both values.
 */
using System.Collections.Generic;
using System.Text;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class MsioSetDefaultChannelCommand : APhyAppCommand
    {
        public MsioSetDefaultChannelCommand() : base(HostCmdEnum.HOST_CMD_MSIO_SET_DEFAULT_FRAK)
        {
        }

        public MsioSetDefaultChannelCommand(byte phyId, ushort bitmap)
            : base(HostCmdEnum.HOST_CMD_MSIO_SET_DEFAULT_FRAK)
        {
            Init(phyId, bitmap);
        }

        public void Init(byte phyId, ushort bitmap)
        {
            List<byte> paramList = new List<byte>
            {
                phyId
            };
            // The bitmap bytes follow the PHY id, so the id is always at byte 0.
            paramList.AddRange(ByteConverter.GetBytes(bitmap));
            Parameter = paramList.ToArray();
        }
    }
}
