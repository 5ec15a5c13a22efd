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
        SYNC_SIGNAL_LINK_LOST   =  0x09,
        SYNC_SIGNAL_CLOCK_LOST  =  0x0A,

        // Other spellings used by ValUE's sync state machine and by the events that feed it: the
        // app or the VA7044 booting starts the boot, a device that resets itself is reset, and a
        // device that aborts or reports a firmware error is in error.
        kSyncFsmSignal_Bring7044ToNvmOper = SYNC_SIGNAL_BOOT,
        kSyncFsmSignal_Reset = SYNC_SIGNAL_RESET,
        kSyncFsmSignal_Wait4Host = SYNC_SIGNAL_WAIT4HOST,
        kSyncFsmSignal_Detect7044 = SYNC_SIGNAL_INIT_7044,
        kSyncFsmSignal_Detect7031 = SYNC_SIGNAL_LINK_UP,
        kSyncFsmSignal_MnSteady = SYNC_SIGNAL_MN_STEADY,
        kSyncFsmSignal_Idle = SYNC_SIGNAL_IDLE,
        kSyncFsmSignal_Error = SYNC_SIGNAL_ERROR,
        NOP = SYNC_SIGNAL_NONE,
        APP_BOOTED = SYNC_SIGNAL_BOOT,
        DEVICE_BOOTED = SYNC_SIGNAL_BOOT,
        DEVICE_RESETTING = SYNC_SIGNAL_RESET,
        DEVICE_ABORTED = SYNC_SIGNAL_ERROR,
        FW_ERROR_NOTIFICATION = SYNC_SIGNAL_ERROR,
        LINK_LOST = SYNC_SIGNAL_LINK_LOST,
        APHY_CLOCK_LOST = SYNC_SIGNAL_CLOCK_LOST,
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

        // Other spellings used by ValUE.
        kSyncFsmState_Boot = SYNC_STATE_BOOT,
        kSyncFsmState_Reset = SYNC_STATE_RESET,
        kSyncFsmState_Wait4Host = SYNC_STATE_WAIT4HOST,
        kSyncFsmState_Init7044 = SYNC_STATE_INIT_7044,
        kSyncFsmState_LinkUP = SYNC_STATE_LINK_UP,
        kSyncFsmState_MnSteady = SYNC_STATE_MN_STEADY,
        kSyncFsmState_Idle = SYNC_STATE_IDLE,
        kSyncFsmState_Error = SYNC_STATE_ERROR,
        Idle = SYNC_STATE_IDLE,
        Error = SYNC_STATE_ERROR,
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
