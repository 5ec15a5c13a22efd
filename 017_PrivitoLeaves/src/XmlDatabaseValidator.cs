using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Privito.Abstractions;
using Privito.Leaves.Fields;

namespace Privito.Leaves
{
    /// <summary>
    /// Checks of a leaf database in load order: parsing (root, version, family, extension
    /// addresses), the schema (embedded LeafDatabase.xsd) and the logical rules of each leaf.
    /// Parsing and schema faults are fatal; logical faults are errors.
    /// </summary>
    public static class XmlDatabaseValidator
    {
        private const string SchemaResourceName = "Privito.Leaves.LeafDatabase.xsd";

        private static readonly Lazy<XmlSchemaSet> Schemas = new Lazy<XmlSchemaSet>(() =>
        {
            var schemas = new XmlSchemaSet();
            using (var stream = typeof(XmlDatabaseValidator).Assembly.GetManifestResourceStream(SchemaResourceName))
                schemas.Add(null, XmlReader.Create(stream));
            schemas.Compile();
            return schemas;
        });

        /// <summary>
        /// Returns false when a fatal issue was added.
        /// </summary>
        public static bool ValidateParsing(XmlFile main, XmlFile extension, ChipFamily family, XmlDatabaseIssueCollection issues)
        {
            int fatals = issues.Count(x => x.Type == XmlDatabaseIssueType.Fatal);

            XElement root = main.Document?.Root;
            issues.AddFatalIf(root?.Name != "PRIVITO", $"{main.Path ?? "Database"}: root element PRIVITO expected");
            issues.AddFatalIf(root != null && !FirmwareVersion.TryParse(root.Attribute("version")?.Value, out _),
                $"{main.Path ?? "Database"}: version attribute missing or invalid");
            issues.AddFatalIf(family == ChipFamily.Undefined, $"{main.Path ?? "Database"}: chip family unknown (name '{main.Name}')");

            if (extension != null)
            {
                XElement extRoot = extension.Document?.Root;
                issues.AddFatalIf(extRoot?.Name != "PRIVITO", $"{extension.Path ?? "Extension"}: root element PRIVITO expected");
                if (extRoot != null)
                {
                    // The merge matches extension leaves to main leaves by Address, one to one.
                    foreach (XElement leaf in extRoot.Elements("Leaf").Where(x => x.Element("Address") == null))
                        issues.AddFatal($"{extension.Path ?? "Extension"}: Leaf without Address", leaf);
                    foreach (var group in extRoot.Elements("Leaf").Where(x => x.Element("Address") != null)
                        .GroupBy(x => x.Element("Address").Value).Where(g => g.Count() > 1))
                        issues.AddFatal($"{extension.Path ?? "Extension"}: Leaf with address {group.Key} meets several times", group.Last());
                }
            }

            return issues.Count(x => x.Type == XmlDatabaseIssueType.Fatal) == fatals;
        }

        /// <summary>
        /// Validates a PRIVITO document, or a Fields fragment, against the leaf database schema.
        /// Returns false when the schema reports an error.
        /// </summary>
        public static bool ValidateXsd(XDocument doc, XmlDatabaseIssueCollection issues)
        {
            bool valid = true;
            doc.Validate(Schemas.Value, (sender, e) =>
            {
                var type = e.Severity == XmlSeverityType.Error ? XmlDatabaseIssueType.Fatal : XmlDatabaseIssueType.Warning;
                valid &= type != XmlDatabaseIssueType.Fatal;
                var xml = sender as XObject;
                var leaf = (xml as XElement ?? xml?.Parent)?.AncestorsAndSelf("Leaf").FirstOrDefault();
                issues.Add(type, "XSD", e.Message, xml, leaf?.Element("Address")?.Value);
            });
            return valid;
        }

        /// <summary>
        /// Runs the logical checks on every definition (base and overrides) of every leaf.
        /// </summary>
        public static void ValidateLogical(XmlDatabase database, XmlDatabaseIssueCollection issues)
        {
            var parser = new LeafDefinitionParser();
            foreach (XmlLeaf leaf in database.GetAllLeaves())
            {
                string address = leaf.Address.ToString();
                try
                {
                    foreach (LeafDefinition definition in parser.Parse(leaf.Xml).AllLeafVariations)
                    {
                        var found = new XmlDatabaseIssueCollection();
                        ValidateLogical(definition, found);
                        foreach (XmlDatabaseIssue issue in found)
                            issues.AddError(address, "Logical", issue.Message, leaf.Xml);
                    }
                }
                catch (Exception ex)
                {
                    issues.AddError(address, "Logical", ex.Message, leaf.Xml);
                }
            }
        }

        /// <summary>
        /// Size rules of one definition: parameter within the leaf, index within the parameter,
        /// Min not above Max, an Enum with values and fields that fit in the leaf.
        /// </summary>
        public static void ValidateLogical(LeafDefinition leaf, XmlDatabaseIssueCollection issues)
        {
            LeafData data = leaf.Data;
            issues.AddErrorIf(data.ParameterSize > data.Size, $"Leaf {leaf.Address}: parameter size {data.ParameterSize} exceeds size {data.Size}");
            issues.AddErrorIf(data.ParameterIndexSize > data.ParameterSize, $"Leaf {leaf.Address}: index size {data.ParameterIndexSize} exceeds parameter size {data.ParameterSize}");
            issues.AddErrorIf(data.Min > data.Max, $"Leaf {leaf.Address}: Min {data.Min} is above Max {data.Max}");
            issues.AddErrorIf(data.Type == LeafType.Enum && !(data.EnumElements?.Any() ?? false), $"Leaf {leaf.Address}: Enum without values");
            if (data.Fields is FieldsDefinition fields)
            {
                long size = FieldNodeDefinition.CalculateFieldSize(fields.Nodes);
                issues.AddErrorIf(size > data.Size, $"Leaf {leaf.Address}: fields take {size} bytes, size is {data.Size}");
            }
        }
    }
}
