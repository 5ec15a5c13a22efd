using System;
using System.Globalization;
using System.Reflection;
using Privito.Common.PubSubEvents;

namespace Tools.Common.Settings
{
    /// <summary>
    /// One application setting. Its Name is the class name without the "Setting" suffix, so
    /// DeviceResponseTimeoutSetting is "DeviceResponseTimeout". Until a value is set, Value is
    /// ValueDefault.
    /// </summary>
    public abstract class Setting
    {
        private const string Suffix = "Setting";

        private object _value;
        private bool _hasValue;

        protected Setting()
        {
            var name = GetType().Name;
            Name = name.EndsWith(Suffix) && name.Length > Suffix.Length ? name.Substring(0, name.Length - Suffix.Length) : name;
        }

        public string Name { get; }

        public object Value => _hasValue ? _value : ValueDefault;

        public virtual object ValueDefault => null;

        public virtual Type ValueType => typeof(object);

        /// <summary>
        /// The key in the storage: SettingInfo's StorageName when given, else Name.
        /// </summary>
        public string StorageName => GetType().GetCustomAttribute<SettingInfoAttribute>()?.StorageName ?? Name;

        /// <summary>
        /// A former storage key read when StorageName is missing; null when there is none.
        /// </summary>
        public virtual string StorageNameOld => null;

        public virtual StorageType StorageType => StorageType.FILE;

        /// <summary>
        /// Validates (throwing on a bad value, which is then not stored), stores and publishes
        /// SettingChangedEvent.
        /// </summary>
        public void SetValue(object value)
        {
            Validate(value);
            _value = value;
            _hasValue = true;
            EventAggregator.Publish(new SettingChangedEvent(Name, value, this));
        }

        public void SetToDefault()
        {
            SetValue(ValueDefault);
        }

        /// <summary>
        /// Reads a stored text: enums by member name, other simple types in invariant culture.
        /// </summary>
        public virtual object Parse(string value)
        {
            if (ValueType.IsEnum)
            {
                return Enum.Parse(ValueType, value);
            }

            return Convert.ChangeType(value, ValueType, CultureInfo.InvariantCulture);
        }

        public virtual string Save()
        {
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        protected virtual void Validate(object value)
        {
            if (value == null ? ValueType.IsValueType : !ValueType.IsInstanceOfType(value))
            {
                throw new ArgumentException($"Value of {Name} setting must be of type {ValueType}.");
            }
        }
    }
}
