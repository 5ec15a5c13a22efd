/*
 * Reports one notification as a block ID, that block's interface number and a 32-bit notifications
 * word, laid out in declaration order.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NotificationInfo
    {
        public BLOCK_ID_Enum blockId;
        [MarshalAs(UnmanagedType.U4)]
        public uint blockIfNum;
        [MarshalAs(UnmanagedType.U4)]
        public uint notifications;
    }
}
