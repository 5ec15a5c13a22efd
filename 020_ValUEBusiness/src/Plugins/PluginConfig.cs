/*
 * Turns a plugin's metadata key/value collection into typed settings and collects problems as
 * warnings instead of failing. Update resets the warnings and fills each property through static
 * parse helpers; these return a default and append a warning for a bad value. Update then flags
 * any keys outside its known list. The Matches and Is members answer whether the plugin applies to
 * the running edition, a chip family, a protocol or a level. An empty edition or family list, or
 * an absent protocol, matches everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Common;
using Privito.Abstractions;
using Privito.Communication;

namespace ValUE.Business.Plugins
{
    public class PluginConfig
    {
        private List<string> _warnings = new List<string>();

        public PluginType Type {  get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Starts empty, so before Update every edition matches.
        /// </summary>
        public ValUEEdition[] Editions { get; private set; } = new ValUEEdition[0];

        public bool IsAnyEdition => Editions.Length == 0;

        public bool IsSpecificEdition => !IsAnyEdition;

        public bool MatchesEdition => IsAnyEdition || Editions.Contains(ValUEEnv.Edition);

        public PluginLevel Level { get; private set; }

        public bool IsChipLevel => Level == PluginLevel.Chip;

        public bool IsPortLevel => Level == PluginLevel.Port;

        public bool IsTopologyLevel => Level == PluginLevel.Topology;

        public bool IsPortOrTopologyLevel => IsPortLevel || IsTopologyLevel;

        public bool IsOfflineToolsLevel => Level == PluginLevel.OfflineTools;

        public bool IsOnlineToolsLevel => Level == PluginLevel.OnlineTools;

        public ChipFamily[] Families { get; private set; }

        public bool IsAnyFamily => Families.Length == 0;

        public bool IsSpecificFamily => !IsAnyFamily;

        public bool MatchesFamily(ChipFamily family)
        {
            return IsAnyFamily || Families.Contains(family);
        }

        public PluginProtocol? Protocol { get; private set; }

        public bool IsAnyProtocol => !Protocol.HasValue;

        public bool IsSpecificProtocol => !IsAnyProtocol;

        public bool MatchesProtocol(ProtocolType protocol)
        {
            // A protocol that MapProtocol cannot classify becomes null, so it never matches a
            // specific Protocol.
            return IsAnyProtocol || MapProtocol(protocol) == Protocol;
        }

        public bool SingleMode { get; private set; }

        public bool ShowExecuteAll { get; private set; }

        public bool ShowSearch { get; private set; }

        public bool ShowFilters { get; private set; }

        public bool ShowOutput { get; private set; }

        public bool? Expanded { get; private set; }

        public string InitAction {  get; private set; }

        public IEnumerable<string> Warnings => _warnings;

        public void Update(MetadataPropertyCollection metadata)
        {
            // Cleared first, so that calling Update again reports only the problems of the current
            // metadata.
            _warnings.Clear();
            // Type is parsed with Enum.Parse, which throws instead of adding a warning when the
            // value does not name a PluginType.
            Type = (PluginType)Enum.Parse(typeof(PluginType), metadata.Get("Type"));
            Title = metadata.Get("Title");
            Description = metadata.GetOrNull("Description");
            // A missing or invalid Edition list falls back to empty, which means any edition.
            Editions = TryParseEnumArrayOptional("Edition", metadata, _warnings, out ValUEEdition[] editions) ? editions : new ValUEEdition[] { };
            ParseLevel(metadata);
            Families = TryParseEnumArrayOptional("Family", metadata, _warnings, out ChipFamily[] families) ? families : new ChipFamily[] { };
            Protocol = TryParseEnumOptional("Protocol", metadata, _warnings, out PluginProtocol protocol) ? protocol : (PluginProtocol?)null;
            SingleMode = ParseBooleanOptional("SingleMode", metadata, _warnings);
            ShowExecuteAll = ParseBooleanOptional("ShowExecuteAll", metadata, _warnings);
            ShowSearch = ParseBooleanOptional("ShowSearch", metadata, _warnings);
            ShowFilters = ParseBooleanOptional("ShowFilters", metadata, _warnings);
            ShowOutput = ParseBooleanOptional("ShowOutput", metadata, _warnings);
            Expanded = ParseBooleanNullable("Expanded", metadata, _warnings);
            InitAction = metadata.GetOrNull("InitAction");
            // "Scope" stays in this list so the deprecated key draws only its own warning from
            // ParseLevel and not a second "unexpected" one.
            ValidateUnexpected(new List<string> { "Type", "Title", "Description", "Edition", "Scope", "Level", "Family", "Protocol", "SingleMode", "ShowExecuteAll", "ShowSearch", "ShowFilters", "ShowOutput", "Expanded", "InitAction" }, metadata, _warnings);
        }

        private static PluginProtocol? MapProtocol(ProtocolType protocol)
        {
            // The checks run in this order and the first match wins, so a protocol that supports
            // both VCP and HIF1 maps to VCP.
            if (protocol.SupportsVcp())
                return PluginProtocol.VCP;
            if (protocol.SupportsHif1())
                return PluginProtocol.HIF1;
            if (protocol.SupportsDbg())
                return PluginProtocol.DBG;
            if (protocol.IsAPhyApp())
                return PluginProtocol.APHY;
            if (protocol.IsAcmp())
                return PluginProtocol.ACMP;
            return null;
        }

        private void ParseLevel(MetadataPropertyCollection metadata)
        {
            // Reset first, so a missing or unknown level leaves None instead of the value from an
            // earlier Update.
            Level = PluginLevel.None;
            var scope = metadata.GetOrNull("Scope");
            if (scope != null)
                _warnings.Add($"\"Scope\" is deprecated. Use \"Level\" instead.");
            // Level wins when both keys are present and Scope is only a fallback, but the Scope
            // deprecation warning is added either way.
            var level = metadata.GetOrNull("Level") ?? scope;
            if (level == null)
            {
                _warnings.Add($"\"Level\" is not set.");
                return;
            }
            var values = new Dictionary<string, PluginLevel>()
            {
                { "Chip", PluginLevel.Chip },
                { "Port", PluginLevel.Port },
                { "Topology", PluginLevel.Topology },
                { "Offline Tools", PluginLevel.OfflineTools },
                { "Online Tools", PluginLevel.OnlineTools },
            };
            // Keys must match exactly, including the space in "Offline Tools" and "Online Tools";
            // any other spelling or case leaves None and lists the allowed values.
            if (values.ContainsKey(level))
                Level = values[level];
            else
                _warnings.Add($"Wrong \"Level\" value. Possible values: { string.Join(", ", values.Keys) }.");
        }

        public static bool TryParseEnumOptional<T>(string name, MetadataPropertyCollection metadata, List<string> warnings, out T result) where T : struct
        {
            result = new T();
            var value = metadata.GetOrNull(name);
            // A missing, empty or whitespace value counts as not set: the method returns false and
            // adds no warning.
            if (string.IsNullOrWhiteSpace(value))
                return false;
            if (Enum.TryParse(value, out result))
                return true;
            warnings.Add($"Wrong \"{ name }\" value. Possible values: { string.Join(", ", Enum.GetNames(typeof(T))) }.");
            return false;
        }

        public static bool TryParseEnumArrayOptional<T>(string name, MetadataPropertyCollection metadata, List<string> warnings, out T[] result) where T : struct
        {
            result = new T[] { };
            var value = metadata.GetOrNull(name);
            if (string.IsNullOrWhiteSpace(value))
                return false;
            var list = new List<T>();
            // Empty entries between commas are skipped; one entry that does not parse discards the
            // whole list, adds a single warning and returns false.
            foreach (var item in value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                if (Enum.TryParse(item, out T i))
                    list.Add(i);
                else
                {
                    warnings.Add($"Wrong \"{ name }\" value. Possible values: { string.Join(", ", Enum.GetNames(typeof(T))) }.");
                    return false;
                }
            result = list.ToArray();
            return true;
        }

        public static bool ParseBooleanOptional(string name, MetadataPropertyCollection metadata, List<string> warnings)
        {
            var value = metadata.GetOrNull(name);
            // An absent value reads as false without a warning, the same as an explicit False.
            if (string.IsNullOrWhiteSpace(value))
                return false;
            if (bool.TryParse(value, out bool result))
                return result;
            warnings.Add($"Wrong \"{ name }\" value. Possible values: False, True.");
            return false;
        }

        public static bool? ParseBooleanNullable(string name, MetadataPropertyCollection metadata, List<string> warnings)
        {
            var value = metadata.GetOrNull(name);
            // Absent gives null, meaning not set; an unparseable value adds a warning and returns
            // false, not null.
            if (string.IsNullOrWhiteSpace(value))
                return null;
            if (bool.TryParse(value, out bool result))
                return result;
            warnings.Add($"Wrong \"{ name }\" value. Possible values: False, True.");
            return false;
        }

        public static void ValidateUnexpected(List<string> expected, MetadataPropertyCollection metadata, List<string> warnings)
        {
            // Each key missing from the expected list adds its own warning; List.Contains compares
            // the names case-sensitively.
            foreach (var item in metadata)
                if (!expected.Contains(item.Name))
                    warnings.Add($"Unexpected metadata option: \"{ item.Name }\".");
        }
    }
}
