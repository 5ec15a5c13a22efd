using Tools.Common.Validation;

namespace ValUE.Common.Settings
{
    /// <summary>
    /// Implements setting that represents additional directory where all xmls located.
    /// </summary>
    public class XmlAdditionalDirectorySetting
        : Setting<string>
    {
        /// <summary>
        /// Gets the default directory name.
        /// </summary>
        public static string DefaultPath
        {
            // An empty string means no additional directory has been set.
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets a value that is used if settings is not available.
        /// </summary>
        public override object ValueDefault
        {
            get { return DefaultPath; }
        }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        protected override void Validate(object value)
        {
            // The base checks run first, so the cast to string below only sees a value that has
            // already passed them.
            base.Validate(value);

            // The path is checked as a directory path, with the extra argument passed as true.
            ValidationUtils.ValidateDirectoryPath((string)value, true);
        }
    }
}
