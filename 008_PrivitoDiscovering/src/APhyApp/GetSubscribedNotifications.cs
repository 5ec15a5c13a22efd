/*
 * Requests the notification masks of one block and returns the response as a sequence of 32-bit
 * values.
 */
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class GetSubscribedNotifications : APhyAppCommand
    {
        protected override bool IsDynamicSize => true;
        public GetSubscribedNotifications() : base(HostCmdEnum.HOST_CMD_GET_NOTIF_MASK, 16)
        {
        }
        public GetSubscribedNotifications(BLOCK_ID_Enum blockId) 
            : base(HostCmdEnum.HOST_CMD_GET_NOTIF_MASK, 16)
        {
            Init(blockId);
        }
        public void Init(BLOCK_ID_Enum blockId)
        {
            // The block id is placed in the last of four bytes, and the first three are 0.
            Parameter = new byte[] { 0, 0, 0, (byte)blockId };
        }

        public System.Collections.Generic.IEnumerable<uint> Notifications
        {
            get
            {
                CheckIsValid();

                // Whole 32-bit values only: 16 bytes give 4 values, 10 bytes give 2 with the last
                // 2 bytes ignored, and an empty Data gives an empty array.
                var count = Data.Length / 4;
                var list = new uint[count];
                if (count > 0)
                {
                    var reader = new Common.Bytes.ByteReader(Data);
                    for (int i = 0; i < count; i++)
                    {
                        list[i] = reader.ReadUInt32();
                    }
                }
                return list;
            }
        }
    }
}
