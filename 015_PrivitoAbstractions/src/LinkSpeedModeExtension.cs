/*
 * Labels each link speed mode with its two rates separated by a slash, such as "6Gbps/1Gbps". The
 * asymmetric modes come in mirrored pairs, so "4Gbps/0.5Gbps" and "0.5Gbps/4Gbps" are different
 * members.
 */
namespace Privito.Abstractions
{
    public static class LinkSpeedModeExtension
    {
        public static string GetDisplayName(this LinkSpeedMode mode)
        {
            switch (mode)
            {
                case LinkSpeedMode.Gbps1_3PerGbps1_3:
                    return "1.3Gbps/1.3Gbps";
                case LinkSpeedMode.Gbps1_33PerGbps1_33:
                    return "1.33Gbps/1.33Gbps";
                case LinkSpeedMode.Gbps2PerGbps2:
                    return "2Gbps/2Gbps";
                case LinkSpeedMode.Gbps4PerGbps4:
                    return "4Gbps/4Gbps";
                case LinkSpeedMode.Gbps6PerGbps6:
                    return "6Gbps/6Gbps";
                case LinkSpeedMode.Gbps4PerGbps0_5:
                    return "4Gbps/0.5Gbps";
                case LinkSpeedMode.Gbps0_5PerGbps4:
                    return "0.5Gbps/4Gbps";
                case LinkSpeedMode.Gbps6PerGbps1:
                    return "6Gbps/1Gbps";
                case LinkSpeedMode.Gbps1PerGbps6:
                    return "1Gbps/6Gbps";

                default:
                    // Unlike LinkRate, an unlisted mode shows "N/A" rather than its enum name, so
                    // a new member's label is hidden until a case is added.
                    return "N/A";
            }
        }
    }
}
