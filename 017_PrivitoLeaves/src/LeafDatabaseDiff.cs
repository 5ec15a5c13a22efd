/*
 * Computes the differences between a base leaf database and a workspace leaf database and writes
 * them out as plain text, as a pair of text files that line up for comparison, or as an HTML
 * table. GetDiff matches leaf groups by address to find additions, removals and updates, and
 * matches XML databases by family to find version updates. The resulting diff object is handed to
 * a serializer. The text serializers share a template: Serialize writes a header, then either a
 * no-changes banner or one section per change kind, then a footer, all into a StringBuilder owned
 * by the serializer instance. Each export method creates a new serializer for each file, and
 * catches and logs every exception instead of letting it escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Privito.Leaves;

namespace Privito.Leaves
{
    /// <summary>
    /// Holds the four kinds of change found between two leaf databases and exports them. Instances
    /// come from GetDiff or from new, in which case all lists start empty.
    /// </summary>
    public class LeafDatabaseDiff
    {
        /// <summary>
        /// Each collection defaults to an empty list, so a diff created with new reports no
        /// changes. GetDiff replaces all four collections.
        /// </summary>
        public IEnumerable<LeafDatabaseAddition> Additions { get; set; } = new List<LeafDatabaseAddition>();
        public IEnumerable<LeafDatabaseRemoval> Removals { get; set; } = new List<LeafDatabaseRemoval>();
        public IEnumerable<LeafDatabaseUpdate> Updates { get; set; } = new List<LeafDatabaseUpdate>();
        /// <summary>
        /// GetDiff assigns a deferred LINQ query here rather than a list, so the XML database
        /// comparison runs again every time VersionUpdates, AllChanges or HasChanges is enumerated.
        /// </summary>
        public IEnumerable<LeafDatabaseVersionUpdate> VersionUpdates { get; set; } = new List<LeafDatabaseVersionUpdate>();

        /// <summary>
        /// Builds a new list on every read. Version updates come first in their original order,
        /// followed by additions, removals and non-empty updates merged and sorted by leaf address.
        /// </summary>
        public IEnumerable<LeafDatabaseDiffItemBase> AllChanges
        {
            get
            {
                var changes = new List<LeafDatabaseDiffItem>();
                changes.AddRange(Additions);
                changes.AddRange(Removals);

                // An update whose GetChanges yields nothing is dropped, so it is neither listed
                // nor counted. HasChanges applies the same filter.
                changes.AddRange(Updates.Where(x => x.GetChanges().Any()));
                var result = new List<LeafDatabaseDiffItemBase>();
                result.AddRange(VersionUpdates);
                // OrderBy is a stable sort, so an addition and a removal at the same address keep
                // the order in which they were added: the addition first.
                result.AddRange(changes.OrderBy(c => c.Address));
                return result;
            }
        }
        /// <summary>
        /// True when AllChanges would be non-empty. Empty updates are filtered out here the same
        /// way, so the two properties stay in agreement.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return Additions.Any() || Updates.Where(x => x.GetChanges().Any()).Any() || Removals.Any() || VersionUpdates.Any();
            }
        }

        /// <summary>
        /// Writes the HTML report to filePath, replacing any existing file. On failure the
        /// exception message is returned through error and the full exception is logged. Nothing is
        /// thrown.
        /// </summary>
        public void ExportToHtml(string filePath, out string error)
        {
            try
            {
                // Assigned before any work, so a successful export returns an empty string rather
                // than a leftover value.
                error = string.Empty;
                var serializer = new HtmlLeafDatabaseDiffSerializer(this);
                var a = serializer.Serialize();
                File.WriteAllText(filePath, a);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                // The interpolation uses the whole exception, so the log gets the type and stack
                // trace while the caller only receives Message.
                Logs.Default.Error($"Failed to Serialize diff:{ex}");
            }
        }
        /// <summary>
        /// Same contract as ExportToHtml, but the text serializer produces the content.
        /// </summary>
        public void ExportToTxt(string filePath, out string error)
        {
            try
            {
                error = string.Empty;
                var serializer = new TxtLeafDatabaseDiffSerializer(this);
                var a = serializer.Serialize();
                File.WriteAllText(filePath, a);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                Logs.Default.Error($"Failed to Serialize diff:{ex}");
            }
        }

        /// <summary>
        /// Overload without an error channel. A failure is only logged, so the caller cannot tell
        /// whether the file was written.
        /// </summary>
        public void ExportToTxt(string filePath)
        {
            try
            {
                var serializer = new TxtLeafDatabaseDiffSerializer(this);
                var a = serializer.Serialize();
                File.WriteAllText(filePath, a);
            }
            catch (Exception ex)
            {
                Logs.Default.Error($"Failed to Serialize diff:{ex}");
            }
        }

        /// <summary>
        /// Writes two files next to filePath for use with a text comparison tool. For example,
        /// "out/report.diff" produces "out/report_Orig.txt" with the From side and
        /// "out/report_Changed.txt" with the To side. The extension of filePath is discarded.
        /// </summary>
        public void ExportToDiff(string filePath)
        {
            try
            {
                // For a bare file name such as "report.diff" this returns an empty string, and
                // Path.Combine then produces names relative to the current directory.
                var path = Path.GetDirectoryName(filePath);
                var origFileName = Path.Combine(path, Path.GetFileNameWithoutExtension(filePath) + "_Orig" + ".txt");
                var changedFileName = Path.Combine(path, Path.GetFileNameWithoutExtension(filePath) + "_Changed" + ".txt");

                var serializer = new TxtSplitFilesLeafDatabaseDiffSerializer(this, SerializationMode.Original);
                var a = serializer.Serialize();
                File.WriteAllText(origFileName, a);


                // Uses a new serializer because each instance keeps appending to its own buffer.
                // If this second write fails, the _Orig file from the first write stays on disk.
                serializer = new TxtSplitFilesLeafDatabaseDiffSerializer(this, SerializationMode.Changed);
                a = serializer.Serialize();
                File.WriteAllText(changedFileName, a);
            }
            catch (Exception ex)
            {
                Logs.Default.Error($"Failed to Serialize diff:{ex}");
            }
        }


        /// <summary>
        /// Compares groups by address only. A group present only in the workspace is an addition, a
        /// group present only in the base is a removal, and a group present in both is an update
        /// when its leaves differ. Version updates are collected separately per XML database
        /// family.
        /// </summary>
        public static LeafDatabaseDiff GetDiff(LeafDatabase basedb, LeafDatabase workspaceDb)
        {
            var diff = new LeafDatabaseDiff();

            var objectLeaves = basedb.Leaves.ToList();
            var workSpaceLeaves = workspaceDb.Leaves.ToList();

            var groupAddressComparer = new LeafGroupAddressComparer();


            // Except has set semantics, so groups repeated by address on one side collapse into a
            // single addition or removal.
            var addedGroups = workspaceDb.Groups.Values.Except(basedb.Groups.Values, groupAddressComparer);
            diff.Additions = addedGroups.Select(a => new LeafDatabaseAddition(a)).ToList();

            var removedGroups = basedb.Groups.Values.Except(workspaceDb.Groups.Values, groupAddressComparer);
            diff.Removals = removedGroups.Select(r => new LeafDatabaseRemoval(r)).ToList();

            // A shared group counts as updated when either side has a leaf whose Data and
            // Location pair is missing from the other, so added and removed leaves both count.
            var updatedgroups = basedb.Groups.Values.Intersect(workspaceDb.Groups.Values, groupAddressComparer).Select(i => i.Address).Select(addr =>
            new
            {
                addr = addr,
                bGr = basedb.Groups.FirstOrDefault(g => g.Key == addr).Value
            }).Select(a => new
            {
                bGr = a.bGr,
                wsGr = workspaceDb.Groups.FirstOrDefault(g => g.Key == a.addr).Value
            }).Where(a =>
            a.wsGr.Leaves.Except(a.bGr.Leaves, new LeafDefinitionDataComparer()).Any() ||
            a.bGr.Leaves.Except(a.wsGr.Leaves, new LeafDefinitionDataComparer()).Any()
            )
            .Select(a => new LeafDatabaseUpdate(
                a.bGr, a.wsGr
                ));

            // Materialized here so the update comparison runs once, unlike the version update
            // query below.
            diff.Updates = updatedgroups.ToList();


            diff.VersionUpdates = workspaceDb.XmlDbs.Select(x =>
            {
                // SingleOrDefault returns null when no base database has this family and throws
                // when more than one does. Families that exist only in the base are never
                // reported.
                var versionUpdateDb = basedb.XmlDbs.SingleOrDefault(db => db.Family == x.Family);
                // With no matching base database, the null-conditional access yields null. A
                // workspace database with a non-null Version is therefore reported as an update
                // whose base side is null.
                if (versionUpdateDb?.Version != x.Version || versionUpdateDb?.MaxFwVersion != x.MaxFwVersion)
                {
                    return new LeafDatabaseVersionUpdate(versionUpdateDb, x);
                }

                return null;
            }).Where(x => x != null);

            return diff;
        }
    }

    /// <summary>
    /// Treats two groups as equal when their Address values are equal, regardless of their leaves.
    /// GetDiff uses it to pair base and workspace groups.
    /// </summary>
    public class LeafGroupAddressComparer : IEqualityComparer<LeafDefinitionGroup>
    {
        public bool Equals(LeafDefinitionGroup x, LeafDefinitionGroup y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x != null && y != null)
                return x.Address.Equals(y.Address);
            return false;
        }

        public int GetHashCode(LeafDefinitionGroup group)
        {
            // Hashes only Address, which keeps hashing consistent with Equals. Two groups that are
            // equal always land in the same bucket for Except and Intersect.
            return group.Address.GetHashCode();
        }
    }

    /// <summary>
    /// Compares leaves by Data alone, so the same leaf data at two different Locations counts as
    /// equal.
    /// </summary>
    public class LeafDefinitionJustDataComparer : IEqualityComparer<LeafDefinition>
    {
        public bool Equals(LeafDefinition x, LeafDefinition y)
        {
            if (ReferenceEquals(x, y)) return true;
            return x != null && y != null && x.Data.Equals(y.Data);
        }

        public int GetHashCode(LeafDefinition leaf)
        {
            return leaf.Data.GetHashCode();
        }
    }

    /// <summary>
    /// Compares leaves by both Data and Location. GetDiff uses it, so moving a leaf to another
    /// Location alone marks its group as updated.
    /// </summary>
    public class LeafDefinitionDataComparer : IEqualityComparer<LeafDefinition>
    {
        public bool Equals(LeafDefinition x, LeafDefinition y)
        {
            if (ReferenceEquals(x, y)) return true;
            return x != null && y != null && x.Data.Equals(y.Data) && x.Location.Equals(y.Location);
        }

        public int GetHashCode(LeafDefinition leaf)
        {
            // XOR of the two hashes keeps the rule that equal leaves hash alike. Different leaves
            // may still collide, and Equals then decides.
            return leaf.Data.GetHashCode() ^ leaf.Location.GetHashCode();
        }
    }

    /// <summary>
    /// Template for text-style output. Subclasses override the section hooks and append to sb,
    /// while Serialize fixes which sections appear and in what order.
    /// </summary>
    public abstract class LeafDataBaseDiffSerializer
    {
        protected LeafDatabaseDiff _dif;
        /// <summary>
        /// Never cleared. Calling Serialize twice on one instance appends a second full report to
        /// the first, so each export uses a fresh serializer.
        /// </summary>
        protected StringBuilder sb = new StringBuilder();

        public LeafDataBaseDiffSerializer(LeafDatabaseDiff dif)
        {
            this._dif = dif;
        }
        public virtual string Serialize()
        {
            SerializeHeader();
            // The banner depends on AllChanges, so a diff whose only updates have no changes
            // prints "No Changes".
            if (!_dif.AllChanges.Any())
            {
                sb.AppendLine("***********************************************");
                sb.AppendLine("No Changes");
                sb.AppendLine("***********************************************");
            }
            else
            {
                // Sections are written in the order version updates, removals, additions, updates.
                // This differs from the address-sorted order of AllChanges.
                if (_dif.VersionUpdates.Any())
                {
                    SerializeVersionUpdates();
                }
                if (_dif.Removals.Any())
                {
                    SerializeRemovals();
                }

                if (_dif.Additions.Any())
                {
                    SerializeAdditions();
                }
                // The check here counts every update, including those whose changes are empty. The
                // subclasses filter those out inside their loops, so the "Updates:" heading can
                // appear with no entries under it.
                if (_dif.Updates.Any())
                {
                    SerializeUpdates();
                }
            }
            SerializeFooter();
            return sb.ToString();
        }

        /// <summary>
        /// Default hooks write nothing, so a subclass only overrides the parts it needs.
        /// </summary>
        protected virtual void SerializeHeader() { }
        protected virtual void SerializeFooter() { }
        protected virtual void SerializeRemovals() { }
        protected virtual void SerializeVersionUpdates() { }
        protected virtual void SerializeUpdates() { }
        protected virtual void SerializeAdditions() { }
    }

    /// <summary>
    /// One compared property: its name, the base value in From, and the workspace value in To. The
    /// split serializer picks one of the two sides depending on its mode.
    /// </summary>
    public class DiffItemData
    {
        public string From { get; set; }
        public string To { get; set; }
        public string PropertyName { get; set; }
        /// <summary>
        /// Get-only and initialized here, so it is never null. It can be filled but not replaced.
        /// </summary>
        public List<DiffItemData> SubItems { get; } = new List<DiffItemData>();
        public bool IsOverride { get; set; }
    }
    public class TxtLeafDatabaseDiffSerializer : LeafDataBaseDiffSerializer
    {
        public TxtLeafDatabaseDiffSerializer(LeafDatabaseDiff dif) : base(dif)
        {
        }

        /// <summary>
        /// Each addition becomes a starred block holding the address, the dotted leaf name, the
        /// precomputed Change report and the Note.
        /// </summary>
        protected override void SerializeAdditions()
        {
            sb.AppendLine("Additions:");
            foreach (var addition in _dif.Additions)
            {
                sb.AppendLine("***********************************************");
                sb.AppendLine($"Leaf {addition.Address} {addition.FullLeafName}" + $"{Environment.NewLine}{addition.Change}" + $"  {Environment.NewLine}Note:{Environment.NewLine}{addition.Note}");
                sb.AppendLine("***********************************************");
                sb.AppendLine(string.Empty);
            }
        }

        protected override void SerializeHeader()
        {
            sb.AppendLine($"Changes {DateTime.Now}");
            // AppendLine adds its own newline after the two "\n" characters, so the header is
            // followed by blank lines before the first section.
            sb.AppendLine("\n\n");
        }

        protected override void SerializeRemovals()
        {
            sb.AppendLine("Removals:");
            foreach (var removal in _dif.Removals)
            {
                sb.AppendLine("***********************************************");
                sb.AppendLine($"Leaf {removal.Address} {removal.FullLeafName}" + $"{Environment.NewLine}{removal.Change}" + $"  {Environment.NewLine}Note:{Environment.NewLine}{removal.Note}");
                sb.AppendLine("***********************************************");
                sb.AppendLine(string.Empty);
            }
        }

        protected override void SerializeUpdates()
        {
            sb.AppendLine("Updates:");
            // Updates whose GetChanges yields nothing are skipped here, matching AllChanges.
            foreach (var update in _dif.Updates.Where(item=>item.GetChanges().Any()))
            {
                sb.AppendLine("***********************************************");
                sb.AppendLine($"Leaf {update.Address} {update.FullLeafName}" + $"{Environment.NewLine}{update.Change}" + $"{Environment.NewLine}Note:{Environment.NewLine}{update.Note}");
                sb.AppendLine("*************************************************");
                sb.AppendLine(string.Empty);
            }
        }

        protected override void SerializeVersionUpdates()
        {
            sb.AppendLine("Version Updates:");
            // Version updates whose GetChanges yields nothing are skipped, so only families with a
            // recorded difference are printed.
            foreach (var update in _dif.VersionUpdates.Where(item=>item.GetChanges().Any()))
            {
                sb.AppendLine("***********************************************");
                sb.AppendLine(update.Change + $" {Environment.NewLine}" + $" Note:{Environment.NewLine}" + update.Note);
                sb.AppendLine("*************************************************");
                sb.AppendLine(string.Empty);
            }
        }
    }

    /// <summary>
    /// Writes just one side of every change, chosen by SerializationMode, with the same layout in
    /// both modes. Two files serialized in Original and Changed mode therefore line up block for
    /// block.
    /// </summary>
    public class TxtSplitFilesLeafDatabaseDiffSerializer : LeafDataBaseDiffSerializer
    {
        public TxtSplitFilesLeafDatabaseDiffSerializer(LeafDatabaseDiff dif, SerializationMode mode = SerializationMode.Original) : base(dif)
        {
            SerializationMode = mode;
        }

        public SerializationMode SerializationMode { get; private set; }
        protected override void SerializeAdditions()
        {
            sb.AppendLine("Additions:");
            foreach (var addition in _dif.Additions)
            {
                sb.AppendLine("***********************************************");
                var item = addition.GetChange<DiffItemData>();
                // For an addition GetChange sets From to an empty string and To to the full
                // report. The Original file shows the header line with nothing under it, and the
                // Changed file shows the new leaf's details.
                var data = SerializationMode == SerializationMode.Original ? item.From : item.To;
                sb.AppendLine($"Leaf {addition.Address} {addition.FullLeafName}" + $"{Environment.NewLine}" + data);
                sb.AppendLine("***********************************************");
                sb.AppendLine(string.Empty);
            }
        }

        protected override void SerializeHeader()
        {
            sb.AppendLine($"Changes {DateTime.Now}");
            sb.AppendLine("\n\n");
        }

        protected override void SerializeRemovals()
        {
            sb.AppendLine("Removals:");
            foreach (var removal in _dif.Removals)
            {
                var item = removal.GetChange<DiffItemData>();
                // A removal likewise has an empty From and "Removed leaf" in To, so the removal
                // text only appears in the Changed file.
                var data = SerializationMode == SerializationMode.Original ? item.From : item.To;
                sb.AppendLine("***********************************************");
                sb.AppendLine($"Leaf {removal.Address} {removal.FullLeafName}" + $"{Environment.NewLine}" + data);
                sb.AppendLine("***********************************************");
                sb.AppendLine(string.Empty);
            }
        }

        protected override void SerializeUpdates()
        {
            sb.AppendLine("Updates:");
            foreach (var update in _dif.Updates.Where(item => item.GetChanges<DiffItemData>().Any()))
            {
                sb.AppendLine("***********************************************");
                sb.AppendLine($"Leaf {update.Address} {update.FullLeafName}" + $"{Environment.NewLine}");
                // Writes one "PropertyName:value" line per changed property. A line with the same
                // name therefore appears at the same spot in both files.
                foreach (var a in update.GetChanges<DiffItemData>())
                {
                    var data = SerializationMode == SerializationMode.Original ? a.From : a.To;
                    sb.AppendLine(a.PropertyName + ":" + data);
                }
                sb.AppendLine("*************************************************");
                sb.AppendLine(string.Empty);
            }
        }

        protected override void SerializeVersionUpdates()
        {
            sb.AppendLine("Version Updates:");
            foreach (var update in _dif.VersionUpdates.Where(item => item.GetChanges<DiffItemData>().Any()))
            {
                foreach (var a in update.GetChanges<DiffItemData>())
                {
                    var data = SerializationMode == SerializationMode.Original ? a.From : a.To;
                    sb.AppendLine("***********************************************");
                    // A null side is written as an empty line, so the two files keep matching
                    // block counts.
                    sb.AppendLine(data ?? "");
                    sb.AppendLine("*************************************************");
                    sb.AppendLine(string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Overrides Serialize entirely and builds a single HTML table from AllChanges. None of the
    /// base section hooks or the base buffer are used.
    /// </summary>
    public class HtmlLeafDatabaseDiffSerializer : LeafDataBaseDiffSerializer
    {
        /// <summary>
        /// A separate buffer from the base sb, and also never cleared, so each instance should be
        /// serialized once.
        /// </summary>
        private StringBuilder _sb = new StringBuilder();
        public HtmlLeafDatabaseDiffSerializer(LeafDatabaseDiff dif) : base(dif)
        {
        }

        public override string Serialize()
        {
            var tableStyle = "style =\"border-collapse: collapse; font - family: Roboto, RobotoDraft, Helvetica, Arial, sans - serif\"";
            var header = "style=\" padding: 2px; border: 1px solid black; color: #1f497d;background: #d9d9d9;text - align: left; \"";
            var cell = "style=\" padding: 2px;border: 1px solid black; \"";

            _sb.AppendLine("<html>");
            _sb.AppendLine("<head> </head>");
            _sb.AppendLine("<body>");
            _sb.AppendLine($"<h1>Changes: {DateTime.Now}</h1>");
            // Uses the same AllChanges test as the text output, so an empty diff renders a bold
            // "No Changes" paragraph instead of a table.
            if (!_dif.AllChanges.Any())
            {
                _sb.AppendLine("<p><b>");
                _sb.AppendLine("No Changes");
                _sb.AppendLine("</b></p>");
            }
            else
            {
                _sb.AppendLine("<table " + tableStyle + ">");
                _sb.AppendLine("<tr><td " + header + ">Leaf Address</td><td " + header + ">Leaf Name</td><th " + header + ">Change</td><th " + header + ">Note</td></tr>");
                // Version updates have no leaf, so their address and name cells are left empty.
                foreach (LeafDatabaseVersionUpdate versionUpdate in _dif.AllChanges.OfType<LeafDatabaseVersionUpdate>())
                {
                    _sb.AppendLine("<tr>");
                    _sb.AppendLine("<td " + cell + "></td>");
                    _sb.AppendLine("<td " + cell + "></td>");
                    _sb.AppendLine("<td " + cell + ">" + versionUpdate.Change.Replace(Environment.NewLine, "<br>") + "</td>");
                    _sb.AppendLine("<td " + cell + ">" + versionUpdate.Note?.Replace(Environment.NewLine, "<br>") + "</td>");
                    _sb.AppendLine("</tr>");
                }

                foreach (LeafDatabaseDiffItem diff in _dif.AllChanges.OfType<LeafDatabaseDiffItem>())
                {
                    _sb.AppendLine("<tr>");
                    _sb.AppendLine($"<td {cell}>{diff.Address}</td>");
                    _sb.AppendLine("<td " + cell + ">" + diff.FullLeafName + "</td>");
                    // The text is HTML-encoded first, and then Environment.NewLine is replaced
                    // before any lone "\n" or "\r". On Windows, "a\r\nb" becomes "a<br>b" rather
                    // than "a<br><br>b".
                    _sb.AppendLine("<td " + cell + ">" + System.Net.WebUtility.HtmlEncode(diff.Change).Replace(Environment.NewLine, "<br>").Replace("\n", "<br>").Replace("\r", "<br>") + "</td>");
                    // A null Note leaves the cell empty, because concatenating a null string adds
                    // nothing.
                    _sb.AppendLine("<td " + cell + ">" + diff.Note?.Replace(Environment.NewLine, "<br>") + "</td>");
                    _sb.AppendLine("</tr>");
                }
                _sb.AppendLine("</table>");
            }
            _sb.AppendLine("</body>");
            _sb.AppendLine("</html>");

            return _sb.ToString();
        }
    }
}
