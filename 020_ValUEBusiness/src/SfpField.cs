/*
 * Each member names one SFP field and carries its page, byte offset, byte length and parser; Sfp
 * reads these through reflection.
 */
namespace ValUE.Business
{
    public enum SfpField
    {
        [SfpFieldInfo("SFP Type", SfpPage.A0, 0, 1, typeof(Sfp.SfpIdentifierParser))]
        Identifier,

        [SfpFieldInfo("SFP Vendor OUI ID", SfpPage.A0, 37, 3, typeof(Sfp.HexParser))]
        VendorOui,

        /// <summary>
        /// Offset 40 with length 16 covers bytes 40 to 55, so VendorRev starts right after at 56.
        /// </summary>
        [SfpFieldInfo("SFP Vendor Part Number", SfpPage.A0, 40, 16, typeof(Sfp.AsciiParser))]
        VendorPn,

        [SfpFieldInfo("SFP Vendor Revision", SfpPage.A0, 56, 4, typeof(Sfp.AsciiParser))]
        VendorRev,

        [SfpFieldInfo("SFP Vendor Serial Number", SfpPage.A0, 68, 16, typeof(Sfp.AsciiParser))]
        VendorSn,

        [SfpFieldInfo("Diagnostic Monitoring Type", SfpPage.A0, 92, 1, typeof(Sfp.SfpDiagTypeParser))]
        DiagMonitoringType,

        /// <summary>
        /// Two bytes at offsets 96 and 97 of the second page, read big-endian by the parser.
        /// </summary>
        [SfpFieldInfo("SFP Temperature", SfpPage.A2, 96, 2, typeof(Sfp.TemperatureParser))]
        Temperature,

        [SfpFieldInfo("SFP TX Bias Current", SfpPage.A2, 100, 2, typeof(Sfp.BiasCurrentParser))]
        TxBiasCurrent,

        [SfpFieldInfo("SFP TX Power", SfpPage.A2, 102, 2, typeof(Sfp.TxRxPowerParser))]
        TxPower,

        [SfpFieldInfo("SFP RX Power", SfpPage.A2, 104, 2, typeof(Sfp.TxRxPowerParser))]
        RxPower
    }
}
