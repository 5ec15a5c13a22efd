/*
 * Holds the configuration file path and its script info for the custom monitor parsers, plus a
 * shared instance built from empty strings.
 */
using System.IO;

namespace ValUE.Business.CustomMonitoring
{
    public class CustomMonitorConfigContext
    {
        public string ConfigPath { get; set; }
        /// <summary>
        /// Derived on every read, so it follows later changes to ConfigPath and stays null while
        /// the path is null.
        /// </summary>
        public string ConfigDir => ConfigPath == null ? null : Path.GetDirectoryName(ConfigPath);
        public CustomMonitorScriptInfo ScriptInfo { get; set; }

        /// <summary>
        /// The shared instance is mutable, so changing its properties affects every user of Empty.
        /// </summary>
        public static CustomMonitorConfigContext Empty { get; private set; } = new CustomMonitorConfigContext()
        {
            ConfigPath = string.Empty,
            ScriptInfo = new CustomMonitorScriptInfo(string.Empty)
        };
    }
}
