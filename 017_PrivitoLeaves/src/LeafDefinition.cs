/*
 * Holds one leaf's data and location, reads them from a leaf XML element, and writes them back out
 * for a single chip family. Deserialize fills Data and Location from child elements and then calls
 * ParseFields, which builds the field layout from the stored Fields XML and flags dynamic-size,
 * index and parameter fields. Serialize reverses this for one family, which must be present in
 * Location and have at most one version range. Derived properties work out value, parameter and
 * index sizes from Data, with fallbacks. AddOverride links variant leaves to a base leaf through
 * _parent and _overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Leaves.Fields;
using Privito.Common;

namespace Privito.Leaves
{
    public class LeafDefinition : ICloneable
    {
        /// <summary>
        /// These initializers give a parameterless instance non-null Data and Location, so the
        /// derived properties can be read before Deserialize runs.
        /// </summary>
        public LeafData Data { get; set; } = new LeafData();
        public LeafLocation Location { get; set; } = new LeafLocation();
        /// <summary>
        /// The field layout behind Data.Fields, created empty on first access.
        /// </summary>
        public FieldsDefinition Fields => (FieldsDefinition)(Data.Fields ??= new FieldsDefinition { Leaf = this });
        public const string ParameterDefValuePropertyName = nameof(LeafData.ParameterDefValue);
        /// <summary>
        /// Only AddOverride sets this, and it sets it on the leaf being added; a null value is what
        /// makes IsBaseLeaf true.
        /// </summary>
        protected LeafDefinition _parent = null;
        public List<LeafDefinition> _overrides = new List<LeafDefinition>();

        public LeafDefinition()
        {
        }

        public LeafDefinition(LeafData data) : this(data, new LeafLocation())
        {
        }

        /// <summary>
        /// Both arguments are stored as given, and a null for either throws ArgumentNullException.
        /// </summary>
        public LeafDefinition(LeafData data, LeafLocation location)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            Location = location ?? throw new ArgumentNullException(nameof(location));
        }

        public LeafAddress Address => Data.Address;
        /// <summary>
        /// For example, Branch "A", Category "B" and Name "C" give "A.B.C".
        /// </summary>
        public string FullName => Data.Branch + "." + Data.Category + "." + Data.Name;
        public LeafType Type => Data.Type;
        public ushort Size => Data.Size;
        /// <summary>
        /// Data.GetSize wins when it is set; otherwise this falls back to ValueSize.
        /// </summary>
        public int GetSize => Data.GetSize ?? ValueSize;
        /// <summary>
        /// Total Size minus the parameter bytes; for example, Size 6 with ParameterSize 2 gives 4.
        /// The subtraction is int arithmetic, so it goes negative if ParameterSize exceeds Size.
        /// </summary>
        public int ValueSize => Size - ParameterSize;
        public string DefValue => Data.DefValue;
        /// <summary>
        /// The literal "N/A" is what marks a leaf as having no default value.
        /// </summary>
        public bool HasDefValue => DefValue != "N/A";
        public bool HasParameter => ParameterSize > 0;
        /// <summary>
        /// When Data.ParameterSize is unset this falls back to IndexSize, so a leaf that has only
        /// an Index count still has a 1-byte parameter.
        /// </summary>
        public int ParameterSize => Data.ParameterSize ?? IndexSize;
        public bool HasIndex => IndexSize > 0;
        /// <summary>
        /// An explicit ParameterIndexSize wins. Otherwise the index takes 1 byte when Index is
        /// greater than 0, and 0 bytes when it is not.
        /// </summary>
        public int IndexSize => Data.ParameterIndexSize ?? (IndexCount > 0 ? 1 : 0);
        public byte IndexCount => Data.Index ?? 0;
        /// <summary>
        /// With an Index count of 4 this gives 3. With no count but IndexSize 2 it gives 2^16-1 =
        /// 65535. With both at 0 it gives 2^0-1 = 0.
        /// </summary>
        public int IndexMax => IndexCount > 0 ? (IndexCount - 1) : (int)Math.Pow(2, IndexSize*8) - 1;
        public bool AllowMultiple => Data.AllowMultiple;
        public bool BU => Data.BU;
        public bool CanReadLocal => Data.LocalPermission.CanRead();
        public bool CanReadRemote => Data.RemotePermission.CanRead();
        public bool CanWriteLocal => Data.LocalPermission.CanWrite();
        public bool CanWriteRemote => Data.RemotePermission.CanWrite();
        public bool CanReadOrWriteLocal => CanReadLocal || CanWriteLocal;
        public bool CanReadOrWriteRemote => CanReadRemote || CanWriteRemote;
        public bool HasFields => Data.HasFields;
        public bool IsSingleFamily => Location.Families.Count() == 1;
        /// <summary>
        /// Throws when Location holds zero families or more than one.
        /// </summary>
        public ChipFamily Family => IsSingleFamily ? Location.Families.Single() : throw new InvalidOperationException($"LeafDefinition is not single family.");
        /// <summary>
        /// Each per-family location gets its own LeafDefinition with a separate copy of Data. The
        /// result is lazy, so every enumeration builds new instances.
        /// </summary>
        public IEnumerable<LeafDefinition> ByFamily => Location.ByFamily.Select(loc => new LeafDefinition { Data = Data.Copy(), Location = loc });
        public string ChipsList => string.Join(", ", Location.ByFamily.SelectMany(x => x.EnabledChips).Select(x => x.ToString()));
        public string VersionsList
        {
            get
            {
                // Family names appear in the formatted ranges only when more than one family is
                // present.
                var showChipFamily = Location.ByFamily.Count() > 1;
                return string.Join(", ", Location.ByFamily.SelectMany(x => x.Versions.Ranges).Select(x => x.Format(showChipFamily, collapseSingle: true, humanReadable: false)));
            }
        }
        public LeafFilter Filter { get; set; }

        /// <summary>
        /// Location is merged only when both the address and Data compare equal; the return value
        /// tells whether the merge happened.
        /// </summary>
        public bool TryMergeWith(LeafDefinition other)
        {
            var possible = other.Address == Address && other.Data == Data;
            if (possible) Location.MergeWith(other.Location);
            return possible;
        }

        public bool RemoveFamily(ChipFamily family)
        {
            return Location.RemoveFamily(family);
        }

        /// <summary>
        /// Runs logical validation on every read and returns the first issue's message, or null
        /// when there are no issues.
        /// </summary>
        public string Error
        {
            get
            {
                var collection = new XmlDatabaseIssueCollection();
                XmlDatabaseValidator.ValidateLogical(this, collection);
                return collection.Any() ? collection.First().Message : null;
            }
        }

        /// <summary>
        /// Required elements are read through .Value directly, so a missing Branch, Category,
        /// LeafName, Address, Type, Size, DefValue, BU, permission, Role, Info, Chip or FW element
        /// throws. Optional elements become null or false instead. Each Enum.Parse call is
        /// case-sensitive and throws on an unknown name.
        /// </summary>
        public void Deserialize(XElement xml)
        {
            Data.Branch = xml.Element("Branch").Value;
            Data.Category = xml.Element("Category").Value;
            Data.Name = xml.Element("LeafName").Value;
            Data.Address = LeafAddress.Parse(xml.Element("Address").Value);
            Data.Type = (LeafType)Enum.Parse(typeof(LeafType), xml.Element("Type").Value);
            Data.Size = UInt16.Parse(xml.Element("Size").Value);
            // TryParse returns false on null, so a missing or unparsable GetSize becomes null
            // instead of throwing.
            Data.GetSize = UInt16.TryParse(xml.Element("GetSize")?.Value, out var getSize) ? (ushort?)getSize : null;
            Data.DefValue = xml.Element("DefValue").Value;
            Data.Min = TryParseDecimalOrHexValue(xml.Element("Value")?.Element("Min")?.Value, out var min) ? (ulong?)min : null;
            Data.Max = TryParseDecimalOrHexValue(xml.Element("Value")?.Element("Max")?.Value, out var max) ? (ulong?)max : null;
            // True only when the text equals "true" ignoring case; anything else, including a
            // missing element, gives false.
            Data.ForceFullSize = xml.Element("Value")?.Element("ForceFullSize")?.Value?.ToLower() == "true";
            // The Val elements are joined with newlines and then parsed using "," and newline as
            // the two separators. When there is no Value element, an empty string is parsed.
            Data.EnumElements = EnumDefinition.Parse(
                string.Join(Environment.NewLine, xml.Element("Value")?.Elements("Val").Select(x => x.Value) ?? Enumerable.Empty<string>()), ",", Environment.NewLine);
            // GetWithParam takes precedence over Parameter when both are present.
            DeserializeParameter(Data, xml.Element("GetWithParam") ?? xml.Element("Parameter"));
            Data.Index = byte.TryParse(xml.Element("Index")?.Value, out var index) ? (byte?)index : null;
            // Only "yes", in any case, gives true; Serialize writes "Yes" or "No" back.
            Data.BU = xml.Element("BU").Value.ToLower() == "yes";
            Data.LocalPermission = (LeafPermission)Enum.Parse(typeof(LeafPermission), xml.Element("LocalPermission").Value);
            Data.RemotePermission = (LeafPermission)Enum.Parse(typeof(LeafPermission), xml.Element("RemotePermission").Value);
            Data.Role = (LeafRole)Enum.Parse(typeof(LeafRole), xml.Element("Role").Value);
            Data.AllowMultiple = xml.Element("AllowMultiple")?.Value?.ToLower() == "true";
            Data.Info = xml.Element("Info").Value;
            var fieldsXml = xml.Element("Fields");
            // Fields is kept as raw XML text here; ParseFields builds the layout object from it at
            // the end of this method.
            Data.FieldsXml = fieldsXml != null ? fieldsXml.ToString() : null;

            // Each child of Chip must be named after a ChipType, and its text is parsed as a bool.
            Location.ChipStates = xml.Element("Chip").Elements().Select(x => new LeafLocationChipState((ChipType)Enum.Parse(typeof(ChipType), x.Name.LocalName), Boolean.Parse(x.Value))).ToList();
            // Only sides whose text is "true", in any case, are kept.
            Location.Sides = xml.Element("Side").Elements().Where(x => x.Value.ToLower() == "true").Select(x => (ChipSide)Enum.Parse(typeof(ChipSide), x.Name.LocalName)).ToArray();
            Location.Versions = DeserializeVersions(xml);

            // This has to run last, because it reads FieldsXml, ForceFullSize and the parameter
            // sizes set above.
            ParseFields();
        }

        //-------------------------------------------
        // Fields
        //-------------------------------------------
        public void ParseFields()
        {
            // Rebuilds Fields from FieldsXml on every call and replaces any existing layout; blank
            // XML sets Fields to null.
            Data.Fields = string.IsNullOrWhiteSpace(Data.FieldsXml) ? null : new FieldsDefinition(XElement.Parse(Data.FieldsXml)) { Leaf = this };

            if (Data.HasFields)
            {
                var all = Data.Fields.OfType<FieldDefinition>();

                // Unless ForceFullSize is set, a trailing Octet field is marked as dynamic size.
                if (!Data.ForceFullSize)
                {
                    var lastField = all.LastOrDefault();
                    if (lastField != null && lastField.Type == FieldType.Octet) lastField.IsDynamicSize = true;
                }

                if (Data.HasParameter)
                {
                    var parameterFields = all;
                    // When an explicit index size exists, the first field is flagged as the index
                    // and left out of the parameter count.
                    if (Data.ParameterIndexSize != null)
                    {
                        var firstFieldSize = all.FirstOrDefault();
                        if (firstFieldSize != null) firstFieldSize.IsIndex = true;
                        parameterFields = all.Skip(1);
                    }

                    // The parameter bytes that remain once the index bytes are removed.
                    uint parameterSize = (uint)(Data.ParameterSize - (Data.ParameterIndexSize ?? 0)).Value;

                    // Field sizes are summed in order, and a field is a parameter while the
                    // running total stays within the limit. For example, a limit of 3 with sizes
                    // 1, 2 and 1 gives totals 1, 3 and 4, so the first two fields are parameters
                    // and the third is not.
                    uint parameterSizeCounter = 0;
                    foreach (var field in parameterFields)
                    {
                        parameterSizeCounter += field.Size;
                        field.IsParameter = parameterSizeCounter <= parameterSize;

                    }
                }
            }
        }

        //-------------------------------------------
        // Private methods
        //-------------------------------------------
        private bool TryParseDecimalOrHexValue(string value, out ulong result)
        {
            // result stays 0 on every failure path, including when the conversion throws.
            result = 0;
            if (string.IsNullOrWhiteSpace(value)) return false;
            try
            {
                // Any exception from the conversion is reported as false.
                result = value.HexOrDecToUInt64();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void DeserializeParameter(LeafData data, XElement xml)
        {
            // When there is no parameter element, all three parameter values are cleared together.
            if (xml == null)
            {
                data.ParameterSize = null;
                data.ParameterDefValue = null;
                data.ParameterIndexSize = null;
                return;
            }

            // Size is required, while Default and IndexSize are optional. Convert.ToByte throws on
            // non-numeric text or on values outside 0-255.
            var sizeString = xml.Element("Size").Value;
            var defaultString = xml.Element("Default")?.Value;
            var indexSizeString = xml.Element("IndexSize")?.Value;

            data.ParameterSize = Convert.ToByte(sizeString);
            data.ParameterDefValue = defaultString;
            data.ParameterIndexSize = indexSizeString == null ? (byte?)null : Convert.ToByte(indexSizeString);
        }

        private FirmwareVersionSet DeserializeVersions(XElement xml)
        {
            // The family comes from the first Chip child only, and First throws when Chip has no
            // children.
            var family = ((ChipType)Enum.Parse(typeof(ChipType), xml.Element("Chip").Elements().First().Name.LocalName)).GetFamily();
            // An empty or unparsable MinVer becomes 0.0.0 and MaxVer becomes 255.255.255.
            // SerializeFw writes these same bounds back as empty elements, so open bounds
            // round-trip.
            var minVer = FirmwareVersion.TryParse(xml.Element("FW").Element("MinVer").Value, out var minVersion) ? minVersion : new FirmwareVersion(0, 0, 0);
            var maxVer = FirmwareVersion.TryParse(xml.Element("FW").Element("MaxVer").Value, out var maxVersion) ? maxVersion : new FirmwareVersion(255, 255, 255);

            return new FirmwareVersionSet(new FirmwareVersionRange(family, minVer, maxVer));
        }

        //-------------------------------------------
        // Serialization
        //-------------------------------------------
        public XElement Serialize(ChipFamily family)
        {
            if (!Location.Families.Contains(family)) throw new InvalidOperationException($"Cannot find location '{family}' specified for serialization");

            var range = Location.Versions.Ranges.Where(r => r.Family == family);
            // A family with two or more version ranges cannot be expressed in a single FW element,
            // so serialization is refused.
            if (range.Count() > 1) throw new InvalidOperationException($"Single leaf {Address} cannot contain more than one ranges for one family. Actual family: {family}");

            var versions = range.FirstOrDefault();

            var el = new XElement("Leaf");
            el.AddElement("Branch", Data.Branch);
            el.AddElement("Category", Data.Category);
            el.AddElement("LeafName", Data.Name);
            el.AddElement("Address", Data.Address.ToString());
            el.AddElement("Type", Data.Type.ToString());
            el.AddElement("Size", Data.Size.ToString());
            if (Data.GetSize != null) el.AddElement("GetSize", Data.GetSize.ToString());
            // Null or empty DefValue is passed on as null content.
            el.AddElement("DefValue", String.IsNullOrEmpty(Data.DefValue?.ToString()) ? null : Data.DefValue?.ToString());
            el.Add(SerializeValue());
            if (Data.HasParameter) el.Add(SerializeParameter());
            // A lifted comparison with a null Index is false, so Index is omitted when it is null
            // or 0.
            el.AddElementIf(Data.Index > 0, "Index", Data.Index.ToString());
            el.AddElement("BU", Data.BU ? "Yes" : "No");
            el.AddElement("LocalPermission", Data.LocalPermission.ToString());
            el.AddElement("RemotePermission", Data.RemotePermission.ToString());
            el.AddElement("Role", Data.Role.ToString());
            el.Add(SerializeChips(family));
            el.AddElementIf(Data.AllowMultiple, "AllowMultiple", "true");
            el.Add(SerializeSides(family));
            el.Add(SerializeFw(versions));
            el.AddElement("Info", String.IsNullOrEmpty(Data.Info) ? null : Data.Info);
            // The stored Fields XML is appended as a parsed element after Info.
            if (!string.IsNullOrWhiteSpace(Data.FieldsXml))
                el.Add(XElement.Parse(Data.FieldsXml.Trim()));

            return el;
        }

        private XElement SerializeValue()
        {
            // Hex and Octet leaves are zero-padded to two digits per byte of Size; for example,
            // Size 2 with value 26 gives "0x001A". Other types are written in decimal.
            string Format(ulong? number)
            {
                if (number == null) return null;
                return (Data.Type == LeafType.IntegerHex || Data.Type == LeafType.Octet) ? ("0x" + number.Value.ToString("X" + (Data.Size * 2))) : number.ToString();
            }

            var el = new XElement("Value");
            // Enum leaves write only Val entries; every other type writes Min and Max instead.
            if (Data.Type == LeafType.Enum)
            {
                if (Data.EnumElements != null)
                {
                    var enumDef = new EnumDefinition(Data.EnumElements);
                    enumDef.Format.ValueNameSeparator = ", ";
                    el.Add(enumDef.Select(x => new XElement("Val", x)));
                }
            }
            else
            {
                el.AddElement("Min", Format(Data.Min));
                el.AddElement("Max", Format(Data.Max));
            }
            el.AddElementIf(Data.ForceFullSize, "ForceFullSize", Data.ForceFullSize.ToString().ToLower());
            return el;
        }

        private XElement SerializeParameter()
        {
            var el = new XElement("Parameter");
            el.AddElement("Size", Data.ParameterSize.ToString());
            if (!string.IsNullOrWhiteSpace(Data.ParameterDefValue))
            {
                el.AddElement("Default", Data.ParameterDefValue);
            }
            if (Data.ParameterIndexSize != null) el.AddElement("IndexSize", Data.ParameterIndexSize.ToString());
            return el;
        }

        private object SerializeChips(ChipFamily family)
        {
            // Every chip type of the family that passes SupportsUpt is listed in comparer order,
            // not just those that have a stored state.
            var chips = family.GetChipTypes().Where(x => x.SupportsUpt()).OrderBy(x => x, XmlLeafChipTypeComparer.Instance);
            return new XElement("Chip", chips.Select(CreateChipStateElement));
        }

        private object SerializeSides(ChipFamily chipFamily)
        {
            // For families without sides, both TX and RX are written as "true".
            return new XElement("Side",
                new XElement("TX", chipFamily.HasSides() ? Location.Sides.Contains(ChipSide.Tx).ToString().ToLower() : Boolean.TrueString.ToLower()),
                new XElement("RX", chipFamily.HasSides() ? Location.Sides.Contains(ChipSide.Rx).ToString().ToLower() : Boolean.TrueString.ToLower()));
        }

        private object SerializeFw(FirmwareVersionRange range)
        {
            string minVer = range.From == new FirmwareVersion(0, 0, 0) ? null : range.From.ToString();
            string maxVer = range.To == new FirmwareVersion(255, 255, 255) ? null : range.To.ToString();

            var result = new XElement("FW",
                new XElement("MinVer", minVer),
                new XElement("MaxVer", maxVer));

            return result;
        }

        //-------------------------------------------
        // Leaf overrides
        //-------------------------------------------
        public bool IsBaseLeaf => _parent == null;

        internal void AddOverride(LeafDefinition overridedLeaf)
        {
            // An override whose Data equals the base's Data throws.
            if (this.Data.Equals(overridedLeaf.Data)) throw new Exception("Leaf: " + this.Address + ". Same override data.");

            _overrides.Add(overridedLeaf);
            overridedLeaf._parent = this;
        }

        /// <summary>
        /// Yields the base first and then its direct overrides in insertion order; overrides of
        /// overrides are not visited.
        /// </summary>
        public IEnumerable<LeafDefinition> AllLeafVariations
        {
            get
            {
                yield return this;
                foreach (var leafDef in _overrides)
                {
                    yield return leafDef;
                }
            }
        }

        /// <summary>
        /// Only Data and Location are copied; _overrides, _parent and Filter keep their defaults on
        /// the clone.
        /// </summary>
        public object Clone()
        {
            return new LeafDefinition(Data.Copy(), Location.Copy());
        }

        public LeafDefinition Copy()
        {
            return (LeafDefinition)Clone();
        }

        public static IFieldsDefinition CreateEmptyFieldsDefinition()
        {
            // Leaf is not set on this definition.
            return new FieldsDefinition(null);
        }

        private XElement CreateChipStateElement(ChipType x)
        {
            // The element text is the matching state's Enabled value in lowercase, or no content
            // when no state exists. SingleOrDefault throws when a chip has more than one state.
            var el = new XElement(x.ToString(), Location.ChipStates.SingleOrDefault(s => s.Chip == x)?.Enabled.ToString().ToLower());
            return el;
        }
    }
}
