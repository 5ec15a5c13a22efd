/*
 * Holds one set of leaf properties, keyed by property kind, taken either from the leaf element
 * itself or from an Override element, together with the conditions under which the set applies.
 * For an Override element, chip and side limits come from Chip and Side attributes, and the
 * firmware range comes from MinFwVersion and MaxFwVersion attributes. For the leaf element, the
 * range comes from its MinVer and MaxVer properties instead. CompatibleWith combines the chip,
 * side and version checks so that XmlLeaf can pick the active set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;

namespace Privito.Leaves
{
    public class XmlLeafOverride
    {
        private XElement _xml;

        public XmlLeafOverride(XElement tag)
        {
            OverriddenProperties = new Dictionary<LeafProperty, XElement>();
            Xml = tag;
            foreach (XElement p in tag.Elements())
            {
                // Fields children and the Overrides list are not stored as properties; XmlLeaf
                // reads Overrides from the raw element.
                if (p.Name.LocalName == "Fields")
                    continue;
                LeafProperty prop = p.FromXml();
                if (prop == LeafProperty.Overrides)
                    continue;
                // Dictionary.Add throws if two children map to the same LeafProperty.
                OverriddenProperties.Add(prop, p);
            }
        }


        public List<ChipType> SupportedChips
        {
            get
            {
                // The leaf element returns null, which CompatibleWith treats as matching any chip.
                if (IsLeaf)
                    return null;

                List<ChipType> chips = new List<ChipType>();
                foreach (XAttribute attr in Xml.Attributes("Chip"))
                {
                    try
                    {
                        chips.Add((ChipType)Enum.Parse(typeof(ChipType), attr.Value));
                    }
                    catch (Exception)
                    {
                        // An unparsable Chip value becomes default(ChipType) instead of being
                        // dropped, so the list is not empty and still limits matching.
                        chips.Add(default(ChipType));
                    }
                }

                return chips;
            }
        }

        public List<ChipSide> SupportedSides
        {
            get
            {
                List<ChipSide> sides = new List<ChipSide>();
                foreach (XAttribute attr in Xml.Attributes("Side"))
                {
                    try
                    {
                        sides.Add((ChipSide)Enum.Parse(typeof(ChipSide), attr.Value));
                    }
                    catch (Exception)
                    {
                        // An unparsable Side value becomes NotApplicable, so it still counts as a
                        // restriction.
                        sides.Add(ChipSide.NotApplicable);
                    }
                }

                return sides;
            }
        }

        public FirmwareVersion MinFw
        {
            get
            {
                if (IsLeaf)
                    return new FirmwareVersion(OverriddenProperties[LeafProperty.MinVer].Value);

                FirmwareVersion minVersion;
                // A missing or invalid attribute means no lower bound, so the minimum is 0.0.0.
                if (!FirmwareVersion.TryParse(Xml.Attribute("MinFwVersion")?.Value, out minVersion))
                    return new FirmwareVersion(0, 0, 0);

                return minVersion;
            }
        }

        public FirmwareVersion MaxFw
        {
            get
            {
                if (IsLeaf)
                    return new FirmwareVersion(OverriddenProperties[LeafProperty.MaxVer].Value);

                FirmwareVersion maxVersion;
                // A missing or invalid attribute means no upper bound, so the maximum is
                // 255.255.255.
                if (!FirmwareVersion.TryParse(Xml.Attribute("MaxFwVersion")?.Value, out maxVersion))
                    return new FirmwareVersion(255, 255, 255);

                return maxVersion;
            }
        }

        public Dictionary<LeafProperty, XElement> OverriddenProperties { get; private set; }

        public bool CompatibleWith(LeafFilter filter)
        {
            // A null filter never matches, so XmlLeaf falls back to the default set.
            if (filter == null)
                return false;

            // Each check passes when the filter leaves that criterion unset or this set lists no
            // restriction. For example, a filter for chip X against Chip="Y" fails.
            bool chipMatch = filter.Chip == null || SupportedChips == null || SupportedChips.Count == 0 || SupportedChips.Contains(filter.Chip.Value);
            bool sideMatch = filter.Side == null || SupportedSides.Count == 0 || SupportedSides.Contains(filter.Side.Value);
            // Both ends of the version range are inclusive.
            bool versionMatch = filter.Version == null || filter.Version >= MinFw && filter.Version <= MaxFw;

            return chipMatch && sideMatch && versionMatch;
        }

        /// <summary>
        /// Tells the leaf element apart from Override elements by tag name.
        /// </summary>
        public bool IsLeaf => Xml.Name.LocalName == LeafProperty.Leaf.GetXmlName();

        public XElement Xml
        {
            get
            {
                return _xml;
            }
            private set
            {
                _xml = value;
            }
        }
    }
}
