/*
 * Writes a group of leaf definitions for one chip family as a single leaf XML element. The first
 * definition that targets the family becomes the base. Each later definition is serialized too,
 * and when any parameter in a fixed list differs in text from the base, it is appended as an
 * Override element. That element carries only the differing parameters plus firmware-range and
 * side attributes, whose names match those XmlLeafOverride reads.
 */
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Common;

namespace Privito.Leaves
{
    public class XmlLeafSerializer
    {
        public XmlLeafSerializer(ChipFamily family)
        {
            Family = family;
        }

        public ChipFamily Family { get; }

        public XElement Serialize(LeafDefinition leaf)
        {
            // A single definition is wrapped in a one-item group so both overloads share one path.
            var group = new LeafDefinitionGroup(leaf.Address, new[] { leaf });
            return Serialize(group);
        }

        public XElement Serialize(LeafDefinitionGroup group)
        {
            // Group order decides which definition becomes the base.
            var defsForFamily = group.Leaves.Where(l => l.Location.Families.Contains(Family));

            if (defsForFamily.Any())
                return SerializeLeaf(defsForFamily.First(), defsForFamily.Skip(1));

            // Thrown when no definition in the group targets this family.
            throw new System.InvalidOperationException($"{nameof(LeafDefinitionGroup)} does not contain family {Family}");
        }

        private XElement SerializeLeaf(LeafDefinition baseLeaf, System.Collections.Generic.IEnumerable<LeafDefinition> overrideLeaves)
        {
            XElement baseLeafXml = baseLeaf.Serialize(Family);

            var parametersForLeafOverride = new System.Collections.Generic.List<string>
            {
                "Type", "Size", "AllowMultiple", "DefValue", "Value", "GetSize",
                "BU", "LocalPermission", "RemotePermission", "Role", "Info"
            };

            foreach (var overrideLeave in overrideLeaves)
            {
                var overrideLeafXml = overrideLeave.Serialize(Family);

                // Parameters are compared by element text, and one missing from both sides counts
                // as equal. For example, if only Size and Info differ, the Override carries just
                // those two.
                var parameters = parametersForLeafOverride
                    .Where(p => !IsParameterEqual(baseLeafXml, overrideLeafXml, p)).ToList();

                // A definition that matches the base in every listed parameter adds no Override,
                // even if its version range differs.
                if (parameters.Count > 0)
                    UpdateWithOverrides(ref baseLeafXml, overrideLeafXml, baseLeaf, overrideLeave, parameters);
            }

            return baseLeafXml;
        }

        private bool IsParameterEqual(XElement baseXml, XElement overrideXml, string parameterName)
        {
            return baseXml.Element(parameterName)?.Value == overrideXml.Element(parameterName)?.Value;
        }

        private void UpdateWithOverrides(ref XElement baseLeafXml, XElement overrideXml,
            LeafDefinition baseLeaf, LeafDefinition overrideLeaf, System.Collections.Generic.IEnumerable<string> parameters)
        {
            XElement overridesElement = baseLeafXml.Element("Overrides");

            // The Overrides container is created on the first differing definition and reused
            // after that.
            if (overridesElement == null)
            {
                baseLeafXml.AddElement("Overrides");
                overridesElement = baseLeafXml.Element("Overrides");
            }

            var newOverride = new XElement("Override");

            // Each definition needs a version range for this family, or First throws.
            FirmwareVersionRange baseVersionRange = baseLeaf.Location.Versions.Ranges.Where(r => r.Family == Family).First();
            FirmwareVersionRange overrideVersionRange = overrideLeaf.Location.Versions.Ranges.Where(r => r.Family == Family).First();

            // MinFwVersion is written only when the start differs from the base. MaxFwVersion is
            // written only when the end differs and is not 255.255.255, the value XmlLeafOverride
            // assumes when the attribute is absent.
            newOverride
                .AddAttributeIf(baseVersionRange.From != overrideVersionRange.From,
                    "MinFwVersion", overrideVersionRange.From.Format(false))
                .AddAttributeIf(
                    baseVersionRange.To != overrideVersionRange.To && overrideVersionRange.To != new FirmwareVersion(255, 255, 255),
                    "MaxFwVersion", overrideVersionRange.To.Format(false));

            // Side is written only when the two definitions list different numbers of sides; it
            // uses the override's first side, so a base with two sides and an override with one
            // yields that one side.
            newOverride
                .AddAttributeIf(
                    baseLeaf.Location.Sides.Count() != overrideLeaf.Location.Sides.Count(), 
                    "Side", overrideLeaf.Location.Sides.First().ToString());

            // A listed parameter missing from the override XML adds nothing, because XElement.Add
            // ignores null.
            foreach (string parameter in parameters)
                newOverride.Add(overrideXml.Element(parameter));

            overridesElement.Add(newOverride);
        }
    }
}
