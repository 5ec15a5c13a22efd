using System;
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Common;

namespace Privito.Leaves
{
    /// <summary>
    /// One leaf-XML file, the main database or its extension, plain or encrypted (EncDec). The root
    /// element PRIVITO carries the attributes name (the family's XML name, see GetXmlName),
    /// version and maxfwver. The main file of family F is "F.xml" and its extension "F.xml.ext".
    /// Reading never throws: a file that cannot be read or parsed keeps the error in LoadingError.
    /// </summary>
    public class XmlFile
    {
        public const string MainFileExtension = ".xml";
        public const string ExtensionFileExtension = ".ext";

        public string Path { get; set; }
        public string Name { get; private set; }
        public ChipFamily Family { get; private set; }
        public bool IsEncrypted { get; private set; }
        public Exception LoadingError { get; private set; }
        public XDocument Document { get; private set; }
        public FirmwareVersion Version { get; private set; }
        public FirmwareVersion? MaxFwVersion { get; private set; }

        public static XmlFile Parse(string xmlText)
        {
            return Parse(xmlText, null);
        }

        public static XmlFile Load(string path, IXmlFileProvider provider)
        {
            try
            {
                return Parse(provider.Load(path), path);
            }
            catch (Exception ex)
            {
                return new XmlFile { Path = path, LoadingError = ex };
            }
        }

        private static XmlFile Parse(string text, string path)
        {
            var file = new XmlFile { Path = path };
            try
            {
                file.Document = XDocument.Parse(EncDec.Read(text, out bool encrypted));
                file.IsEncrypted = encrypted;
                XElement root = file.Document.Root;
                // Without a name attribute the file name stands for it.
                file.Name = root.Attribute("name")?.Value ?? System.IO.Path.GetFileNameWithoutExtension(ResolveMainPath(path ?? string.Empty));
                file.Family = ParseFamily(file.Name);
                file.Version = FirmwareVersion.TryParse(root.Attribute("version")?.Value, out var version) ? version : FirmwareVersion.Empty;
                file.MaxFwVersion = FirmwareVersion.TryParse(root.Attribute("maxfwver")?.Value, out var max) ? max : null;
            }
            catch (Exception ex)
            {
                file.LoadingError = ex;
            }
            return file;
        }

        /// <summary>
        /// Either file's path gives the main file's path.
        /// </summary>
        public static string ResolveMainPath(string path)
        {
            return path.EndsWith(ExtensionFileExtension, StringComparison.OrdinalIgnoreCase)
                ? path.Substring(0, path.Length - ExtensionFileExtension.Length)
                : path;
        }

        public static string ResolveExtensionPath(string path)
        {
            return ResolveMainPath(path) + ExtensionFileExtension;
        }

        /// <summary>
        /// The family's official name, so aliases of one family give one name.
        /// </summary>
        public static string GetXmlName(ChipFamily family)
        {
            return family.GetOfficialName();
        }

        public static string GetXmlFileName(string name)
        {
            return name + MainFileExtension;
        }

        /// <summary>
        /// A name is a family name, or a family name followed by "_" and a variant, e.g.
        /// "VS3K_AyalonProxy" belongs to VS3K. Anything else gives Undefined.
        /// </summary>
        public static ChipFamily ParseFamily(string name)
        {
            if (string.IsNullOrEmpty(name))
                return ChipFamily.Undefined;
            if (Enum.TryParse(name, true, out ChipFamily family))
                return family;
            int separator = name.IndexOf('_');
            return separator > 0 && Enum.TryParse(name.Substring(0, separator), true, out family) ? family : ChipFamily.Undefined;
        }
    }
}
