/*
 * Builds an in-memory leaf database from one or more XML databases as soon as it is constructed.
 * Load parses every Leaf element into its variants, trims the base leaf's versions by those of its
 * overrides, and files each variant into a group keyed by address. After all leaves are in,
 * CollectBranchesThesaurus reads the embedded branch list and adds any category or name the loaded
 * leaves use that is not listed yet. Lookups then search the groups by address with a filter, or
 * by chip family.
 */
using Privito.Abstractions;
using Privito.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Privito.Leaves {

    public class LeafDatabase: ILeafDatabase {
        /// <summary>
        /// Linked XML databases
        /// </summary>
        public XmlDatabaseCollection XmlDbs { get; }

        /// <summary>
        /// Yields one family per XML database, so two databases of the same family produce that
        /// family twice.
        /// </summary>
        public IEnumerable<ChipFamily> Families => XmlDbs.Select(x => x.Family);

        /// <summary>
        /// Gets the defined branches.
        /// </summary>
        /// <value>The branches.</value>
        public List<LeafBranch> Branches { get; } = new List<LeafBranch>();

        /// <summary>
        /// Returns all leaf groups defined in this database.
        /// </summary>
        public IDictionary<LeafAddress, LeafDefinitionGroup> Groups => _groups;
        /// <summary>
        /// Groups exposes this same dictionary, so callers can change it directly.
        /// </summary>
        private Dictionary<LeafAddress, LeafDefinitionGroup> _groups = new Dictionary<LeafAddress, LeafDefinitionGroup>();

        /// <summary>
        /// Returns all leaf definitions defined in this database.
        /// </summary>
        public IEnumerable<LeafDefinition> Leaves => _groups.Values.SelectMany(x => x.Leaves);

        /// <summary>
        /// Initializes a new instance of the <see cref="LeafDatabase" /> class.
        /// </summary>
        /// <param name="xmldbs">The source XML databases.</param>
        /// <remarks>
        /// Parses <arg>xmldbs</arg> and immediately constructs <see cref="Leaf"/> descriptors.
        /// </remarks>
        public LeafDatabase(params XmlDatabase[] xmldbs) {
            this.XmlDbs = new XmlDatabaseCollection(xmldbs);
            // Loading happens here, so the copy constructor re-parses the other instance's XML
            // databases instead of sharing its groups.
            this.Load();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LeafDatabase" /> class from the XML databases of another instance.
        /// </summary>
        /// <param name="db">The source <see cref="LeafDatabase"/> instance.</param>
        public LeafDatabase(LeafDatabase db) : this(db.XmlDbs.ToArray()) {
        }

        /// <summary>
        /// Creates an empty group the first time an address is seen, then adds the leaf and calls
        /// Merge after every single addition.
        /// </summary>
        public void AddLeaf(LeafDefinition leaf) {
            if(!_groups.ContainsKey(leaf.Address)) {
                _groups.Add(leaf.Address, new LeafDefinitionGroup(leaf.Address, new LeafDefinition[0]));
            }

            var leafDefinitionGroup = _groups[leaf.Address];
            leafDefinitionGroup.AddLeaf(leaf);
            leafDefinitionGroup.Merge();
        }

        /// <summary>
        /// Builds the leaf set.
        /// </summary>
        /// <remarks><para>This method:<list type="bullet"><item>
        /// parses XML databases</item><item>
        /// (re)constructs all <see cref="Leaf"/> instances</item></list></para>
        /// </remarks>
        private void Load() {
            LeafDefinitionParser parser = new LeafDefinitionParser();
            // Databases that are not loaded or already have fatal issues are skipped completely.
            foreach (var xmldb in XmlDbs.Where(x => x.IsLoaded && !x.HasFatals)) {
                foreach (XElement leaf_element in xmldb.Xml.Root.Elements("Leaf")) {
                    try {
                        // A failure anywhere in one element is recorded as a fatal issue on its
                        // database against that element, and loading continues with the next
                        // element.
                        var leaves = parser.Parse(leaf_element).AllLeafVariations.ToList();

                        // FirstOrDefault can return null; if overrides exist without a base leaf,
                        // the dereference in ApplyOverrideToBaseLeaf throws and the catch records
                        // it as fatal.
                        var baseLeaf = leaves.FirstOrDefault(l => l.IsBaseLeaf);
                        ApplyOverrideToBaseLeaf(baseLeaf, leaves.Except(new[] { baseLeaf }));

                        // Every variant, the base included, goes into the group for its own
                        // address.
                        leaves.ForEach(leaf => AddLeaf(leaf));
                    } catch (Exception ex) {
                        xmldb.Issues.AddFatal(ex.Message, leaf_element);
                    }
                }
            }

            // Must run after all elements are parsed, because it walks the filled groups.
            CollectBranchesThesaurus();
        }

        public void AddBranch(LeafBranch branch) {
            // No duplicate check; the same branch can be added twice.
            Branches.Add(branch);
        }

        public void AddCategory(LeafBranch branch, LeafCategory category) {
            // LeafBranch does not redefine ==, so this matches only the very instance held in
            // Branches; any other instance silently adds nothing.
            var branchInstane = Branches.FirstOrDefault(b => b == branch);

            branchInstane?.Categories.Add(category);
        }

        private static void ApplyOverrideToBaseLeaf(LeafDefinition baseLeaf, IEnumerable<LeafDefinition> overrides) {
            if (overrides.Any()) {
                // Gathers the version ranges of all overrides into one set, then passes it to
                // SubstractRanges on the base leaf's version set.
                var overridesAggregation = overrides.Aggregate(new FirmwareVersionSet(), (v, o) => { v.AddRanges(o.Location.Versions); return v; });
                baseLeaf.Location.Versions.SubstractRanges(overridesAggregation);
            }
        }
        /// <summary>
        /// Find first leaf definition matching <paramref name="filter"/>
        /// </summary>
        /// <param name="address">The LEAF address.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public LeafDefinition FindLeaf(LeafAddress address, ILeafFilter filter) {
            // Returns null for an unknown address or when no definition's Location matches the
            // filter; otherwise the first match in group order wins.
            if (!_groups.TryGetValue(address, out var group)) {
                return null;
            }
            return group.Leaves.FirstOrDefault(x => x.Location.Matches(filter));
        }

        public IEnumerable<LeafDefinitionGroup> FindGroups(ChipFamily family) {
            return Groups.Values.Where(x => x.ContainsFamily(family));
        }

        /// <summary>
        /// Expands each leaf into its ByFamily variants and keeps those whose Location lists the
        /// family.
        /// </summary>
        public IEnumerable<LeafDefinition> GetLeavesDefinitionsByFamily(ChipFamily family) => Groups
            .SelectMany(g => g.Value.Leaves
                .SelectMany(m => m.ByFamily
                    .Where(l => l.Location.Families.Contains(family))));

        /// <summary>
        /// Gets the branches from resource 'Branches.xml' and collects all branches and categories _actually used_ in LEAFs database.
        /// </summary>
        private void CollectBranchesThesaurus() {
            // If the embedded resource is missing, the null stream makes the StreamReader
            // constructor throw, and the database cannot be constructed.
            var doc = XDocument.Load(new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Privito.Leaves.Branches.xml")));

            foreach(XElement branch_element in doc.Descendants("branch")) {
                // Convert.ToByte returns 0 for a missing (null) id and throws for text that is not
                // a number from 0 to 255.
                string id = branch_element.Attribute("id")?.Value.ToString();
                string name = branch_element.Attribute("name")?.Value?.ToString();

                LeafBranch branch = new LeafBranch {
                    Id = Convert.ToByte(id),
                    Name = name
                };

                foreach(XElement category_element in branch_element.Elements("category")) {
                    string categoryId = category_element.Attribute("id")?.Value?.ToString();
                    string categoryName = category_element.Attribute("name")?.Value?.ToString();

                    LeafCategory category = new LeafCategory(branch) {
                        Id = Convert.ToByte(categoryId),
                        Name = categoryName
                    };
                    branch.Categories.Add(category);
                }

                Branches.Add(branch);
            }

            foreach(var group in _groups) {
                foreach(var def in group.Value.Leaves) {
                    var addr = def.Address;
                    // Matches on both id and name first, then on name alone; SingleOrDefault
                    // throws if more than one branch matches.
                    var branch = Branches.SingleOrDefault(b => (b.Id == addr.BranchId) && (b.Name == def.Data.Branch));
                    if(branch == null) {
                        branch = Branches.SingleOrDefault(b => (b.Name == def.Data.Branch));
                    }

                    // If no branch matched, branch is null here and this line throws out of Load.
                    var category = branch.Categories.SingleOrDefault(c => (c.Id == addr.CategoryId) && (c.Name == def.Data.Category));
                    if(category != null) {
                        var name = category.Names.SingleOrDefault(n => (n.Id == addr.NameId) && (n.Name == def.Data.Name));
                        // Each name is added once per id and name pair, so repeated variants at
                        // one address do not duplicate it.
                        if(name == null) {
                            category.Names.Add(new LeafName(category) { Id = addr.NameId, Name = def.Data.Name });
                        }
                    } else {
                        // A category missing from the resource is created from the leaf's own
                        // address and names, so later leaves in it take the matching path.
                        var newCategory = new LeafCategory(branch) { Id = addr.CategoryId, Name = def.Data.Category };
                        var newName = new LeafName(newCategory) { Id = addr.NameId, Name = def.Data.Name };
                        newCategory.Names.Add(newName);
                        branch.Categories.Add(newCategory);
                    }
                }
            }

        }
    }
}
