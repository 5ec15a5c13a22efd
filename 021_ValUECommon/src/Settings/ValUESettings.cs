/*
 * Keeps one in-memory table of application settings. The table is built by reflection from the
 * concrete Setting subclasses found in two assemblies and keyed by each setting's Name. The static
 * properties read and write entries through Get and Set, which take the caller's member name as
 * the key, so each such property name must equal a Setting's Name. Many setters normalize arrays
 * before storing them (lowercasing, removing duplicates, sorting, capping at ten), and the
 * Add/Remove/Enable/Disable helpers rebuild those arrays through the same setters. Load and Save
 * move values between the table and two storage files, choosing settings by StorageType and
 * falling back to defaults one setting at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Tools.Common;
using Privito.Common.PubSubEvents;
using Tools.Common.Settings;
using Privito.Abstractions;
using Privito.Common;
using ValUE.Common.Logging;

namespace ValUE.Common.Settings
{
    /// <summary>
    /// Besides the static facade, the instance members GetSetting, Get&lt;T&gt; and Set&lt;T&gt;
    /// locate a setting by its runtime type instead of by name.
    /// </summary>
    public class ValUESettings : ISettingManager
    {
        #region Singleton

        /// <summary>
        /// Created during type initialization, so the constructor's reflection scan runs on first
        /// use of any static member; a duplicate Name among Setting subclasses makes ToDictionary
        /// throw at that point, surfacing as a TypeInitializationException.
        /// </summary>
        private static readonly ValUESettings _instance = new ValUESettings();

        /// <summary>
        /// Holds exactly one instance per concrete Setting type, keyed by Setting.Name; filled once
        /// by the constructor and never added to afterwards.
        /// </summary>
        private Dictionary<string, Setting> _settings;

        public static ValUESettings Instance { get { return _instance; } }

        #endregion

        #region Constructor

        private ValUESettings()
        {
            // Activator.CreateInstance needs a public parameterless constructor on each
            // non-abstract subclass, otherwise construction throws.
            _settings = new Assembly[] { typeof(Setting).Assembly, Assembly.GetExecutingAssembly() }
            .SelectMany(x => x.GetTypes())
            .Where(x => x.IsSubclassOf(typeof(Setting)) && !x.IsAbstract)
            .Select(x => (Setting)Activator.CreateInstance(x))
            .ToDictionary(x => x.Name);
        }

        #endregion

        #region Application

        /// <summary>
        /// Get() and Set(value) receive "LocalPortsEnabled" through CallerMemberName; the cast is
        /// an unboxing, so the stored object must be exactly a bool or an InvalidCastException is
        /// thrown. Every property below follows the same pattern.
        /// </summary>
        public static bool LocalPortsEnabled
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }
        public static AutoDiscoveryMode AutoDiscoveryMode
        {
            get { return (AutoDiscoveryMode)Get(); }
            set { Set(value); }
        }
        public static int DiscoveryInterval
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        #region COM Ports

        public static uint[] ExcludedComPorts
        {
            get { return (uint[])Get(); }
            // Duplicates are removed before storing, for example {3, 3, 5} is stored as {3, 5}; a
            // null array throws from Distinct.
            set { Set(value.Distinct().ToArray()); }
        }

        public static void DisableComPort(string port)
        {
            // Replace is case-sensitive and removes every "COM", so "COM7" gives 7, while "com7"
            // or a bare "COM" makes uint.Parse throw FormatException.
            uint number = uint.Parse(port.Replace("COM", string.Empty));

            // Union keeps the existing order and appends the number only if it is not already
            // excluded.
            ExcludedComPorts = ExcludedComPorts.Union(new uint[] { number }).Distinct().ToArray();
        }

        public static void EnableComPort(string port)
        {
            uint number = uint.Parse(port.Replace("COM", string.Empty));

            // Removing a number that is not in the list leaves it unchanged apart from being
            // stored again.
            ExcludedComPorts = ExcludedComPorts.Where(x => x != number).ToArray();
        }

        #endregion

        #region I2C Discovery

        public static I2cDiscoveryMode I2cDiscoveryMode
        {
            get { return (I2cDiscoveryMode)Get(); }
            set { Set(value); }
        }
        public static bool I2cDiscoveryEnabled
        {
            // Derived from I2cDiscoveryMode with no stored value of its own; together with
            // APhyAcmpDiscoveryEnabled, at most one of the two is true for a given mode.
            get { return I2cDiscoveryMode == I2cDiscoveryMode.I2c; }
        }

        public static byte[] I2cAddresses
        {
            get { return (byte[])Get(); }
            set { Set(value.Distinct().ToArray()); }
        }

        #endregion

        #region Ethernet Discovery

        public static bool EthernetDiscoveryEnabled
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        #endregion

        #region APhy.App Discovery

        public static bool APhyAppDiscoveryEnabled
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static string APhyHostAddress
        {
            // This fixed constant is resource independent - used for
            // communication with a locally running APhy instance.
            get { return "127.0.0.1"; }
        }

        /// <summary>
        /// Entries have the form "address#secret".
        /// </summary>
        public static string[] APhyRemoteSessions
        {
            get { return (string[])Get(); }
            // Each entry is split on '#'; only the address part is lowercased and the second part
            // is appended again. A missing '#' leaves an empty secret (the null from
            // ElementAtOrDefault concatenates as empty), and text after a second '#' is dropped,
            // e.g. "Host#Ab#c" becomes "host#Ab".
            set { Set(value.Select(x => x.Split('#')).Select(x => x[0].ToLower() + "#" + x.ElementAtOrDefault(1)).Distinct().ToArray()); }
        }

        public static void AddAPhyRemoteSession(string address, string secret)
        {
            // Union compares whole strings, so adding an existing address with a different secret
            // keeps both entries; the case of the secret is kept.
            APhyRemoteSessions = APhyRemoteSessions.Union(new string[] { address.ToLower() + "#" + secret }).ToArray();
        }

        public static void RemoveAPhyRemoteSession(string address)
        {
            // The trailing '#' in the prefix means removing "host1" does not also remove
            // "host10#..."; every entry for the address is removed, whatever its secret.
            APhyRemoteSessions = APhyRemoteSessions.Where(x => !x.StartsWith(address.ToLower() + "#")).ToArray();
        }

        #endregion

        #region APhy.Acmp Discovery

        public static bool APhyAcmpDiscoveryEnabled
        {
            // True only when I2cDiscoveryMode is Acmp, so it cannot be enabled alongside I2c
            // discovery.
            get { return I2cDiscoveryMode == I2cDiscoveryMode.Acmp; }
        }

        public static APhyAcmpBusSource APhyAcmpBusSource
        {
            get { return (APhyAcmpBusSource)Get(); }
            set { Set(value); }
        }

        public static byte[] APhyAcmpCustomBuses
        {
            get { return (byte[])Get(); }
            // Stored deduplicated and in ascending order.
            set { Set(value.Distinct().OrderBy(x => x).ToArray()); }
        }

        public static APhyAcmpAddressSource APhyAcmpAddressSource
        {
            // When ValUEEnv.IsWin is true, both getter and setter force Custom, so the stored
            // value is ignored and overwritten on that platform.
            get { return ValUEEnv.IsWin ? APhyAcmpAddressSource.Custom : (APhyAcmpAddressSource)Get(); }
            set { Set(ValUEEnv.IsWin ? APhyAcmpAddressSource.Custom : value); }
        }

        public static byte[] APhyAcmpCustomAddresses
        {
            get { return (byte[])Get(); }
            // Unlike the other byte arrays, stored exactly as given, without removing duplicates.
            set { Set(value); }
        }

        public static string[] APhyAcmpOverTerminalSessions
        {
            get { return (string[])Get(); }
            set { Set(value.Select(x => x.ToLower()).Distinct().ToArray()); }
        }

        public static void AddAPhyAcmpOverTerminalSession(string address)
        {
            // Union compares before lowercasing; the setter then lowercases and deduplicates, so
            // adding "Host" next to "host" ends as a single "host".
            APhyAcmpOverTerminalSessions = APhyAcmpOverTerminalSessions.Union(new string[] { address }).ToArray();
        }

        public static void RemoveAPhyAcmpOverTerminalSession(string address)
        {
            // The argument is lowercased to match the lowercased stored entries.
            APhyAcmpOverTerminalSessions = APhyAcmpOverTerminalSessions.Where(x => x != address.ToLower()).ToArray();
        }

        public static string[] ServerAddresses
        {
            get { return (string[])Get(); }
            set { Set(value.Select(x => x.ToLower()).Distinct().ToArray()); }
        }

        public static void AddServerAddress(string address)
        {
            ServerAddresses = ServerAddresses.Union(new string[] { address }).ToArray();
        }

        public static void RemoveServerAddress(string address)
        {
            ServerAddresses = ServerAddresses.Where(x => x != address.ToLower()).ToArray();
        }

        public static string[] ServerDisabledAddresses
        {
            get { return (string[])Get(); }
            set { Set(value.Select(x => x.ToLower()).Distinct().ToArray()); }
        }

        public static void DisableServerAddress(string address)
        {
            // As with the other string lists, the setter lowercases and deduplicates after the
            // Union.
            ServerDisabledAddresses = ServerDisabledAddresses.Union(new string[] { address }).ToArray();
        }

        public static void EnableServerAddress(string address)
        {
            ServerDisabledAddresses = ServerDisabledAddresses.Where(x => x != address.ToLower()).ToArray();
        }

        public static string[] ServerRecentAddresses
        {
            get { return (string[])Get(); }
            // Lowercased, deduplicated, then cut to the first ten entries.
            set { Set(value.Select(x => x.ToLower()).Distinct().Take(10).ToArray()); }
        }

        public static void AddServerRecentAddress(string address)
        {
            // Prepending puts the newest first, and Distinct keeps the first occurrence, so
            // re-adding an address moves it to the front; with ten stored and a new one added, the
            // oldest falls off.
            ServerRecentAddresses = new string[] { address }.Concat(ServerRecentAddresses).ToArray();
        }

        #endregion

        public static bool ShowEmptyPorts
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static bool EraseSelected
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static bool BurnSelected
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static bool VerifySelected
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static bool SoundsEnabled
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static ChipFamily DefaultFamily
        {
            get { return (ChipFamily)Get(); }
            set { Set(value); }
        }

        public static bool ShowDeviceDescriptionString
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static bool ShowProductType
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static bool ShowUserDeviceDescriptionString
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }
        public static bool ShowUserDeviceDescriptionStringAsDeviceName
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }
        #region Recent Images

        public static string[] RecentImages
        {
            get { return (string[])Get(); }
            // Deduplicated ignoring case, keeping the first spelling, and limited to ten entries.
            set { Set(value.Distinct(StringComparer.OrdinalIgnoreCase).Take(10).ToArray()); }
        }

        public static void AddRecentImage(params string[] pathes)
        {
            // The given paths go in front in the order passed, so a re-opened image moves to the
            // top.
            RecentImages = pathes.Concat(RecentImages).ToArray();
        }

        public static string[] RecentScripts
        {
            // Goes through the typed RecentScriptsSetting object instead of the name-keyed
            // Get/Set, so that class's own rules apply to reads and writes.
            get { return Instance.GetSetting<RecentScriptsSetting>().RecentScripts; }
            set { Instance.GetSetting<RecentScriptsSetting>().RecentScripts = value; }
        }

        public static void AddRecentScript(params string[] paths)
        {
            Instance.GetSetting<RecentScriptsSetting>().AddRecentScript(paths);
        }

        #endregion

        #region Scripting

        public static ushort ScriptingFontSize
        {
            get { return (ushort)Get(); }
            set { Set(value); }
        }

        #endregion

        #region Generic Monitoring

        public static string CustomMonitoringRecentConfig
        {
            get { return (string)Get(); }
            set { Set(value); }
        }

        #endregion

        #endregion

        #region Advanced

        #region Connectivity

        public static int DeviceResponseTimeout
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int APhyAppResponseTimeout
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int APhyAppSocketPollTimeout
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int RetryCount
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int RetryDelay
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int SpiderEraseTimeout
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int CableDiagnosticsDelay
        {
            get { return (int)Get(); }
            set { Set(value); }
        }
        public static int SharingDuration
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        #endregion

        #region Discovery Verification

        public static bool DiscoveryLogging
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        #endregion

        #region Logging

        public static string LogFilesDirectory
        {
            get { return (string)Get(); }
            set { Set(value); }
        }

        public static string ApplicationLogFile
        {
            // All log paths are recomputed from LogFilesDirectory on every read, so changing that
            // setting moves every log location at once.
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.ApplicationLogSubdirectory, "Log.txt"); }
        }

        public static string RifTimeoutLogFile
        {
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.ApplicationLogSubdirectory, "RifTimeout.txt"); }
        }

        public static string APhySdkLogFile
        {
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.ApplicationLogSubdirectory, "aphysdk.txt"); }
        }

        public static string ApplicationLogDirectory
        {
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.ApplicationLogSubdirectory); }
        }

        public static string RifLoggerDirectory
        {
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.RifLogSubdirectory); }
        }

        public static string TbaLoggerDirectory
        {
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.TbaLogSubdirectory); }
        }
        public static string MonitoringLogDirectory
        {
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.MonitoringDataLogSubdirectory); }
        }

        public static string LMToolLogDirectory
        {
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.LMToolLogSubdirectory); }
        }

        public static string CustomMonitoringLogDirectory
        {
            get { return Path.Combine(LogFilesDirectory, LogFilesDirectorySetting.CustomMonitoringLogSubdirectory); }
        }

        public static VcpLogFormat VcpLogFormat
        {
            get { return (VcpLogFormat)Get(); }
            set { Set(value); }
        }

        public static bool AyalonHifLogging
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static APhyAppLogFormat APhyAppLogFormat
        {
            get { return (APhyAppLogFormat)Get(); }
            set { Set(value); }
        }

        public static bool APhySdkFunctionsLogging
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static int MaxUserLogMessages
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int MaxUserLogMessageLength
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int BackupLogFilesNumber
        {
            get { return (int)Get(); }
            set { Set(value); }
        }
        #endregion

        #region Monitoring

        public static uint FiberRefreshRate
        {
            get { return (uint)Get(); }
            set { Set(value); }
        }

        public static bool FiberAutoRefreshEnabled
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static uint IndicationsRefreshRate
        {
            get { return (uint)Get(); }
            set { Set(value); }
        }

        public static bool IndicationsAutoRefreshEnabled
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static uint InterfacesRefreshRate
        {
            get { return (uint)Get(); }
            set { Set(value); }
        }

        public static bool InterfacesAutoRefreshEnabled
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        public static uint HdcpRefreshRate
        {
            get { return (uint)Get(); }
            set { Set(value); }
        }

        public static bool HdcpAutoRefreshEnabled
        {
            get { return (bool)Get(); }
            set { Set(value); }
        }

        #endregion

        #region Mappings

        public static EnumDefinition UptFileNumberSetupMappings
        {
            get { return (EnumDefinition)Get(); }
            set { Set(value); }
        }

        public static EnumDefinition UptFileNumberBoardMappings
        {
            get { return (EnumDefinition)Get(); }
            set { Set(value); }
        }

        public static EnumDefinition UptFileNumberDeviceMappings
        {
            get { return (EnumDefinition)Get(); }
            set { Set(value); }
        }

        public static string XmlAdditionalDirectory
        {
            // A stored null reads back as an empty string, and surrounding whitespace is trimmed
            // both when writing and when reading.
            get { return ((string)Get())?.Trim() ?? string.Empty; }
            set { Set(value?.Trim() ?? string.Empty); }
        }

        #endregion

        #region Server

        public static int DevicePollingTimeout
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int ServerResponseTimeout
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static string ServerCustomPath
        {
            get { return (string)Get(); }
            set { Set(value); }
        }

        #endregion

        #region Share

        public static string ShareServiceAddress
        {
            get { return (string)Get(); }
            set { Set(value); }
        }

        public static int ShareResponseTimeout
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        public static int ShareFollowerPollingDelay
        {
            get { return (int)Get(); }
            set { Set(value); }
        }

        #endregion
        #region Logger

        public static string LoggerLocalPath
        {
            get { return (string)Get(); }
            set { Set(value); }
        }

        #endregion

        #region SSC (SPI)

        public static int[] UartBaudRateStandardList
        {
            get { return (int[])Get(); }
            set { Set(value.Distinct().OrderBy(x => x).ToArray()); }
        }

        public static void AddUartBaudRate(int rate)
        {
            // The setter sorts and deduplicates again, so the list stays ascending with unique
            // rates.
            UartBaudRateStandardList = UartBaudRateStandardList.Union(new int[] { rate }).OrderBy(x => x).ToArray();
        }

        public static int[] UartBaudRateDetectionList
        {
            // Not a separate setting; returns the same array as UartBaudRateStandardList.
            get { return UartBaudRateStandardList; }
        }

        public static int I2cBitRate
        {
            get { return (int)Get(); }
            set { Set(value); }
        }
        #endregion

        #endregion

        #region Theme

        /// <summary>
        /// Kept only in this field, not in the table, so Load, Save and SetToDefault never touch
        /// it.
        /// </summary>
        private static string _themeName = "Office2019Colorful";
        public static string ThemeName
        {
            get { return _themeName; }
            // This setter publishes the change itself through OnSettingChanged after storing the
            // new name.
            set { _themeName = value; OnSettingChanged(nameof(ThemeName), value); }
        }

        #endregion

        public static void SetToDefault()
        {
            // Resets every entry in the table; ThemeName keeps its current value.
            foreach (var item in _instance._settings.Values)
            {
                item.SetToDefault();
            }
        }

        /// <summary>
        /// Static initializers run in textual order, so SettingsStorageFolder must stay after
        /// SettingsStorageFile, and the paths built from the folder must stay after both.
        /// </summary>
        public static readonly string SettingsStorageFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("Privito", "ValUE", "SettingsStorage.val"));
        public static readonly string SettingsStorageFolder = Path.GetDirectoryName(SettingsStorageFile);
        public static readonly string EulaMarkerFile = Path.Combine(SettingsStorageFolder, "eula");
        public static readonly string UptMappingsFile = Path.Combine(SettingsStorageFolder, "SettingsStorage.VA6KUptMappings.val");
        public static readonly string RecentConfigurationsFile = Path.Combine(SettingsStorageFolder, "RecentConfigurations.val");
        /// <summary>
        /// Trailing slashes and backslashes are trimmed so later Path.Combine calls start from a
        /// bare directory path.
        /// </summary>
        public static readonly string LocalDirectory = AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>
        /// Composite format string whose {0} is replaced with a name to form a new topology project
        /// name.
        /// </summary>
        public static readonly string NewTopologyProjectNameTamplate = "{0}_topology";
        public static readonly string DefaultTopologyProjectsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.Combine("ValUE", "TopologyProjects"));
        public static readonly string PluginsDirectory = Path.Combine(LocalDirectory, "Plugins");

        /// <summary>
        /// The directory is ensured first, then the main file and the UPT mappings file are loaded;
        /// each storage only fills settings whose StorageType matches its own.
        /// </summary>
        public static void Load()
        {
            CheckDirectory();

            Load(new ValUESettingsStorage(SettingsStorageFile));
            Load(new UptMappingsStorage(UptMappingsFile));
        }

        public static void Save()
        {
            // Save mirrors Load: same directory check, same two files, same StorageType filter.
            CheckDirectory();

            Save(new ValUESettingsStorage(SettingsStorageFile));
            Save(new UptMappingsStorage(UptMappingsFile));
        }

        public static bool ValidatePassword(string password)
        {
            return "PASSWORD_PLACEHOLDER".Equals(password);
        }

        #region Utilities

        private static void CheckDirectory()
        {
            // Yields the same directory as SettingsStorageFolder, and CreateDirectory also creates
            // any missing parent folders.
            string directory = Path.GetDirectoryName(SettingsStorageFile);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// The settingName parameter is filled with the calling property's name; an unknown name
        /// throws an ArgumentException that names it, and null is only possible if a caller passes
        /// it explicitly.
        /// </summary>
        private static object Get([CallerMemberName] string settingName = null)
        {
            if (settingName == null) { throw new ArgumentException("name"); }
            if (!_instance._settings.ContainsKey(settingName)) { throw new ArgumentException(string.Format("Setting with name {0} does not exist.", settingName)); }

            return _instance._settings[settingName].Value;
        }

        /// <summary>
        /// The value is passed to Setting.SetValue, which may reject it; Load catches such failures
        /// and falls back to the default.
        /// </summary>
        private static void Set(object value, [CallerMemberName] string settingName = null)
        {
            if (settingName == null) { throw new ArgumentException("name"); }
            if (!_instance._settings.ContainsKey(settingName)) { throw new ArgumentException(string.Format("Setting with name {0} does not exist.", settingName)); }

            _instance._settings[settingName].SetValue(value);
        }

        /// <summary>
        /// Wraps the name and new value in a SettingChangedEvent and publishes it through
        /// EventAggregator.
        /// </summary>
        private static void OnSettingChanged(string name, object value)
        {
            EventAggregator.Publish(new SettingChangedEvent(name, value));
        }

        #endregion

        #region Load / Save

        private static void Load(ValUESettingsStorage storage)
        {
            // Each matching setting is looked up by its current StorageName, then by
            // StorageNameOld if that exists and the first lookup returned null; a setting still
            // without content is reset to its default.
            foreach (var setting in _instance._settings.Values.Where(x => x.StorageType == storage.StorageType))
            {
                string content = storage[setting.StorageName];

                if (content == null && setting.StorageNameOld != null)
                {
                    content = storage[setting.StorageNameOld];
                }

                if (content == null)
                {
                    setting.SetToDefault();
                }
                else
                {
                    // Parse
                    object value = null;
                    // Loading runs in two guarded stages so that one bad entry does not stop the
                    // rest of the file: a parse failure substitutes ValueDefault, which still goes
                    // through SetValue. A failing SetValue resets the setting to its default. Both
                    // cases log a warning and loading continues with the next setting.
                    try
                    {
                        value = setting.Parse(content);
                    }
                    catch
                    {
                        value = setting.ValueDefault;
                        Logs.Default.Warn("Could not parse value for \"" + setting.Name + "\" setting. Default value is used.");
                    }

                    // Try to set
                    try
                    {
                        setting.SetValue(value);
                    }
                    catch
                    {
                        setting.SetToDefault();
                        Logs.Default.Warn("Could not apply value for \"" + setting.Name + "\" setting. Default value is used.");
                    }
                }
            }
        }

        private static void Save(ValUESettingsStorage storage)
        {
            foreach (var setting in _instance._settings.Values.Where(x => x.StorageType == storage.StorageType))
            {
                // Values are written only under StorageName, so a value that was read through
                // StorageNameOld is stored under the current name from the next save onward.
                storage[setting.StorageName] = setting.Save();
            }

            // The storage is written out once, after all matching settings have been copied into
            // it.
            storage.Save();
        }

        #endregion

        /// <summary>
        /// Linear search on the exact runtime type, so an instance of a subclass of T does not
        /// match; returns the instance held in the table, and throws a plain Exception if no entry
        /// has that type.
        /// </summary>
        public T GetSetting<T>() where T : Setting
        {
            foreach (var setting in _settings)
            {
                if (setting.Value.GetType() == typeof(T))
                {
                    return (T)setting.Value;
                }
            }

            throw new Exception($"Could not find setting of type {typeof(T)}.");
        }

        /// <summary>
        /// Typed counterpart of the static Get, finding the setting by type through GetSetting.
        /// </summary>
        public object Get<T>() where T : Setting
        {
            return GetSetting<T>().Value;
        }

        /// <summary>
        /// Typed counterpart of the static Set; the value still goes through the found setting's
        /// SetValue.
        /// </summary>
        public void Set<T>(object value) where T : Setting
        {
            GetSetting<T>().SetValue(value);
        }
    }
}
