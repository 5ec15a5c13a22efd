namespace ValUE.Common.Settings
{
    /// <summary>
    /// Enumeration of technology types used for discovering devices by VID/PID
    /// </summary>
    public enum I2cDiscoveryMode
    {
        /// <summary>
        /// The explicit values 0, 1 and 2 fix the numeric form of each mode.
        /// </summary>
        Disabled = 0,
        I2c = 1,
        Acmp = 2,
        Device = I2c,
        APhy = Acmp,
        Enabled = I2c
    }
}
