namespace Privito.DeviceTree
{
    /// <summary>
    /// Provides class to which extends functionality related to the <see cref="DtNodeFs" /> class.
    /// </summary>
    public static class DtNodeFsExtensions
    {
        /// <summary>
        /// Updates the parent of the child node to the <see cref="DtNodeFs" />
        /// </summary>
        /// <param name="node">The device tree node</param>
        /// <param name="parent">Parent instance of <see cref="DtNodeFs" /> to be supplied to top node</param>
        /// <returns> An instance of <see cref="IDtNode" /> with the parent set as the <see cref="DtNodeFs" /> parent</returns>
        public static IDtNode WithParent(this IDtNode node, DtNodeFs parent) => new DtNodeFs(parent, node);
    }
}
