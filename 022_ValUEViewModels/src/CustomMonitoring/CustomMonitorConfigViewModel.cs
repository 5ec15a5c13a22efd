/*
 * Loads a monitoring config from a file path when it is constructed, and keeps the file name
 * without its extension, the full path and a Metadata wrapper. Metadata stays null when the config
 * has none.
 */
using Privito.Abstractions;
using ValUE.Business.CustomMonitoring;
using System.IO;
using System.Linq;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class CustomMonitorConfigViewModel : ViewModelBaseExtended
    {
        public CustomMonitorConfig Config { get; private set; }

        public CustomMonitorScriptInfo Script => Config.Script;

        public CustomMonitorConfigViewModel(string configFilePath)
        {
            var manager = new CustomMonitorConfigManager();
            Config = manager.LoadConfig(configFilePath);

            FileName = Path.GetFileNameWithoutExtension(configFilePath);
            FilePath = configFilePath;

            if (Config.Metadata != null)
            {
                Metadata = new MetadataViewModel(Config.Metadata);
            }
        }

        public MetadataViewModel Metadata { get; private set; }

        public string FileName { get; private set; }

        public string FilePath { get; private set; }

        /// <summary>
        /// An empty Families list means every family is supported. A list holding only one family
        /// accepts only that family.
        /// </summary>
        public bool SupportsFamily(ChipFamily family)
        {
            return !Config.Families.Any() || Config.Families.Contains(family);
        }
    }
}
