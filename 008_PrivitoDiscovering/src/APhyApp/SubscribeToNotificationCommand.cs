/*
 * Builds the notification subscription command in one of two ways. It takes either a block id,
 * interface number and bitmap, or three raw uint values and a ushort code. Each Init replaces any
 * Parameter that the other overload set.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class SubscribeToNotificationCommand : APhyAppCommand
    {
        public SubscribeToNotificationCommand() : base(HostCmdEnum.Hst_APP_SUBSCRIBE_TO_NOTIFICATIONS, 0)
        {
        }

        public void Init(BLOCK_ID_Enum blockId, uint blockIfNum, uint bitmap)
        {
            var parameters = new List<byte>();
            // Three zero bytes come before the block id, and the block id is cast to a single
            // byte, so it becomes the fourth byte. The interface number and the bitmap follow.
            parameters.AddRange(new byte[]{0,0,0});
            parameters.Add((byte) blockId);
            parameters.AddRange(ByteConverter.GetBytes(blockIfNum));
            parameters.AddRange(ByteConverter.GetBytes(bitmap));
            Parameter = parameters.ToArray();
        }

        /// <summary>
        /// Packs reg1, reg2, reg3 and code in that order, with no padding between them.
        /// </summary>
        public void Init(uint reg1, uint reg2, uint reg3, ushort code)
        {
            var parameters = new List<byte>();
            parameters.AddRange(ByteConverter.GetBytes(reg1));
            parameters.AddRange(ByteConverter.GetBytes(reg2));
            parameters.AddRange(ByteConverter.GetBytes(reg3));
            parameters.AddRange(ByteConverter.GetBytes(code));
            Parameter = parameters.ToArray();
        }
    }
}
