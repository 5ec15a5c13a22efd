/*
 * Holds one USB node from enumeration and builds the device tree. FillParentChildren links a flat
 * list into parents and children by hub address. MergeUsb3ToUsb2 walks the USB 2 and USB 3 trees
 * port by port, folding USB 3 data into the matching USB 2 nodes so that one combined tree
 * remains.
 */
using System.Collections.Generic;
using System.Linq;

namespace Privito.Discovering
{
    public class UsbDeviceInfo
    {
        public byte[] Usb2Data { get; set; }
        public byte[] Usb3Data { get; set; }

        /// <summary>
        /// The older leaf's name for the USB 2 data.
        /// </summary>
        public byte[] Data { get => Usb2Data; set => Usb2Data = value; }

        public bool IsHub { get; set; }

        public uint Address { get; set; }
        public uint ParentHubAddress { get; set; }

        public byte ParentHubPort { get; set; }
        public byte NumberOfHubPorts { get; set; }

        public UsbDeviceInfo Parent { get; set; }
        public List<UsbDeviceInfo> Children { get; set; } = new List<UsbDeviceInfo>();

        public bool IsDevice => !IsHub;
        public bool IsUsb2Device => IsDevice && Usb2Data != null;
        public bool IsUsb3Device => IsDevice && Usb3Data != null;

        public static void FillParentChildren(List<UsbDeviceInfo> devices)
        {
            foreach (var device in devices)
            {
                // Parent address 0 marks a top-level device, and such a device keeps any Parent
                // set earlier. A parent address that no device has sets Parent to null, and a
                // device naming its own address is skipped. Example: A at address 1 with parent 0
                // and B at address 2 with parent 1 give B.Parent = A.
                if (device.ParentHubAddress != 0)
                {
                    var parent = devices.FirstOrDefault(x => x.Address == device.ParentHubAddress);
                    if (parent != device)
                    {
                        device.Parent = parent;
                    }
                }
            }

            foreach (var device in devices)
            {
                // Children lists are rebuilt from the Parent links, replacing whatever they held,
                // so A.Children becomes [B] and B.Children becomes empty.
                device.Children = devices.Where(x => x.Parent == device).ToList();
            }
        }

        public static void MergeUsb3ToUsb2(UsbDeviceInfo hub2, List<UsbDeviceInfo> devices2, List<UsbDeviceInfo> devices3)
        {
            var merged = new List<UsbDeviceInfo>();

            // Example: USB 2 ports 1 and 3 with USB 3 ports 1 and 2 give [1, 2, 3]. Port 1 merges,
            // port 2 keeps the USB 3 node and port 3 keeps the USB 2 node. Only the first device
            // found on each port in each list is used.
            var ports = devices2.Select(x => x.ParentHubPort).Concat(devices3.Select(x => x.ParentHubPort)).Distinct().OrderBy(x => x).ToArray();

            for (var i = 0; i < ports.Length; i++)
            {
                var port = ports[i];
                var device2 = devices2.FirstOrDefault(x => x.ParentHubPort == port);
                var device3 = devices3.FirstOrDefault(x => x.ParentHubPort == port);
                
                if (device2 != null && device3 != null)
                {
                    // The USB 2 object stays in the tree and only takes the USB 3 data; when both
                    // sides are hubs, their children are merged recursively.
                    device2.Usb3Data = device3.Usb3Data;

                    merged.Add(device2);

                    if (device2.IsHub && device3.IsHub)
                    {
                        MergeUsb3ToUsb2(device2, device2.Children, device3.Children);
                    }
                }
                else if (device2 != null)
                {
                    merged.Add(device2);
                }
                else if (device3 != null)
                {
                    // A node that exists only on USB 3 is moved under the USB 2 hub; at top level
                    // hub2 is null, so its Parent becomes null.
                    device3.Parent = hub2;
                    merged.Add(device3);
                }
            }

            // The top level has no hub object, so the merged list replaces the contents of
            // devices2 in place.
            if (hub2 != null)
            {
                hub2.Children = merged.ToList();
            }
            else
            {
                devices2.Clear();
                devices2.AddRange(merged);
            }
        }
    }
}
