namespace ValUE.Common.Settings
{
    /// <summary>
    /// Automatic discovery modes for I2C devices
    /// </summary>
    public enum AutoDiscoveryMode
    {
        /// <summary>
        /// Automatically refreshes the list when each new remote server is connected to ValUE
        /// </summary>
        Always = 0,

        /// <summary>
        /// Automatically refreshes the list when the new remote server is connected at the first time
        /// </summary>
        OnlyAtStartUp = 1,

        /// <summary>
        /// Automatic discovery of devices is disabled
        /// </summary>
        Never = 2,

        Enabled = Always,
        Auto = Always,
    }
}
