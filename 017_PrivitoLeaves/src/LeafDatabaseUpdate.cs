using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Leaves
{
    /// <summary>
    /// Diff item pairing a base leaf definition group, held by the base class as _group, with its
    /// edited counterpart from the workspace database.
    /// </summary>
    public class LeafDatabaseUpdate : LeafDatabaseDiffItem
    {
        LeafDefinitionGroup _workspaceGroup;

        public LeafDatabaseUpdate(LeafDefinitionGroup baseGroup, LeafDefinitionGroup workspaceGroup) : base(baseGroup)
        {
            _workspaceGroup = workspaceGroup;
        }

        /// <summary>
        /// <see cref="IDiffItem.ChangeKind"/>
        /// </summary>
        public override string ChangeKind => "Update";

        /// <summary>
        /// <see cref="object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            return "Changed Leaf";
        }

        /// <summary>
        /// <see cref="LeafDatabaseDiffItem.Address"/>
        /// </summary>
        public override LeafAddress Address => _workspaceGroup.Address;

        public LeafAddress WorkspaceGroupAddress => _workspaceGroup.Address;

        /// <summary>
        /// <see cref="LeafDatabaseDiffItem.LeafName"/>
        /// </summary>
        public override string LeafName => !_group.Leaves.Any() ? string.Empty : _group.Leaves.First().Data.Name;

        /// <summary>
        /// Descriptions of the differences between the base and the workspace leaf definition groups.
        /// </summary>
        public IEnumerable<string> Changes => GetChanges();

        /// <summary>
        /// <see cref="IDiffItem.Change"/>
        /// </summary>
        public override string Change => string.Join(Environment.NewLine, GetChanges().ToArray());

        /// <summary>
        /// <see cref="LeafDatabaseDiffItem.FullLeafName"/>
        /// </summary>
        public override string FullLeafName
        {
            get
            {
                // An empty base group yields an empty name rather than throwing on First.
                if (!_group.Leaves.Any())
                {
                    return string.Empty;
                }
                var leaf = _group.Leaves.First();
                // Produces Branch.Category.Name from the first base leaf, for example "B.C.N".
                return leaf.Data.Branch + "." + leaf.Data.Category + "." + leaf.Data.Name;
            }
        }

        /// <summary>
        /// Determines the differences between the leaf definition group in the leaf database and the leaf definition group in the workspace database.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetChanges()
        {
            // A new enumerator is built per call and the result is not cached, so Changes and
            // Change each recompute the whole diff.
            var diffEnumerator = new LeafDatabaseUpdateDiffEnumerator();

            return diffEnumerator.GetChanges(_group, _workspaceGroup);
        }

        /// <summary>
        /// Determines the differences between the leaf definition group in the leaf database and the leaf definition group in the workspace database.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<T> GetChanges<T>() where T : DiffItemData, new()
        {
            var diffEnumerator = new LeafDatabaseUpdateDiffEnumerator();

            return diffEnumerator.GetChanges<T>(_group, _workspaceGroup);
        }
    }
}
