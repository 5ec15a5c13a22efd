namespace ValUE.ViewModels
{
    /// <summary>
    /// Type of the notification.
    /// </summary>
    public enum TreeNodeNotificationType
    {
        /// <summary>
        /// Connected task is running.
        /// </summary>
        TaskRunning = 0,

        /// <summary>
        /// PHY host state is not operational.
        /// </summary>
        APhyHostStateIsNotOperational = 1,
        /// <summary>
        /// PHY device reported error state.
        /// </summary>
        APhyDeviceIsInErrorState = 2,
        /// <summary>
        /// PHY device-host synchronization failed.
        /// </summary>
        APhyDeviceHostSyncInconsistentState = 3,
        /// <summary>
        /// PHY device-host synchronization ended in an error state.
        /// </summary>
        APhyDeviceHostSyncErrorState = 4,
        /// <summary>
        /// Loading device-tree failed or timed out.
        /// </summary>
        APhyLoadDeviceTreeError = 5,
        /// <summary>
        /// Controller status information timed out.
        /// </summary>
        APhyControllerStatusLost = 6,
        /// <summary>
        /// PHY chip type is none.
        /// </summary>
        APhyChipTypeNone = 7,
    }
}
