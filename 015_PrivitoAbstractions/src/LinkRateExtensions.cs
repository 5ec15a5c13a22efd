/*
 * Turns a LinkRate into a label with its unit, such as "125 Mbps" or "1.33 Gbps", and shows None
 * as "N/A".
 */
namespace Privito.Abstractions
{    
    public static class LinkRateExtensions
    {
        public static string GetDisplayName(this LinkRate rate)
        {
            switch (rate)
            {
                case LinkRate.Mbps125:
                    return "125 Mbps";

                case LinkRate.Mbps250:
                    return "250 Mbps";

                case LinkRate.Mbps500:
                    return "500 Mbps";

                case LinkRate.Mbps667:
                    return "667 Mbps";

                case LinkRate.Mbps750:
                    return "750 Mbps";

                case LinkRate.Mbps1000:
                    return "1000 Mbps";

                case LinkRate.Gbps1_33:
                    return "1.33 Gbps";

                case LinkRate.Gbps1_5:
                    return "1.5 Gbps";

                case LinkRate.Gbps2:
                    return "2 Gbps";

                case LinkRate.None:
                    return "N/A";

                default:
                    // A member with no case falls back to its enum name, or to its number if it is
                    // unnamed. Adding a rate therefore never throws, but the raw name shows until
                    // a case is added.
                    return $"{rate}";
            }
        }
    }
}
