/*
 * Maps clock frequency values to short labels for display and to clock periods in whole
 * nanoseconds. The label lookup falls back to the enum name. The period lookup throws for any
 * value it does not list, None included.
 */
using System;

namespace Privito.Abstractions
{
    public static class ClockFrequencyExtensions
    {
        public static string GetDisplayName(this ClockFrequency frequency)
        {
            switch (frequency)
            {
                case ClockFrequency.None: return "N/A";

                case ClockFrequency.Clock_125_MHz: return "125";
                case ClockFrequency.Clock_167_MHz: return "167";
                case ClockFrequency.Clock_250_MHz: return "250";
                case ClockFrequency.Clock_333_Mhz: return "333";
                default:
                    return frequency.ToString();

            }
        }

        /// <summary>
        /// Each period is 1000 divided by the MHz value, rounded to the nearest whole nanosecond:
        /// 1000/125 gives 8, and 1000/167 ≈ 5.99 gives 6.
        /// </summary>
        public static byte ToNanoSeconds(this ClockFrequency frequency)
        {
            switch (frequency)
            {
                case ClockFrequency.Clock_125_MHz: return (byte)8;
                case ClockFrequency.Clock_167_MHz: return (byte)6;
                case ClockFrequency.Clock_250_MHz: return (byte)4;
                case ClockFrequency.Clock_333_Mhz: return (byte)3;
                default: throw new Exception($"Failed to convert clock frequency to nano seconds: {frequency}.");
            }
        }
    }
}
