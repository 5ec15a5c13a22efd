using Privito.DeviceTree;

namespace Privito.DeviceTree
{
    /// <summary>
    /// Provides class by which device tree can be initialized and properties of the device tree can be accessed externally
    /// </summary>
    public class DeviceTreeInfo : IDeviceTree
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTreeInfo"/> class, encapsulating the <see cref="IDeviceTree"/> instance.
        /// </summary>
        public DeviceTreeInfo(DtNodeInfo root)
        {
            // The root is stored as given; its Parent is whatever the caller built, so a root made
            // with the three-argument constructor has no parent and FullPath of it is empty.
            Root = root;
        }

        /// <summary>
        /// A reference to the root of the device tree
        /// </summary>
        public IDtNode Root { get; }

        /// <summary>
        /// Gets an empty instance of the device tree
        /// </summary>
        public static DeviceTreeInfo Empty { get => new DeviceTreeInfo(new DtNodeInfo("/", null, null)); }
    }
}
