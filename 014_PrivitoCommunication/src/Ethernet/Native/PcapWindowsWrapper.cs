/*
 * Declares the wpcap.dll capture functions that EthernetNative uses on Windows. Each import states
 * the Cdecl calling convention, because these exports use cdecl rather than the platform default.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Privito.Communication.Ethernet.Native
{
    public class PcapWindowsWrapper
    {
        private const string LIB = "wpcap.dll";

        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr pcap_lib_version();

        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int pcap_findalldevs(ref IntPtr alldevs, StringBuilder errBuf);

        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        public static extern void pcap_freealldevs(IntPtr alldevs);

        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        public static extern void pcap_close(IntPtr device);

        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        unsafe public static extern IntPtr pcap_open(string source, int snaplen, int flags, int read_timeout, IntPtr auth, StringBuilder errBuf);

        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        unsafe public static extern int pcap_sendpacket(IntPtr device, IntPtr data, int len);

        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pcap_next_ex(IntPtr device, ref IntPtr pkt_header, ref IntPtr pkt_data);
    }
}
