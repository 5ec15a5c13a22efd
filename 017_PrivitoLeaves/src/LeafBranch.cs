using System.Collections.Generic;
using System.Linq;

namespace Privito.Leaves {
    /// <summary>
    /// Branch ids are compared with the second address byte when leaves are catalogued.
    /// IsRecommeded needs both id and name to match, case-sensitively: Id 1 with "System" is
    /// recommended, Id 1 with "system" is not.
    /// </summary>
    public class LeafBranch : LeafDescriptor {
        /// <summary>
        /// Recommend branches values
        /// </summary>
        /// <remarks>
        /// This collections may not contain <u>all</u> recommended values.
        /// It is meant to be a source of suggestions, not a reference!
        /// </remarks>
        public static readonly List<LeafBranch> Recommended = new List<LeafBranch>
        {
            new LeafBranch { Id = 0, Name = "HDCD" },
            new LeafBranch { Id = 1, Name = "System" },
            new LeafBranch { Id = 2, Name = "TAConf" },
            new LeafBranch { Id = 3, Name = "Port" },
            new LeafBranch { Id = 4, Name = "Networking" },
            new LeafBranch { Id = 5, Name = "Utilities" },
            new LeafBranch { Id = 6, Name = "DEBUG" }
        };

        /// <summary>
        /// Flag determining if this branch defines one of <see cref="Recommended"/> branches
        /// </summary>
        /// <value><c>true</c> if this instance is recommeded; otherwise, <c>false</c></value>
        public bool IsRecommeded => Recommended.Any(x => (x.Id == Id) && (x.Name == Name));

        /// <summary>
        /// Sub categories list
        /// </summary>
        public List<LeafCategory> Categories { get; } = new List<LeafCategory>();
    }
}
