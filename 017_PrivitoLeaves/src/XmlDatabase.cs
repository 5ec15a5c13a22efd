using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Security.Cryptography;
using Privito.Common;
using System.Xml.Schema;
using Privito.Abstractions;

namespace Privito.Leaves
{
    /// <summary>
    /// Provides enumeration of chips and leaves
    /// </summary>
    public class XmlDatabase
    {
        /// <summary>
        /// A main file with this name skips the check that each leaf's chips belong to the database
        /// family.
        /// </summary>
        public const string VS3K_AYALON_PROXY = "VS3K_AyalonProxy";

        public XmlDatabase(XDocument doc) : this(XmlFile.Parse(doc.ToString()))
        { }

        public XmlDatabase(ChipFamily family, XDocument doc) : this(family, XmlFile.Parse(doc.ToString()))
        { }

        public XmlDatabase(XmlFile main) : this(main, null)
        { }

        public XmlDatabase(XmlFile main, XmlFile extension) : this(ChipFamily.Undefined, main, extension)
        { }

        public XmlDatabase(ChipFamily family, XmlFile main) : this(family, main, null)
        { }

        public XmlDatabase(ChipFamily family, XmlFile main, XmlFile extension) : this(family, main, extension, null)
        { }

        /// <summary>
        /// The filter, when given, keeps only the Leaf elements of the main file for which it
        /// returns true; the extension is merged after filtering.
        /// </summary>
        public XmlDatabase(ChipFamily family, XmlFile main, XmlFile extension, Func<XElement, bool> filter)
        {
            // The leaf map and issue list are created before Init, since Init may return early and
            // callers still read them.
            _leaves = new Dictionary<LeafAddress, XmlLeaf>();
            Issues = new XmlDatabaseIssueCollection();
            Family = family;

            Init(main, extension, filter);

            // Under discussion. 
            //
            // 'Extension' is an original term for the additional leaves defined for some project.
            // So legacy databases does not contain such entries.
            //
            // On the other hand, some projects (see VS3K-5039) store some additional leaves in main database file.
            //
            // So we temporarily have 'IsExtended' property calculated as a 'ContainsAdditionalLeaves' 
            // until development team or/and business analyst not offically suggest another definition for the property
            HasExtension = this.Xml?.Descendants("Fields")?.Count() != 0;
        }

        /// <summary>
        /// Gets device family
        /// </summary>
        public ChipFamily Family { get; private set; }

        /// <summary>
        /// Gets main UI leaves database path
        /// </summary>
        /// <remarks>
        /// To get UI leaves extension path use XmlFile.ResolveExtensionPath
        /// </remarks>
        public string Path { get; private set; }

        /// <summary>
        /// Copied from the main file during Init.
        /// </summary>
        public bool IsEncrypted { get; private set; }

        /// <summary>
        /// Gets XML source document
        /// </summary>
        public XDocument Xml { get; private set; }

        /// <summary>
        /// Set from whether any Fields element exists in the merged document, not from whether an
        /// extension file was loaded.
        /// </summary>
        public bool HasExtension { get; private set; }

        /// <summary>
        /// Gets or sets device firmware version
        /// </summary>
        public FirmwareVersion Version { get; set; }

        /// <summary>
        /// Get or sets the upper limit firmware version
        /// </summary>
        public FirmwareVersion MaxFwVersion { get; set; }

        /// <summary>
        /// Gets the exception raised while reading the database, or null if reading succeeded.
        /// </summary>
        public Exception LoadingError { get; private set; }

        /// <summary>
        /// Gets SHA-1 hash parsed from UI leaves database
        /// </summary>
        public string ExpectedSha1Hash { get; private set; }

        /// <summary>
        /// Gets SHA-1 hash calculated according to UI leaves database XML source
        /// </summary>
        public string ActualSha1Hash { get; private set; }

        /// <summary>
        /// Gets TRUE if the database was read without a loading error
        /// </summary>
        public bool IsLoaded => LoadingError == null;

        /// <summary>
        /// Collection of errors and warnings and fatal errors which has been happened during the database load
        /// </summary>
        public XmlDatabaseIssueCollection Issues { get; }

        /// <summary>
        /// Fatal errors
        /// </summary>
        public IEnumerable<XmlDatabaseIssue> Fatals => Issues.Where(x => x.Type == XmlDatabaseIssueType.Fatal);

        /// <summary>
        /// Errors
        /// </summary>
        public IEnumerable<XmlDatabaseIssue> Errors => Issues.Where(x => x.Type == XmlDatabaseIssueType.Error);

        /// <summary>
        /// Warnings
        /// </summary>
        public IEnumerable<XmlDatabaseIssue> Warnings => Issues.Where(x => x.Type == XmlDatabaseIssueType.Warning);

        /// <summary>
        /// These re-filter the issue list on every call.
        /// </summary>
        public bool HasFatals => Fatals.Any();

        public bool HasErrors => Errors.Any();

        public bool HasWarnings => Warnings.Any();

        /// <summary>
        /// Gets leaf with specified address. If such a leaf does not exists the call returns null.
        /// </summary>
        /// <param name="b1">Leaf adddress byte number 1</param>
        /// <param name="b2">Leaf adddress byte number 2</param>
        /// <param name="b3">Leaf adddress byte number 3</param>
        /// <param name="b4">Leaf adddress byte number 4</param>
        /// <returns>The leaf with specified address</returns>
        public XmlLeaf this[byte b1, byte b2, byte b3, byte b4]
        {
            get { return this[new LeafAddress(b1, b2, b3, b4)]; }
        }

        /// <summary>
        /// Gets leaf with specified address. If such a leaf does not exists the call returns null.
        /// </summary>
        /// <param name="address">Leaf adddress e.g. "1.2.3.4" </param>
        /// <returns>The leaf with specified address</returns>
        public XmlLeaf this[string address]
        {
            get { return this[LeafAddress.Parse(address)]; }
        }

        /// <summary>
        /// Gets leaf with specified address. If such a leaf does not exists the call returns null.
        /// </summary>
        /// <param name="address">Leaf address</param>
        /// <returns>The leaf with specified address</returns>
        public XmlLeaf this[LeafAddress address]
        {
            get
            {
                // A missing address returns null instead of throwing.
                if (!_leaves.ContainsKey(address))
                    return null;
                return _leaves[address];
            }
        }

        /// <summary>
        /// Enumerates leaves
        /// </summary>
        public IEnumerable<XmlLeaf> GetAllLeaves()
        {
            return _leaves.Values;
        }

        /// <summary>
        /// Parses database contents
        /// </summary>
        private void Init(XmlFile main, XmlFile extension, Func<XElement, bool> filter)
        {
            // An explicit family wins; only Undefined falls back to the family read from the main
            // file.
            if (Family == ChipFamily.Undefined)
                Family = main.Family;
            Path = main.Path;
            IsEncrypted = main.IsEncrypted;
            // Main-file errors take precedence; an extension error is recorded only when the main
            // file loaded.
            LoadingError = main.LoadingError ?? extension?.LoadingError;
            if (LoadingError != null)
            {
                return;
            }

            if (!XmlDatabaseValidator.ValidateParsing(main, extension, Family, Issues))
            {
                return;
            }

            Xml = Merge(main.Document, extension?.Document, filter);

            Version = main.Version;
            // A missing upper limit is stored as 0.0.0, so ApplyChanges always has a value to
            // write.
            MaxFwVersion = main.MaxFwVersion ?? new FirmwareVersion(0, 0, 0);
            // Both hashes are computed before XSD validation, so they are set even for a database
            // that fails validation.
            ExpectedSha1Hash = ExtractHash(Xml);
            ActualSha1Hash = CalculateHash(Xml);

            // Validate it
            if (!XmlDatabaseValidator.ValidateXsd(Xml, Issues))
            {
                return;
            }

            var leaves = LoadLeaves();
            // Duplicate addresses keep the first leaf and add a fatal issue for each later one,
            // which then blocks Save.
            _leaves.Clear();
            
            foreach (XmlLeaf leaf in leaves)
            {
                if (!_leaves.ContainsKey(leaf.Address))
                    _leaves.Add(leaf.Address, leaf);
                else
                {
                    Issues.AddFatal(
                        $"Leaf with address {leaf.Address} meets several time",
                        leaf.Xml);
                }

                if (main.Name != VS3K_AYALON_PROXY)
                {
                    foreach (ChipType type in leaf.ChipTypesAll.Where(t => t.GetFamily() != Family))
                    {
                        Issues.AddFatal(
                            $"Leaf {leaf.Address} Chip element {type} does not match {Family} family",
                            leaf.Xml);
                    }
                }
            }

            // Logical checks run last, once every leaf is in the address map.
            XmlDatabaseValidator.ValidateLogical(this, Issues);
        }

        private XDocument Merge(XDocument main, XDocument extension, Func<XElement, bool> filter)
        {
            // Works on a copy, so filtering and merging never change the main file's document.
            XDocument result = new XDocument(main);
            if (filter != null)
            {
                // ToArray takes a snapshot first, because removing elements while enumerating the
                // live sequence would skip some.
                foreach (XElement element in result.Root.Elements("Leaf").ToArray())
                {
                    if (!filter(element))
                        element.Remove();
                }
            }

            if (extension != null)
            {
                Dictionary<string, XElement> elem = extension != null
                    ? extension.Root.Elements("Leaf").ToDictionary(x => x.Element("Address").Value, x => x)
                    : new Dictionary<string, XElement>();

                foreach (XElement element in result.Root.Elements("Leaf"))
                {
                    var address = element.Element("Address").Value;
                    if (elem.ContainsKey(address))
                    {
                        // The extension's Fields element is copied into each main leaf with the
                        // same Address; extension leaves without a match in the main file are
                        // dropped.
                        var fields = new XElement(elem[address]).Element("Fields");
                        element.Add(fields);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Enumerates leaves
        /// </summary>
        private IEnumerable<XmlLeaf> LoadLeaves()
        {
            var result = new List<XmlLeaf>();
            foreach (var element in Xml.Root.Elements("Leaf"))
            {
                try
                {
                    // A leaf that cannot be built is recorded as a fatal issue and skipped, so one
                    // bad element does not stop the rest.
                    XmlLeaf leaf = new XmlLeaf(element);
                    result.Add(leaf);
                }
                catch(Exception ex)
                {
                    Issues.AddFatal(ex.Message, element);
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the document from the current leaves, sorted by address, and resets both hashes
        /// to the new value, so they match afterwards.
        /// </summary>
        public void ApplyChanges()
        {
            XDocument doc = new XDocument();
            doc.Add(new XElement("PRIVITO"));
            doc.Root.Add(new XAttribute("version", Version));
            doc.Root.Add(new XAttribute("maxfwver", MaxFwVersion));
            doc.Root.Add(new XAttribute("name", XmlFile.GetXmlName(Family)));

            // Sorting by address makes the written order, and so the hash, independent of load
            // order.
            XmlLeaf[] leaves = _leaves.Values.OrderBy(x => x.Address).ToArray();
            foreach (XmlLeaf leaf in leaves)
            {
                var element = new XElement(leaf.Xml);
                doc.Root.Add(element);
            }

            Xml = doc;
            var hash = CalculateHash(Xml);
            // Both hashes are set to the same value so the database no longer shows a hash
            // mismatch.
            ActualSha1Hash = ExpectedSha1Hash = hash;
        }

        /// <summary>
        /// Writes the main file and either writes the extension file or deletes a stale one, so a
        /// database without Fields leaves no old extension behind.
        /// </summary>
        public void Save(string path, bool saveHash)
        {
            string main, extension;
            Save(saveHash, out main, out extension);
            File.WriteAllText(path, main);
            Logs.Default.Info($"File {path} saved successfully");
            Path = path;

            string extendedPath = XmlFile.ResolveExtensionPath(path);
            if (extension != null)
            {
                File.WriteAllText(extendedPath, extension);
                Logs.Default.Info($"File {extendedPath} saved successfully");
            } 
            else
            {
                if (File.Exists(extendedPath))
                    File.Delete(extendedPath);
            }
        }

        /// <summary>
        /// Throws while any fatal issue exists; nothing is written and ApplyChanges is not run.
        /// </summary>
        public void Save(bool saveHash, out string main, out string extension)
        {
            if (this.Fatals.Any())
            {
                string describe = string.Join(Environment.NewLine, this.Fatals.Select(x => x.Message));
                throw new Exception($"Can not save XmlDatabase. There are {this.Fatals.Count()} fatal errors:{Environment.NewLine}{describe}");
            }

            ApplyChanges();
            XDocument first = new XDocument(Xml);
            XDocument second = new XDocument(first);
            // The extension file keeps the root attributes except maxfwver, and gets only Address
            // plus Fields for each leaf.
            second.Root.Attribute("maxfwver").Remove();

            second.Root.RemoveNodes();

            foreach (var elem in first.Root.Elements("Leaf"))
            {
                var fields = elem.Element("Fields");
                if (fields != null)
                {
                    // Fields are moved out of the main copy, so the main file never holds them;
                    // the hash in Xml still covers them, since it was computed before the split.
                    fields.Remove();

                    second.Root.Add(new XElement("Leaf", new XElement("Address", elem.Element("Address").Value), fields));
                }
            }

            main = Format(first, saveHash);
            // The extension is null when no leaf had Fields, which Save uses to delete the file.
            extension = second.Root.Elements("Leaf").Any() ? Format(second) : null;
        }

        /// <summary>
        /// The hash comment goes right after the XML declaration, where ExtractHash looks for it as
        /// the document's first node.
        /// </summary>
        private string Format(XDocument xml, bool saveHash = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            if (saveHash)
                sb.AppendLine("<!--sha1:" + ActualSha1Hash + "-->");
            // Drops empty namespace declarations and the spaces before closing brackets from the
            // text form.
            sb.Append(xml.ToString().Replace("xmlns=\"\"", "").Replace(" />", "/>").Replace(" >", ">"));

            return sb.ToString();
        }

        #region Static methods
        public static XmlDatabase Load(string path)
        {
            return Load(ChipFamily.Undefined, path);
        }

        public static XmlDatabase Load(string path, IXmlFileProvider provider)
        {
            return Load(ChipFamily.Undefined, path, provider);
        }

        public static XmlDatabase Load(ChipFamily family, string path)
        {
            return Load(family, path, new XmlFileProvider());
        }

        public static XmlDatabase Load(ChipFamily family, string path, Func<XElement, bool> filter)
        {
            return Load(family, path, new XmlFileProvider(), filter);
        }

        public static XmlDatabase Load(ChipFamily family, string path, IXmlFileProvider provider)
        {
            return Load(family, path, provider, null);
        }

        public static XmlDatabase Load(ChipFamily family, string path, IXmlFileProvider provider, Func<XElement, bool> filter)
        {
            // The path is resolved to both its main and its extension form, so either file's path
            // can be passed in.
            XmlFile main = XmlFile.Load(XmlFile.ResolveMainPath(path), provider);
            string extPath = XmlFile.ResolveExtensionPath(path);
            // A missing extension file is allowed and gives a database without an extension.
            XmlFile ext = provider.Exists(extPath) ? XmlFile.Load(extPath, provider) : null;
            return new XmlDatabase(family, main, ext, filter);
        }

        public static XmlDatabase Copy(XmlDatabase src)
        {
            // Reparses from the text form, so the copy shares no XML nodes with the source;
            // HasExtension is copied over the value the constructor computed.
            XmlFile xmlFile = XmlFile.Parse(src.Xml.ToString());
            xmlFile.Path = src.Path;
            return new XmlDatabase(src.Family, xmlFile)
            {
                Version = src.Version,
                MaxFwVersion = src.MaxFwVersion,
                HasExtension = src.HasExtension
            };
        }

        public static XmlDatabase Create(ChipFamily family, IEnumerable<LeafDefinitionGroup> groups,
            FirmwareVersion version, FirmwareVersion maxfw)
        {
            XmlDatabaseSerializer serializer = new XmlDatabaseSerializer(family);
            XDocument doc = serializer.Serialize(groups, version, maxfw);
            return new XmlDatabase(doc);
        }

        /// <summary>
        /// Expects a first comment of the form "sha1:&lt;hash&gt;"; anything else, including extra
        /// colons, gives an empty string.
        /// </summary>
        private static string ExtractHash(XDocument doc)
        {
            var comment = doc.FirstNode as XComment;
            if (comment != null)
            {
                string[] split = comment.Value.ToString().Split(new char[] { ':' });
                if (split.Length == 2 && split[0] == "sha1")
                {
                    return split[1];
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Hashes the UTF-8 text of the PRIVITO root element as lowercase hex, 40 characters for
        /// SHA-1; comments and the declaration outside the root are not hashed.
        /// </summary>
        private static string CalculateHash(XDocument doc)
        {
            string result = string.Empty;
            SHA1 hash = SHA1.Create();
            var privito = doc.Element("PRIVITO");
            // A document without a PRIVITO root gets an empty hash.
            if (privito != null)
            {
                byte[] bytes = hash.ComputeHash(Encoding.UTF8.GetBytes(privito.ToString()));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < bytes.Count(); ++i)
                {
                    sb.Append(bytes[i].ToString("x2"));
                }
                result = sb.ToString();
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Keyed by address; each address has only one leaf, and later duplicates are reported, not
        /// stored.
        /// </summary>
        private Dictionary<LeafAddress, XmlLeaf> _leaves;
    }
}
