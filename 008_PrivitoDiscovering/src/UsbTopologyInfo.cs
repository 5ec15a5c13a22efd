/*
 * Wraps a list of USB devices. The constructor keeps the given list instead of copying it, and
 * Empty is one shared instance.
 */
using System.Collections.Generic;

namespace Privito.Discovering
{
    public class UsbTopologyInfo
    {
        public static readonly UsbTopologyInfo Empty = new UsbTopologyInfo(new List<UsbDeviceInfo>());

        public List<UsbDeviceInfo> Devices { get; set; } = new List<UsbDeviceInfo>();

        public UsbTopologyInfo(List<UsbDeviceInfo> devices)
        {
            Devices = devices;
        }
    }
}
