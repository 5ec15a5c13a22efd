/*
 * Gets and sets application settings, each addressed by its Setting type.
 */
namespace Tools.Common.Settings
{
    public interface ISettingManager
    {
        T GetSetting<T>() where T : Setting;

        object Get<T>() where T : Setting;

        void Set<T>(object value) where T : Setting;
    }
}
