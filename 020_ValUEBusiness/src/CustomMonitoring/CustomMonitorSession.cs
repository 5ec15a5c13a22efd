using System;
using System.Collections.Generic;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// One custom monitoring run: its timing, the chips with their targets, the script that holds
    /// the readers and converters, and how the log is written.
    /// </summary>
    public class CustomMonitorSession
    {
        /// <summary>
        /// Minutes; 0 with IsSnapshot reads once.
        /// </summary>
        public int Duration { get; set; }

        public int SamplingIntervalMS { get; set; }

        public bool IsSnapshot { get; set; }

        public CustomMonitorScriptInfo ScriptInfo { get; set; } = CustomMonitorScriptInfo.Empty;

        public CustomMonitorMetadata Metadata { get; set; }

        public List<CustomMonitorAgentSession> ChipSessions { get; set; } = new List<CustomMonitorAgentSession>();

        public string LogFile { get; set; }

        public bool EncryptOutput { get; set; }

        public string TimestampFormat { get; set; }

        /// <summary>
        /// Text logged for a value that could not be read.
        /// </summary>
        public string NoValue { get; set; }

        public List<CustomMonitorUserComment> Comments { get; set; } = new List<CustomMonitorUserComment>();
    }

    /// <summary>
    /// A note the user attached to a moment of a run.
    /// </summary>
    [Serializable]
    public class CustomMonitorUserComment
    {
        public DateTime Timestamp { get; set; }

        public string Text { get; set; }
    }
}
