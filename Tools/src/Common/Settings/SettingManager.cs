using System;

namespace Tools.Common.Settings
{
    /// <summary>
    /// Static access to the application's setting manager, set once at start by Configure.
    /// </summary>
    public static class SettingManager
    {
        private static ISettingManager _manager;

        public static void Configure(ISettingManager manager)
        {
            _manager = manager ?? throw new ArgumentNullException(nameof(manager));
        }

        public static T GetSetting<T>() where T : Setting
        {
            if (_manager == null)
            {
                throw new InvalidOperationException("SettingManager is not configured.");
            }

            return _manager.GetSetting<T>();
        }
    }
}
