/*
 * Builds the XML for one chip family. The PRIVITO root carries the firmware version, the maximum
 * firmware version and a name that XmlFile derives from the family. One child per leaf definition
 * group containing that family follows, in ascending Address order. Each child is built by an
 * XmlLeafSerializer for the same family.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace Privito.Leaves
{
  /// <summary>
  /// Provides a class than can serialize leaf databases.
  /// </summary>
  public class XmlDatabaseSerializer
  {
    public ChipFamily Family { get; }

    public XmlDatabaseSerializer(ChipFamily family)
    {
      this.Family = family;
    }

    public XDocument Serialize(IEnumerable<LeafDefinitionGroup> groups, FirmwareVersion version, FirmwareVersion maxfw)
    {
      var doc  = new XDocument();
      var root = XElement.Parse("<PRIVITO></PRIVITO>");

      root.Add(new XAttribute("version", version));
      root.Add(new XAttribute("maxfwver", maxfw));
      root.Add(new XAttribute("name", XmlFile.GetXmlName(Family)));

      doc.Add(root);

      var serializer = new XmlLeafSerializer(Family);

      // OrderBy is stable, so groups with equal addresses keep their input order.
      foreach (var group in groups.OrderBy(x => x.Address))
      {
        if(group.ContainsFamily(Family))
        {
          var xml = serializer.Serialize(group);

          root.Add(xml);
        }
      }

      return doc;
    }
  }
}
