/*
 * Declares the read side of a leaf database: the XML sources it was built from, the chip families,
 * leaf groups keyed by address, and lookups by address and family. The extension class adds
 * convenience FindLeaf overloads that all end in the interface method taking an address and a
 * filter.
 */
using Privito.Abstractions;
using Privito.Common;
using System.Collections.Generic;

namespace Privito.Leaves {

    public interface ILeafDatabase {
        /// <summary>
        /// Linked XML databases
        /// </summary>
        XmlDatabaseCollection XmlDbs { get; }

        IEnumerable<ChipFamily> Families { get; }
        /// <summary>
        /// Returns all leaf groups defined in this database.
        /// </summary>
        IDictionary<LeafAddress, LeafDefinitionGroup> Groups { get; }

        /// <summary>
        /// Returns all leaf definitions defined in this database.
        /// </summary>
        IEnumerable<LeafDefinition> Leaves { get; }
         

        /// <summary>
        /// Returns one definition for the address that satisfies the filter.
        /// </summary>
        LeafDefinition FindLeaf(LeafAddress address, ILeafFilter filter);

        IEnumerable<LeafDefinitionGroup> FindGroups(ChipFamily family);

        IEnumerable<LeafDefinition> GetLeavesDefinitionsByFamily(ChipFamily family);
    }



    public static class ILeafDatabaseExtensions {
        /// <summary>
        /// LeafFilter.Empty is passed when the caller gives no filter.
        /// </summary>
        public static LeafDefinition FindLeaf(this ILeafDatabase database, LeafAddress address) {
            return database.FindLeaf(address, LeafFilter.Empty);
        }

        public static LeafDefinition FindLeaf(this ILeafDatabase database, string address) {
            return database.FindLeaf(address, LeafFilter.Empty);
        }

        /// <summary>
        /// Builds a filter restricted to the given chip type only.
        /// </summary>
        public static LeafDefinition FindLeaf(this ILeafDatabase database, string address, ChipType chip) {
            var filter = new LeafFilter(chip: chip);
            return database.FindLeaf(address, filter);
        }
        //주로 사용.
        public static LeafDefinition FindLeaf(this ILeafDatabase database, string address, ILeafFilter filter) {
            return database.FindLeaf(LeafAddress.Parse(address), filter);
        }
    }
}
