namespace Tools.Common.Settings
{
    public class SettingChangedEvent
    {
        public SettingChangedEvent(string name, object value, Setting setting = null)
        {
            Name = name;
            Value = value;
            Setting = setting;
        }

        public string Name { get; }

        public object Value { get; }

        /// <summary>
        /// The setting that changed; null for values kept outside a Setting (e.g. the theme).
        /// </summary>
        public Setting Setting { get; }
    }
}
