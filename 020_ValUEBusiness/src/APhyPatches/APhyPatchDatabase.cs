/*
 * Builds a set of patch record definitions, keyed by name, from an XML document. The static Load
 * reads and parses a file. The constructor stores the document and at once turns each Record
 * element under the root into a definition.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace ValUE.Business.APhyPatches
{
    public class APhyPatchDatabase
    {
        private Dictionary<string, APhyPatchRecordDefinition> _records = new Dictionary<string, APhyPatchRecordDefinition>();        

        private XDocument _xml;

        public IEnumerable<APhyPatchRecordDefinition> Records => _records.Values;        

        public APhyPatchDatabase(XDocument xml)
        {
            _xml = xml;
            Load();
        }

        private void Load()
        {
            foreach (var xmlNode in _xml.Root.Elements("Record"))
            {
                var record = new APhyPatchRecordDefinition();
                record.Deserialize(xmlNode);
                // Dictionary.Add throws on a repeated key, so two Record elements with the same
                // Name make loading fail with an exception.
                _records.Add(record.Name, record);
            }
        }

        public static APhyPatchDatabase Load(string path)
        {
            var xml = XDocument.Parse(File.ReadAllText(path));
            return new APhyPatchDatabase(xml);
        }
    }
}
