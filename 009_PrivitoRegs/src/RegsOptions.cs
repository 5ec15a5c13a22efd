namespace Privito.Regs
{
    public static class RegsOptions
    {
        /// <summary>
        /// When set, the INI parser also logs the duplicates it skips (they are always kept as
        /// database issues).
        /// </summary>
        public static bool RegDbCoherenceCheckingLoggingEnabled { get; set; }
    }
}
