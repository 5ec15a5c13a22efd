/*
 * Base for definitions that hold child field nodes, shared by cases and collections.
 * DeserializeFields maps each child tag of a Fields element to a node type. It links the node to
 * this container's Leaf and attaches it before the node reads its own XML, so nested containers
 * recurse the same way. SerializeFields gathers each child's XML under a new Fields element.
 */
using System.Xml.Linq;

namespace Privito.Leaves.Fields
{
    public abstract class FieldContainerDefinition : FieldNodeDefinition
    {
        public void DeserializeFields(XElement xml)
        {
            foreach (XElement f in xml.Elements())
            {
                // Unknown tags yield null and are skipped without error.
                FieldNodeDefinition node = CreateNode(f.Name.LocalName);
                if (node != null)
                {
                    // Leaf is set and the node attached before Deserialize runs, so a nested
                    // container already has this Leaf to pass on to its own children.
                    node.Leaf = Leaf;
                    AddChild(node);
                    node.Deserialize(f);
                }
            }

        }

        public XElement SerializeFields()
        {
            XElement element = new XElement("Fields");

            foreach (FieldNodeDefinition field in Nodes)
            {
                XElement fe = field.Serialize();
                // Children that serialize to null, such as empty cases or collections, are left
                // out; the Fields element itself is returned even when it is empty.
                if (fe != null)
                    element.Add(fe);
            }

            return element;
        }

        private FieldNodeDefinition CreateNode(string tag)
        {
            switch (tag)
            {
                case "Field":
                    return new FieldDefinition();
                case "Collection":
                    return new FieldCollectionDefinition();
                case "Switch":
                    return new FieldSwitchDefinition();
                default:
                    return null;
            }
        }
    }
}
