namespace ValUE.ViewModels
{
    /// <summary>
    /// Severity of the notification.
    /// </summary>
    public enum TreeNodeNotificationSeverity
    {
        /// <summary>
        /// Informational.
        /// </summary>
        Info = 0,
        /// <summary>
        /// A possible problem of minor severity.
        /// </summary>
        Warning = 1,
        /// <summary>
        /// An error.
        /// </summary>
        Error = 2,
    }

}
