using System;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Receives the handle it was registered with plus the state before and after a transition.
    /// </summary>
    public delegate void SyncCallback(IntPtr thisHandle, SyncFsmStateEnum state, SyncFsmStateEnum newState);

    /// <summary>
    /// Describes the signals of the SYNC thread.
    /// </summary>
    public enum SyncFsmSignalEnum : byte
    {
        /// <summary>
        /// Signals are numbered one above the state they lead to (BOOT signal 0x01, BOOT state
        /// 0x00); do not cast one enum to the other.
        /// </summary>
        SYNC_SIGNAL_NONE        =  0x00,
        SYNC_SIGNAL_BOOT        =  0x01,
        SYNC_SIGNAL_RESET       =  0x02,
        SYNC_SIGNAL_WAIT4HOST   =  0x03,
        SYNC_SIGNAL_INIT_7044   =  0x04,
        SYNC_SIGNAL_LINK_UP     =  0x05,
        SYNC_SIGNAL_MN_STEADY   =  0x06,
        SYNC_SIGNAL_IDLE        =  0x07,
        SYNC_SIGNAL_ERROR       =  0x08,
    }

    /// <summary>
    /// This is the state enum of the SYNC thread
    /// </summary>
    public enum SyncFsmStateEnum : byte
    {
        /// <summary>
        /// Zero-based, unlike the signal enum which reserves 0 for NONE.
        /// </summary>
        SYNC_STATE_BOOT        =  0x00,
        SYNC_STATE_RESET       =  0x01,
        SYNC_STATE_WAIT4HOST   =  0x02,
        SYNC_STATE_INIT_7044   =  0x03,
        SYNC_STATE_LINK_UP     =  0x04,
        SYNC_STATE_MN_STEADY   =  0x05,
        SYNC_STATE_IDLE        =  0x06,
        SYNC_STATE_ERROR       =  0x07,
    }

    public enum SyncStateEnum : byte
    {
        /// <summary>
        /// Lifecycle of the sync thread itself, separate from the FSM states above.
        /// </summary>
        SYNC_STATE_NONE = 0,
        SYNC_STATE_RUNNING = 1,
        SYNC_STATE_STOP_REQUESTED = 2
    }
}
