using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Privito.Abstractions
{
    /// <summary>
    /// Family groups follow the value ranges of ChipFamily: 1-9 HDBaseT generation 1, 10-19
    /// generation 2, 20-99 generation 3, 100-149 A-PHY (100-110 the VA70xx chips), 150 and up
    /// other chips.
    /// </summary>
    public static class ChipFamilyExtensions
    {
        static readonly ChipFamily[] _va60xx =
        {
            ChipFamily.Va6000, ChipFamily.VA6K, ChipFamily.VA6003, ChipFamily.VA6KProAVI, ChipFamily.Va60x0,
            ChipFamily.Va60xx, ChipFamily.Va6100, ChipFamily.Va61x0, ChipFamily.Callisto, ChipFamily.Callisto6xx,
            ChipFamily.Cheetah, ChipFamily.Puma, ChipFamily.VC500,
        };

        /// <summary>
        /// The first declared name of each value, so aliases print the same official name.
        /// </summary>
        static readonly Dictionary<ChipFamily, string> _officialNames = typeof(ChipFamily)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .GroupBy(x => (ChipFamily)x.GetValue(null))
            .ToDictionary(x => x.Key, x => x.First().Name);

        static bool InRange(ChipFamily family, int from, int to) => (int)family >= from && (int)family <= to;

        public static bool In(this ChipFamily family, params ChipFamily[] families) => families.Contains(family);

        public static bool NotIn(this ChipFamily family, params ChipFamily[] families) => !families.Contains(family);

        public static bool IsHdbtGen1(this ChipFamily family) => InRange(family, 1, 9);

        public static bool IsHdbtGen2(this ChipFamily family) => InRange(family, 10, 19);

        public static bool IsHdbtGen3(this ChipFamily family) => InRange(family, 20, 99);

        public static bool IsHdbt(this ChipFamily family) => InRange(family, 1, 99);

        public static bool IsAPhy(this ChipFamily family) => InRange(family, 100, 149);

        public static bool IsHdbtGen3OrAPhy(this ChipFamily family) => family.IsHdbtGen3() || family.IsAPhy();

        public static bool IsVa60xx(this ChipFamily family) => _va60xx.Contains(family);

        public static bool IsVa70xx(this ChipFamily family) => InRange(family, 100, 110);

        /// <summary>
        /// The VA6K group, which holds the ProAV chip (VA6KProAVI) too.
        /// </summary>
        public static bool IsVa6kOrProAv(this ChipFamily family) => family.IsVa60xx();

        /// <summary>
        /// The maker's own chips: HDBaseT, A-PHY and the TMon monitor; the other group holds
        /// third-party chips and tools.
        /// </summary>
        public static bool IsPrivitoChip(this ChipFamily family) => InRange(family, 1, 149) || family == ChipFamily.TMon;

        /// <summary>
        /// Two-sided HDBaseT chips; the VA60xx chips and all others have no sides.
        /// </summary>
        public static bool HasSides(this ChipFamily family) => family.IsHdbt() && !family.IsVa60xx();

        public static bool HasAbNetAddressing(this ChipFamily family) => family.IsVa60xx();

        /// <summary>
        /// The chip type is read from the product code of the e-fuse register.
        /// </summary>
        public static bool HasChipCodes(this ChipFamily family) => family.IsHdbtGen2() || family.IsHdbtGen3();

        public static bool SupportsUptFileNumber(this ChipFamily family) => family.IsHdbtGen3();

        public static bool SupportsUptMultiple(this ChipFamily family) => family.IsHdbtGen3();

        public static ChipType DefaultChipType(this ChipFamily family) =>
            ChipTypeExtensions.Families.FirstOrDefault(x => x.Value == family).Key;

        public static IEnumerable<ChipType> GetChipTypes(this ChipFamily family) =>
            ChipTypeExtensions.Families.Where(x => x.Value == family).Select(x => x.Key).ToArray();

        /// <summary>
        /// Audio insertion/extraction: the AIE leaves exist in Va7000 firmware.
        /// </summary>
        public static bool SupportsAie(this ChipFamily family) => family == ChipFamily.Va7000;

        /// <summary>
        /// The families with a BIST generator and analyzer.
        /// </summary>
        public static bool SupportsBist(this ChipFamily family) => family == ChipFamily.Vs3K || family == ChipFamily.VS6320 || family.IsVa60xx();

        /// <summary>
        /// Sector erase needs the banked flash of generation 3.
        /// </summary>
        public static bool SupportsSectorErase(this ChipFamily family) => family.IsHdbtGen3();

        /// <summary>
        /// As for links: HDBaseT and A-PHY chips run cable diagnostics.
        /// </summary>
        public static bool SupportsCableDiagnostics(this ChipFamily family) => family.IsHdbt() || family.IsAPhy();

        public static string GetOfficialName(this ChipFamily family) =>
            _officialNames.TryGetValue(family, out var name) ? name : family.ToString();
    }
}
