namespace Privito.DeviceTree.Dts
{
    /// <summary>
    /// Provides class to which extends functionality related to the <see cref="DtsNode" /> class.
    /// </summary>
    public static class DtsNodeExtensions
    {
        /// <summary>
        /// Updates the parent of the child node to the <see cref="DtsNode" />
        /// </summary>
        /// <param name="node">The DTS element node (property or another node)</param>
        /// <param name="parent">Parent instance of <see cref="DtsNode" /> to be supplied to top node</param>
        /// <returns> An instance of <see cref="DtsElement" /> with the parent set as the <see cref="DtsNode" /> parent</returns>
        public static DtsElement WithParent(this DtsElement node, DtsNode parent)
        {
            DtsElement retNode = node;
            var dtsNode = node as DtsNode;
            if (dtsNode != null)
            {
                // Only nodes are copied; properties are shared because they have no parent link.
                retNode = new DtsNode(dtsNode, parent);
            }
            return retNode;
        }
    }
}
