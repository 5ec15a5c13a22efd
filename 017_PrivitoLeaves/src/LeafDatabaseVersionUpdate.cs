using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Leaves;

namespace Privito.Leaves
{
    /// <summary>
    /// Diff item comparing only the database version and the maximum firmware version of two
    /// databases, not their leaf entries.
    /// </summary>
    public class LeafDatabaseVersionUpdate : LeafDatabaseDiffItemBase
    {
        private XmlDatabase baseDb;
        private XmlDatabase workDb;

        /// <summary>
        /// Leaves both databases null, so enumerating the changes from an instance built this way
        /// throws.
        /// </summary>
        public LeafDatabaseVersionUpdate()
        {

        }
        public LeafDatabaseVersionUpdate(XmlDatabase _baseDb, XmlDatabase _workspaceDb)
        {
            baseDb = _baseDb;
            workDb = _workspaceDb;
        }


        /// <summary>
        /// <see cref="IDiffItem.ChangeKind"/>
        /// </summary>
        public override string ChangeKind => "Update";

        /// <summary>
        /// <see cref="IDiffItem.Change"/>
        /// </summary>
        public override string Change => string.Join(Environment.NewLine, Changes);

        /// <summary>
        /// Property for entering database version update notes.
        /// </summary>
        public override string Note { set; get; }

        /// <summary>
        /// Descriptions of the version differences between the two databases.
        /// </summary>
        public IEnumerable<string> Changes => GetChanges();



        /// <summary>
        /// Determines the differences between the versions (database and firmware) of the ltd file database and the local
        /// file on the computer's working directory.
        /// </summary>
        /// <returns>List<string></returns>
        public IEnumerable<string> GetChanges()
        {
            // Get database version of ltd file database.
            if (baseDb.Version != workDb.Version)
            {
                yield return $"Database {baseDb.Family} version changed: {baseDb.Version} --> {workDb.Version}";
            }

            // Get firmware version of ltd file database
            if (baseDb.MaxFwVersion != workDb.MaxFwVersion)
            {
                yield return $"Database {baseDb.Family} Max FW version changed: {baseDb.MaxFwVersion} --> {workDb.MaxFwVersion}";
            }
        }

        /// <summary>
        /// Determines the differences between the versions (database and firmware) of the ltd file database and the local
        /// file on the computer's working directory. Returns the changes in IEnumberable<DiffItemData>.
        /// </summary>
        /// <returns>List<DiffItemData></returns>
        public IEnumerable<T> GetChanges<T>() where T : DiffItemData, new()
        {
            if (baseDb.Version != workDb.Version)
            {
                yield return new T() { PropertyName = "version", From = baseDb.Version.ToString(), To = workDb.Version.ToString() };
            }

            // Get firmware version of ltd file database
            if (baseDb.MaxFwVersion != workDb.MaxFwVersion)
            {
                yield return new T() { PropertyName = "Max FW version", From = baseDb.MaxFwVersion.ToString(), To = workDb.MaxFwVersion.ToString() };
            }
        }

    }
}
