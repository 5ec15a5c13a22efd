/*
 * Describes one patchable record from the XML database. Deserialize fills the table id and table
 * name, the record's own name, its offset and a count, each through XmlData.Get from the element's
 * TableId, TableName, Name, Offset and Case entries.
 */
using System.Xml.Linq;
using Privito.Common;

namespace ValUE.Business.APhyPatches
{
    public class APhyPatchRecordDefinition
    {
        public byte TableId { get; set; }
        public string TableName { get; set; }
        public string Name { get; set; }
        public ushort Offset { get; set; }
        public byte CaseCount { get; set; }        

        public void Deserialize(XElement xml)
        {
            var xmlData = new XmlData(xml);
            TableId = xmlData.Get<byte>("TableId");
            TableName = xmlData.Get<string>("TableName");
            Name = xmlData.Get<string>("Name");
            Offset = xmlData.Get<ushort>("Offset");
            // The count is read from the entry named Case, not CaseCount.
            CaseCount = xmlData.Get<byte>("Case");            
        }
    }
}
