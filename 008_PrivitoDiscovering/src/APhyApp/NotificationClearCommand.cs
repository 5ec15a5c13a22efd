/*
 * Builds the command that clears notifications for one block interface. The constructor sets no
 * Parameter; one of the Init overloads fills it.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class NotificationClearCommand : APhyAppCommand
    {
        public NotificationClearCommand() : base(HostCmdEnum.Hst_NOTIFICATION_CLEAR, 0)
        {
        }

        public void Init(BLOCK_ID_Enum blockId, uint blockIfNum, uint notifications)
        {
            // The enum is widened to uint, so both overloads produce the same layout: block id,
            // interface number and notifications, each encoded through ByteConverter.
            Init((uint)blockId, blockIfNum, notifications);
        }

        public void Init(uint blockId, uint blockIfNum, uint notifications)
        {
            var parameters = new List<byte>();
            parameters.AddRange(ByteConverter.GetBytes(blockId));
            parameters.AddRange(ByteConverter.GetBytes(blockIfNum));
            parameters.AddRange(ByteConverter.GetBytes(notifications));
            Parameter = parameters.ToArray();
        }
    }
}
