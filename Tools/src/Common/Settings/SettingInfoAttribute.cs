/*
 * Gives a setting class a storage key other than its derived Name.
 */
using System;

namespace Tools.Common.Settings
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingInfoAttribute : Attribute
    {
        public string StorageName { get; set; }
    }
}
