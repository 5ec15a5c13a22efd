/*
 * Turns a CsiVcInputPortEnum value into a display label: the local port gives "Local" and A-PHY
 * ports 0 to 3 give "A-PHY n". Unlike the A-PHY ToText methods, an unlisted member throws
 * InvalidOperationException rather than falling back to ToString().
 */
namespace Privito.Communication.APhy
{
    public static class CsiVcInputPortExtensions
    {
        public static string GetDisplayName(this CsiVcInputPortEnum value)
        {
            switch (value)
            {
                case CsiVcInputPortEnum.CSI_VC_LOCAL_PORT:
                    return "Local";
                case CsiVcInputPortEnum.CSI_VC_APHY0_PORT:
                    return "A-PHY 0";
                case CsiVcInputPortEnum.CSI_VC_APHY1_PORT:
                    return "A-PHY 1";
                case CsiVcInputPortEnum.CSI_VC_APHY2_PORT:
                    return "A-PHY 2";
                case CsiVcInputPortEnum.CSI_VC_APHY3_PORT:
                    return "A-PHY 3";

                default:
                    throw new System.InvalidOperationException($"{value} is not Supported");
            }
        }
    }
}
