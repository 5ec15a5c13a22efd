namespace ValUE.Common.Settings
{
    /// <summary>
    /// Defines the VCP log formats.
    /// </summary>
    public enum VcpLogFormat
    {
        /// <summary>
        /// Nothing will be logged.
        /// </summary>
        None = 0,

        /// <summary>
        /// Messages will be formatted as: direction and data.
        /// </summary>
        Short,

        /// <summary>
        /// Messages will be formatted as: transfer, parity error, framing error, overflow error, direction and data.
        /// </summary>
        Long,

        Hex = Short,
    }

    /// <summary>
    /// Implements the logging UART format.
    /// </summary>
    public class VcpLogFormatSetting
        : Setting<VcpLogFormat>
    {
        /// <summary>
        /// Default value for this setting.
        /// </summary>
        public const VcpLogFormat DefaultFormat = VcpLogFormat.None;

        /// <summary>
        /// Gets a value that is used if settings is not available.
        /// </summary>
        public override object ValueDefault
        {
            // With None as the default, nothing is logged until the user chooses a format.
            get { return DefaultFormat; }
        }
    }
}
