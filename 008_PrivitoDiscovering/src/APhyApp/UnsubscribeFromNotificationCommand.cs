/*
 * Builds the notification unsubscribe command with the same two parameter layouts as
 * SubscribeToNotificationCommand. Only the command id differs.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class UnsubscribeFromNotificationCommand : APhyAppCommand
    {
        public UnsubscribeFromNotificationCommand() : base(HostCmdEnum.Hst_APP_UNSUBSCRIBE_TO_NOTIFICATIONS, 0)
        {
        }

        public void Init(BLOCK_ID_Enum blockId, uint blockIfNum, uint bitmap)
        {
            var parameters = new List<byte>();
            // Three zero bytes, then the block id cut down to one byte, then the interface number
            // and the bitmap.
            parameters.AddRange(new byte[] { 0, 0, 0 });
            parameters.Add((byte)blockId);
            parameters.AddRange(ByteConverter.GetBytes(blockIfNum));
            parameters.AddRange(ByteConverter.GetBytes(bitmap));
            Parameter = parameters.ToArray();
        }

        /// <summary>
        /// Raw form: reg1, reg2, reg3 and code, joined in that order.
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
