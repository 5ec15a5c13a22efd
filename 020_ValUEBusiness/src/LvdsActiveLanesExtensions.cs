/*
 * Turns an LvdsLanesMode into display text, where each lane count is shown with its one clock
 * lane, or into a plain lane count.
 */
using System;
using Privito.Communication;

namespace ValUE.Business
{
    public static class LvdsActiveLanesExtensions
    {
        public static string ToText(this LvdsLanesMode mode)
        {
            switch (mode)
            {
                case LvdsLanesMode.NotAvailable: return "N/A";
                case LvdsLanesMode.Four: return "4 lanes + 1 clock";
                case LvdsLanesMode.Five: return "5 lanes + 1 clock";
                case LvdsLanesMode.Six: return "6 lanes + 1 clock";
                case LvdsLanesMode.Eight: return "8 lanes + 1 clock";
            }
            throw new ArgumentException("Unknown enum member: " + mode.ToString());
        }

        /// <summary>
        /// Returns null instead of throwing for NotAvailable or any unlisted mode, so callers must
        /// handle a missing count, whereas ToText throws on unlisted modes.
        /// </summary>
        public static int? ToNumber(this LvdsLanesMode mode)
        {
            switch (mode)
            {
                case LvdsLanesMode.Four: return 4;
                case LvdsLanesMode.Five: return 5;
                case LvdsLanesMode.Six: return 6;
                case LvdsLanesMode.Eight: return 8;
            }
            return null;
        }
    }
}
