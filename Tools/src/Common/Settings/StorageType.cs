namespace Tools.Common.Settings
{
    /// <summary>
    /// Which storage file a setting is kept in: the main settings file or the separate one for
    /// mappings.
    /// </summary>
    public enum StorageType
    {
        FILE,
        Settings,
    }
}
