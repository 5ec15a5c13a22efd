/*
 * Gives the official name for each link type and reports which types support cable diagnostics.
 */
namespace Privito.Abstractions
{
    public static class LinkTypeExtensions
    {
        public static string GetOfficialName(this LinkType type)
        {
            switch (type)
            {
                case LinkType.Hdbt:
                    return "HDBaseT";

                case LinkType.Hdi:
                    return "DHDI";

                case LinkType.APhy:
                    return "A-PHY";

                case LinkType.Csi:
                    return "CSI";

                default:
                    // A type without an official name here falls back to its enum member name.
                    return type.ToString();
            }
        }

        public static bool SupportsCableDiagnostics(this LinkType type)
        {
            // Only HDBaseT and A-PHY return true. DHDI, CSI and every other type return false.
            return type == LinkType.Hdbt || type == LinkType.APhy;
        }
    }
}
