/*
 * Two shapes of the pcap packet header: one with 32-bit time fields and one with 64-bit ones, each
 * followed by 32-bit captured and wire lengths. The caller must pick the one matching the native
 * time width.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.Ethernet.Native;

// https://learn.microsoft.com/en-us/cpp/c-runtime-library/reference/time-time32-time64?view=msvc-170
// #define _USE_32BIT_TIME_T
[StructLayout(LayoutKind.Sequential)]
public struct pcap_pkthdr // default is 32-bit mode
{
    public uint tv_sec;
    public uint tv_usec;
    [MarshalAs(UnmanagedType.U4)]
    public uint caplen;
    [MarshalAs(UnmanagedType.U4)]
    public uint len;
}

/// <summary>
/// With 64-bit seconds and microseconds, caplen starts at offset 16 instead of 8.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct pcap_pkthdr_x64 // if _USE_32BIT_TIME_T set to false
{
    public ulong tv_sec;
    public ulong tv_usec;
    [MarshalAs(UnmanagedType.U4)]
    public uint caplen;
    [MarshalAs(UnmanagedType.U4)]
    public uint len;
}
