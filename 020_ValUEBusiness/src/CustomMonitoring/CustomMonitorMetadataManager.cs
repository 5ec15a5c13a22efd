/*
 * Converts a metadata form between XML and form controls and stores it as a file in a run's or
 * configuration's folder. Parse and ToXml mirror each other: SaveMetadata writes ToXml's element
 * to FileName in the given folder, and LoadMetadata reads it back through Parse.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// The metadata form of a configuration and of a run's log folder (Metadata.xml):
    /// <code>
    /// &lt;Info&gt;
    ///   &lt;Group name="Setup"&gt;
    ///     &lt;Item name="Operator" value="Dana"/&gt;                           (text box)
    ///     &lt;Item name="Cable" value="Cat6"&gt;&lt;Val&gt;Cat5&lt;/Val&gt;&lt;Val&gt;Cat6&lt;/Val&gt;&lt;/Item&gt;  (combo box)
    ///   &lt;/Group&gt;
    /// &lt;/Info&gt;
    /// </code>
    /// </summary>
    public static class CustomMonitorMetadataManager
    {
        public const string FileName = "Metadata.xml";

        public static CustomMonitorMetadata Parse(XElement info)
        {
            // Each Group becomes a group box named by its name attribute. An Item with at least
            // one Val child becomes a combo box whose choices are the Val texts in order and whose
            // selection is the value attribute; any other Item becomes a text box. A missing name
            // or value attribute gives null through the string cast instead of throwing.
            return new CustomMonitorMetadata(info.Elements(MetaNames.GROUP).Select(group => new GroupBoxControl(
                (string)group.Attribute(MetaNames.NAME_ATTR),
                group.Elements(MetaNames.ITEM).Select(item => item.Elements(MetaNames.VAL).Any()
                    ? (BaseControl)new ComboBoxControl((string)item.Attribute(MetaNames.NAME_ATTR), item.Elements(MetaNames.VAL).Select(x => x.Value), (string)item.Attribute(MetaNames.VALUE_ATTR))
                    : new TextBoxControl((string)item.Attribute(MetaNames.NAME_ATTR), (string)item.Attribute(MetaNames.VALUE_ATTR))).ToList())).ToList());
        }

        public static XElement ToXml(CustomMonitorMetadata metadata)
        {
            // Items must be combo boxes or text boxes, since anything that is not a combo box is
            // cast to TextBoxControl. A combo box with no choices writes no Val element, so Parse
            // reads it back as a text box.
            return new XElement(MetaNames.INFO, metadata.Groups.Select(group => new XElement(MetaNames.GROUP,
                new XAttribute(MetaNames.NAME_ATTR, group.Name),
                group.Items.Select(item => item is ComboBoxControl combo
                    ? new XElement(MetaNames.ITEM, new XAttribute(MetaNames.NAME_ATTR, combo.Name), new XAttribute(MetaNames.VALUE_ATTR, combo.SelectedValue), combo.Items.Select(x => new XElement(MetaNames.VAL, x)))
                    : new XElement(MetaNames.ITEM, new XAttribute(MetaNames.NAME_ATTR, item.Name), new XAttribute(MetaNames.VALUE_ATTR, ((TextBoxControl)item).Value))))));
        }

        public static void SaveMetadata(string directory, CustomMonitorMetadata metadata)
        {
            // XElement.Save replaces any existing file of that name.
            ToXml(metadata).Save(Path.Combine(directory, FileName));
        }

        /// <summary>
        /// Null when the folder holds no metadata.
        /// </summary>
        public static CustomMonitorMetadata LoadMetadata(string directory)
        {
            var path = Path.Combine(directory, FileName);
            // Only the file's presence is tested; a file that is not well-formed XML makes
            // XElement.Load throw.
            return File.Exists(path) ? Parse(XElement.Load(path)) : null;
        }
    }
}
