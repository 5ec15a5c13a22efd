/*
 * Notification event with a fixed 12-byte payload read as three 32-bit values: block id at offset
 * 0, interface number at offset 4 and bitmap at offset 8. The IsAPhy overloads build on each
 * other. First the block id must be the APhy port block, then the bitmap must contain the given
 * flags, and finally the interface number must match.
 */
using System;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Common.Bytes;

namespace Privito.Discovering.APhyApp
{
    public class NotificationEvent : APhyAppEvent
    {
        public NotificationEvent() : base(Va70xxEventEnum.Notification, 12)
        {
        }

        /// <summary>
        /// Any length other than 12 throws before Data is stored.
        /// </summary>
        public NotificationEvent(byte[] data) : this()
        {
            if (data.Length != 12)
            {
                throw new Exception("Expected 12 bytes.");
            }

            Data = data;
        }

        // Notification Payload
        public BLOCK_ID_Enum BlockId
        {
            get
            {
                CheckIsValid();
                return (BLOCK_ID_Enum)ByteConverter.ToUInt32(Data, 0);
            }
        }

        public uint InterfaceNumber
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data, 4);
            }
        }

        public uint Bitmap
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data, 8);
            }
        }

        public bool IsAPhy()
        {
            return BlockId == BLOCK_ID_Enum.APhyPort;
        }

        public bool IsAPhy(APhyNofiticationBitmaskEnum bitmap)
        {
            // HasFlag requires every bit of the given mask to be set in Bitmap, so a zero mask
            // matches any APhy notification.
            return IsAPhy() && ((APhyNofiticationBitmaskEnum)Bitmap).HasFlag(bitmap);
        }

        public bool IsAPhy(uint number, APhyNofiticationBitmaskEnum bitmap)
        {
            return IsAPhy(bitmap) && InterfaceNumber == number;
        }
    }
}
