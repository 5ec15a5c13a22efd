using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.Ethernet.Native;

/// <summary>
/// Layout of a node in the libpcap device list; the name fields are marshalled as native C strings.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct pcap_if
{
    public IntPtr next;  // Pointer to the next device
    public string name;  // Name of the device
    public string description; // Description of the device
    /// <summary>
    /// addresses is declared inline here, whereas the native field is a pointer, so fields after it
    /// are offset.
    /// </summary>
    public pcap_addr addresses; // List of addresses
    public int flags;    // Flags
}
