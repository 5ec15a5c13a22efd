/*
 * Resolves and caches register databases per chip family and edition. A chip or connection is
 * first mapped to an edition string, and the family and edition are then turned into a lowercase
 * key. On first use, Find loads '<key>.ini' from the local settings directory, parses it, attaches
 * an optional '<name>_<edition>_info.xml', and stores the result in a shared dictionary under a
 * lock. Get wraps Find and throws when no file exists, and Init warms the cache for four
 * family/edition pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValUE.Common.Logging;
using ValUE.Common.Settings;
using Privito.Common;
using Privito.Discovering;
using Privito.Abstractions;
using Privito.Regs;
using Privito.Helpers;
using RegDatabase = Privito.Regs.RegIniDatabase;

namespace ValUE.Business.Regs
{
    public static class RegDatabases
    {
        public static RegDatabase Get(Chip chip)
        {
            return Get(chip.Connection);
        }
        public static RegDatabase Get(ChipConnection chip)
        {
            string edition = GetChipEdition(chip);
            return Get(chip.Family, edition);
        }
        public static RegDatabase Find(Chip chip)
        {
            return Find(chip.Connection);
        }
        public static RegDatabase Find(ChipConnection chip)
        {
            string edition = GetChipEdition(chip);
            return Find(chip.Family, edition);
        }
        /// <summary>
        /// Only families for which IsAPhy is true get an edition; every other family gets an empty
        /// string, which GenerateKey ignores, so its key is just the family name.
        /// </summary>
        static string GetChipEdition(ChipConnection chip)
        {
            if (chip.Family.IsAPhy())
            {
                if (!chip.IsVa70xxB0())
                {
                    // For backwards compatibility of projects.
                    return "A0";
                }
                else
                {
                    return "B0";
                }
            }
            return string.Empty;
        }
        public static RegDatabase Get(ChipFamily family, string edition)
        {
            var res = Find(family, edition);
            if (res == null)
                throw new Exception($"Could not get reg database for family \"{family}\" and edition \"{edition}\".");
            return res;
        }
        /// <summary>
        /// The lock on the cache is held for the whole load, so two threads asking for the same key
        /// parse the file only once. A missing ini file returns null without caching anything, so a
        /// later call checks the disk again.
        /// </summary>
        public static RegDatabase Find(ChipFamily family, string edition)
        {
            lock (_dbs)
            {
                string key = GenerateKey(family, edition);
                if (!_dbs.ContainsKey(key))
                {
                    var f = (key + ".ini").ToLower();
                    var path = Path.Combine(ValUESettings.LocalDirectory, f);
                    if (!File.Exists(path))
                        return null;

                    bool b;
                    string data = EncDec.ReadFile(path, out b);
                    var db = RegIniDatabase.Parse(family.ToString().ToLower(), data);

                    // This uses the edition as passed, not the key: for an empty edition and a
                    // database named 'acamar' it looks for 'acamar__info.xml'.
                    f = db.Name + "_" + edition.ToLower() + "_info.xml";
                    var path2 = Path.Combine(ValUESettings.LocalDirectory, f);
                    if (File.Exists(path2))
                    {
                        var iXml = RegInfoXml.Load(path2);
                        db.AttachInfoXml(iXml);
                    }
                    _dbs.Add(key, db);
                }

                return _dbs[key];
            }
        }
        /// <summary>
        /// Each failure is logged and skipped, so one missing file doesn't stop the other pairs
        /// from loading.
        /// </summary>
        public static void Init()
        {
            List<(ChipFamily, string)> paris = new List<(ChipFamily, string)>();
            paris.Add((ChipFamily.Aldebaran, "A0"));
            paris.Add((ChipFamily.Aldebaran, "B0"));
            paris.Add((ChipFamily.Acamar, "A0"));
            paris.Add((ChipFamily.Acamar, "B0"));
            foreach (var p in paris)
            {
                try
                {
                    Get(p.Item1, p.Item2);
                }
                catch (Exception ex)
                {
                    Logs.Default.Error($"Failed to init ini file for {p.Item1} {p.Item2}.", ex);
                }
            }
        }
        /// <summary>
        /// Only Aldebaran and Acamar get an edition suffix, and only for A0 or B0 in any letter
        /// case. For example, (Acamar, "b0") gives "acamar_b0", while (Acamar, "C1"), or any other
        /// family, gives just the lowercase family name.
        /// </summary>
        static string GenerateKey(ChipFamily family, string edition)
        {
            string gen = "";
            if (family == ChipFamily.Aldebaran || family == ChipFamily.Acamar)
            {
                edition = edition?.ToUpper();
                if (!string.IsNullOrEmpty(edition))
                {
                    switch (edition)
                    {
                        case "A0":
                            gen = "_" + edition;
                            break;
                        case "B0":
                            gen = "_" + edition;
                            break;
                        default:
                            break;
                    }
                }
            }
            return string.Format("{0}{1}", family, gen).ToLower();
        }
        static Dictionary<string, RegDatabase> _dbs = new Dictionary<string, RegDatabase>();
    }
}
