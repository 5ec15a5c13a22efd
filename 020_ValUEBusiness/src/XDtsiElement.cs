/*
 * Holds the editable tree that mirrors a parsed device tree: each element keeps its DtsElement and
 * parent, and a node keeps one ordered list of child nodes and properties. A node turns itself and
 * its descendants into XML, using its tag name and label, address or index attributes from its
 * parsed name. Two paths come from walking parents: a type path of tag names for schema lookups
 * and a full path of dtsi names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using Privito.DeviceTree.Dts;

namespace ValUE.Business
{
    public abstract class XDtsiElement
    {
        abstract public string FullName { get; }
        abstract public string Label { get; set; }
        abstract public XObject ToXObject();

        public bool VisibleToSerializer { get; set; } = true;
        public DtsElement Element { get; }
        public XDtsiNode Parent { get; }

        public XDtsiElement(DtsElement element, XDtsiNode parent)
        {
            Element = element;
            Parent = parent;
        }
    }

    public class XDtsiNode : XDtsiElement
    {
        /// <summary>
        /// The given list is stored as is, so later changes to it, through AddNode or by the
        /// caller, show in Children.
        /// </summary>
        public XDtsiNode(DtsNode node, List<XDtsiElement> children, XDtsiNode parent)
            : base(node, parent)
        {
            _children = children;
            NameInfo = DtsNodeNameInfo.Parse(node);
        }

        private List<XDtsiElement> _children
        {
            get;
            set;
        }

        public DtsNodeNameInfo NameInfo
        {
            get;
        }

        public IEnumerable<XDtsiElement> Children
        {
            get => _children; 
        }

        /// <summary>
        /// Filter the shared child list by type, keeping list order.
        /// </summary>
        public IEnumerable<XDtsiProperty> Properties
        {
            get => Children?.OfType<XDtsiProperty>();
        }

        public IEnumerable<XDtsiNode> Nodes
        {
            get => Children?.OfType<XDtsiNode>();
        }

        public override string FullName
        {
            get => NameInfo.FullName;
        }

        public override string Label
        {
            get => NameInfo.Label;
            set => NameInfo.Label = value;
        }

        /// <summary>
        /// Appends to the end of the shared child list, after any existing nodes and properties.
        /// </summary>
        public void AddNode(XDtsiNode node)
        {
            _children.Add(node);
        }

        /// <summary>
        /// Removes the first entry equal to the node; an absent node leaves the list unchanged.
        /// </summary>
        public void RemoveNode(XDtsiNode node)
        {
            _children.Remove(node);
        }

        public void AddProperty(XDtsiProperty prop)
        {
            _children.Add(prop);
        }

        public void RemoveProperty(XDtsiProperty prop)
        {
            _children.Remove(prop);
        }

        /// <summary>
        /// Produces an element named by TagName whose content is the attributes first, then each
        /// child's XML in list order.
        /// </summary>
        public override XObject ToXObject()
        {
            return new XElement(NameInfo.TagName, GenerateContent());
        }

        IEnumerable<XObject> GenerateContent()
        {
            foreach (var v in GenerateAttributes())
            {
                yield return v;
            }
            foreach (var n in _children)
            {
                yield return n.ToXObject();
            }
        }

        /// <summary>
        /// Parse sets at most one of UnitAddress and NodeIndex, so at most one of address and
        /// index-address is written.
        /// </summary>
        IEnumerable<XObject> GenerateAttributes()
        {
            if (!string.IsNullOrEmpty(NameInfo.Label))
            {
                yield return new XAttribute("label", NameInfo.Label);
            }
            if (NameInfo.UnitAddress.HasValue)
            {
                yield return new XAttribute("address", NameInfo.UnitAddress.Value);
            }
            else if (NameInfo.NodeIndex.HasValue)
            {
                yield return new XAttribute("index-address", NameInfo.NodeIndex.Value);
            }
        }

        /// <summary>
        /// Joins tag names from the top down without labels or addresses, so uart@1 and uart@2
        /// under soc both give "soc/uart". A parentless node tagged root gives "", so its
        /// children's paths have no leading slash.
        /// </summary>
        public string TypeFullPath
        {
            get
            {
                if (Parent != null)
                {
                    var path = Parent.TypeFullPath;
                    if (string.IsNullOrEmpty(path))
                    {
                        return NameInfo.TagName;
                    }
                    return path + "/" + NameInfo.TagName;
                }
                else
                {
                    if (NameInfo.TagName == "root")
                    {
                        return "";
                    }
                    else
                    {
                        return NameInfo.TagName;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk with full dtsi names, keeping labels and addresses, e.g. "soc/lbl:uart@10"; a
        /// parentless "/" node contributes nothing.
        /// </summary>
        public string FullPath
        {
            get
            {
                if (Parent != null)
                {
                    var path = Parent.FullPath;
                    if (string.IsNullOrEmpty(path))
                    {
                        return NameInfo.FullName;
                    }
                    return path + "/" + NameInfo.FullName;
                }
                else
                {
                    if (NameInfo.FullName == "/")
                    {
                        return "";
                    }
                    else
                    {
                        return NameInfo.FullName;
                    }
                }
            }
        }
    }
}
