/*
 * Represents one branch of a switch in the field XML: either a Default element or a Case element
 * with a value attribute, each wrapping a Fields list. Deserialize takes the branch kind from the
 * element name and passes the Fields child to the inherited container logic. Serialize reverses
 * this, and it returns null for an empty branch so SerializeFields leaves that branch out.
 */
using System.Xml.Linq;
using Privito.Common;

namespace Privito.Leaves.Fields
{
    public class FieldCaseDefinition : FieldContainerDefinition, IFieldCaseDefinition
    {
        public FieldCaseDefinition()
        { }

        public FieldCaseDefinition(XElement e)
        {
            Deserialize(e);
        }

        public override void Deserialize(XElement xml)
        {
            XmlData data = new XmlData(xml);

            // The element name alone decides the kind, so any tag other than Default, such as
            // Case, becomes a conditional branch.
            IsDefault = xml.Name.LocalName == "Default";
            // A Default branch carries no condition, so its ConditionValue stays null.
            ConditionValue = !IsDefault ? data.Get<string>("@value") : null;

            DeserializeFields(xml.Element("Fields"));
        }

        public override XElement Serialize()
        {
            // A branch with no children and no condition has nothing to write.
            if (!HasChildren && ConditionValue == null)
                return null;

            XElement element = new XElement(IsDefault ? "Default" : "Case");

            // A non-default case always gets a value attribute, and it is written empty when
            // ConditionValue is null.
            if (!IsDefault)
                element.Add(new XAttribute("value", ConditionValue ?? string.Empty));

            element.Add(SerializeFields());

            if (!element.HasElements && !element.HasAttributes)
                return null;

            return element;
        }

        public bool IsDefault { get; set; }
        public string ConditionValue { get; set; }
    }
}
