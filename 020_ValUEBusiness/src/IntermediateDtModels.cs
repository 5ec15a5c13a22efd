/*
 * Splits device tree node and property names into parts usable as XML names and rebuilds the dtsi
 * form from them. Node names yield an optional label, a base name and either a unit address after
 * @ or an index after _, and property names yield a label and a name. Commas become underscores in
 * tag names because XML names cannot contain commas. XDtsiNode uses these parts for its element
 * tags, attributes and paths, and a dictionary type maps XML objects to position and description
 * metadata.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Privito.DeviceTree.Dts;

namespace ValUE.Business
{
    public class IntermediateDtXmlDict: Dictionary<XObject, DtsElementMetadata>
    {        
    }

    public class DtsElementMetadata
    {
        public string Position
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
    }

    public class DtsNodeNameInfo
    {
        /// <summary>
        /// Requires an @ suffix of hex digits, so names without one fall through to the indexed
        /// pattern.
        /// </summary>
        const string _unitAddressPattern = "^((?<label>[_a-zA-Z][_a-zA-Z0-9]*):)?(?<nodeName>[a-zA-Z][a-zA-Z0-9,._+-]*)(@(?<unitAddress>[0-9a-fA-F]+))$";
        /// <summary>
        /// Requires a _ plus decimal digits suffix: "gpio_2" gives name gpio and index 2.
        /// </summary>
        const string _indexedNodePattern = @"^((?<label>[_a-zA-Z][_a-zA-Z0-9]*):)?(?<nodeName>[a-zA-Z][a-zA-Z0-9,._+-]*)(_(?<index>\d+))$";

        private DtsNodeNameInfo(string nodeName, string tagName, string label, uint? unitAddress, uint? nodeIndex)
        {
            NodeName = nodeName;
            TagName = tagName.Replace(',', '_');
            Label = label;
            UnitAddress = unitAddress;
            NodeIndex = nodeIndex;
        }

        public string NodeName
        {
            get;
        }

        public string TagName
        {
            get;
        }

        /// <summary>
        /// Reference names such as "&amp;uart0" keep the ampersand in NodeName and lose it only in
        /// TagName.
        /// </summary>
        public bool IsReference
        {
            get { return NodeName.StartsWith("&"); }
        }

        public string Label
        {
            get;
            set;
        }
        
        public uint? UnitAddress
        {
            get;
        }

        public uint? NodeIndex
        {
            get;
        }

        /// <summary>
        /// Tries in order a reference, label:name@address, label:name_index, and the root "/",
        /// which gets the tag "root". Any other name, including a labeled name without a suffix
        /// such as "lbl:soc", matches neither pattern and is kept whole.
        /// </summary>
        public static DtsNodeNameInfo Parse(DtsNode node)
        {
            var name = node.Name;
            var tagName = node.Name;
            var label = string.Empty;
            uint? unitAddress = null;
            uint? nodeIndex = null;

            if (name.StartsWith("&"))
            {
                tagName = tagName.TrimStart('&');
            }
            else
            {
                Match match = Regex.Match(name, _unitAddressPattern);
                if (match != null && match.Success)
                {
                    name = match.Groups["nodeName"].Value;
                    tagName = match.Groups["nodeName"].Value;
                    label = match.Groups["label"].Value;
                    // The address digits are converted as a decimal number, so "lbl:uart@10" gives
                    // label lbl, name uart and address 10.
                    unitAddress = Convert.ToUInt32(match.Groups["unitAddress"].Value);
                }
                else
                {
                    match = Regex.Match(name, _indexedNodePattern);
                    if (match != null && match.Success)
                    {
                        name = match.Groups["nodeName"].Value;
                        tagName = match.Groups["nodeName"].Value;
                        label = match.Groups["label"].Value;
                        nodeIndex = Convert.ToUInt32(match.Groups["index"].Value);
                    }
                    else if (name == "/")
                    {
                        tagName = "root";
                    }
                }
            }

            tagName = tagName.Replace(',', '_');
            return new DtsNodeNameInfo(name, tagName, label, unitAddress, nodeIndex);
        }

        public string FullName
        {
            get
            {
                var labelSuffix = !string.IsNullOrEmpty(Label) ? $"{Label}:" : "";
                var suffix = "";
                if (UnitAddress.HasValue)
                {
                    suffix = $"@{UnitAddress.Value}";
                }
                else if (NodeIndex.HasValue)
                {
                    suffix = $"_{NodeIndex.Value}";
                }
                return $"{labelSuffix}{NodeName}{suffix}";
            }
        }
    }

    public class DtsPropertyNameInfo
    {
        /// <summary>
        /// Splits an optional label before a colon from the property name, which must start with a
        /// letter.
        /// </summary>
        const string _namePattern = "^((?<label>[_a-zA-Z][_a-zA-Z0-9]*):)?(?<propertyName>[a-zA-Z][a-zA-Z0-9,._+-]*)$";

        private DtsPropertyNameInfo(string propertyName, string tagName, string label)
        {
            PropertyName = propertyName;
            // Commas become underscores here for every tag name passed in.
            TagName = tagName.Replace(',', '_');
            Label = label;
        }

        public string PropertyName
        {
            get;
        }

        public string TagName
        {
            get;
        }

        public string Label
        {
            get;
            set;
        }

        /// <summary>
        /// Names starting with &amp; or # keep their prefix in PropertyName and drop it only from
        /// TagName, so "#address-cells" gets tag "address-cells"; other names that fail the pattern
        /// stay unsplit.
        /// </summary>
        public static DtsPropertyNameInfo Parse(DtsProperty property)
        {
            string name = property.Name;
            string tagName = name;
            string label = string.Empty;

            if (name.StartsWith("&"))
            {
                tagName = tagName.TrimStart('&');
            }
            else if (name.StartsWith("#"))
            {
                tagName = tagName.TrimStart('#');
            }
            else
            {
                var match = Regex.Match(name, _namePattern);
                if (match != null && match.Success)
                {
                    name = match.Groups["propertyName"].Value;
                    tagName = match.Groups["propertyName"].Value;
                    label = match.Groups["label"].Value;
                }
            }
            tagName.Replace(',', '_');

            return new DtsPropertyNameInfo(name, tagName, label);
        }

        /// <summary>
        /// Prepends the label and a colon when a label is set, e.g. "lbl:status".
        /// </summary>
        public string FullName
        {
            get
            {
                var labelSuffix = !string.IsNullOrEmpty(Label) ? $"{Label}:" : ""; 
                return $"{labelSuffix}{PropertyName}";
            }
        }
    }
}
