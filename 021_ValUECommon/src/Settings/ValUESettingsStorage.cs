/*
 * Keeps settings as child elements of one XML root, one element per key, loaded from a file when
 * constructed and written back only when Save is called. Keys match without regard to case. The
 * indexer passes reads and writes through GetValue and SetValue. These turn two keys into their
 * stored XML form and back: ExcludedComPorts becomes unsignedInt child elements and I2cAddresses
 * becomes a Base64 byte array. Every other key is stored as its plain text.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Tools.Common.Settings;

namespace ValUE.Common.Settings
{
    /// <summary>
    /// Implements storage to the _xml file.
    /// </summary>
    public class ValUESettingsStorage
    {
        private string _path;
        private XDocument _xml;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValUESettingsStorage"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public ValUESettingsStorage(string path)
        {
            // The path must be set first, because InitXml, which may be overridden, reads it.
            _path = path;

            InitXml();
        }

        /// <summary>
        /// Gets the storage type.
        /// </summary>
        public virtual StorageType StorageType
        {
            get { return StorageType.FILE; }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.String"/> with the specified key.
        /// </summary>
        /// <value>
        /// The <see cref="System.String"/>.
        /// </value>
        /// <param name="key">The key.</param>
        public string this[string key]
        {
            get
            {
                var node = FindNode(key);
                if (node == null)
                {
                    // A missing key reads as null rather than throwing.
                    return null;
                }

                return GetValue(key, node);
            }
            set
            {
                var node = FindNode(key);
                if (node == null)
                {
                    // The key becomes the element name, so it must be a valid XML name or XElement
                    // throws.
                    node = new XElement(key);
                    _xml.Root.Add(node);
                }

                SetValue(key, value, node);
            }
        }

        private string GetValue(string key, XElement node)
        {
            if (key.ToUpper() == "ExcludedComPorts".ToUpper())
            {
                // For example, children holding 3 and 5 read back as "3,5".
                return string.Join(",", node.Elements("unsignedInt").Select(x => x.Value));
            }

            if (key.ToUpper() == "I2cAddresses".ToUpper())
            {
                // For example, the stored bytes 0x50 and 0xA0 read back as "0x50,0xA0".
                return string.Join(",", Convert.FromBase64String(node.Value).Select(x => string.Format("0x{0:X2}", x)));
            }

            return node.Value;
        }

        private void SetValue(string key, string value, XElement node)
        {
            if (key.ToUpper() == "ExcludedComPorts".ToUpper())
            {
                // Setting Value replaces all existing children, so old ports are cleared before
                // the new ones are added.
                node.Value = string.Empty;

                foreach (var v in value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    var element = new XElement("unsignedInt")
                    {
                        Value = v
                    };

                    node.Add(element);
                }

                return;
            }

            if (key.ToUpper() == "I2cAddresses".ToUpper())
            {
                // Each entry is parsed as hex, with or without a 0x prefix, so GetValue output
                // round-trips. Non-hex text or a value above FF throws.
                var bytes = value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => Convert.ToByte(x, 16))
                    .ToArray();

                node.Value = Convert.ToBase64String(bytes);

                return;
            }

            // For example, "True" is stored as "true"; other text is stored unchanged.
            if (value.ToUpper() == "TRUE" || value.ToUpper() == "FALSE")
            {
                node.Value = value.ToLower();
                return;
            }

            node.Value = value;
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public void Save()
        {
            _xml.Save(_path);
        }

        /// <summary>
        /// Initializes the XML document.
        /// </summary>
        protected virtual void InitXml()
        {
            if (File.Exists(_path))
            {
                try
                {
                    _xml = XDocument.Load(_path);
                }
                catch
                {
                    // Ignore errors.
                }
            }

            // A missing file, or one that fails to load, leaves _xml null, so an empty
            // ValUESettings root is used and Save overwrites the file.
            if (_xml == null)
            {
                _xml = new XDocument(new XElement("ValUESettings"));
            }
        }

        /// <summary>
        /// Finds the node.
        /// </summary>
        /// <param name="name">The name.</param>
        private XElement FindNode(string name)
        {
            // If names differ only by case, only the first matching element is used.
            return _xml.Root.Elements().FirstOrDefault(
                x => x.Name.LocalName.ToUpper() == name.ToUpper());
        }
    }
}
