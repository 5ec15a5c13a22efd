using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// A custom monitor configuration file: its script, the families it applies to, the scopes
    /// (charts) with their targets, the session handlers, the metadata form and how the log is
    /// written. Read by CustomMonitorConfigManager.
    /// </summary>
    public class CustomMonitorConfig
    {
        public string FilePath { get; set; }

        public CustomMonitorScriptInfo Script { get; set; } = CustomMonitorScriptInfo.Empty;

        /// <summary>
        /// Empty: every family.
        /// </summary>
        public List<ChipFamily> Families { get; } = new List<ChipFamily>();

        public List<CustomMonitorScopeConfig> Scopes { get; } = new List<CustomMonitorScopeConfig>();

        public IEnumerable<CustomMonitorTargetConfig> Targets => Scopes.SelectMany(x => x.Targets);

        /// <summary>
        /// The session handlers (start, end, sampling start and end) the script holds.
        /// </summary>
        public List<CustomMonitorHandlerInfo> DefaultHandlers { get; } = new List<CustomMonitorHandlerInfo>();

        public CustomMonitorMetadata Metadata { get; set; }

        public bool EncryptOutput { get; set; }

        public string TimestampFormat { get; set; }

        /// <summary>
        /// Logged for a value that could not be read.
        /// </summary>
        public string NoValue { get; set; }
    }
}
