/*
 * Converts between BIST traffic utilization and packet delay through BistCalculator, after
 * checking the inputs and filling zero values with chip-family defaults.
 */
using Privito.Abstractions;

namespace ValUE.Business.Bist
{
    public class BistCalculations
    {
        private Chip _chip;

        public BistCalculations(Chip chip)
        {
            _chip = chip;
        }

        public BistCalculations() : this(null)
        {
        }

        /// <summary>
        /// Only Pam1, Pam3 and Pam4 can be calculated; any other BIST mode makes both calculations
        /// return 0.
        /// </summary>
        private bool CanCalculate(PamMode mode)
        {
            switch (mode)
            {
                case PamMode.Pam1:
                case PamMode.Pam3:
                case PamMode.Pam4:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns 0 if any argument is null; otherwise a zero clock, symbol rate or link PAM is
        /// replaced with its default, and the result is capped at 900.
        /// </summary>
        public double CalculateUtilization(PamMode? bistPam, PamMode? linkPam, uint? packetDelay, ClockFrequency? frequency, uint? packetLength, SymbolRate? sampleRate)
        {
            double result = 0;
            if (bistPam.HasValue && linkPam.HasValue && packetLength != null && packetDelay != null && frequency != null && sampleRate != null && CanCalculate(bistPam.Value))
            {
                ClockFrequency clock = GetSystemClockOrDefault(frequency.Value);
                SymbolRate rate = GetSymbolRateOrDefault(sampleRate.Value);

                PamMode linkModeLin = GetLinkPamOrDefault(linkPam.Value);

                result = BistCalculator.CalculateUtilization(bistPam.Value, linkModeLin, rate, clock, packetLength.Value, packetDelay.Value);
                if (result > 900) result = 900.0;
            }

            return result;
        }

        /// <summary>
        /// Needs the same inputs as CalculateUtilization, with utilization in place of the delay,
        /// and returns 0 under the same conditions.
        /// </summary>
        public double CalculatePacketDelay(PamMode? bistPam, PamMode? linkPam, ClockFrequency? frequency, SymbolRate? sampleRate, uint? packetLength, double? utilization)
        {
            double result = 0;

            if (bistPam.HasValue && linkPam.HasValue && packetLength != null && utilization != null && frequency != null && sampleRate != null && CanCalculate(bistPam.Value))
            {
                // Zero utilization maps straight to 65535 without calling the calculator.
                if (utilization == 0)
                {
                    result = 65535.0;
                }
                else
                {
                    ClockFrequency clock = GetSystemClockOrDefault(frequency.Value);
                    SymbolRate rate = GetSymbolRateOrDefault(sampleRate.Value);
                    PamMode linkModeLin = GetLinkPamOrDefault(linkPam.Value);

                    result = BistCalculator.CalculatePacketDelay(bistPam.Value, linkModeLin, packetLength.Value, utilization.Value, clock, rate);
                }
            }

            return result;
        }

        /// <summary>
        /// Without a chip, as with the parameterless constructor, defaults come from
        /// ChipFamily.Unknown; e.g. frequency 0 on a chip is replaced by that chip family's default
        /// clock.
        /// </summary>
        private ClockFrequency GetSystemClockOrDefault(ClockFrequency frequency) => frequency != 0 ? frequency : BistCalculator.GetDefaultClockFrequency(_chip?.Family ?? ChipFamily.Unknown);
        private SymbolRate GetSymbolRateOrDefault(SymbolRate rate) => rate != 0 ? rate : BistCalculator.GetDefaultSymbolRate(_chip?.Family ?? ChipFamily.Unknown);
        private PamMode GetLinkPamOrDefault(PamMode value) => value != 0 ? value : BistCalculator.GetDefaultLinkPamMode(_chip?.Family ?? ChipFamily.Unknown);
    }
}
