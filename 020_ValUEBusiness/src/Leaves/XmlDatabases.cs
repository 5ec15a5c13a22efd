/*
 * Loads chip XML databases from disk and keeps one instance per XML name for the life of the
 * process. Requests by family list or single family are turned into an XML name and go through
 * Get(string), which loads a name only on its first request. The first load resolves the file
 * path, parses the family from the name and attaches an optional element filter. LeafDatabases
 * builds its Public database on first access from the databases of the public families.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Privito.Abstractions;
using Privito.Leaves;
using System;
using System.Xml.Linq;
using ValUE.Common.Settings;
using ValUE.Common;

namespace ValUE.Business.Leaves
{
    public static class LeafDatabases
    {
        /// <summary>
        /// With the default Lazy mode, the first access to Public runs this factory once, and other
        /// threads wait for it. If the factory throws, that exception is rethrown on every later
        /// access.
        /// </summary>
        private static Lazy<LeafDatabase> _public = new Lazy<LeafDatabase>(() =>
            new LeafDatabase(XmlDatabases.Get(Privito.Abstractions.UptFamilies.Public))
        );

        public static LeafDatabase Public { get { return _public.Value; } }
    }

    public static class XmlDatabases
    {
        public const string PRIVITO_XMLPATH = "PRIVITO_XMLPATH";
        public const string VS3K_AYALON_PROXY = "VS3K_AyalonProxy";

        /// <summary>
        /// This cache is keyed by XML name and is guarded by locking on the dictionary itself.
        /// </summary>
        private static Dictionary<string, XmlDatabase> _dbs = new Dictionary<string, XmlDatabase>();

        //Optional filters for the xml files - meaning there is more than one xml for the chip(s), and we need to choose
        //which one is relevant for the current situation.
        private static Dictionary<string, Func<XElement, bool>> _filters = new Dictionary<string, Func<XElement, bool>>()
        {
            {VS3K_AYALON_PROXY, x => x.Element("Chip").Element("VS100")?.Value?.ToLower() == "true"}
        };

        public static XmlDatabase[] Get(ChipFamily[] families)
        {
            // One Get call is made per family, in input order. Repeated families return the same
            // cached instance.
            return families.Select(x => Get(x)).ToArray();
        }

        public static XmlDatabase Get(ChipFamily family)
        {
            return Get(XmlFile.GetXmlName(family));
        }

        public static XmlDatabase Get(string name)
        {
            // The lock also covers the load, so one slow load blocks requests for every other
            // name.
            lock (_dbs)
            {
                if (!_dbs.ContainsKey(name))
                {
                    var path = ResolvePath(name);
                    var family = XmlFile.ParseFamily(name);
                    Func<XElement, bool> filter;
                    // Names with no registered filter pass null to Load.
                    filter = _filters.TryGetValue(name, out filter) ? filter : null;
                    // If Load throws, nothing is cached, so the next request tries again.
                    _dbs.Add(name, XmlDatabase.Load(family, path, filter));
                }

                return _dbs[name];
            }
        }

        private static string ResolvePath(string name)
        {
            if (ValUEEnv.Edition.IsRnD())
            {
                var dir = ValUESettings.XmlAdditionalDirectory;
                // Lookup order: the additional settings directory, then the PRIVITO_XMLPATH folder,
                // then LocalDirectory. A folder that exists but lacks the file falls through to
                // the next one.
                if (Directory.Exists(dir))
                {
                    var filename = Path.Combine(dir, XmlFile.GetXmlFileName(name));
                    if (File.Exists(filename))
                        return filename;
                }

                // When the variable is unset, dir is null and Directory.Exists returns false, so
                // this folder is skipped.
                dir = Environment.GetEnvironmentVariable(PRIVITO_XMLPATH);
                if (Directory.Exists(dir))
                {
                    var filename = Path.Combine(dir, XmlFile.GetXmlFileName(name));
                    if (File.Exists(filename))
                        return filename;
                }
            }

            // Outside R&D editions, this is the only path tried. Whether the file exists is not
            // checked here.
            return Path.Combine(ValUESettings.LocalDirectory, XmlFile.GetXmlFileName(name));
        }
    }
}
