/*
 * Describes a flash header for one chip family, using either an XML element or a parsed
 * FlashHeaderImage as its source. Each property reads the XML attribute when XmlData is set and
 * otherwise takes the value from the image.
 */
using System.Linq;
using Privito.Abstractions;
using Privito.Common;
using XmlData = Privito.Common.XmlData;

namespace Privito.Images
{
    public class FlashHeaderDescriptor : FlashStructureDescriptor
    {
        private ChipFamily _family;

        public FlashHeaderDescriptor(System.Xml.Linq.XElement xmlDescrptor, ChipFamily family) : base(xmlDescrptor)
        {
            _family = family;
        }

        public FlashHeaderDescriptor(FlashHeaderImage image) : base(image)
        {
            _family = image.Family;
        }

        /// <summary>
        /// The family comes from the constructor argument or from the image, never from the XML.
        /// </summary>
        public override ChipFamily HeaderFamily => _family;

        public uint HeaderVersion =>
            XmlData == null
                ? ImageDescriptor.HeaderVersion
                : XmlData.Get<uint>("@HeaderVersion");

        public uint ActiveHeaderAddress =>
            XmlData == null
                ? ImageDescriptor.ActiveHeaderAddress
                : XmlData.Get<uint>("@ActiveHeaderAddress");

        public uint ActiveHeaderVersion =>
            XmlData == null
                ? ImageDescriptor.ActiveHeader.HeaderVersion
                : XmlData.Get<uint>("@ActiveHeaderVersion");

        /// <summary>
        /// XML gives no address attribute, so the block is placed directly after the header; for
        /// example, version 1 with two banks gives 24 + 2 * 16 = 56.
        /// </summary>
        public uint AdditionalInfoAddress
        {
            get
            {
                if (XmlData == null)
                    return ImageDescriptor.AdditionalInfoAddress;

                var version = this.HeaderVersion;
                var banks = this.Banks;
                var headerSize = FlashHeader.CalculateHeaderSize(version, banks.Count);
                return headerSize;
            }
        }
    }
}
