/*
 * Defines the change records that a leaf database diff is made of. Leaf-level records wrap a leaf
 * definition group, take their address and names from the group's first leaf, and fix their report
 * text when they are constructed. Additions report the first leaf's properties one per line, and
 * removals report a fixed text. Both expose that text as a DiffItemData with an empty From side
 * and the text on the To side, which the split-file serializer reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Leaves;

namespace Privito.Leaves
{
    /// <summary>
    /// Common shape for every change shown in a report: a kind label, the report text and an
    /// editable note.
    /// </summary>
    public abstract class LeafDatabaseDiffItemBase
    {
        public abstract string ChangeKind { get; }

        public abstract string Change { get; }
        public abstract string Note { get; set; }
    }

    /// <summary>
    /// Base for changes tied to one leaf group.
    /// </summary>
    public class LeafDatabaseDiffItem : LeafDatabaseDiffItemBase
    {
        protected LeafDefinitionGroup _group;

        /// <summary>
        /// Change is computed once here by calling the virtual ToString, so the subclass override
        /// runs even though the subclass constructor has not run yet. Later edits to the group do
        /// not alter Change.
        /// </summary>
        public LeafDatabaseDiffItem(LeafDefinitionGroup group)
        {
            _group = group;
            Change = ToString();
        }

        /// <summary>
        /// Never assigned in this class, so it is null unless a subclass overrides it.
        /// </summary>
        public override string ChangeKind { get; }

        public virtual LeafAddress Address => _group.Address;
        public virtual string LeafName => _group.Leaves.Any() ? _group.Leaves.First().Data.Name : string.Empty;

        /// <summary>
        /// For a first leaf with Branch "A", Category "B" and Name "C", this gives "A.B.C". A group
        /// with no leaves gives an empty string.
        /// </summary>
        public virtual string FullLeafName => _group.Leaves.Any() ? _group.Leaves.First().Data.Branch + "." + _group.Leaves.First().Data.Category + "." + _group.Leaves.First().Data.Name : string.Empty;

        public override string Change { get; }

        public override string Note { get; set; }
    }

    public class LeafDatabaseAddition : LeafDatabaseDiffItem
    {
        public LeafDatabaseAddition(LeafDefinitionGroup group) : base(group)
        {
        }

        public override string ChangeKind => "Add";

        /// <summary>
        /// An addition of a group with no leaves gets an empty report.
        /// </summary>
        public override string ToString()
        {
            return _group.Leaves.Any() ? ToReportString() : string.Empty;
        }

        /// <summary>
        /// Builds the "Added new leaf:" report as "Label: value" lines taken from the first leaf
        /// only. Other leaves in the group are not described.
        /// </summary>
        private string ToReportString()
        {
            var sb = new StringBuilder();
            var firstLeaf = _group.Leaves.First();
            var l = firstLeaf.Data;
            sb.AppendLine("Added new leaf:");
            // A null value, such as a missing Location, is concatenated as nothing, leaving the
            // line as just "Label: ".
            foreach (var leafInfo in new List<Tuple<string, string>>()
            {
                new Tuple<string, string>("Type", l.Type.ToString()),
                new Tuple<string, string>("Size", l.Size.ToString()),
                new Tuple<string, string>("GetSize", l.GetSize.ToString()),
                new Tuple<string, string>("DefValue", l.DefValue),
                new Tuple<string, string>("Min", l.Min.ToString()),
                new Tuple<string, string>("Max", l.Max.ToString()),
                new Tuple<string, string>("ForceFullSize", l.ForceFullSize.ToString()),
                new Tuple<string, string>("Parameter Size", l.ParameterSize.ToString()),
                new Tuple<string, string>("Parameter Default Value", l.ParameterDefValue),
                new Tuple<string, string>("Parameter Index Size", l.ParameterIndexSize.ToString()),
                new Tuple<string, string>("Index", l.Index.ToString()),
                new Tuple<string, string>("AllowMultiple", l.AllowMultiple.ToString()),
                new Tuple<string, string>("BU", l.BU.ToString()),
                new Tuple<string, string>("LocalPermission", l.LocalPermission.ToString()),
                new Tuple<string, string>("RemotePermission", l.RemotePermission.ToString()),
                new Tuple<string, string>("Role", l.Role.ToString()),
                new Tuple<string, string>("LeafLocation", firstLeaf.Location?.ToString())
            })
            {
                sb.AppendLine(leafInfo.Item1 + ": " + leafInfo.Item2);
            }

            return sb.ToString();
        }

        /// <summary>
        /// An addition has no base side, so From is empty and To holds the whole report.
        /// </summary>
        public T GetChange<T>() where T : DiffItemData, new()
        {
            var result = new T();
            result.From = string.Empty;
            result.To = Change;
            return result;
        }
    }

    public class LeafDatabaseRemoval : LeafDatabaseDiffItem
    {
        public LeafDatabaseRemoval(LeafDefinitionGroup group) : base(group)
        {
        }

        public override string ChangeKind => "Remove";

        /// <summary>
        /// Every removal has the same Change text, because Change is taken from this method in the
        /// base constructor.
        /// </summary>
        public override string ToString()
        {
            return "Removed leaf";
        }
        /// <summary>
        /// The same shape as for additions: From is empty and To holds "Removed leaf".
        /// </summary>
        public T GetChange<T>() where T : DiffItemData, new()
        {
            var result = new T();
            result.From = string.Empty;
            result.To = Change;
            return result;
        }
    }

}
