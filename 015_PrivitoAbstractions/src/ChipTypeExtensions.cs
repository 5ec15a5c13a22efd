/*
 * Maps chip types to chip families. GetFamily reads only a dictionary built once from the Families
 * table when the class is first used. SupportsUpt goes through GetFamily to the family's
 * generation checks. Several types may share a family, as the three HawkEye types do, but each
 * type may appear in the table only once.
 */
using System.Collections.Generic;
using System.Linq;

namespace Privito.Abstractions
{
    public static class ChipTypeExtensions
    {
        /// <summary>
        /// The family of every chip type. The first type listed for a family is its default
        /// (ChipFamilyExtensions.DefaultChipType). Types not listed have no family (None).
        /// </summary>
        internal static readonly KeyValuePair<ChipType, ChipFamily>[] Families =
        {
            Pair(ChipType.Ayalon, ChipFamily.Ayalon),
            Pair(ChipType.AYLCTAPRD, ChipFamily.Ayalon),
            Pair(ChipType.HD011, ChipFamily.Ayalon),
            Pair(ChipType.VCN2K, ChipFamily.Ayalon),
            Pair(ChipType.Va10430, ChipFamily.Ayalon),
            Pair(ChipType.Gen1Plus, ChipFamily.Gen1Plus),
            Pair(ChipType.Rudi, ChipFamily.Rudi),
            Pair(ChipType.Dan, ChipFamily.Dan),
            Pair(ChipType.Colligo, ChipFamily.Colligo),
            Pair(ChipType.Mara, ChipFamily.Mara),
            Pair(ChipType.Sherman_RevA, ChipFamily.Marvin1),
            Pair(ChipType.Sherman_RevB, ChipFamily.Marvin2),
            Pair(ChipType.Vs3K, ChipFamily.Vs3K),
            Pair(ChipType.VS3000, ChipFamily.VS3000),
            Pair(ChipType.VS6320, ChipFamily.VS6320),
            Pair(ChipType.VS6321, ChipFamily.VS6321),
            Pair(ChipType.Vs6620, ChipFamily.Vs6620),
            Pair(ChipType.Gen3_FXO, ChipFamily.Gen3_FXO),
            Pair(ChipType.Gen3_ZC, ChipFamily.Gen3_ZC),
            Pair(ChipType.Gen3_Select_SIP, ChipFamily.Gen3_Select_SIP),
            Pair(ChipType.Gen3_Select_Isolated, ChipFamily.Gen3_Select_Isolated),
            Pair(ChipType.Gen3_ZC_Select_Isolated, ChipFamily.Gen3_ZC_Select_Isolated),
            Pair(ChipType.Gen3_Ethernet, ChipFamily.Gen3_Ethernet),
            Pair(ChipType.IoPhoenix00, ChipFamily.IoPhoenix00),
            Pair(ChipType.IoPhoenix01, ChipFamily.IoPhoenix01),
            Pair(ChipType.IoPhoenixBootLoader, ChipFamily.IoPhoenixBootLoader),
            Pair(ChipType.Generic, ChipFamily.Generic),
            Pair(ChipType.Exceed, ChipFamily.Exceed),
            Pair(ChipType.Exceed41000, ChipFamily.Exceed41000),
            Pair(ChipType.Va41000, ChipFamily.Va41000),
            Pair(ChipType.Va41xx, ChipFamily.Va41xx),
            Pair(ChipType.VA41620, ChipFamily.VA41620),
            Pair(ChipType.VA41629, ChipFamily.VA41629),
            Pair(ChipType.Va6000, ChipFamily.Va6000),
            Pair(ChipType.VA6K, ChipFamily.VA6K),
            Pair(ChipType.VA6003, ChipFamily.VA6003),
            Pair(ChipType.Va6100, ChipFamily.Va6100),
            Pair(ChipType.Callisto, ChipFamily.Callisto),
            Pair(ChipType.Callisto6xx, ChipFamily.Callisto6xx),
            Pair(ChipType.Cheetah, ChipFamily.Cheetah),
            Pair(ChipType.Puma, ChipFamily.Puma),
            Pair(ChipType.VC500, ChipFamily.VC500),
            Pair(ChipType.IC_VENICE_V1, ChipFamily.Venice2),
            Pair(ChipType.Eagle, ChipFamily.Eagle),
            Pair(ChipType.HawkEye, ChipFamily.HawkEye),
            Pair(ChipType.HawkEyeHf2Tx, ChipFamily.HawkEye),
            Pair(ChipType.HawkEyeHf3Tx, ChipFamily.HawkEye),
            Pair(ChipType.SpidermanEQ, ChipFamily.Spiderman),
            Pair(ChipType.SdiTx, ChipFamily.OberonL),
            Pair(ChipType.VN8825B00, ChipFamily.VsG),
            Pair(ChipType.Va7000, ChipFamily.Va7000),
            Pair(ChipType.Va7031, ChipFamily.Va7031),
            Pair(ChipType.Va7031Ip, ChipFamily.Va7031Ip),
            Pair(ChipType.Va7044, ChipFamily.Va7044),
            Pair(ChipType.Gen3_APhy_M, ChipFamily.Gen3_APhy_M),
            Pair(ChipType.Gen3_APhy_G4, ChipFamily.Gen3_APhy_G4),
            Pair(ChipType.Lattice, ChipFamily.Lattice),
            Pair(ChipType.IT6670, ChipFamily.ITE),
            Pair(ChipType.Sil9396EQ, ChipFamily.Sil9396),
            Pair(ChipType.Sil9396TR, ChipFamily.Sil9396),
            Pair(ChipType.S5_0X10001000, ChipFamily.SystemControl),
        };

        /// <summary>
        /// Static field initializers run in textual order, so this line must stay below Families,
        /// or it would read a null array. ToDictionary throws on a repeated key, so listing a chip
        /// type twice makes the class fail to initialize, and every later use of it throws. The
        /// table's order lives in Families, not in this dictionary.
        /// </summary>
        static readonly Dictionary<ChipType, ChipFamily> _families = Families.ToDictionary(x => x.Key, x => x.Value);

        /// <summary>
        /// Only pairs its two arguments, to keep the table entries above short.
        /// </summary>
        static KeyValuePair<ChipType, ChipFamily> Pair(ChipType type, ChipFamily family) => new KeyValuePair<ChipType, ChipFamily>(type, family);

        /// <summary>
        /// A constant-time lookup in _families. Types missing from the table, such as None,
        /// NotApplicable and All, give ChipFamily.None; for example, Sherman_RevB gives Marvin2 and
        /// IT6670 gives ITE.
        /// </summary>
        public static ChipFamily GetFamily(this ChipType type) => _families.TryGetValue(type, out var family) ? family : ChipFamily.None;

        /// <summary>
        /// UPT files exist for the chips of the HDBaseT generation 2 and 3 families.
        /// </summary>
        public static bool SupportsUpt(this ChipType type) => type.GetFamily().IsHdbtGen2() || type.GetFamily().IsHdbtGen3();

        /// <summary>
        /// Compares enum values, so aliases such as Unknown and None match each other;
        /// VA6K.In(Va6000, VA6K) is true. With no arguments it returns false, and a null array
        /// makes Contains throw.
        /// </summary>
        public static bool In(this ChipType type, params ChipType[] types) => types.Contains(type);
    }
}
