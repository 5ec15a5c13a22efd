using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.Ethernet.Native;

/// <summary>
/// Layout of a node in the libpcap address list, linked through next.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct pcap_addr
{
    public IntPtr next;    // Pointer to the next address
    public IntPtr addr;    // Address
    public IntPtr netmask; // Netmask
    public IntPtr broadaddr; // Broadcast address
    public IntPtr dstaddr;   // Destination address
}
