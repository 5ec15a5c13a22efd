/*
 * Carries the PER and BER counter seeds and the window, alpha and beta values that
 * DataMonitorSession.ApplySettings copies into a session. The defaults equal the session's own
 * defaults, and the counters start at zero.
 */
namespace ValUE.Business.Monitoring
{
    public class DataMonitorSettings
    {
    #region PER

        public ulong RecievedPacketsCount { get; set; }

        public ulong CrcErrorPacketsCount { get; set; }

        public ulong PerWindow { get; set; } = 10000000;

        public float PerAlpha { get; set; } = 0.8f;

        public float PerBeta { get; set; } = 0.2f;
        #endregion

        #region BER
        public ulong BistRxBitsCount { get; set; }

        public ulong BistRxBitErrorCount { get; set; }

        public ulong BerWindow { get; set; } = 10000000000;

        public float BerAlpha { get; set; } = 0.8f;

        public float BerBeta { get; set; } = 0.2f;
        #endregion
    }
}
