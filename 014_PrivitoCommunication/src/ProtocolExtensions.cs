/*
 * Maps each ProtocolType to a ProtocolFamily and answers yes-or-no questions about protocols and
 * interface types. SupportsHif1 and SupportsVcp rely on the family switch, while the other checks
 * compare values directly. Adding a protocol to a family therefore means editing the switch.
 */
namespace Privito.Communication
{
    /// <summary>
    /// Classifies protocols and interfaces by the family of exchange they carry.
    /// </summary>
    public static class ProtocolExtensions
    {
        public static ProtocolFamily GetProtocolFamily(this ProtocolType protocol)
        {
            switch (protocol)
            {
                case ProtocolType.Dbg:
                    return ProtocolFamily.DBG;
                case ProtocolType.Hif1OverDbg:
                case ProtocolType.Hif1OverI2c:
                    return ProtocolFamily.HIF1;
                case ProtocolType.VcpOverDbg:
                case ProtocolType.VcpOverRif:
                case ProtocolType.VcpOverI2c:
                case ProtocolType.VcpOverHid:
                case ProtocolType.VcpOverEthernet:
                case ProtocolType.VCPSdiMaxSpi:
                case ProtocolType.VCPArgonSpi:
                case ProtocolType.VCPSdiMaxUsbCtrl:
                    return ProtocolFamily.VCP;
                case ProtocolType.Acmp:
                    return ProtocolFamily.ACMP;
                default:
                    return ProtocolFamily.None;
            }
        }

        /// <summary>
        /// True for DBG itself and for the protocols carried over DBG text commands.
        /// </summary>
        public static bool SupportsDbg(this ProtocolType protocol) =>
            protocol == ProtocolType.Dbg || protocol == ProtocolType.Hif1OverDbg || protocol == ProtocolType.VcpOverDbg;

        /// <summary>
        /// Covers both Hif1OverDbg and Hif1OverI2c; because SupportsDbg checks the carrier instead,
        /// Hif1OverDbg answers true to both.
        /// </summary>
        public static bool SupportsHif1(this ProtocolType protocol) => protocol.GetProtocolFamily() == ProtocolFamily.HIF1;

        public static bool SupportsVcp(this ProtocolType protocol) => protocol.GetProtocolFamily() == ProtocolFamily.VCP;

        public static bool IsAcmp(this ProtocolType protocol) => protocol == ProtocolType.Acmp;

        public static bool IsAPhyApp(this ProtocolType protocol) => protocol == ProtocolType.APhyApp;

        /// <summary>
        /// These InterfaceType overloads mirror the ProtocolType ones, and the call is resolved by
        /// the type of the argument.
        /// </summary>
        public static bool IsAcmp(this InterfaceType @interface) => @interface == InterfaceType.Acmp;

        public static bool IsAPhyApp(this InterfaceType @interface) => @interface == InterfaceType.APhyApp;

        public static bool IsAPhyAppOrAcmp(this InterfaceType @interface) => @interface.IsAPhyApp() || @interface.IsAcmp();
    }
}
