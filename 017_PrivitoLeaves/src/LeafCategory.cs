using System;
using System.Collections.Generic;

namespace Privito.Leaves {
    public class LeafCategory: LeafDescriptor {
        // Constructor
        public LeafCategory(LeafBranch branch) {
            // A category always has a parent branch, but constructing one does not add it to that
            // branch's Categories; the caller must.
            Branch = branch ?? throw new ArgumentNullException(nameof(branch));
        }

        /// <summary>
        /// Parent branch
        /// </summary>
        public LeafBranch Branch { get; }

        /// <summary>
        /// Leaf names list
        /// </summary>
        public List<LeafName> Names { get; } = new List<LeafName>();
    }
}
