/*
 * A leaf name descriptor tied to one parent category, which must be non-null at construction and
 * cannot be replaced afterwards.
 */
using System;

namespace Privito.Leaves {
    public class LeafName: LeafDescriptor {
        // Constructor
        public LeafName(LeafCategory category) {
            Category = category ?? throw new ArgumentNullException(nameof(category));
        }

        /// <summary>
        /// Parent category
        /// </summary>
        public LeafCategory Category { get; }
    }
}
