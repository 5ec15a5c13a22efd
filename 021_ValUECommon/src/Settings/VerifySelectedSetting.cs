namespace ValUE.Common.Settings
{
    /// <summary>
    /// Implements settings value that represents verify after program option.
    /// </summary>
    public class VerifySelectedSetting
        : Setting<bool>
    {
        /// <summary>
        /// Default value for this setting.
        /// </summary>
        public const bool DefaultValue = true;

        /// <summary>
        /// Gets a value that is used if settings is not available.
        /// </summary>
        public override object ValueDefault
        {
            // Verify after program is on unless the user turns it off.
            get { return DefaultValue; }
        }
    }
}
