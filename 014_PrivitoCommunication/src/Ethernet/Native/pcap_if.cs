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
    private IntPtr addressesPtr; // Pointer to the list of addresses
    /// <summary>
    /// The native field is a pointer; addresses reads the first node it points to.
    /// </summary>
    public pcap_addr addresses => addressesPtr == IntPtr.Zero ? default : Marshal.PtrToStructure<pcap_addr>(addressesPtr); // List of addresses
    public int flags;    // Flags
}
