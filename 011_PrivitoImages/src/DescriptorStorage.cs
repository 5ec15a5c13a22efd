/*
 * Supplies the flash-layout descriptors for each supported chip family by parsing an XML text
 * embedded in the class. GetDescriptors parses that text once through LoadConfigurationXml, which
 * turns each child of the Descriptions root into one descriptor via LoadDescriptor. It then keeps
 * the descriptors whose edition list is empty or names the requested edition. LoadDescriptor
 * checks each group's Family attribute against the _families table before building a DanDescriptor
 * or a DescriptorsGroup, so the table and the XML must agree on family names. The filtered list is
 * cached in a static field and shared by every later caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;

namespace Privito.Images {

	/// <summary>
	/// Holds only static state: the family table, the cached descriptor list and the embedded XML.
	/// Every caller in the process therefore sees the same data, and the first GetDescriptors call
	/// decides what the cache holds.
	/// </summary>
	public static class DescriptorStorage {
		/// <summary>
		/// Returns the keys whose flag is true, as a new array on each read. Every entry in
		/// _families is currently true, so this yields the same families as AllFamilies. Setting a
		/// flag to false hides that family here, while LoadDescriptor, which checks AllFamilies,
		/// still accepts groups for it.
		/// </summary>
		public static ChipFamily[] PublicFamilies => _families.Where(x => x.Value).Select(x => x.Key).ToArray();

		/// <summary>
		/// Returns every key regardless of its flag, again as a fresh array on each read.
		/// LoadDescriptor reads it once per XML group, so a family missing from the dictionary
		/// makes the whole load throw.
		/// </summary>
		public static ChipFamily[] AllFamilies => _families.Select(x => x.Key).ToArray();
		/// <summary>
		/// Maps each known family to whether it is listed in PublicFamilies. The key set also
		/// serves as the whitelist for the Family attribute. If a value is added to ChipFamily
		/// without an entry here, any XML group for it fails with the Unsupported message. Both
		/// arrays above follow this dictionary's enumeration order.
		/// </summary>
		static Dictionary<ChipFamily, bool> _families = new Dictionary<ChipFamily, bool> {
			{ ChipFamily.Dan, true },
			{ ChipFamily.VS3K, true },
			{ ChipFamily.VS6320, true },
			{ ChipFamily.VS6321, true },
			{ ChipFamily.VC500, true },
			{ ChipFamily.VA6K, true },
			{ ChipFamily.VA6003, true },
			{ ChipFamily.VA7031, true },
			{ ChipFamily.VA7044, true },
		};

		/// <summary>
		/// Returns the descriptors that apply to the given edition and builds the list on the first
		/// call. The edition argument takes effect only on the call that builds the list. Once
		/// _descriptors is set, any later call returns that same list whatever edition it passes.
		/// The caller receives the cached instance itself, so adding to or removing from it changes
		/// what every later caller receives.
		/// </summary>
		public static List<FlashStructureDescriptor> GetDescriptors(string edition) {
			// Null means nothing has been built yet, or the last attempt threw before assigning
			// the field.
			if (_descriptors == null) {
				var descriptors = new List<FlashStructureDescriptor>();
				// The whole embedded XML is parsed on this first build. Any malformed or
				// unsupported group throws from here, and _descriptors then stays null, so a
				// later call tries to load again.
				foreach (var descriptor in LoadConfigurationXml(ConfigurationXml)) {
					// A descriptor with an empty edition list is kept for every edition; otherwise
					// the edition must be one of its entries. For example, with edition "Default",
					// a descriptor whose Editions hold only "RnD" is dropped, while one holding
					// both "Default" and "RnD" is kept.
					if (!descriptor.Editions.Any() || descriptor.Editions.Contains(edition)) {
						descriptors.Add(descriptor);
					}
				}
				// The finished local list is assigned in one step instead of filling the field as
				// the loop runs, so the field never holds a partly built list.
				_descriptors = descriptors;
			}
			return _descriptors;
		}
		/// <summary>
		/// Cache shared by all callers of GetDescriptors. It holds the result filtered for
		/// whichever edition was passed on the call that built it.
		/// </summary>
		static List<FlashStructureDescriptor> _descriptors;

		/// <summary>
		/// Parses any XML text in the Descriptions format and returns one descriptor per child
		/// element of the root, in document order, with no edition filtering. Because it is public,
		/// other layout text can be loaded the same way without touching the cache. A root with no
		/// child elements yields an empty list.
		/// </summary>
		public static List<FlashStructureDescriptor> LoadConfigurationXml(string xml) {
			List<FlashStructureDescriptor> res = new List<FlashStructureDescriptor>();
			// XDocument.Parse throws an XmlException for text that is not well-formed XML, before
			// any descriptor is built.
			var doc = XDocument.Parse(xml);
			// Only the local name is compared, so a namespace on the root is accepted. Any other
			// root name aborts the whole load.
			if (doc.Root.Name.LocalName != "Descriptions") throw new Exception("File is not well formed.");
			// Elements() returns child elements only, so the blank lines and whitespace between
			// groups are skipped. Every child element is treated as a group, whatever its name.
			foreach (XElement el in doc.Root.Elements()) {
				// A faulty group throws here and no list is returned, so one bad entry stops the
				// entire load instead of being skipped.
				FlashStructureDescriptor descriptor = LoadDescriptor(el);
				res.Add(descriptor);
			}
			return res;
		}

		/// <summary>
		/// Builds one descriptor from a group element after two checks on its Family attribute.
		/// Each failure throws with the offending value in its message, and the caller lets that
		/// exception pass up.
		/// </summary>
		static FlashStructureDescriptor LoadDescriptor(XElement xml) {
			// A missing Family attribute yields null, and the ?? throw turns that into an error.
			// An empty value passes this line and then fails the parse below.
			string familyStr = xml.Attribute("Family")?.Value ?? throw new Exception("Attribute \"Family\" expected.");
			// This Enum.TryParse overload is case-sensitive, so "vs3k" fails. It also accepts a
			// numeric string, so "7" parses to the value 7 even if no member has that value. The
			// next check catches such values.
			if (!Enum.TryParse(familyStr, out ChipFamily family)) throw new Exception($"Wrong \"Family\" attribute value: {familyStr}.");
			// Membership in AllFamilies decides support, not whether the enum defines the value. A
			// defined ChipFamily member that has no entry in _families is therefore rejected too.
			if (!AllFamilies.Contains(family)) throw new Exception($"Unsupported \"Family\" attribute value: {familyStr}."); 
			// For Dan, only the first Config child of the group is handed to DanDescriptor, and
			// any further Config elements in that group are ignored. If the group has no Config
			// child, null is passed.
			if (family == ChipFamily.Dan)
				return new DanDescriptor(xml.Element("Config"));
			// Every other family passes the whole group element, with its Edition attribute and
			// all its Config children, to DescriptorsGroup together with the parsed family.
			return new DescriptorsGroup(xml, family);
		}

		/// <summary>
		/// The built-in layout table that GetDescriptors parses. Each Group carries a Family
		/// attribute that must match a _families key. This class reads only the root name, each
		/// group's Family attribute and, for Dan, the first Config element; everything else is
		/// passed on as elements. The Dan group puts its Edition list on the Config, while the
		/// other groups put it on the Group. In most non-Dan configs only bank 1 gives a
		/// StartAddress, but the VA6K HeaderVersion 1 configs give one for every bank. Within VA6K,
		/// config names repeat across HeaderVersion values, so Name alone does not tell them apart.
		/// </summary>
		static readonly string ConfigurationXml =
				"<Descriptions>\r\n" +
				"    \r\n" +
				"    <Group Family=\"Dan\">\r\n" +
				"        <Config Name=\"Colligo VS2K\" Edition=\"Default,RnD\">\r\n" +
				"            <Bank Number=\"0\" Type=\"Basic\" StartAddress=\"0x0\"      Size=\"0x70000\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"1\" Type=\"Upt\"   StartAddress=\"0x7E000\"  Size=\"0x1000\"  />\r\n" +
				"            <Bank Number=\"3\" Type=\"FullH\" StartAddress=\"0x80000\"  Size=\"0xC0000\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"FullD\" StartAddress=\"0x140000\" Size=\"0xC0000\" />\r\n" +
				"        </Config>\r\n" +
				"    </Group>\r\n" +
				"\r\n" +
				"    <Group Family=\"VS3K\" Edition=\"Default,RnD\">\r\n" +
				"        <Config Name=\"Flash Header 2 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x3C0000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 4 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x3C0000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0x3C0000\" ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 6 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x3C0000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0x3C0000\" ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"6\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 8 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x3C0000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0x3C0000\" ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"6\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"            <Bank Number=\"7\" Type=\"User\"                              Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"8\" Type=\"User\"                              Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"        </Config>\r\n" +
				"    </Group>\r\n" +
				"\r\n" +
				"    <Group Family=\"VS6320\" Edition=\"Default,RnD\">\r\n" +
				"        <Config Name=\"Flash Header 2 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x180000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 4 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x180000\"  ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0x180000\"  ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 5 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x180000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0x180000\" ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"         </Config>\r\n" +
				"        <Config Name=\"Flash Header 6 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x180000\"  ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0x180000\"  ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"3\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"6\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"3\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 8 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x180000\"  ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0x180000\"  ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"3\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"6\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"3\" />\r\n" +
				"            <Bank Number=\"7\" Type=\"User\"                              Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"8\" Type=\"User\"                              Size=\"0x10000\"   ParentBank=\"3\" />\r\n" +
				"        </Config>\r\n" +
				"    </Group>\r\n" +
				"\r\n" +
				"    <Group Family=\"VC500\" Edition=\"Default,RnD\">\r\n" +
				"        <Config Name=\"Flash Header 6 banks\" HeaderVersion=\"0\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x180000\"  ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0x180000\"  ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"3\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"6\" Type=\"Upt\"                               Size=\"0x10000\"   ParentBank=\"3\" />\r\n" +
				"        </Config>\r\n" +
				"    </Group>\r\n" +
				"\r\n" +
				"    <Group Family=\"VA6K\" Edition=\"Default,RnD\">\r\n" +
				"        <Config Name=\"Flash Header 2 banks\" HeaderVersion=\"1\" ActiveHeaderAddress=\"0x1000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank StartAddress=\"0x20000\"  Size=\"0xD0000\" Type=\"Firmware\" Number=\"1\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank StartAddress=\"0xF0000\"  Size=\"0x10000\" Type=\"Upt\"      Number=\"2\" ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 4 banks\" HeaderVersion=\"1\" ActiveHeaderAddress=\"0x1000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank StartAddress=\"0x20000\"  Size=\"0xD0000\" Type=\"Firmware\" Number=\"1\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank StartAddress=\"0xF0000\"  Size=\"0x10000\" Type=\"Upt\"      Number=\"2\" ParentBank=\"1\" />\r\n" +
				"            <Bank StartAddress=\"0x100000\" Size=\"0xD0000\" Type=\"Firmware\" Number=\"3\" ParentBank=\"0\" />\r\n" +
				"            <Bank StartAddress=\"0x1D0000\" Size=\"0x10000\" Type=\"Upt\"      Number=\"4\" ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 5 banks\" HeaderVersion=\"1\" ActiveHeaderAddress=\"0x1000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank StartAddress=\"0x20000\"  Size=\"0xD0000\" Type=\"Firmware\" Number=\"1\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank StartAddress=\"0xF0000\"  Size=\"0x10000\" Type=\"Upt\"      Number=\"2\" ParentBank=\"1\" />\r\n" +
				"            <Bank StartAddress=\"0x100000\" Size=\"0xD0000\" Type=\"Firmware\" Number=\"3\" ParentBank=\"0\" />\r\n" +
				"            <Bank StartAddress=\"0x1D0000\" Size=\"0x10000\" Type=\"Upt\"      Number=\"4\" ParentBank=\"1\" />\r\n" +
				"            <Bank StartAddress=\"0x1E0000\" Size=\"0x10000\" Type=\"Upt\"      Number=\"5\" ParentBank=\"1\" />\r\n" +
				"         </Config>\r\n" +
				"        <Config Name=\"Flash Header 6 banks\" HeaderVersion=\"1\" ActiveHeaderAddress=\"0x1000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank StartAddress=\"0x20000\"  Size=\"0xD0000\" Type=\"Firmware\" Number=\"1\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank StartAddress=\"0xF0000\"  Size=\"0x10000\" Type=\"Upt\"      Number=\"2\" ParentBank=\"1\" />\r\n" +
				"            <Bank StartAddress=\"0x100000\" Size=\"0xD0000\" Type=\"Firmware\" Number=\"3\" ParentBank=\"0\" />\r\n" +
				"            <Bank StartAddress=\"0x1D0000\" Size=\"0x10000\" Type=\"Upt\"      Number=\"4\" ParentBank=\"1\" />\r\n" +
				"            <Bank StartAddress=\"0x1E0000\" Size=\"0x10000\" Type=\"Upt\"      Number=\"5\" ParentBank=\"1\" />\r\n" +
				"            <Bank StartAddress=\"0x1F0000\" Size=\"0x10000\" Type=\"Upt\"      Number=\"6\" ParentBank=\"1\" />\r\n" +
				"         </Config>\r\n" +
				"\r\n" +
				"        <Config Name=\"Flash Header 2 banks\" HeaderVersion=\"2\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0xD0000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\" ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 4 banks\" HeaderVersion=\"2\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0xD0000\"  ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0xD0000\"  ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 5 banks\" HeaderVersion=\"2\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0xD0000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\" ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0xD0000\" ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\" ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\" ParentBank=\"1\" />\r\n" +
				"         </Config>\r\n" +
				"        <Config Name=\"Flash Header 6 banks\" HeaderVersion=\"2\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0xD0000\"  ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0xD0000\"  ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"6\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"         </Config>\r\n" +
				"    </Group>\r\n" +
				"\r\n" +
				"    <Group Family=\"VA6003\" Edition=\"Default,RnD\">\r\n" +
				"        <Config Name=\"Flash Header 2 banks\" HeaderVersion=\"2\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0xD0000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\" ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 4 banks\" HeaderVersion=\"2\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0xD0000\"  ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0xD0000\"  ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"        </Config>\r\n" +
				"        <Config Name=\"Flash Header 5 banks\" HeaderVersion=\"2\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0xD0000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\" ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0xD0000\" ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\" ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\" ParentBank=\"3\" />\r\n" +
				"         </Config>\r\n" +
				"        <Config Name=\"Flash Header 6 banks\" HeaderVersion=\"2\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0xD0000\"  ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Firmware\"                          Size=\"0xD0000\"  ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"            <Bank Number=\"6\" Type=\"Upt\"                               Size=\"0x10000\"  ParentBank=\"3\" />\r\n" +
				"        </Config>\r\n" +
				"    </Group>\r\n" +
				"\r\n" +
				"    <Group Family=\"VA7031\" Edition=\"RnD\">\r\n" +
				"        <Config Name=\"Flash Header 1 bank\" HeaderVersion=\"4\" ActiveHeaderAddress=\"0x100\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x1000\" Size=\"0x1F000\" ParentBank=\"0\" IsMandatory=\"True\" />\r\n" +
				"        </Config>\r\n" +
				"    </Group>\r\n" +
				"\r\n" +
				"    <Group Family=\"VA7044\" Edition=\"APhy,RnD\">\r\n" +
				"        <Config Name=\"Flash Header 5 banks\" HeaderVersion=\"3\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x40000\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Firmware\"                          Size=\"0x40000\" />\r\n" +
				"            <Bank Number=\"3\" Type=\"Config\"                            Size=\"0x08000\" ParentBank=\"0\" />\r\n" +
				"            <Bank Number=\"4\" Type=\"Config\"                            Size=\"0x20000\" ParentBank=\"1\" />\r\n" +
				"            <Bank Number=\"5\" Type=\"Config\"                            Size=\"0x38000\" ParentBank=\"2\" />\r\n" +
				"        </Config>\r\n" +
				"       <Config Name=\"Flash Header 2 banks\" HeaderVersion=\"3\" ActiveHeaderAddress=\"0x10000\" ActiveHeaderVersion=\"0x0\">\r\n" +
				"            <Bank Number=\"1\" Type=\"Firmware\" StartAddress=\"0x20000\" Size=\"0x40000\" IsMandatory=\"True\" />\r\n" +
				"            <Bank Number=\"2\" Type=\"Firmware\"                          Size=\"0x40000\" />\r\n" +
				"        </Config>\r\n" +
				"    </Group>\r\n" +
				"\r\n" +
				"</Descriptions>";
	}
}
