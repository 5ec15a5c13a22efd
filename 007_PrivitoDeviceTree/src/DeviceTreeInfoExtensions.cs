namespace Privito.DeviceTree
{
    /// <summary>
    /// Provides class to which extends functionality related to the <see cref="IDeviceTree" /> class.
    /// </summary>
    public static class DeviceTreeInfoExtensions
    {
        /// <summary>
        /// Updates the parent of the child node to the <see cref="IDtNode" />
        /// </summary>
        /// <param name="node">The device tree node</param>
        /// <param name="parent">Parent instance of <see cref="DtNodeInfo" /> to be supplied to top node</param>
        /// <returns> An instance of <see cref="IDtNode" /> with the parent set as the <see cref="DtNodeInfo" /> parent</returns>
        public static IDtNode WithParent(this IDtNode node, DtNodeInfo parent) => new DtNodeInfo(parent, node);
    }
}
