/*
 * Exposes shared device tree instances: Empty forwards to DeviceTreeInfo.Empty, while FileSystem
 * is built once, on first access.
 */
using System;
using Privito.DeviceTree;

namespace ValUE.Business
{
    public static class DeviceTrees
    {
        public static IDeviceTree Empty => DeviceTreeInfo.Empty;
        public static IDeviceTree FileSystem => _fileSystem.Value;

        private static Lazy<IDeviceTree> _fileSystem = new Lazy<IDeviceTree>(() => new FileSystemDeviceTree());
    }
}
