/*
 * Describes a symbol rate in three ways: a label with its unit, a bare number, and the length of
 * one symbol in nanoseconds. The two label methods show "N/A" for None and fall back to the enum
 * name for unlisted values. ToNanoSeconds has no fallback and throws for None and for any value it
 * does not list.
 */
using System;

namespace Privito.Abstractions
{
    public static class SymbolRateExtensions
    {
        public static string GetDisplayName(this SymbolRate rate)
        {
            switch (rate)
            {
                case SymbolRate.None:
                    return "N/A";

                case SymbolRate.Msps62_5:
                    return "62.5 Msps";

                case SymbolRate.Msps125:
                    return "125 Msps";

                case SymbolRate.Msps250:
                    return "250 Msps";

                case SymbolRate.Msps333:
                    return "333 Msps";

                case SymbolRate.Msps500:
                    return "500 Msps";

                case SymbolRate.Msps1000:
                    return "1000 Msps";

                default:
                    return $"{rate}";
            }
        }

        /// <summary>
        /// Gives the same numbers as GetDisplayName without the "Msps" suffix, with the same "N/A"
        /// and enum-name fallbacks.
        /// </summary>
        public static string GetShortDisplayName(this SymbolRate rate)
        {
            switch (rate)
            {
                case SymbolRate.None:
                    return "N/A";
                case SymbolRate.Msps62_5:
                    return "62.5";
                case SymbolRate.Msps125:
                    return "125";
                case SymbolRate.Msps250:
                    return "250";
                case SymbolRate.Msps333:
                    return "333";
                case SymbolRate.Msps500:
                    return "500";
                case SymbolRate.Msps1000:
                    return "1000";
                default:
                    return $"{rate}";
            }
        }

        /// <summary>
        /// Returns the symbol period, 1000 divided by the rate in Msps. For example, 62.5 Msps
        /// gives 16 ns and 250 Msps gives 4 ns. For 333 Msps the exact period is about 3.003 ns,
        /// stored here as 3.
        /// </summary>
        public static byte ToNanoSeconds(this SymbolRate rate)
        {
            switch (rate)
            {
                case SymbolRate.Msps62_5:
                    return 16;
                case SymbolRate.Msps125:
                    return 8;
                case SymbolRate.Msps250:
                    return 4;
                case SymbolRate.Msps333:
                    return 3;
                case SymbolRate.Msps500:
                    return 2;
                case SymbolRate.Msps1000:
                    return 1;
                default:
                    // None has no period and lands here, along with any unlisted rate, and a plain
                    // System.Exception is thrown.
                    throw new Exception($"Failed to convert symbol rate to nano seconds: {rate}.");

            }
        }
    }
}
