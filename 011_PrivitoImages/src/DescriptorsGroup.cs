/*
 * Turns each direct child of an XML element into a FlashHeaderDescriptor that uses the chip family
 * passed to the group. The group reports that same family as its header family.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Privito.Abstractions;


namespace Privito.Images
{
    public class DescriptorsGroup: FlashStructureDescriptor
    {
        #region Fields
        ChipFamily _family;
        #endregion

        #region Constructors
        public DescriptorsGroup(XElement xmlDescrptor, ChipFamily family) : base(xmlDescrptor)
        {
            _family = family;
            Descriptors = new List<FlashHeaderDescriptor>();
            // Elements() returns only direct children, in document order. An element with no
            // children leaves Descriptors empty rather than null.
            foreach (var headerXmlDescriptor in xmlDescrptor.Elements())
            {
                Descriptors.Add(new FlashHeaderDescriptor(headerXmlDescriptor, family));
            }
        }
        #endregion

        #region Properties
        public override ChipFamily HeaderFamily
        {
            get => _family;
        }
        public List<FlashHeaderDescriptor> Descriptors { get; private set; }
        #endregion
    }
}
