using System;
using System.Collections.Generic;
using System.Linq;

using Privito.Communication.APhy;
using Privito.DeviceTree;

namespace Privito.Discovering.APhy
{
    /// <summary>
    /// Provides extension methods for DT.
    /// </summary>
    public static class APhyDeviceTreeExtensions
    {
        /// <summary>
        /// Gets a 7044 node in the device tree.
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static APhyChipDtNode GetVa7044Node(this IDeviceTree dt)
        {
            return dt.GetVa70xxNode(Va70xxDeviceIdEnum.Va7044_Id);
        }

        /// <summary>
        /// Gets the specified 70xx node in the device tree.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="deviceId"></param>
        public static APhyChipDtNode GetVa70xxNode(this IDeviceTree dt, Va70xxDeviceIdEnum deviceId)
        {
            var name = GetName(deviceId);
            return dt.GetVa70xxNode(name);
        }

        /// <summary>
        /// Gets the specified 70xx node in the device tree.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="name">Node name including address.</param>
        public static APhyChipDtNode GetVa70xxNode(this IDeviceTree dt, string name)
        {
            return dt.SearchVa70xxNode(name, true);
        }

        /// <summary>
        /// Gets the specified 70xx node in the device tree.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="deviceId"></param>
        public static APhyChipDtNode FindVa70xxNode(this IDeviceTree dt, Va70xxDeviceIdEnum deviceId)
        {
            var name = GetName(deviceId);
            return dt.FindVa70xxNode(name);
        }

        /// <summary>
        /// Gets the specified 70xx node in the device tree.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="name">Node name including address.</param>
        public static APhyChipDtNode FindVa70xxNode(this IDeviceTree dt, string name)
        {
            return dt.SearchVa70xxNode(name, false);
        }

        private static APhyChipDtNode SearchVa70xxNode(this IDeviceTree dt, string name, bool required)
        {
            var paths = new List<string>();

            // search symbol value
            IDtNode nd = null;
            // The __symbols__ entry is looked up first because its value gives the node's full
            // path directly.
            var symbol = dt.Root.Property($"/__symbols__/{name}");
            if (symbol != null)
            {
                paths.Add(symbol.ValueAsString);
                nd = dt.Root.Node(symbol.ValueAsString);
                if (nd != null)
                {
                    return new APhyChipDtNode(nd);
                }
            }

            // search all sub-nodes of the root node
            var rootNode = dt.GetVa70xxI2cRootNode();
            foreach (var x in rootNode.Nodes(n => n.Name.StartsWith("i2c@")))
            {
                // The tried path is recorded for the error message; the replace collapses the
                // triple slash made when the root node name is empty.
                paths.Add(($"/{rootNode.Name}/{x.Name}/{name}@").Replace("///", "/"));
                // Only the first matching child of the first i2c bus that has one is used; later
                // buses are not searched.
                nd = x.Nodes(n => n.Name.StartsWith($"{name}@")).FirstOrDefault();
                if (nd != null)
                {
                    return new APhyChipDtNode(nd);
                }
            }

            // Reaching here means nothing was found, so the required flag alone decides between
            // throwing and returning null.
            if (required && nd == null)
            {
                throw new Exception($"Could not find {name}@ node in Device Tree. Following paths were checked: {string.Join(", ", paths)}.");
            }

            return null;
        }

        /// <summary>
        /// Gets the i2c bus whose alias points to the bus node that holds the 7044.
        /// </summary>
        /// <param name="dt"></param>
        public static byte[] GetI2cBuses(this IDeviceTree dt)
        {
            var va7044 = dt.FindVa70xxNode(Va70xxDeviceIdEnum.Va7044_Id);

            var aliases = dt.Root.Node("aliases");
            if (aliases == null)
            {
                return new byte[0];
            }

            foreach (var x in aliases.Properties)
            {
                Logs.Default.Info($"{x.Name}:{x.ValueAsString}");

                // Like the device tree class, the alias value must equal the full path of the
                // 7044's parent bus node; without a 7044 no alias matches.
                if (x.Name.StartsWith("i2c") && uint.TryParse(x.Name.Replace("i2c", string.Empty), out uint i2cId) && x.ValueAsString == va7044?.Parent.FullPath())
                {
                    return new byte[] { (byte)i2cId };
                }
            }

            return new byte[0];
        }

        /// <summary>
        /// Gets the host platform from the device tree's compatible property.
        /// </summary>
        public static HostPlatform GetHostPlatform(this IDeviceTree dt)
        {
            var compatible = dt.Root.Property("compatible")?.ValueAsString ?? string.Empty;
            // The checks run in order, so a compatible string naming both platforms is reported as
            // Xavier.
            if (compatible.Contains("xavier"))
            {
                return HostPlatform.Xavier;
            }
            else if (compatible.Contains("raspberrypi"))
            {
                return HostPlatform.RaspberryPi;
            }
            return HostPlatform.Unknown;
        }

        private static IDtNode GetVa70xxI2cRootNode(this IDeviceTree dt)
        {
            // On a Raspberry Pi the i2c buses sit under the soc node, which is then required;
            // other platforms search from the root.
            return dt.GetHostPlatform() == HostPlatform.RaspberryPi ? (dt.Root.Node("soc") ?? throw new Exception($"Could not find soc node in Device Tree.")) : dt.Root;
        }

        private static string GetName(Va70xxDeviceIdEnum device)
        {
            switch (device)
            {
                case Va70xxDeviceIdEnum.Va7044_Id:
                    return "va7044";
                case Va70xxDeviceIdEnum.Va7031_0_Id:
                    return "va7031_0";
                case Va70xxDeviceIdEnum.Va7031_1_Id:
                    return "va7031_1";
                case Va70xxDeviceIdEnum.Va7031_2_Id:
                    return "va7031_2";
                case Va70xxDeviceIdEnum.Va7031_3_Id:
                    return "va7031_3";
                default:
                    throw new Exception($"Unsupported device: {device}.");
            }
        }
    }
}
