/*
 * Holds a BIST generator's settings and state, read from and written to the hardware targets and
 * filled in by the utilization and delay calculations. Mode comes from NumberOfPackets alone.
 */
using Privito.Abstractions;

namespace ValUE.Business.Bist
{
    public class BistGeneratorConfig
    {
        /// <summary>
        /// A new config starts with 0 packets (continuous), length 1 and delay 1.
        /// </summary>
        public uint? NumberOfPackets { get; set; } = 0;
        public byte? PacketLength { get; set; } = 1;
        public ushort? PacketDelay { get; set; } = 1;
        public bool IsEnabled { get; set; }
        public PamMode LinkPam { get; set; }
        public PamMode BistPam { get; set; }
        public SymbolRate SymbolRate { get; set; }
        public ClockFrequency SystemClock { get; set; }
        public uint? NumbersOfSentPackets { get; set; }
        public double Utilization { get; set; }

        public BistGeneratorMode Mode
        {
            get
            {
                // Null means None, a positive count is one burst of that many packets, and 0 means
                // continuous.
                if (NumberOfPackets is null) return BistGeneratorMode.None;
                if (NumberOfPackets > 0) return BistGeneratorMode.SingleBurst;
                return BistGeneratorMode.Continuous;
            }
        }
        /// <summary>
        /// Zero length, delay and counts with clock and symbol rate left on Autoselect; the targets
        /// and the generator fall back to it on load failure.
        /// </summary>
        public static BistGeneratorConfig Empty = new BistGeneratorConfig { PacketLength = 0, PacketDelay = 0, NumberOfPackets = 0, NumbersOfSentPackets = 0, SymbolRate = SymbolRate.Autoselect, SystemClock = ClockFrequency.Autoselect };

    }
}
