/*
 * Wraps the XML of one leaf and exposes its settings as typed values, resolving each one through
 * overrides. The constructor builds a default XmlLeafOverride from the leaf element itself, plus
 * one XmlLeafOverride per Override child when an Overrides element exists. GetProperty first
 * checks the override chosen by ActiveOverride, which depends on the caller-set Filter, and then
 * falls back to the default set. As a result, most getters reflect the current Filter. The chip
 * and side lists are cached on first read, so later Filter changes do not alter them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Common;

namespace Privito.Leaves
{
    public class XmlLeaf
    {
        /// <summary>
        /// Properties declared directly on the leaf element; this set is the fallback for any
        /// property the active override does not set.
        /// </summary>
        private XmlLeafOverride _defaultOverride;
        /// <summary>
        /// Lazy caches for ChipTypes, ChipTypesAll and ChipSides; once filled, they are never
        /// rebuilt.
        /// </summary>
        private List<ChipType> _chipTypes;
        private List<ChipType> _chipTypesAll;
        private List<ChipSide> _chipSides;

        public XmlLeaf(XElement xml)
        {
            Xml = xml;

            _defaultOverride = new XmlLeafOverride(xml);

            // Overrides is read from the raw element rather than through GetProperty, and it stays
            // null when absent, in which case ActiveOverride always returns the default set.
            XElement overrides = Xml.Element(LeafProperty.Overrides.GetXmlName());
            if (overrides != null)
                Overrides = GetProperties(overrides, LeafProperty.Override).Select(x => new XmlLeafOverride(x)).ToList();
        }

        public XElement Xml { get; }

        public string Branch => GetProperty(LeafProperty.Branch)?.Value;
        public string Category => GetProperty(LeafProperty.Category)?.Value;
        public string Name => GetProperty(LeafProperty.Name)?.Value;
        /// <summary>
        /// Address, Type, Size, BU, the permissions, Role and Info read Value directly, so a
        /// missing property throws instead of yielding null.
        /// </summary>
        public LeafAddress Address => LeafAddress.Parse(GetProperty(LeafProperty.Address).Value);
        public LeafType Type => (LeafType)Enum.Parse(typeof(LeafType), GetProperty(LeafProperty.Type).Value);
        public ushort Size => GetProperty(LeafProperty.Size).Value.HexToUInt16();
        public string DefaultValue => GetProperty(LeafProperty.DefValue)?.Value;

        public ulong? Min
        {
            get
            {
                // Min comes from a Min child of the Value property; a missing or empty element, or
                // a parse failure, yields null instead of an exception.
                try
                {
                    XElement value = GetProperty(LeafProperty.Value);
                    if (value == null)
                        return null;
                    XElement minElem = value.Element(LeafProperty.Min.GetXmlName());
                    if (minElem == null)
                        return null;
                    if (string.IsNullOrEmpty(minElem.Value))
                        return null;
                    return minElem.Value.HexOrDecToUInt64();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same lookup as Min, applied to the Max child, with the same null results.
        /// </summary>
        public ulong? Max
        {
            get
            {
                try
                {
                    XElement value = GetProperty(LeafProperty.Value);
                    if (value == null)
                        return null;
                    XElement maxElem = value.Element(LeafProperty.Max.GetXmlName());
                    if (maxElem == null)
                        return null;
                    if (string.IsNullOrEmpty(maxElem.Value))
                        return null;
                    return maxElem.Value.HexOrDecToUInt64();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        public bool ForceFullSize
        {
            get
            {
                XElement value = GetProperty(LeafProperty.Value);
                if (value == null)
                    return false;
                XElement ffs = value.Element(LeafProperty.FoceFullSize.GetXmlName());
                if (ffs == null)
                    return false;
                // The match ignores case, so "True" counts; any other text, including empty, gives
                // false.
                return ffs.Value.ToLower() == "true";
            }
        }

        public Dictionary<string, string> EnumElements
        {
            get
            {
                var ret = new Dictionary<string, string>();
                // Only Enum leaves produce entries, and evaluating Type throws if the Type
                // property is missing.
                if (Type == LeafType.Enum)
                {
                    XElement value = GetProperty(LeafProperty.Value);
                    if (value != null)
                        foreach (XElement el in value.Elements("Val"))
                        {
                            // Each Val holds a key and a label separated by a comma, so "1, On"
                            // becomes key "1" with value "On"; a repeated key makes Add throw.
                            string[] values = el.Value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            ret.Add(values[0].Trim(), values[1].Trim());
                        }
                }
                return ret;
            }
        }

        public int IndexCount
        {
            get
            {
                // A missing or non-numeric Index property gives 0, which makes IsIndexed false.
                if (int.TryParse(GetProperty(LeafProperty.Index)?.Value, out int ret))
                    return ret;
                return 0;
            }
        }

        public bool IsIndexed => IndexCount > 0;
        public bool BU => GetProperty(LeafProperty.Bu).Value == "Yes";

        public string LocalPermission => GetProperty(LeafProperty.LocalPermission).Value;
        public string RemotePermission => GetProperty(LeafProperty.RemotePermission).Value;

        public LeafRole Role => (LeafRole)Enum.Parse(typeof(LeafRole), GetProperty(LeafProperty.Role).Value);

        public byte? ParameterSize
        {
            get
            {
                // Parameter settings come from GetWithParam when it exists and from Parameter
                // otherwise. A missing Size child gives null, while text that is not a byte makes
                // byte.Parse throw.
                string size = (GetProperty(LeafProperty.GetWithParam)
                    ?? GetProperty(LeafProperty.Parameter))?.Element("Size")?.Value;
                if (size != null)
                    return byte.Parse(size);
                return null;
            }
        }

        /// <summary>
        /// Uses the same GetWithParam-then-Parameter source as ParameterSize.
        /// </summary>
        public string ParameterDefValue => (GetProperty(LeafProperty.GetWithParam)
                    ?? GetProperty(LeafProperty.Parameter))?.Element("Default")?.Value;

        public byte? ParameterIndexSize
        {
            get
            {
                string size = (GetProperty(LeafProperty.GetWithParam)
                    ?? GetProperty(LeafProperty.Parameter))?.Element("IndexSize")?.Value;
                if (size != null)
                    return byte.Parse(size);
                return null;
            }
        }

        /// <summary>
        /// Without a Fw property or the matching version child, the range is 0.0.0 to 255.255.255.
        /// </summary>
        public FirmwareVersion MinFwVersion => ParseFwSection(LeafProperty.MinVer, new FirmwareVersion(0, 0, 0));
        public FirmwareVersion MaxFwVersion => ParseFwSection(LeafProperty.MaxVer, new FirmwareVersion(255, 255, 255));

        public IEnumerable<ChipType> ChipTypes
        {
            get
            {
                // Only chip children whose text is true are kept, and each name must match a
                // ChipType member or Enum.Parse throws.
                if (_chipTypes == null)
                {
                    _chipTypes = new List<ChipType>();

                    XElement chip = GetProperty(LeafProperty.Chip);
                    foreach (XElement type in GetProperties(chip, LeafProperty.Any))
                    {
                        if (type.Value.ToLower() == "true")
                        {
                            ChipType chipType = (ChipType)Enum.Parse(typeof(ChipType), type.Name.LocalName);
                            _chipTypes.Add(chipType);
                        }
                    }
                }

                return _chipTypes;
            }
        }

        /// <summary>
        /// Unlike ChipTypes, this lists every chip child whatever its true/false text.
        /// </summary>
        public IEnumerable<ChipType> ChipTypesAll
        {
            get
            {
                if (_chipTypesAll == null)
                {
                    _chipTypesAll = new List<ChipType>();

                    XElement chip = GetProperty(LeafProperty.Chip);
                    foreach (XElement type in GetProperties(chip, LeafProperty.Any))
                    {
                        ChipType chipType = (ChipType)Enum.Parse(typeof(ChipType), type.Name.LocalName);
                        _chipTypesAll.Add(chipType);
                    }
                }

                return _chipTypesAll;
            }
        }

        public IEnumerable<ChipSide> ChipSides
        {
            get
            {
                if (_chipSides == null)
                {
                    _chipSides = new List<ChipSide>();

                    XElement sides = GetProperty(LeafProperty.Side);
                    foreach (XElement side in GetProperties(sides, LeafProperty.Any))
                    {
                        if (side.Value.ToLower() == "true")
                        {
                            ChipSide chipSide = (ChipSide)Enum.Parse(typeof(ChipSide), side.Name.LocalName);
                            _chipSides.Add(chipSide);
                        }
                    }
                }

                return _chipSides;
            }
        }

        public string Info => GetProperty(LeafProperty.Info).Value;

        public IEnumerable<XElement> GetProperties(XElement parent, LeafProperty prop = LeafProperty.Any)
        {
            // For a specific property, this returns an array of the children whose local name
            // matches; Any returns all children lazily.
            if (prop != LeafProperty.Any)
                return parent.Elements().Where(x => x.Name.LocalName == prop.GetXmlName()).ToArray();
            else
                return parent.Elements();
        }

        public XElement GetProperty(LeafProperty prop)
        {
            // The active override is chosen again on each call, so a Filter change affects results
            // at once.
            XmlLeafOverride activeOverride = ActiveOverride;

            // An override wins only for the properties it declares; other properties fall through
            // to the default set, and the result is null when neither set has the property.
            if (activeOverride.OverriddenProperties.ContainsKey(prop))
                return activeOverride.OverriddenProperties[prop];

            if (_defaultOverride.OverriddenProperties.ContainsKey(prop))
                return _defaultOverride.OverriddenProperties[prop];

            return null;
        }

        private FirmwareVersion ParseFwSection(LeafProperty porp, FirmwareVersion defaultVersion)
        {
            XElement fw = GetProperty(LeafProperty.Fw);

            if (fw != null)
            {
                XElement v = fw.Element(porp.GetXmlName());
                if (v != null)
                {
                    if (string.IsNullOrEmpty(v.Value))
                        return defaultVersion;
                    // Versions are dotted triples, so "1.2.3" gives (1, 2, 3), and each part must
                    // fit in a byte.
                    string[] versionValues = v.Value.Split(new char[] { '.' });
                    return new FirmwareVersion(Convert.ToByte(versionValues[0]), Convert.ToByte(versionValues[1]), Convert.ToByte(versionValues[2]));
                }
            }

            return defaultVersion;
        }

        public LeafFilter Filter { get; set; }

        public XmlLeafOverride ActiveOverride
        {
            get
            {
                // A null Filter matches no override, so the default set is used.
                if (Overrides != null)
                {
                    // When several overrides match, LastOrDefault picks the one listed last in the
                    // XML.
                    XmlLeafOverride ovr = Overrides.LastOrDefault(x => x.CompatibleWith(Filter));
                    if (ovr != null)
                        return ovr;
                    return _defaultOverride;
                }

                return _defaultOverride;
            }
        }

        public List<XmlLeafOverride> Overrides { get; private set; }
    }
}
