using Privito.Common.Platform;
using Privito.Common.PubSubEvents;

namespace ValUE.Common
{
    /// <summary>
    /// The environment ValUE runs in: edition, user mode and platform.
    /// </summary>
    public static class ValUEEnv
    {
        private static bool _isAdminMode;

        /// <summary>
        /// The edition of this build. The code holds no rule for choosing another one.
        /// </summary>
        public static ValUEEdition Edition { get; } = ValUEEdition.Default;

        /// <summary>
        /// Admin (extended) user mode; off at start. A change publishes UserModeChangedEvent.
        /// </summary>
        public static bool IsAdminMode
        {
            get { return _isAdminMode; }
            set
            {
                if (_isAdminMode != value)
                {
                    _isAdminMode = value;
                    EventAggregator.Publish(new UserModeChangedEvent());
                }
            }
        }

        /// <summary>
        /// Sleep mode of the devices; I2C ports are not discovered while it is set.
        /// </summary>
        public static bool IsSleepMode { get; set; }

        public static bool IsWin => PlatformInfo.IsWin;

        public static bool IsLinux => PlatformInfo.IsLinux;

        public static bool IsLinuxArm => PlatformInfo.IsLinuxArm;

        public static bool IsDotNet => PlatformInfo.IsDotNet;
    }

    /// <summary>
    /// Published when the admin mode is switched on or off.
    /// </summary>
    public class UserModeChangedEvent
    {
    }
}
