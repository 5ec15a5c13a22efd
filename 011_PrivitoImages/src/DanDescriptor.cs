/*
 * Describes a flash structure whose header family is always Venice2. Side is parsed from the XML
 * element's Side attribute each time it is read.
 */
using System;
using System.Xml.Linq;
using Privito.Abstractions;

namespace Privito.Images
{  
    public class DanDescriptor: FlashStructureDescriptor
    {
        #region Constructors

        public DanDescriptor(XElement element) : base(element)
        { }
        #endregion

        #region Properties
        public override ChipFamily HeaderFamily
        {
            get => ChipFamily.Venice2;
        }
        public ChipSide Side
        {
            get
            {
                string value = XmlData.Xml.Attribute("Side")?.Value;

                // Parsing ignores case. A missing attribute gives null, which fails TryParse and
                // so reaches the throw.
                if (Enum.TryParse(value, true, out ChipSide side))
                {
                    return side;
                }

                throw new Exception("Invalid Side attribute value: " + value);
            }
        }
        #endregion
    }
}
