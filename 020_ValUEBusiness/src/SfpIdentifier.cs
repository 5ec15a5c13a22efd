/*
 * Identifier codes of an SFP module, each with display text in a Description attribute, running
 * from 0x00 Unknown through 0x15 with no gaps.
 */
using System.ComponentModel;

namespace ValUE.Business
{
    /// <summary>
    /// Casting a byte above 0x15 to this enum gives an unnamed value, not Unknown, so code that
    /// reads the identifier byte must handle that case itself.
    /// </summary>
    public enum SfpIdentifier : byte {
        /// <summary>
        /// Unknown is also the zero value, so a default SfpIdentifier reads as Unknown.
        /// </summary>
        [Description("Unknown or unspecified")]
        Unknown = 0x00,

        [Description("GBIC")]
        Gbic = 0x01,

        [Description("Module soldered to motherboard (ex: SFF)")]
        SolderedToMb = 0x02,

        [Description("SFP or SFP+")]
        SfpOrSfpPlus = 0x03,

        [Description("300 pin XBI")]
        Module300PinXbi = 0x04,

        [Description("XENPAK")]
        Xenpak = 0x05,

        [Description("XFP")]
        Xfp = 0x06,

        [Description("XFF")]
        Xff = 0x07,

        [Description("XFP-E")]
        XfpE = 0x08,

        [Description("XPAK")]
        Xpak = 0x09,

        [Description("X2")]
        X2 = 0x0a,

        [Description("DWDM-SFP/SFP+")]
        DwdmSfpOrSfpPlus = 0x0b,

        /// <summary>
        /// Member names cannot hold punctuation, so the Description carries the display form, for
        /// example "QSFP+ (SFF-8436)" for QsfpPlusAkaSff8436.
        /// </summary>
        [Description("QSFP (INF-8438)")]
        QsfpAkaInf8438 = 0x0c,

        [Description("QSFP+ (SFF-8436)")]
        QsfpPlusAkaSff8436 = 0x0d,

        [Description("CXP")]
        Cxp = 0x0e,

        [Description("Shielded Mini Multilane HD 4X")]
        ShieldedMiniMultilaneHd4x = 0x0f,

        [Description("Shielded Mini Multilane HD 8X")]
        ShieldedMiniMultilaneHd8x = 0x10,

        [Description("QSFP28 (SFF-8636)")]
        Qsfp28AkaSff8636 = 0x11,

        [Description("CXP2 (aka CXP28)")]
        Cxp2AkaCxp28 = 0x12,

        [Description("CDFP")]
        Cdfp = 0x13,

        [Description("Shielded Mini Multilane HD 4X Fanout")]
        ShieldedMiniMultilaneHd4xFanout = 0x14,

        [Description("Shielded Mini Multilane HD 8X Fanout")]
        ShieldedMiniMultilaneHd8xFanout = 0x15,
    }
}
