/*
 * Describes a repeated group of fields whose count is stored in a length prefix of LengthSize
 * bytes. Deserialize reads the name (from Name, or from CollectionName as a fallback), LengthSize,
 * Length and ForceFullLength, and then loads the child fields. Serialize writes only the values
 * that differ from their defaults and always writes the name under CollectionName. It returns null
 * when there are no child fields.
 */
using System.Xml.Linq;
using Privito.Common;

namespace Privito.Leaves.Fields
{
    public class FieldCollectionDefinition : FieldContainerDefinition, IFieldCollectionDefinition
    {
        public FieldCollectionDefinition()
        {
            // LengthSize still holds its initial value of 1 here, so Length starts at 255.
            Length = MaxLength;
        }

        public FieldCollectionDefinition(XElement e)
        {
            Deserialize(e);
        }

        public override void Deserialize(XElement xml)
        {
            XmlData data = new XmlData(xml);

            Name = data.GetOrDefault<string>("Name")
                ?? data.GetOrDefault<string>("CollectionName");
            LengthSize = data.GetOrDefault<uint>("LengthSize", defaultValue: 1);
            // This must come after the LengthSize read, because the default comes from MaxLength,
            // which depends on LengthSize. For example, with LengthSize 2 an absent Length becomes
            // 65535.
            Length = data.GetOrDefault<uint>("Length", defaultValue: MaxLength);
            ForceFullLength = data.GetOrDefault<bool>("ForceFullLength", defaultValue: false);

            DeserializeFields(xml.Element("Fields"));
        }

        public override XElement Serialize()
        {
            if (!HasChildren)
                return null;

            XElement element = new XElement("Collection");

            // The name is always written as CollectionName, which Deserialize accepts as the
            // fallback for Name.
            if (Name != null)
                element.Add(new XElement("CollectionName", Name ?? string.Empty));
            // A Length equal to MaxLength is the implicit default, so it is omitted, matching the
            // Deserialize fallback.
            if (Length != MaxLength)
                element.Add(new XElement("Length", Length.ToString()));
            if (ForceFullLength)
                element.Add(new XElement("ForceFullLength", ForceFullLength.ToString()));
            if (LengthSize != 1)
                element.Add(new XElement("LengthSize", LengthSize.ToString()));

            element.Add(SerializeFields());

            return element;
        }

        public uint Length { get; set; }
        public uint LengthSize { get; set; } = 1;

        public bool ForceFullLength { get; set; }

        /// <summary>
        /// Largest count the prefix can hold, 2^(8·LengthSize) − 1: LengthSize 1 gives 255 and
        /// LengthSize 2 gives 65535.
        /// </summary>
        public uint MaxLength => (uint)((1ul << (int)LengthSize * 8) - 1);
    }
}
